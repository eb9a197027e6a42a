using System.Collections.Generic;
using System.Linq;
using Fenranor.Infrastructure.Utils;
using Launcher.Scripts.Config;
using Launcher.Scripts.DialogSystem;
using Launcher.Scripts.Domain.Lobby.Launcher.Controller;
using Launcher.Scripts.Domain.Lobby.Launcher.Controller.Entity;
using Launcher.Scripts.Domain.Lobby.Launcher.View;
using Launcher.Scripts.Domain.Lobby.Pod.Controller;
using Launcher.Scripts.Domain.Lobby.Saving;
using UnityEngine;
using UnityEngine.Events;

namespace Launcher.Scripts.Domain.Lobby.Pod
{
    /// <summary>
    /// Creates one pod per configured app, tracks the selection, and ticks every pod's state
    /// machine each frame.
    /// </summary>
    public class PodHandler : MonoBehaviour
    {
        public UnityAction<PodController> OnSwitchPod;

        [SerializeField] private View.Pod podTemplate;
        [SerializeField] private Transform podParent;

        private readonly List<PodController> _controllers = new List<PodController>();
        private GameConfigManager _gameConfigManager;

        public PodController CurrentSelected { get; private set; }

        public void DoAwake()
        {
        }

        public void DoStart(GameConfigManager gameConfigManager, ProcessHandler processHandler,
            LaunchPadController launchPadController, PodLaunchBtnStateHandler podLaunchBtnStateHandler)
        {
            _gameConfigManager = gameConfigManager;
            var podStorageDataset = new PodStorageDataset();

            // Higher orderId values come first in the pod list.
            foreach (var app in gameConfigManager.GetAppsConfig().OrderByDescending(e => e.orderId))
            {
                var pod = Instantiate(podTemplate, podParent);
                PodFactory.Update(pod, app);

                var controller = new PodController(podLaunchBtnStateHandler, launchPadController,
                    MainThreadDispatcher.Instance, pod, processHandler, podStorageDataset.Get(app.id), podStorageDataset);
                controller.Click = SelectPod;
                controller.RightClick = OnRightClick;
                controller.OnDeleted = () => OnDeleted(controller);
                controller.OnStartFailed = OnStartFailed;
                controller.Init();
                controller.UpdateDefaultState();
                _controllers.Add(controller);
            }

            // Later successful version checks refresh every pod with the new config.
            gameConfigManager.onVersionCheckSuccessful += OnVersionCheckSuccessful;
        }

        public void SetDefaultPod()
        {
            var defaultAppId = _gameConfigManager.GetDefaultAppId();
            // Falls back to the first pod when the default id has no matching pod; this throws if
            // there are no pods.
            SelectPod(_controllers.Find(e => e.GetAppId() == defaultAppId) ?? _controllers[0]);
        }

        private void Update()
        {
            foreach (var controller in _controllers)
            {
                controller.DoUpdate();
            }
        }

        private void SelectPod(PodController controller)
        {
            CurrentSelected = controller;
            OnSwitchPod?.Invoke(controller);
        }

        /// <summary>
        /// Re-sends the current selection, not the deleted pod, so the button refreshes only when
        /// the deleted pod is the one selected.
        /// </summary>
        private void OnDeleted(PodController controller)
        {
            controller.UpdateDefaultState();
            OnSwitchPod?.Invoke(CurrentSelected);
        }

        private void OnStartFailed(PodController controller, string reason)
        {
            DialogManager.Instance.DoConfirmMessage(reason, null);
        }

        /// <summary>
        /// Deletion only runs after the user confirms in the dialog.
        /// </summary>
        private void OnRightClick(PodController controller)
        {
            var gameName = _gameConfigManager.GetAppConfig(controller.GetAppId()).gameName;
            DialogManager.Instance.DoConfirmMessage($"確定要刪除「{gameName}」嗎？", controller.Delete);
        }

        private void OnVersionCheckSuccessful()
        {
            foreach (var controller in _controllers)
            {
                controller.UpdatePodInfo(_gameConfigManager.GetAppConfig(controller.GetAppId()));
                // Pods whose machine is busy keep their state, so an active download or launch is
                // not overwritten. They still receive the new config.
                if (!controller.IsFsmBusy)
                {
                    controller.UpdateDefaultState();
                }
            }

            OnSwitchPod?.Invoke(CurrentSelected);
        }
    }
}
