/*
 * Finds a child under content by transform path and returns either the found object or an
 * instantiated copy of it. Awake turns off the Canvas in the overlay mode, so the template content
 * is not drawn. When the path matches nothing, both Clone overloads log the path and throw
 * ArgumentException.
 */
using UnityEngine;

namespace Launcher.Scripts.Component
{
    public class Repository : MonoBehaviour
    {
        [SerializeField] private EType eType;

        [SerializeField] private GameObject content;

        public enum EType
        {
            WorldSpace,
            ScreenSpaceOverlay
        }

        private void Awake()
        {
            if (eType == EType.ScreenSpaceOverlay)
            {
                GetComponent<Canvas>().enabled = false;
            }
        }

        public T Clone<T>(string path, bool instance)
        {
            var target = content.transform.Find(path);
            if (target == null)
            {
                Debug.LogError("找不到實體 " + path);
                throw new System.ArgumentException("找不到實體");
            }

            if (instance)
            {
                // The copy is made from the whole GameObject; GetComponent<T> returns null if the
                // copy lacks a T.
                return Instantiate(target.gameObject).GetComponent<T>();
            }

            return target.GetComponent<T>();
        }

        public Transform Clone(string path, bool instance)
        {
            var target = content.transform.Find(path);
            if (target == null)
            {
                Debug.LogError("找不到實體 " + path);
                throw new System.ArgumentException("找不到實體");
            }

            if (instance)
            {
                // Instantiating the Transform copies its whole GameObject and returns the copy's
                // Transform.
                return Instantiate(target);
            }

            return target;
        }
    }
}
