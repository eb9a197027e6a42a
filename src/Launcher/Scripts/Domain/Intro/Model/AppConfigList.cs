/*
 * Declares a serializable per-app configuration record and a generic wrapper that holds a list of
 * records under apps. The Header attributes label each field in the Inspector, and ToString gives
 * a one-line summary for logs.
 */
using System;
using System.Collections.Generic;

// ReSharper disable InconsistentNaming

namespace Launcher.Scripts.Domain.Intro.Model
{
    [Serializable]
    public class AppConfig
    {
        [UnityEngine.Header("描述不會顯示給使用者")]
        public string desc;
        
        [UnityEngine.Header("依照作業系統給序編號")]
        public string operationType;
        
        [UnityEngine.Header("自訂應用程式唯一編號")]
        public int id;
        
        [UnityEngine.Header("版本號碼")]
        public string version;
        
        [UnityEngine.Header("應用程式名稱例如:saba.app")]
        public string name;
        
        [UnityEngine.Header("排序:越大越前面")]
        public int orderId;

        [UnityEngine.Header("檔案下載路徑")]
        public string downloadUrl;

        [UnityEngine.Header("可執行檔案名稱 例如:saba.app/Contents/MacOS/saba")]
        public string exeName;

        [UnityEngine.Header("icon 圖片路徑")]
        public string iconPath;

        [UnityEngine.Header("選取 pod 後顯示的 banner path")]
        public string podBannerPath;
        
        [UnityEngine.Header("使用者看到的遊戲名稱")]
        public string gameName;

        /// <summary>
        /// Builds the log summary; orderId is left out of it.
        /// </summary>
        public override string ToString()
        {
            return
                $"id:{id}, name:{name}, exeName:{exeName}, downloadUrl:{downloadUrl}, operationType:{operationType}, version:{version}, desc:{desc}, iconPath:{iconPath}, podBannerPath:{podBannerPath}, gameName:{gameName}";
        }
    }

    /// <summary>
    /// Unlike AppConfig, this is generic and not marked Serializable; it only carries the apps list
    /// of whatever element type T it is given.
    /// </summary>
    public class AppConfigList<T>
    {
        public List<T> apps;
    }
}
