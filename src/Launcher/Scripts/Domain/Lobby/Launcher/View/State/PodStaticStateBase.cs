/*
 * Base display state that shows and hides itself by toggling its GameObject's active flag.
 */
using Launcher.Scripts.Base;
using UnityEngine;

namespace Launcher.Scripts.Domain.Lobby.Launcher.View.State
{
    public abstract class PodStaticStateBase : MonoBehaviour, IDisplayable
    {
        public void DoHide()
        {
            gameObject.SetActive(false);
        }

        public void DoShow()
        {
            gameObject.SetActive(true);
        }
    }
}
