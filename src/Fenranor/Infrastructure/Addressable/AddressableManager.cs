/*
 * MonoBehaviour front end to AddressableLoader. Each public method starts one of the loader's
 * coroutines on this component. Scene loads are recorded in a name-keyed map of SceneInstance
 * handles, so they can later be unloaded by Scene, by name, all except one, or all at once.
 * SetCustomUrl installs a global rewrite of remote locations. Awake creates the loader and the
 * map, so all other calls must come after it.
 */
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.Networking;

namespace Fenranor.Infrastructure.Addressable
{
    public class AddressableManager : MonoBehaviour
    {
        /// <summary>
        /// Keyed by the sceneName passed to LoadSceneAsync. An entry appears only when that load
        /// completes, and the unload methods remove it as soon as the unload starts.
        /// </summary>
        private Dictionary<string, SceneInstance> _loadedScenes;
        private AddressableLoader _addressableLoader;
        
        private void Awake()
        {
            _addressableLoader = new AddressableLoader();
            _loadedScenes = new Dictionary<string, SceneInstance>();
        }

        public void SetCustomUrl(string platform, string domainName, string ignoreFileName)
        {
            // Replaces Addressables' global InternalIdTransformFunc, so the rewrite applies to
            // every location resolved afterwards and drops any earlier transform. Ids that don't
            // start with http, and ids ending in ignoreFileName, pass through unchanged.
            Addressables.InternalIdTransformFunc= (location => {
                if (!location.InternalId.StartsWith("http")){
                    return location.InternalId;
                }

                if (location.InternalId.StartsWith("http") && location.InternalId.EndsWith(ignoreFileName))
                {
                    return location.InternalId;
                }
                // Keeps the text after the last occurrence of platform and appends it to
                // domainName. Example: with platform "Android", an id of the form prefix +
                // "Android/ui.bundle" becomes domainName + "/ui.bundle".
                string[] fileInfo = location.InternalId.Split(new string[] {platform}, StringSplitOptions.None);
                string fileName = fileInfo[fileInfo.Length - 1];
                string newDomainName = domainName + fileName;
                Debug.Log("newDomainName: " + newDomainName);
                return newDomainName;
            });
        }
        
        public void InstanceAsync(object key, Action<GameObject> onCreated)
        {
            StartCoroutine(_addressableLoader.InstantiateAsync(key, onCreated));
        }

        public void UpdateCatalogs(Action<bool> onResult)
        {
            StartCoroutine(_addressableLoader.UpdateCatalogs(onResult));
        }
        
        public void GetDownloadSize(string[] labels, Action<long> onDownloadSizeProcess)
        {
            StartCoroutine(_addressableLoader.GetDownloadSize(labels, onDownloadSizeProcess));
        }
        
        public void LoadAsset(string[] labels, Action<float> progress, Action onCompleted)
        {
            StartCoroutine(_addressableLoader.DownloadDependenciesAsync(labels, progress, list =>
            {
                // onCompleted fires first, and each downloaded bundle's name is logged afterwards.
                onCompleted?.Invoke();
                foreach (var src in list)
                {
                    Debug.Log("src.GetAssetBundle() name " + src.GetAssetBundle().name);
                }
            }));
        }

        /// <summary>
        /// Each unload requests automatic handle release, and tracking is cleared at once without
        /// waiting for the unloads to finish.
        /// </summary>
        public void Unload()
        {
            foreach (var sceneInstance in _loadedScenes.Values)
            {
                Addressables.UnloadSceneAsync(sceneInstance, true);
            }

            _loadedScenes.Clear();
        }

        public void UnloadByLabel(string labelName)
        {
        }

        public void LoadAssetAsync<T>(string key, Action<T> onCompleted)
        {
            StartCoroutine(_addressableLoader.LoadAssetAsync<T>(key, (n, go) =>
            {
                onCompleted?.Invoke(go);
            }));
        }

        public void LoadSceneAsync(string sceneName, LoadSceneMode sceneMode, Action<float> onLoadingProgress, Action<String> onCompleted)
        {
            // Single mode replaces every loaded scene, so their entries are dropped before the new
            // load starts.
            if (sceneMode == LoadSceneMode.Single) 
            {
                _loadedScenes.Clear();
            }
            
            StartCoroutine(_addressableLoader.LoadSceneAsync(sceneName, sceneMode, onLoadingProgress, instance =>
            {
                // Indexer assignment overwrites any earlier entry for the same name instead of
                // throwing.
                _loadedScenes[sceneName] = instance;
                onCompleted?.Invoke(sceneName);
            }));
        }

        public void UnloadSceneAsync(Scene scene, Action<Scene> onCompleted)
        {
            // For an untracked scene, the method returns silently and onCompleted is never called.
            if (!_loadedScenes.ContainsKey(scene.name))
            {
                return;
            }

            SceneInstance sceneInstance = _loadedScenes[scene.name];
            StartCoroutine(_addressableLoader.UnloadSceneAsync(sceneInstance, onCompleted));
            // The entry is removed right after the coroutine starts, so IsActiveSceneByName turns
            // false before the unload finishes.
            _loadedScenes.Remove(scene.name);
        }

        public void UnloadSceneAsync(string sceneName, Action<Scene> onCompleted)
        {
            HashSet<string> removedSceneNames = new HashSet<string>();
            // Matches on each loaded scene's own name rather than the dictionary key and stops at
            // the first match. The key equal to sceneName is removed after the loop, because
            // changing a Dictionary during foreach throws.
            foreach (SceneInstance sceneInstance in _loadedScenes.Values)
            {
                if (sceneInstance.Scene.name.Equals(sceneName))
                {
                    removedSceneNames.Add(sceneName);
                    StartCoroutine(_addressableLoader.UnloadSceneAsync(sceneInstance, onCompleted));
                    Debug.Log("remove scene by name: " + sceneName);
                    break;
                }
            }

            foreach (var removeKey in removedSceneNames)
            {
                _loadedScenes.Remove(removeKey);
            }
        }
        

        public void UnloadAllScene(string ignoreSceneName)
        {
            HashSet<string> removedSceneNames = new HashSet<string>();
            foreach (var sceneName in _loadedScenes.Keys)
            {
                // ignoreSceneName must not be null, since Equals is called on it; these unloads
                // pass no completion callback.
                if (!ignoreSceneName.Equals(sceneName))
                {
                    SceneInstance instance = _loadedScenes[sceneName];
                    Debug.Log("unload scene by instance :" + instance);
                    removedSceneNames.Add(sceneName);
                    StartCoroutine(_addressableLoader.UnloadSceneAsync(instance, null));
                }
            }

            // Keys are removed only after enumeration, because removing them inside the loop would
            // invalidate the enumerator.
            foreach (var removeKey in removedSceneNames)
            {
                _loadedScenes.Remove(removeKey);
            }
        }
        
        /// <summary>
        /// Reflects only scenes this manager loaded and still tracks, not Unity's own scene list.
        /// </summary>
        public bool IsActiveSceneByName(string sceneName)
        {
            return _loadedScenes.ContainsKey(sceneName);
        }
    }
}
