/*
 * Gives the lobby a concrete window type so LobbyGUIMain can close the generic base over it.
 */
using Launcher.Scripts.Domain.Lobby.Setting;
using Launcher.Scripts.Domain.Lobby.UI;
using Launcher.Utils;

namespace Launcher.Scripts.Domain.Lobby
{
    public class LobbyGUIWindow : LobbyWindowBase
    {
    }
}
