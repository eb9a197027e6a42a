/*
 * Idle pod state that only switches the display to the waiting-to-execute view on entry.
 */
using Launcher.Scripts.Domain.Lobby.Pod.FSM.State.Base;

namespace Launcher.Scripts.Domain.Lobby.Pod.FSM.State
{
    public class PodWaitingToExecuteState : PodState
    {
        protected override void Enter()
        {
            Target.ChangedDisplayView(EPodFSMState.WaitingToExecute);
        }
    }
}
