/*
 * Stops a pod: on entry it shows the waiting-to-execute view and clears the running flag. If the
 * process handler holds a process for the app id, it also unregisters that process and kills it.
 */
using Launcher.Scripts.Domain.Lobby.Launcher.Controller.Entity;
using Launcher.Scripts.Domain.Lobby.Pod.Controller;
using Launcher.Scripts.Domain.Lobby.Pod.FSM.State.Base;

namespace Launcher.Scripts.Domain.Lobby.Pod.FSM.State
{
    public class PodStopState : PodState
    {
        private readonly PodController _podController;
        private readonly ProcessHandler _processHandler;

        public PodStopState(PodController podController, ProcessHandler processHandler)
        {
            _podController = podController;
            _processHandler = processHandler;
        }

        protected override void Enter()
        {
            Target.ChangedDisplayView(EPodFSMState.WaitingToExecute);
            Execute(_podController.GetAppId());
        }

        private void Execute(int appId)
        {
            _podController.Running = false;

            // A launch that failed never reached the handler, so in that case there is nothing to
            // kill.
            if (!_processHandler.Contains(appId))
            {
                return;
            }

            var pod = _processHandler.Get(appId);
            _processHandler.Remove(appId);
            pod.Kill();
        }
    }
}
