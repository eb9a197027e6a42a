/*
 * States of a lobby game pod, from downloadable and downloading through update, play, stop and
 * delete, each with a Description label.
 */
using System.ComponentModel;

namespace Launcher.Scripts.Domain.Lobby.Pod.FSM
{
    public enum EPodFSMState
    { 
        [Description("運行遊戲")] Play,
        [Description("停止遊戲")] Stop,
        [Description("遊戲下載中")] Downloading,
        [Description("可下載此遊戲")] Downloadable,
        [Description("等待運行中")] WaitingToExecute,
        [Description("更新遊戲")] Update,
        [Description("刪除中")] Delete
    }
   
}
