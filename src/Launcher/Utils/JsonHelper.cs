/*
 * JsonUtility doesn't accept a top-level JSON array, so these helpers wrap arrays in an object
 * with a single Items field when reading and writing.
 */
using System;
using UnityEngine;

namespace Launcher.Utils
{
    public static class JsonHelper
    {
        [Serializable]
        private class Wrapper<T>
        {
            /// <summary>
            /// The field name is the JSON key, so input to FromJson has to look like
            /// {"Items":[...]}.
            /// </summary>
            public T[] Items;
        }

        public static T[] FromJson<T>(string json)
        {
            var wrapper = JsonUtility.FromJson<Wrapper<T>>(json);
            return wrapper.Items;
        }

        public static string ToJson<T>(T[] array)
        {
            Wrapper<T> wrapper = new Wrapper<T>();
            wrapper.Items = array;
            return JsonUtility.ToJson(wrapper);
        }

        /// <summary>
        /// prettyPrint true adds indentation and line breaks. The false case produces the same
        /// output as the shorter overload.
        /// </summary>
        public static string ToJson<T>(T[] array, bool prettyPrint)
        {
            Wrapper<T> wrapper = new Wrapper<T>();
            wrapper.Items = array;
            return JsonUtility.ToJson(wrapper, prettyPrint);
        }
    }
}
