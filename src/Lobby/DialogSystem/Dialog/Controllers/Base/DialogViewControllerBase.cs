/*
 * Generic base for dialog controllers: it holds the view and data passed in at construction, and
 * each subclass implements Execute.
 */
namespace Lobby.DialogSystem.Dialog.Controllers.Base
{
    public abstract class DialogViewControllerBase<T1, T2>
    {
        protected T1 View;
        protected T2 Data;

        public DialogViewControllerBase(T1 view, T2 data)
        {
            View = view;
            Data = data;
        }

        public abstract void Execute();
    }
}
