using Launcher.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Launcher.Scripts.Setting
{
    /// <summary>
    /// 作為使用者設定遊戲區的控制
    /// </summary>
    public class GameSettingController
    {
    }
}
