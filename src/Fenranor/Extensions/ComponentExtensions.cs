/*
 * Returns the GameObject's existing component of type T, or adds and returns a new one when none
 * is found.
 */
using UnityEngine;

namespace Fenranor.Extensions
{
    public static class ComponentExtensions
    {
        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            var component = gameObject.GetComponent<T>();
            // Unity's overloaded null check also treats a destroyed component as absent.
            if (component == null)
            {
                component = gameObject.AddComponent<T>();
            }
            return component;
        }
    }
}
