/*
 * Lobby panel that assembles the launch pad. On start it creates a process tracker and a
 * LaunchPadController around the button view, a banner controller and the pod handler, and hands
 * them to the pod handler. It then wires the button clicks, selects the default pod and logs its
 * info. Unity's Awake and Start forward to DoAwake and DoStart.
 */
using Launcher.Scripts.Domain.Lobby.Launcher.Controller;
using Launcher.Scripts.Domain.Lobby.Launcher.View;
using Launcher.Scripts.Domain.Lobby.Pod;
using Launcher.Scripts.Domain.Lobby.Pod.Controller;
using Launcher.Scripts.Domain.Lobby.Pod.View;
using Launcher.Scripts.Config;
using Fenranor.CUI.Views;
using Launcher.Scripts.Domain.Lobby.Launcher.Controller.Entity;
using UnityEngine;

namespace Launcher.Scripts.Domain.Lobby.Launcher
{
    public class LaunchPadHandler : UIPanel
    {
        [Tooltip("管理按鈕狀態")]
        [SerializeField]
        private PodLaunchBtnStateHandler podLaunchBtnStateHandler;

        [SerializeField]
        private PodHandler podHandler;

        [Tooltip("選取 pod 時會有對應的 banner")]
        [SerializeField]
        private PodBannerView bannerView;

        [SerializeField]
        private Component.Repository repository;

        public override void DoAwake()
        {
            Debug.LogFormat("LaunchPadHandler:DoAwake");
            base.DoAwake();
            podHandler.DoAwake();
        }

        public override void DoStart()
        {
            base.DoStart();
            var processHandler = new ProcessHandler();
            
            Debug.LogFormat("LaunchPadHandler:DoStart::01");
            // Built before podHandler.DoStart because that call takes this controller.
            var launchPadController = new LaunchPadController(podLaunchBtnStateHandler, new PodBannerController(bannerView, repository), podHandler);
            Debug.LogFormat("LaunchPadHandler:DoStart::02");
            Debug.LogFormat("GameConfigManager: instance is null = {0}",
                GameConfigManager.Instance == null);
            podHandler.DoStart(GameConfigManager.Instance, processHandler, launchPadController, podLaunchBtnStateHandler);
            Debug.LogFormat("LaunchPadHandler:DoStart::03");
            // Relies on the button handler's own Awake having filled its state table.
            podLaunchBtnStateHandler.DoStart();
            Debug.LogFormat("LaunchPadHandler:DoStart::04");
            // Runs after the controller and buttons are wired; PrintInfo below dereferences the
            // current selection, so it stays after this call.
            podHandler.SetDefaultPod();
            Debug.LogFormat("LaunchPadHandler:DoStart::05");
            
            launchPadController.PrintInfo();
            Debug.LogFormat("LaunchPadHandler:DoStart::06");
        }

        private void Awake()
        {
            DoAwake();
        }

        private void Start()
        {
            DoStart();
        }
    }
}
