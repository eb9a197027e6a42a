/*
 * Declares an empty Downloader class in the launcher's scripts namespace.
 */
using Launcher.Utils;
using Launcher.Scripts.Tools;
using UnityEngine;
using UnityEngine.Networking;

namespace Launcher.Scripts
{
    public class Downloader
    {
    }
}
