/*
 * Stores display settings in PlayerPrefs. Keys are built from nameof, so Resolution is stored
 * under "Launcher.Scripts.Saving.Resolution". The resolution is saved as "WxH" text and full
 * screen as the integer 1 or 0.
 */
using UnityEngine;

namespace Launcher.Scripts.Saving
{
    public static class UserSaving
    {
        private static string Resolution = $"{nameof(Launcher)}.{nameof(Scripts)}.{nameof(Saving)}.{nameof(Resolution)}";
        private static string FullScreen = $"{nameof(Launcher)}.{nameof(Scripts)}.{nameof(Saving)}.{nameof(FullScreen)}";

        public static bool HasResolution() => PlayerPrefs.HasKey(Resolution);

        public static void SetResolution(Vector2Int resolution) =>
            PlayerPrefs.SetString(Resolution, $"{resolution.x}x{resolution.y}");

        /// <summary>
        /// Expects the "WxH" form written by SetResolution. GameResolutionController calls
        /// HasResolution before calling this.
        /// </summary>
        public static Vector2Int GetResolution()
        {
            string[] resolutionValue = PlayerPrefs.GetString(Resolution).Split('x');
            return new Vector2Int(int.Parse(resolutionValue[0]), int.Parse(resolutionValue[1]));
        }

        public static bool HasFullScreen() => PlayerPrefs.HasKey(FullScreen);

        public static void SetFullScreen(bool fullScreen) => PlayerPrefs.SetInt(FullScreen, fullScreen ? 1 : 0);

        /// <summary>
        /// Returns false when the key has never been written, so full screen defaults to off.
        /// </summary>
        public static bool GetFullScreen() => HasFullScreen() && PlayerPrefs.GetInt(FullScreen) == 1;
    }
}
