using Launcher.Utils;
using UnityEngine;

namespace Launcher.Scripts.Setting
{
    /// <summary>
    /// 作為使用者設定遊戲區的對應畫面,
    /// </summary>
    public class GameSettingView : MonoBehaviour
    {
    }
}
