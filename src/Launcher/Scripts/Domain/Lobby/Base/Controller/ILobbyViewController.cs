namespace Launcher.Scripts.Domain.Lobby.Base.Controller
{
    /// <summary>
    /// Two-step lifecycle for lobby view controllers: DoAwake, then DoStart.
    /// </summary>
    public interface ILobbyViewController
    {
        public void DoAwake();
        public void DoStart();
    }
}
