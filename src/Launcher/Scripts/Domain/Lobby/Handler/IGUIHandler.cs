namespace Launcher.Scripts.Domain.Lobby.Handler
{
    /// <summary>
    /// Two-step lifecycle for lobby GUI handlers: DoAwake, then DoStart.
    /// </summary>
    public interface IGUIHandler
    {
        public void DoAwake();
        public void DoStart();
    }
}
