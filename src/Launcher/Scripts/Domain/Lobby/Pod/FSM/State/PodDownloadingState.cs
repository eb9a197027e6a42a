using Launcher.Scripts.Domain.Lobby.Launcher.Data;
using Launcher.Scripts.Domain.Lobby.Launcher.View;
using Launcher.Scripts.Domain.Lobby.Pod.Controller;
using Launcher.Scripts.Domain.Lobby.Pod.FSM.State.Base;
using Launcher.Scripts.Domain.Lobby.Saving;
using Launcher.Scripts.Tools;
using UnityEngine;

namespace Launcher.Scripts.Domain.Lobby.Pod.FSM.State
{
    /// <summary>
    /// Downloads the app zip, extracts it, records the installed version, then moves to Stop. On
    /// error it goes back to Downloadable.
    /// </summary>
    public class PodDownloadingState : PodState
    {
        private readonly MonoBehaviour _mono;
        private readonly PodController _podController;
        private readonly PodLaunchBtnStateHandler _podLaunchBtnStateHandler;
        private readonly PodStorageDataset _podStorageDataset;

        public PodDownloadingState(MonoBehaviour mono, PodController podController,
            PodLaunchBtnStateHandler podLaunchBtnStateHandler, PodStorageDataset podStorageDataset)
        {
            _mono = mono;
            _podController = podController;
            _podLaunchBtnStateHandler = podLaunchBtnStateHandler;
            _podStorageDataset = podStorageDataset;
        }

        protected override void Enter()
        {
            Target.ChangedDisplayView(EPodFSMState.Downloading);

            var appId = _podController.GetAppId();
            var zipFile = LaunchPodSetting.GetStoredFileName(appId);
            var appFolder = LaunchPodSetting.GetPersistedCurrentAppIdPath(appId);
            // A new downloader is created on every Enter, so handlers from an earlier attempt
            // never stack up.
            var downloader = new PodDownloader(_podController.GetDownloadFileUrl(), zipFile);

            downloader.OnProgress += _podLaunchBtnStateHandler.SetDownloadingProgress;
            downloader.OnDownloaded += () => downloader.ExtractZipFile(zipFile, appFolder);
            // The version is saved only after extraction succeeds, so a broken install is not
            // recorded as current.
            downloader.OnExtractionDone += () =>
            {
                PodCommandUtils.GrantAccessControl(appFolder);
                downloader.Delete(zipFile);
                _podStorageDataset.Save(_podController.UpdateStoragePodInfo());
                Target.ChangeState(EPodFSMState.Stop);
            };
            downloader.OnError += _ => Target.ChangeState(EPodFSMState.Downloadable);
            downloader.Download(_mono);
        }

        /// <summary>
        /// Never finishes on its own. It leaves only through the ChangeState calls in the
        /// downloader callbacks.
        /// </summary>
        protected override bool IsFinished()
        {
            return false;
        }
    }
}
