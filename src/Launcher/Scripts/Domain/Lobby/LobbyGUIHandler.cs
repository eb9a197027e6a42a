/*
 * Holds empty DoAwake and DoStart hooks that LobbyGUIMain creates and returns as the lobby's
 * handler.
 */
using Launcher.Scripts.Domain.Lobby.Handler;
using UnityEngine;

namespace Launcher.Scripts.Domain.Lobby
{
    public class LobbyGUIHandler : IGUIHandler
    {
        public void DoAwake()
        {
        }

        public void DoStart()
        {
        }
    }
}
