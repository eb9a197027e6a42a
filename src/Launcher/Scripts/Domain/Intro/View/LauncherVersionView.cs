/*
 * Shows the popup message in the system language, displays a code on request, and forwards button
 * clicks to onClick.
 */
using System;
using UnityEngine;

using UnityEngine.UI;

namespace Launcher.Scripts.Domain.Intro.View
{
    /// <summary>
    /// Messaging 面板，將以彈跳視窗形式顯示在主畫面
    /// </summary> 
    public class LauncherVersionView : MonoBehaviour
    {
        [SerializeField]
        private string messageLanTw;
        
        [SerializeField]
        private string messageLanEn;

        [SerializeField]
        private string messageLanJp;

        [SerializeField]
        private Text message;

        [SerializeField]
        private Text code;

        [SerializeField]
        private Button btn;

        public Action onClick;

        public void SetCode(int value)
        {
            // Re-enables the code text on each call, so the code appears even if the text was left
            // disabled in the scene.
            code.enabled = true;
            code.text = value.ToString();
        }
        
        private void Start()
        {
            message.text = GetLan();

            // The lambda reads onClick at click time, so a handler assigned before or after this
            // Start runs is still called.
            btn.onClick.AddListener(() =>
            {
                onClick?.Invoke();
            });
        }

        private string GetLan()
        {
            var lan = Application.systemLanguage;

            switch (lan)
            {      
                case SystemLanguage.English:
                    return messageLanEn;
                case SystemLanguage.Japanese:
                    return messageLanJp;
                case SystemLanguage.ChineseTraditional:
                    return messageLanTw;
            }

            // Any other language, Simplified Chinese included, falls back to the English message.
            return messageLanEn;
        }
    }
}
