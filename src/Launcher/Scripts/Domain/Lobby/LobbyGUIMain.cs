/*
 * Binds the lobby GUI to the generic LobbyGUIBase by supplying its window and handler. The window
 * comes from a serialized field set in the Inspector. The handler is created in InitHandler, and
 * GetHandler hands that same instance back. The EPanel enum names the two lobby panels, each
 * tagged with a Description attribute.
 */
using Launcher.Scripts.Domain.Lobby.Base;
using Launcher.Scripts.Domain.Lobby.Handler;
using Launcher.Scripts.Domain.Lobby.UI;
using Launcher.Utils;
using UnityEngine;

namespace Launcher.Scripts.Domain.Lobby
{
    public class LobbyGUIMain : LobbyGUIBase<LobbyGUIWindow,LobbyGUIHandler>
    {
        public enum EPanel
        {
            [System.ComponentModel.Description("遊戲運行介面")]
            LaunchPadPanel,
            [System.ComponentModel.Description("公告訊息介面")]
            NewsPanel,
        }

        [SerializeField] private LobbyGUIWindow window;

        private LobbyGUIHandler _handler;
        
        protected override void InitHandler()
        {
            // Until this runs, _handler is null, so GetHandler returns null before InitHandler has
            // been called.
            _handler = new LobbyGUIHandler();
        }

        protected override void InitPanel()
        {
        }

        protected override LobbyGUIWindow GetWindow()
        {
            return window;
        }

        protected override LobbyGUIHandler GetHandler()
        {
            return _handler;
        }
    }
}
