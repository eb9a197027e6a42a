/*
 * Hides its own Canvas at Start, then returns child components looked up by path: the original, or
 * an instantiated copy.
 */
using UnityEngine;

namespace Launcher.Scripts.Component
{
    [RequireComponent(typeof(Canvas))]
    public class RepositoryHider : MonoBehaviour
    {
        private void Start()
        {
            GetComponent<Canvas>().enabled = false;
        }

        public T Get<T>(string path, bool instance)
        {
            var t = gameObject.transform.Find(path);
            if (instance)
                return Instantiate(t).GetComponent<T>();
            return t.GetComponent<T>();
        }
    }
}
