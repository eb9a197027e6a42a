/*
 * Controller for the message‑only dialog: Execute writes the string data into the view's label.
 */
using Launcher.Scripts.DialogSystem.Dialog.Views;
using Lobby.DialogSystem.Dialog.Controllers.Base;

namespace Launcher.Scripts.DialogSystem.Dialog.Controllers
{
    public class DialogView1Controller : DialogViewControllerBase<DialogView1, string>
    {
        public DialogView1Controller(DialogView1 view, string data) : base(view, data)
        {
        }

        public override void Execute()
        {
            View.SetMessage(Data);
        }
    }
}
