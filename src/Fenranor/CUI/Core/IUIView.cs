/*
 * UI view contract: views raise close, destroy and open events that pass themselves, offer Show
 * and Hide with an animation flag, and expose DoAwake and DoStart hooks.
 */
namespace Fenranor.CUI.Core
{
    // 定义一个委托用于通知View状态变化
    public delegate void ViewEventHandler(IUIView controller);

    public interface IUIView
    {
        // 关闭视图请求
        public event ViewEventHandler CloseRequested;
        // 视图关闭通知
        public event ViewEventHandler ViewDestroyed;
        // 打开视图请求
        public event ViewEventHandler OpenRequested;

        public void Hide(bool anima);

        public void Show(bool anima);

        public void DoAwake();

        public void DoStart();
    }
}
