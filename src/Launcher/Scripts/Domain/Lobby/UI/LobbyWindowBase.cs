/*
 * Common base for lobby windows, derived from UIWindow.
 */
using Fenranor.CUI.Views;

namespace Launcher.Scripts.Domain.Lobby.UI
{
    public abstract class LobbyWindowBase : UIWindow
    {
    }
}
