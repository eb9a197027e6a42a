using UnityEngine;

namespace Launcher.Scripts.DialogSystem.Handler
{
    /// <summary>
    /// Abstract base that shows a handler by moving it to the local origin and hides it by moving
    /// it to Constants.HidePosition. Subclasses supply their setup in DoStart.
    /// </summary>
    public abstract class DialogBaseHandler : MonoBehaviour, IDialogHandler
    {
        public abstract void DoStart();

        public void DoShow()
        {
            transform.localPosition = Vector3.zero;
        }

        public void DoHide()
        {
            transform.localPosition = Utils.Constants.HidePosition;
        }
    }
}
