using System.IO;
using Launcher.Scripts.Domain.Lobby.Launcher.Data;
using Launcher.Scripts.Domain.Lobby.Pod.Controller;
using Launcher.Scripts.Domain.Lobby.Pod.FSM.State.Base;
using Launcher.Scripts.Domain.Lobby.Saving;
using UnityEngine;

namespace Launcher.Scripts.Domain.Lobby.Pod.FSM.State
{
    /// <summary>
    /// Deletes the whole app folder recursively and forgets the stored version. The dataset entry
    /// is removed even when the folder is already missing.
    /// </summary>
    public class PodDeleteState : PodState
    {
        private readonly PodController _podController;
        private readonly PodStorageDataset _podStorageDataset;

        public PodDeleteState(PodController podController, PodStorageDataset podStorageDataset)
        {
            _podController = podController;
            _podStorageDataset = podStorageDataset;
        }

        protected override void Enter()
        {
            var appId = _podController.GetAppId();
            var appFolder = LaunchPodSetting.GetPersistedCurrentAppIdPath(appId);
            if (Directory.Exists(appFolder))
            {
                Directory.Delete(appFolder, true);
                Debug.LogFormat("Delete folder: {0}", appFolder);
            }

            _podStorageDataset.Remove(appId);
            // Raised after the files and dataset entry are gone, so handlers see the app as not
            // installed.
            Target.OnDeleted?.Invoke();
        }
    }
}
