/*
 * Singleton that loads scenes through an AddressableBridge one at a time. Load queues a load and
 * starts it when none is running. The completion callback raises events, hands over any blackboard
 * stored for that scene, clears the running flag and starts the next queued load. Init must be
 * called before Load or Unload, which otherwise throw LoadingSceneException. Unload is not queued
 * and goes straight to the bridge.
 */
using Fenranor.AddressableBridge;
using Fenranor.Infrastructure.Exceptions;
using Fenranor.Infrastructure.Singleton;
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Fenranor.Infrastructure.SceneManagement
{
    public class LoadingSceneManager : FNSingletonBehaviorBase<LoadingSceneManager>
    {
        private AddressableBridge.AddressableBridge _addressableBridge;
        /// <summary>
        /// Per-scene data, delivered once through LoadSceneCompletedHasBlackboardAction and then
        /// removed.
        /// </summary>
        private Dictionary<string, Dictionary<string, object>> _blackboards;
        private Queue<Action> _queue;
        private bool _running;

        public event UnityAction<string> LoadSceneCompletedAction;
        public event UnityAction<string, Dictionary<string, object>> LoadSceneCompletedHasBlackboardAction;
        public event UnityAction<float> LoadingProgressAction;
        public event UnityAction<string> UnloadSceneAction;

        public void Init(AddressableBridge.AddressableBridge addressableBridge)
        {
            _addressableBridge = addressableBridge;
            _blackboards = new Dictionary<string, Dictionary<string, object>>();
            _queue = new Queue<Action>();
        }

        public void Load(string sceneName, LoadSceneMode loadSceneMode)
        {
            Validate();

            // A full garbage collection runs on every Load call, before the load is queued.
            GC.Collect();

            _queue.Enqueue(() =>
            {
                _addressableBridge.LoadSceneAsync(sceneName, loadSceneMode, OnLoadingProgress, OnLoadCompleted);
            });

            if (!_running) Next();
        }

        public void Unload(string sceneName)
        {
            Validate();

            _addressableBridge.UnloadScene(sceneName, OnUnloadCompleted);
        }

        private void OnLoadingProgress(float percent)
        {
            LoadingProgressAction?.Invoke(percent);
        }

        private void OnLoadCompleted(string sceneName)
        {
            LoadSceneCompletedAction?.Invoke(sceneName);

            // 有留任何黑板的訓息
            if (_blackboards.ContainsKey(sceneName))
            {
                // Raised after LoadSceneCompletedAction, and the entry is then removed so it is
                // delivered only once.
                LoadSceneCompletedHasBlackboardAction?.Invoke(sceneName, _blackboards[sceneName]);
                _blackboards.Remove(sceneName);
            }

            _running = false;

            Next();
        }

        private void OnUnloadCompleted(Scene e)
        {
            UnloadSceneAction?.Invoke(e.name);
        }

        private void Validate()
        {
            if (_addressableBridge == null)
            {
                throw new LoadingSceneException("AddressableBridge 是空值，確保 Init 必須要優先執行");
            }
        }

        private void Next()
        {
            if (_queue.Count == 0) return;
            // The queued action only starts the asynchronous load. The flag is set after the
            // action returns and stays set until OnLoadCompleted.
            _queue.Dequeue()?.Invoke();
            _running = true;
        }
    }
}
