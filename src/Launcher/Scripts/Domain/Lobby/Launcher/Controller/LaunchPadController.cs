/*
 * Binds the launch button view and banner to the pod selection. Pod state switches refresh the
 * button and banner only for the selected pod, and button clicks start or download the selected
 * pod.
 */
using Launcher.Scripts.Tools;
using Fenranor.Extensions;
using UnityEngine;
using Launcher.Scripts.Domain.Lobby.Launcher.View;
using Launcher.Scripts.Domain.Lobby.Pod.Controller;
using Launcher.Scripts.Domain.Lobby.Pod;
using Launcher.Scripts.Domain.Lobby.Pod.FSM;

namespace Launcher.Scripts.Domain.Lobby.Launcher.Controller
{
    public class LaunchPadController
    {
        private readonly PodHandler _podHandler;
        private readonly PodLaunchBtnStateHandler _view;
        private readonly PodBannerController _bannerController;

        public LaunchPadController(PodLaunchBtnStateHandler view, PodBannerController bannerController, PodHandler podHandler)
        {
            _view = view;
            _bannerController = bannerController;
            _podHandler = podHandler;
            // Plain assignment replaces any earlier OnSwitchPod or Click handler rather than
            // adding to it.
            _podHandler.OnSwitchPod = OnChangedPodState;
            
            view.Click = OnClick;
        }

        private void OnClick(EPodFSMState state)
        {
            // The state comes from the clicked button's serialized setting; every state other than
            // Play and Downloadable is ignored here.
            switch (state)
            {
                case EPodFSMState.Play:
                    _podHandler.CurrentSelected.Play();
                    break;
                case EPodFSMState.Downloadable:
                    _podHandler.CurrentSelected.Download();
                    break;
            }
        }

        /// <summary>
        /// Dereferences CurrentSelected, so call this only after a pod is selected.
        /// </summary>
        public void PrintInfo()
        {
            Debug.LogFormat("AppId: {0}", _podHandler.CurrentSelected.GetAppId());
            Debug.LogFormat("AppFileName: {0}", _podHandler.CurrentSelected.GetAppFileName());
        }

        private void OnChangedPodState(PodController target)
        {
            // State changes of unselected pods leave the button and banner untouched.
            if (target != _podHandler.CurrentSelected) return;

            RefreshViewState();
            _bannerController.ChangeBanner(target.GetBannerPath());
        }

        private void RefreshViewState()
        {
            if (_podHandler.CurrentSelected == null) return;

            var state = _podHandler.CurrentSelected.GetCurrentStateName();
            _view.Changed(state);
        }

        /// <summary>
        /// Sets the button directly without reading the selected pod's state.
        /// </summary>
        public void ChangedDisplayView(EPodFSMState state)
        {
            _view.Changed(state);
        }
        
        public PodHandler GetPodHandler()
        {
            return _podHandler;
        }
    }
}
