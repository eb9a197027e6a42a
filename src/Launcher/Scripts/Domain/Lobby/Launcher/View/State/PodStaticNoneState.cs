/*
 * Display state with no behavior beyond the base show and hide.
 */
namespace Launcher.Scripts.Domain.Lobby.Launcher.View.State
{
    public class PodStaticNoneState : PodStaticStateBase
    {

    }
}
