/*
 * On start, wires the settings button to load the settings scene on top of the lobby. On quit, it
 * disposes Process objects obtained from the system process lists.
 */
using System.Diagnostics;
using Launcher.Scripts.Domain.Share;
using Launcher.Scripts.Saving;
using Fenranor.Infrastructure.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Application = UnityEngine.Application;

namespace Launcher.Scripts.Domain.Lobby
{
    public class LobbyMain : MonoBehaviour
    {
        [SerializeField] private Button btnSetting;

        private void Start()
        {
            btnSetting.onClick.AddListener(() =>
            {
                // Additive mode keeps the lobby loaded underneath, so SettingMain only has to
                // unload SettingScene to return.
                LoadingSceneManager.Instance.Load(CustomScene.SettingScene, LoadSceneMode.Additive);
            });
        }

        private void OnApplicationQuit()
        {
            // Process.Dispose releases the handle held by each Process object and does not end the
            // process itself.
            foreach (Process process in Process.GetProcessesByName("Unity"))
            {
                process.Dispose();
            }
            
            foreach (Process process in Process.GetProcesses())
            {
                process?.Dispose();
            }
        }
    }
}
