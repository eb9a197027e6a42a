namespace Launcher.Scripts.DialogSystem.Handler
{
    /// <summary>
    /// The minimal lifecycle a dialog handler exposes: start once, then hide.
    /// </summary>
    public interface IDialogHandler
    {
        public void DoStart();
        public void DoHide();
    }
}
