/*
 * Lazily creates one shared instance of T on the first GetInstance call, with creation under a
 * lock so concurrent first calls build only one. Each closed generic type has its own Instance,
 * and DoClear is an overridable hook with no base behavior.
 */
namespace Fenranor.Infrastructure.Singleton
{
    public abstract class FNSingleton<T> : IFNSingleton where T : new()
    {
        protected static T Instance { get; set; }

        private static readonly object LockObject = new object();

        public static T GetInstance()
        {
            lock (LockObject)
            {
                if (Instance == null)
                {
                    Instance = new T();
                }
            }

            return Instance;
        }

        public virtual void DoClear()
        {
        }
    }
}
