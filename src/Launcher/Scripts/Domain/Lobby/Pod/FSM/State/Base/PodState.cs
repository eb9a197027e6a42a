/*
 * Base for pod states: subclasses must supply Enter, Exit does nothing, and states finish at once
 * unless overridden.
 */
using Fenranor.Infrastructure.FSM.State;

namespace Launcher.Scripts.Domain.Lobby.Pod.FSM.State.Base
{
    public abstract class PodState : FsmState<PodFSM>
    {
        protected abstract override void Enter();

        protected override void Exit()
        {
        }

        protected override bool IsFinished()
        {
            return true;
        }
    }
}
