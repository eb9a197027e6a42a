/*
 * Launcher-wide constants: the fixed platform name StandaloneOSX and a far off-screen HidePosition
 * vector.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Launcher.Utils
{
    public static class Constants
    { 
        public static string PlatformName()
        {
            return "StandaloneOSX";
        }

        public static Vector3 HidePosition = new Vector3(10000, 10000, 1);
    }
}
