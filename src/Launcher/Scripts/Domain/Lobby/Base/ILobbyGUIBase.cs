namespace Launcher.Scripts.Domain.Lobby.Base
{
    /// <summary>
    /// Marker interface with no members, used to tag lobby GUI types.
    /// </summary>
    public interface ILobbyGUIBase
    {
    }
}
