/*
 * Builds the on-disk locations of installed apps under the user's application-data folder, with
 * one folder per app id and executables in a macOS bundle layout.
 */
using System;
using System.IO;
using UnityEngine;

namespace Launcher.Scripts.Domain.Lobby.Launcher.Data
{
    public static class LaunchPodSetting
    {
        public static string GetPersistedCurrentAppIdPath(int appId)
        {
            return Path.Combine(GetAppPersistentPath(), $"{appId}");
        }

        public static bool IsAppExist(int appId, string appName, string exeName)
        {
            var folderPath = GetPersistedCurrentAppIdPath(appId);
            folderPath = Path.Combine(folderPath, appName);
            // Example: appId 7, appName game and exeName run give
            // <Apps>/7/game.app/Contents/MacOS/run, the same path GetAppExecuteFile builds.
            var appPath = Path.Combine($"{folderPath}.app", "Contents", "MacOS", exeName);
            Debug.LogFormat("檢查應用程式是否存在: {0}", appPath);
            return File.Exists(appPath);
        }

        public static string GetAppExecuteFile(int appId, string appFileName, string exeName)
        {
            var folderPath = Path.Combine(GetPersistedCurrentAppIdPath(appId), appFileName) + ".app";
            return Path.Combine(folderPath, "Contents", "MacOS", exeName);
        }

        public static string GetStoredFileName(int appId)
        {
            // Appends .zip to the id folder path, so app 7's archive is <Apps>/7.zip, beside its
            // folder and not inside it.
            return GetPersistedCurrentAppIdPath(appId) + GetExtensionName();
        }

        private static string GetExtensionName()
        {
            return ".zip";
        }

        private static string GetAppPersistentPath()
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "ZALRORA", "Fenranor", "Apps");
        }
    }
}
