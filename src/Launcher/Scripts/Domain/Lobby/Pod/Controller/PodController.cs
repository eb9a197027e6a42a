using DG.Tweening;
using Launcher.Scripts.Domain.Intro.Model;
using Launcher.Scripts.Domain.Lobby.Launcher.Controller;
using Launcher.Scripts.Domain.Lobby.Launcher.Controller.Entity;
using Launcher.Scripts.Domain.Lobby.Launcher.Data;
using Launcher.Scripts.Domain.Lobby.Launcher.View;
using Launcher.Scripts.Domain.Lobby.Pod.FSM;
using Launcher.Scripts.Domain.Lobby.Saving;
using Fenranor.Infrastructure.Utils;
using UnityEngine;
using UnityEngine.Events;

namespace Launcher.Scripts.Domain.Lobby.Pod.Controller
{
    /// <summary>
    /// Per-app logic for one pod. It owns the pod's state machine and passes the machine's events
    /// and the view's clicks on to outside handlers.
    /// </summary>
    public class PodController
    {
        #region Events

        public UnityAction OnDeleted;
        public UnityAction<PodController, string> OnStartFailed;
        public UnityAction<PodController, EPodFSMState> OnChangeDisplayState;
        public UnityAction<PodController> RightClick;
        public UnityAction<PodController> Click;

        #endregion

        private readonly View.Pod _podView;
        private readonly string _appPath;
        private readonly PodFSM _fsm;
        private readonly PodLaunchBtnStateHandler _podLaunchBtnStateHandler;
        private readonly PodInfo _podInfo;
        private readonly ProcessHandler _processHandler;
        public bool Running { get; set; }

        public bool IsFsmBusy => _fsm.Running;

        public PodController(
            PodLaunchBtnStateHandler podLaunchBtnStateHandler,
            LaunchPadController launchPadController,
            MainThreadDispatcher mainThreadDispatcher,
            View.Pod podView,
            ProcessHandler processHandler,
            PodInfo storagePodInfo,
            PodStorageDataset podStorageDataset
        )
        {
            _podLaunchBtnStateHandler = podLaunchBtnStateHandler;
            _podView = podView;
            _processHandler = processHandler;
            _podInfo = storagePodInfo;
            _fsm = new PodFSM(_podView, launchPadController, podLaunchBtnStateHandler, this, mainThreadDispatcher, processHandler, podStorageDataset);
            _fsm.Init(_fsm);
            // The lambdas read the event fields when they fire, so handlers assigned after
            // construction, as PodHandler does, are still called.
            _fsm.OnChangedDisplayView = (controller, state) => { OnChangeDisplayState?.Invoke(controller, state); };
            _fsm.OnDeleted = () => { OnDeleted?.Invoke(); };

            _fsm.OnProcessStartFailed = (controller, reason) =>
            {
                OnStartFailed?.Invoke(controller, reason);
            };
        }

        /// <summary>
        /// Kept separate from the constructor so click handlers are only hooked once the owner has
        /// set Click and RightClick.
        /// </summary>
        public void Init()
        {
            _podView.Click = OnClick;
            _podView.RightClick = OnRightClick;
        }

        public void DoUpdate()
        {
            _fsm?.DoUpdate(Time.deltaTime);
        }

        public bool IsRunning()
        {
            return _processHandler.Contains(_podView.AppId);
        }

        /// <summary>
        /// Unlike ForceReleaseProcess, this leaves the process-handler entry and Running as they
        /// are.
        /// </summary>
        public void Kill()
        {
            if (!_processHandler.Contains(_podView.AppId))
            {
                return;
            }

            var pod = _processHandler.Get(_podView.AppId);
            pod.Kill();
        }

        public void Play()
        {
            _fsm.Append(EPodFSMState.Play);
        }

        /// <summary>
        /// Queues the two states in order: the button first shows Downloadable, then the download
        /// starts.
        /// </summary>
        public void Download()
        {
            _fsm.Append(EPodFSMState.Downloadable);
            _fsm.Append(EPodFSMState.Downloading);
        }

        public void Delete()
        {
            _fsm.Append(EPodFSMState.Delete);
        }

        /// <summary>
        /// Order matters. The process is released before its folder is deleted, queued states are
        /// dropped, Delete is entered at once, and a fresh download is queued after it.
        /// </summary>
        public void Repair()
        {
            ForceReleaseProcess();
            _fsm.Clear();
            _fsm.ChangeState(EPodFSMState.Delete);
            _fsm.Append(EPodFSMState.Downloadable);
            _fsm.Append(EPodFSMState.Downloading);
        }

        public int GetAppId()
        {
            return _podView.AppId;
        }

        public string GetAppFileName()
        {
            return _podView.AppName;
        }

        public string GetExeName()
        {
            return _podView.ExeName;
        }

        public string GetDownloadFileUrl()
        {
            return _podView.DownloadUrl;
        }

        public EPodFSMState GetCurrentStateName()
        {
            return _fsm.CurrentStateName;
        }

        /// <summary>
        /// Mutates the stored PodInfo in place. After this, HasNewVersion is false until the view's
        /// version changes again.
        /// </summary>
        public PodInfo UpdateStoragePodInfo()
        {
            _podInfo.version = _podView.Version;
            return _podInfo;
        }

        public string GetBannerPath()
        {
            return _podView.BannerPath;
        }

        public void UpdatePodInfo(AppConfig appConfig)
        {
            PodFactory.Update(_podView, appConfig);
        }

        /// <summary>
        /// Any string difference counts as new, not only a higher version.
        /// </summary>
        private bool HasNewVersion()
        {
            return !_podView.Version.Equals(_podInfo.version);
        }

        private void OnClick()
        {
            Click?.Invoke(this);
        }

        private void OnRightClick()
        {
            RightClick?.Invoke(this);
        }


        /// <summary>
        /// Sets CurrentStateName directly without entering the state, so no Enter runs. It only
        /// mirrors what is on disk into the button and the machine.
        /// </summary>
        public void UpdateDefaultState()
        {
            var defaultState = GetState();
            Debug.LogFormat("UpdateDefaultState {0}", defaultState);
            _podLaunchBtnStateHandler.Changed(defaultState);
            _fsm.CurrentStateName = defaultState;
        }

        /// <summary>
        /// Assumes a centred pivot. For example, a pod 200 high at y=50 gives an anchor at y=150.
        /// </summary>
        public Vector3 GetTopAnchorPosition()
        {
            var rect = _podView.GetComponent<RectTransform>();
            var position = _podView.transform.position;
            position.y += rect.rect.height / 2;
            return position;
        }

        private void ForceReleaseProcess()
        {
            if (_processHandler.Contains(_podView.AppId))
            {
                _processHandler.Get(_podView.AppId).Kill();
                _processHandler.Remove(_podView.AppId);
            }

            Running = false;
        }

        /// <summary>
        /// A missing executable means Downloadable. An installed app whose version differs means
        /// Update. Otherwise the state is Stop.
        /// </summary>
        private EPodFSMState GetState()
        {
            if (!LaunchPodSetting.IsAppExist(_podView.AppId, _podView.AppName, _podView.ExeName))
            {
                return EPodFSMState.Downloadable;
            }

            return HasNewVersion() ? EPodFSMState.Update : EPodFSMState.Stop;
        }
    }
}
