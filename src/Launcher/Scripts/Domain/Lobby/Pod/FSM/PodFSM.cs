using Fenranor.Infrastructure.Utils;
using Launcher.Scripts.Domain.Lobby.Launcher.Controller;
using Launcher.Scripts.Domain.Lobby.Launcher.Controller.Entity;
using Launcher.Scripts.Domain.Lobby.Launcher.View;
using Launcher.Scripts.Domain.Lobby.Pod.Controller;
using Launcher.Scripts.Domain.Lobby.Pod.FSM.State;
using Launcher.Scripts.Domain.Lobby.Saving;
using UnityEngine.Events;

namespace Launcher.Scripts.Domain.Lobby.Pod.FSM
{
    /// <summary>
    /// One state machine per pod. The pod's collaborators are shared across states through the
    /// constructor.
    /// </summary>
    public class PodFSM : Fenranor.Infrastructure.FSM.FSM<EPodFSMState, PodFSM>
    {
        public UnityAction<PodController, EPodFSMState> OnChangedDisplayView;
        public UnityAction OnDeleted;
        public UnityAction<PodController, string> OnProcessStartFailed;

        private readonly View.Pod _pod;
        private readonly LaunchPadController _launchPadController;
        private readonly PodLaunchBtnStateHandler _podLaunchBtnStateHandler;
        private readonly PodController _podController;
        private readonly MainThreadDispatcher _mainThreadDispatcher;
        private readonly ProcessHandler _processHandler;
        private readonly PodStorageDataset _podStorageDataset;

        public PodFSM(View.Pod pod, LaunchPadController launchPadController,
            PodLaunchBtnStateHandler podLaunchBtnStateHandler, PodController podController,
            MainThreadDispatcher mainThreadDispatcher, ProcessHandler processHandler,
            PodStorageDataset podStorageDataset)
        {
            _pod = pod;
            _launchPadController = launchPadController;
            _podLaunchBtnStateHandler = podLaunchBtnStateHandler;
            _podController = podController;
            _mainThreadDispatcher = mainThreadDispatcher;
            _processHandler = processHandler;
            _podStorageDataset = podStorageDataset;
        }

        protected override void InitState()
        {
            Add(EPodFSMState.Play, new PodExecuteState(_pod, _mainThreadDispatcher, _podController, _processHandler));
            Add(EPodFSMState.Stop, new PodStopState(_podController, _processHandler));
            Add(EPodFSMState.WaitingToExecute, new PodWaitingToExecuteState());
            Add(EPodFSMState.Downloadable, new PodDownloadableState());
            Add(EPodFSMState.Downloading,
                new PodDownloadingState(_pod, _podController, _podLaunchBtnStateHandler, _podStorageDataset));
            Add(EPodFSMState.Delete, new PodDeleteState(_podController, _podStorageDataset));
        }

        /// <summary>
        /// The launch button is shared by all pods, so only the selected pod updates it. The event
        /// still fires for every pod.
        /// </summary>
        public void ChangedDisplayView(EPodFSMState state)
        {
            if (_launchPadController.GetPodHandler().CurrentSelected == _podController)
            {
                _launchPadController.ChangedDisplayView(state);
            }

            OnChangedDisplayView?.Invoke(_podController, state);
        }
    }
}
