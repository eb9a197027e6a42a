/*
 * Execute makes the single confirm button close every dialog through DialogManager, then shows the
 * message. Assigning with = replaces any earlier confirm handler.
 */
using Launcher.Scripts.DialogSystem.Dialog.Views;
using Lobby.DialogSystem.Dialog.Controllers.Base;

namespace Launcher.Scripts.DialogSystem.Dialog.Controllers
{
    public class DialogView2Controller : DialogViewControllerBase<DialogView2, string>
    {
        public DialogView2Controller(DialogView2 view, string data) : base(view, data)
        {
        }

        public override void Execute()
        {
            View.ConfirmAction = () => { DialogManager.Instance.HideAll(); };
            View.SetMessage(Data);
        }
    }
}
