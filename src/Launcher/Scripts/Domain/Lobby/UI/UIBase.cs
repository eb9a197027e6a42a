/*
 * Shows and hides an element by moving it, not by deactivating it. Showing places it at its
 * parent's origin, and hiding moves it to Constants.HidePosition.
 */
using Launcher.Utils;
using UnityEngine;

namespace Launcher.Scripts.Domain.Lobby.UI
{
    public class UIBase : MonoBehaviour, IUIBase
    {
        public virtual void DoShow()
        {
            transform.localPosition = Vector3.zero;
        }

        public virtual void DoHide()
        {
            transform.localPosition = Constants.HidePosition;
        }
    }
}
