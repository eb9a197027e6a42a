/*
 * Base class for MonoBehaviour singletons. The first instance to run Awake becomes Instance, is
 * kept across scene loads and runs DoAwake. Any later instance destroys its own GameObject at
 * once. OnDestroy resets Instance and runs DoDestroy only for the registered object.
 */
using UnityEngine;

namespace Launcher.Scripts.Singleton
{
    public abstract class FNSingletonBehaviorBase<T> : MonoBehaviour, IFNSingleton where T : MonoBehaviour
    {
        public static T Instance { get; protected set; }
        private static readonly object LockObject = new object();

        private void Awake()
        {
            lock (LockObject)
            {
                if (Instance == null)
                {
                    Instance = this as T;
                    DontDestroyOnLoad(gameObject);
                    DoAwake();

                    return;
                }

                // Destroying a duplicate runs its OnDestroy, but there Instance != this, so the
                // existing singleton stays registered.
                DestroyImmediate(gameObject);
            }
        }

        private void OnDestroy()
        {
            if (Instance != this)
                return;

            DoDestroy();
            Instance = default(T);
        }

        protected virtual void DoAwake()
        {
        }

        public virtual void DoClear()
        {
        }

        protected virtual void DoDestroy()
        {
        }
    }
}
