using Launcher.Scripts.Domain.Lobby.Pod.FSM.State.Base;

namespace Launcher.Scripts.Domain.Lobby.Pod.FSM.State
{
    /// <summary>
    /// Only updates the display; the download itself starts in PodDownloadingState.
    /// </summary>
    public class PodDownloadableState : PodState
    {
        protected override void Enter()
        {
            Target.ChangedDisplayView(EPodFSMState.Downloadable);
        }
    }
}
