/*
 * Keeps one component of type T alive across scene loads: the first object to Awake becomes
 * Instance, is marked DontDestroyOnLoad and runs DoAwake, and any later copy destroys its whole
 * GameObject at once. On destroy only the current instance runs DoDestroy and clears Instance, so
 * destroying a duplicate leaves the existing one in place.
 */
using UnityEngine;

namespace Fenranor.Infrastructure.Singleton
{
    //這支單例基底繼承MonoBehaviour，指定使用情境為【場景中的物件】
    public abstract class FNSingletonBehaviorBase<T> : MonoBehaviour, IFNSingleton where T : MonoBehaviour
    {
        //單例執行實例
        public static T Instance { get; protected set; }

        //鎖定使用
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
                }
                else
                {
                    // Destroys the whole GameObject, not just this component, and the duplicate
                    // never runs DoAwake.
                    DestroyImmediate(gameObject);
                }
            }
        }

        private void OnDestroy()
        {
            if (Instance != this) return;
            DoDestroy();
            Instance = null;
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
