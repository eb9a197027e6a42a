/*
 * Stores JSON strings in PlayerPrefs by key and reads them back into a typed object with
 * JsonUtility.
 */
using UnityEngine;

namespace Launcher.Scripts.Saving
{
    /// <summary>
    /// PlayerPrefs 只能存路徑，exe 路徑不怕被讀取，要做一定程度防呆就可以用此輔助方式讀取
    /// </summary>
    public static class SaveManager
    {
        public static void Set(string key, string jsonStr)
        {
            PlayerPrefs.SetString(key, jsonStr);
        }

        public static bool TryGet<T>(string key, out T data)
        {
            var jsonStr = PlayerPrefs.GetString(key);
            // A missing key reads back as an empty string, so an absent value and a stored empty
            // string both return false, with data left at default.
            if (string.IsNullOrEmpty(jsonStr))
            {
                data = default;
                return false;
            }

            data = JsonUtility.FromJson<T>(jsonStr);
            return true;
        }
    }
}
