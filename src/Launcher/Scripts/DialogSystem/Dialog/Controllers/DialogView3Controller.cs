/*
 * Controller for the confirm/cancel dialog, holding the caller's two callbacks, either of which
 * may be null.
 */
using Launcher.Scripts.DialogSystem.Dialog.Views;
using Lobby.DialogSystem.Dialog.Controllers.Base;
using System;

namespace Launcher.Scripts.DialogSystem.Dialog.Controllers
{
    public class DialogView3Controller : DialogViewControllerBase<DialogView3, string>
    {
        private readonly Action _onConfirm;
        private readonly Action _onCancel;

        public DialogView3Controller(DialogView3 view, string message, Action onConfirm, Action onCancel) : base(view,
            message)
        {
            _onConfirm = onConfirm;
            _onCancel = onCancel;
        }

        public override void Execute()
        {
            // Dialogs are hidden before the callback runs, so a dialog the callback opens stays
            // visible. The same holds for the cancel button below.
            View.ConfirmAction = () =>
            {
                DialogManager.Instance.HideAll();
                _onConfirm?.Invoke();
            };
            View.CancelAction = () =>
            {
                DialogManager.Instance.HideAll();
                _onCancel?.Invoke();
            };
            View.SetMessage(Data);
        
        }
    }
}
