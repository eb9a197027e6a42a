/*
 * Minimal UI contract with DoShow and DoHide, which take no animation flag.
 */
using UnityEngine;

namespace Launcher.Scripts.Domain.Lobby.UI
{
    public interface IUIBase
    {
        public void DoShow();
        public void DoHide();
    }
}
