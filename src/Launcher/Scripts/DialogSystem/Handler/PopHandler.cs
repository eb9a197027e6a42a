using Launcher.Scripts.DialogSystem.Bubble.Views;
using UnityEngine;

namespace Launcher.Scripts.DialogSystem.Handler
{
    /// <summary>
    /// Bubble handler: DoStart hides it and deactivates the view; Show sets the text, moves the
    /// handler to the origin and activates the view. DoHide only moves it away.
    /// </summary>
    public class PopHandler : DialogBaseHandler
    {
        [SerializeField] private PopView view;

        public override void DoStart()
        {
            DoHide();
            view.gameObject.SetActive(false);
        }

        public void Show(string message)
        {
            view.SetMessage(message);
            DoShow();
            view.gameObject.SetActive(true);
        }
    }
}
