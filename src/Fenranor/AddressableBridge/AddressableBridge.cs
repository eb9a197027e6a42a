/*
 * A singleton MonoBehaviour that forwards asset downloads, catalog updates, asset and scene loads,
 * and releases to a serialized AddressableManager. Its only logic of its own is in
 * StartDownloadSize. There, the size callback doesn't call the caller back directly. It queues one
 * action, and Update runs at most one queued action per frame, so onDone or onDownloadSize runs
 * during a later Update. When clearCaching is ticked in the inspector, DoAwake clears Unity's
 * download cache.
 */
using System;
using System.Collections.Generic;
using Fenranor.Infrastructure.Addressable;
using Fenranor.Infrastructure.Singleton;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;

namespace Fenranor.AddressableBridge
{
    /// <summary>
    /// 如果因為Addressable下載需要使用到實體物件，請透過bridge去load & instantiate
    /// 這樣就可以避免有多個實體同時存在
    /// </summary>
    public class AddressableBridge : FNSingletonBehaviorBase<AddressableBridge>
    {
        [SerializeField] private AddressableManager addressableManager;
        [SerializeField] private bool clearCaching = false;

        /// <summary>
        /// Filled only by StartDownloadSize's callback. Each callback adds exactly one action, and
        /// Update takes one per frame, so two size requests finishing together are answered over
        /// two frames.
        /// </summary>
        private Queue<Action> _actions = new Queue<Action>();

        protected override void DoAwake()
        {
            if (clearCaching)
                Caching.ClearCache();
        }

        private void Update()
        {
            if (_actions.Count == 0)
                return;

            var action = _actions.Dequeue();
            action?.Invoke();
        }

        public void StartDownload(string[] assets, Action<float> progress, Action onCompleted)
        {
            addressableManager.LoadAsset(assets, progress, onCompleted);
        }

        public void StartDownloadSize(string[] assetsName, Action<long> onDownloadSize, Action onDone)
        {
            addressableManager.GetDownloadSize(assetsName,
                (size) =>
                {
                    // A size of zero or less means nothing needs downloading, so only onDone is
                    // queued. For example, a size of 0 gives onDone, and a size of 1024 gives
                    // onDownloadSize(1024).
                    if (size <= 0)
                    {
                        _actions.Enqueue(() => { onDone?.Invoke(); });
                        return;
                    }

                    _actions.Enqueue(() => { onDownloadSize?.Invoke(size); });
                }
            );
        }

        public void UpdateCatalogs(Action<bool> onResult) => addressableManager.UpdateCatalogs(onResult);

        public void SetCustomUrl(string platform, string domainName, string ignoreFileName)
        {
            addressableManager.SetCustomUrl(platform, domainName, ignoreFileName);
        }

        public void LoadAssetAsync<T>(string path, Action<T> onSuccess) =>
            addressableManager.LoadAssetAsync(path, onSuccess);

        public void LoadAssetAsync<T>(string prefixName, string key, Action<T> onSuccess)
        {
            // Plain string concatenation with no separator, so any separator the addresses need
            // has to be at the end of prefixName.
            var path = prefixName + key;
            LoadAssetAsync<T>(path, onSuccess);
        }

        public void LoadSceneAsync(string sceneName, LoadSceneMode sceneMode, Action<float> onLoadingProgress,
            Action<string> onCompleted)
        {
            addressableManager.LoadSceneAsync(sceneName, sceneMode, onLoadingProgress, onCompleted);
        }

        public void UnloadScene(string sceneName, Action<Scene> onCompleted)
        {
            addressableManager.UnloadSceneAsync(sceneName, onCompleted);
        }

        /// <summary>
        /// 因為由AddressableBridge產生的物件直接透過 Addressable.Release釋放會引發 addressible ReleasedMoreThanOnce的問題，
        /// 目前的作法為透過該方法把物件做一層傳遞，以免checking中報錯
        /// </summary>
        public void Release<TObject>(TObject obj)
        {
            Addressables.Release(obj);
        }
    }
}
