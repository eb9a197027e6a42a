/*
 * Lets code on any thread queue actions to run on Unity's main thread: Enqueue pushes onto a
 * ConcurrentQueue and Update drains the whole queue each frame, invoking actions in arrival order.
 * Instance creates a persistent GameObject carrying the component on first access, so that first
 * access has to happen on the main thread. Awake keeps only the first instance and destroys the
 * GameObject of any other.
 */
using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace Fenranor.Infrastructure.Utils
{
    public class MainThreadDispatcher : MonoBehaviour
    {
        #region Field

        private static MainThreadDispatcher _instance;
        private readonly ConcurrentQueue<Action> _actions = new ConcurrentQueue<Action>();

        #endregion

        #region Property

        public static MainThreadDispatcher Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject(nameof(MainThreadDispatcher));
                    _instance = go.AddComponent<MainThreadDispatcher>();
                }

                return _instance;
            }
        }

        #endregion

        #region Method

        private void Awake()
        {
            if (_instance != null && _instance != this)
            {
                Destroy(gameObject);
            }
            else
            {
                _instance = this;
                DontDestroyOnLoad(gameObject);
            }
        }

        public void Enqueue(Action action)
        {
            _actions.Enqueue(action);
        }

        private void Update()
        {
            // Actions enqueued while draining also run this frame, since the loop continues until
            // the queue is empty.
            while (_actions.TryDequeue(out var action))
            {
                // A null action is skipped; an exception from an action ends this frame's drain
                // and leaves the rest queued for the next frame.
                action?.Invoke();
            }
        }

        #endregion
    }
}
