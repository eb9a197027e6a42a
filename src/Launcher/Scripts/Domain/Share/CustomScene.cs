/*
 * Holds the scene names passed to LoadingSceneManager as shared static strings.
 */
using Fenranor.AddressableBridge;
using UnityEngine;

namespace Launcher.Scripts.Domain.Share
{
    public class CustomScene
    {
        public static string PreloadScene = "PreloadScene";
        public static string IntroScene = "IntroScene";
        public static string LobbyScene = "LobbyScene";
        public static string SettingScene = "SettingScene";
    }
}
