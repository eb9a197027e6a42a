/*
 * Wraps Unity Addressables calls as coroutines. Each method starts an operation, attaches a
 * Completed handler that passes the result to the caller's callback, and then yields until the
 * operation is done. AddressableManager runs these through StartCoroutine. Some handles are
 * released inside Completed, some are set to release automatically, and the instantiate,
 * asset-load and scene-load handles are not released here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.SceneManagement;

namespace Fenranor.Infrastructure.Addressable
{
    public class AddressableLoader
    {
        /// <summary>
        /// A single cached WaitForEndOfFrame is reused for every frame wait instead of allocating
        /// one per wait.
        /// </summary>
        private readonly WaitForEndOfFrame _waitForEndOfFrame = new WaitForEndOfFrame();
        
        public IEnumerator InstantiateAsync(object key, Action<GameObject> onCreated)
        {
            var instantiateHandler = Addressables.InstantiateAsync(key);
            // onCreated is called without a null check, so callers must pass a callback.
            instantiateHandler.Completed += handle =>
            {
                onCreated(handle.Result);
            };
            yield return instantiateHandler;
        }
        
        public IEnumerator GetDownloadSize(IList<string> labels, Action<long> getDownloadSizeAction)
        {
            var asyncHandle = Addressables.GetDownloadSizeAsync(labels);
            // The handle is released inside Completed only after the callback has read Result,
            // because Result cannot be read from a released handle.
            asyncHandle.Completed += handle =>
            {
                getDownloadSizeAction?.Invoke(handle.Result);
                Debug.Log("GetDownloadSize::End");
                Addressables.Release(asyncHandle);
            };
            Debug.Log("GetDownloadSize::Start");
            yield return asyncHandle;
        }

        public IEnumerator LoadContentCatalogAsync(string catalogUrl, Action onResult)
        {
            var asyncHandle = Addressables.LoadContentCatalogAsync(catalogUrl);
            // The callback runs before the handle is released, and it gets no information about
            // success or failure.
            asyncHandle.Completed += handle =>
            {
                onResult?.Invoke();
                Addressables.Release(asyncHandle);
            };
            Debug.Log("LoadContentCatalogAsync wasn't done.");
            yield return asyncHandle;
        }
        
        public IEnumerator LoadAssetAsync<T>(string key, Action<string, T> completed)
        {
            AsyncOperationHandle<T> asyncHandle = Addressables.LoadAssetAsync<T>(key);
            // completed is invoked without a null check, and it receives the key alongside the
            // loaded asset.
            asyncHandle.Completed += handle =>
            {
                completed(key, handle.Result);
            };

            // Polls once per frame instead of yielding the handle; the Completed handler delivers
            // the result.
            while (!asyncHandle.IsDone)
            {
                yield return _waitForEndOfFrame;
            }
        }

        public IEnumerator DownloadDependenciesAsync(IList<string> labels, Action<float> progressAction, Action<List<IAssetBundleResource>> completed)
        {
            List<IAssetBundleResource> resourceList = new List<IAssetBundleResource>();
            // Union merge downloads the bundles needed by assets that carry any of the labels, and
            // the true flag lets Addressables release the handle itself after completion.
            AsyncOperationHandle downloadHandle = Addressables.DownloadDependenciesAsync(labels, Addressables.MergeMode.Union, true);
            downloadHandle.Completed += handle =>
            {
                // If Result is not a list of bundle resources, the callback still runs, but with
                // an empty list.
                if (handle.Result is List<IAssetBundleResource> lists)
                {
                    resourceList.AddRange(lists);
                }
                completed?.Invoke(resourceList);
            };
            while (!downloadHandle.IsDone)
            {
                // Progress is reported once per frame while the download is running, as a fraction
                // from 0 to 1.
                progressAction?.Invoke(downloadHandle.PercentComplete);
                yield return downloadHandle.PercentComplete;
            }
        }

        public IEnumerator UpdateCatalogs(Action<bool> onResult)
        {
            var catalogsToUpdate = new List<string>();
            
            // The check's handle is released automatically, so the catalog ids are copied into a
            // local list inside Completed for use after the loop.
            var asyncHandle = Addressables.CheckForCatalogUpdates(true);
            asyncHandle.Completed += handle =>
            {
                catalogsToUpdate.AddRange(handle.Result);
                Debug.Log("catalogsToUpdate size:" + handle.Result.Count);
            };
            while (!asyncHandle.IsDone)
            {
                yield return asyncHandle.PercentComplete;
            }

            // onResult reports true before the catalog update starts, not after it finishes. With
            // nothing to update, it reports false and no update runs.
            if (catalogsToUpdate.Count > 0)
            {
                onResult?.Invoke(true);
                var updateHandle = Addressables.UpdateCatalogs(catalogsToUpdate);
                yield return updateHandle;
            }
            else
            {
                onResult?.Invoke(false);
            }
        }
        

        public IEnumerator LoadSceneAsync(string sceneName, LoadSceneMode sceneMode, Action<float> onLoadingProgress, Action<SceneInstance> completed)
        {
            // The true argument activates the scene as soon as it has loaded.
            var asyncHandle = Addressables.LoadSceneAsync(sceneName, sceneMode, true);
            asyncHandle.Completed += handle =>
            {
                // onLoadingProgress is invoked without a null check, both here and in the loop
                // below, so callers must pass one.
                onLoadingProgress(1);
                completed?.Invoke(handle.Result);
            };
            
            float displayProgress = 0;
            while (!asyncHandle.IsDone)
            {
                // The displayed progress climbs by one percent per frame toward the real value.
                // Example: with PercentComplete at 0.35 and nothing shown yet, toProgress is 35,
                // so the next 35 frames report 0.01 through 0.35.
                var toProgress = asyncHandle.PercentComplete * 100 - displayProgress;
                while (toProgress > 0) {
                    displayProgress += 1;
                    toProgress -= 1;
                    var percent = displayProgress / 100;
                    onLoadingProgress(percent);

                    yield return _waitForEndOfFrame;
                }

                yield return _waitForEndOfFrame;
            }
            
            // Once IsDone is true, yielding the handle returns immediately.
            yield return asyncHandle;
        }
        
        public IEnumerator UnloadSceneAsync(SceneInstance sceneInstance, Action<Scene> completed)
        {
            // The false argument keeps the handle alive so Result can be read in Completed, where
            // the handle is then released explicitly.
            var asyncHandle = Addressables.UnloadSceneAsync(sceneInstance, false);
            asyncHandle.Completed += handle =>
            {
                completed?.Invoke(handle.Result.Scene);
                Addressables.Release(asyncHandle);
            };
            yield return asyncHandle;
        }
    }
}
