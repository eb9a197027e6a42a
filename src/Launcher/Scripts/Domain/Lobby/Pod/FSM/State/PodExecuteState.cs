/*
 * Launches a pod's app as an external process on entry and feeds the process callbacks back into
 * the pod state machine. Enter builds the executable path from the controller's app id, file name
 * and exe name. When the process starts, it is registered in the process handler and the view
 * switches to Play. When the process exits or fails to start, the running flag is cleared and the
 * machine moves to Stop.
 */
using System;
using Launcher.Scripts.Domain.Lobby.Launcher.Controller.Entity;
using Launcher.Scripts.Domain.Lobby.Launcher.Data;
using Launcher.Scripts.Domain.Lobby.Pod.Controller;
using Launcher.Scripts.Domain.Lobby.Pod.FSM.State.Base;
using Launcher.Scripts.Exception;
using Launcher.Scripts.Tools;
using Fenranor.Infrastructure.Utils;
using UnityEngine;

namespace Launcher.Scripts.Domain.Lobby.Pod.FSM.State
{
    public class PodExecuteState : PodState
    {
        private readonly ProcessHandler _processHandler;
        private readonly MonoBehaviour _mono;
        private readonly PodController _podController;
        private readonly MainThreadDispatcher _mainThreadDispatcher;

        public PodExecuteState(MonoBehaviour mono, MainThreadDispatcher mainThreadDispatcher,
            PodController podController, ProcessHandler processHandler)
        {
            _mono = mono;
            _mainThreadDispatcher = mainThreadDispatcher;
            _podController = podController;
            _processHandler = processHandler;
        }

        protected override void Enter()
        {
            var appExecutablePath = LaunchPodSetting.GetAppExecuteFile(_podController.GetAppId(), _podController.GetAppFileName(),
                _podController.GetExeName());

            Execute(_podController.GetAppId(), appExecutablePath);
        }

        private void Execute(int appId, string appExecutablePath)
        {
            // The handler is filled only in OnProcessStarted, so this check sees only processes
            // whose start has already been reported.
            if (_processHandler.Contains(appId))
            {
                throw new LauncherException("AppLauncher is already running");
            }

            new PodProcess(appId, _mono, appExecutablePath, _mainThreadDispatcher)
            {
                OnProcessExit = OnProcessExit,
                OnProcessStarted = OnProcessStarted,
                OnProcessStartFailed = OnProcessStartFailed
            }.Start();
        }

        private void OnProcessStarted(PodProcess pod)
        {
            _podController.Running = true;
            Debug.LogFormat("App {0} started", pod.AppId);
            _processHandler.Add(pod.AppId, pod);

            // Only the displayed view changes here; the state stays Execute until the process
            // exits or fails.
            Target.ChangedDisplayView(EPodFSMState.Play);
        }

        private void OnProcessExit(PodProcess pod)
        {
            _podController.Running = false;
            Debug.LogFormat("App {0} exit", pod.AppId);
            Target.ChangeState(EPodFSMState.Stop);
        }

        private void OnProcessStartFailed(PodProcess pod, string reason)
        {
            _podController.Running = false;
            Debug.LogErrorFormat("App {0} 啟動失敗，切回等待執行狀態: {1}", pod.AppId, reason);
            Target.ChangeState(EPodFSMState.Stop);
            
            // 觸發外部的啟動失敗回調
            Target.OnProcessStartFailed?.Invoke(_podController, reason);
        }

        /// <summary>
        /// Returning false keeps this state unfinished while the launched process runs, overriding
        /// the base default of true.
        /// </summary>
        protected override bool IsFinished()
        {
            return false;
        }
    }
}
