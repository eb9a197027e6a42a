/*
 * Serializable Inspector record for one launchable app: identity, version, download and executable
 * paths, artwork paths and display name. ToString formats the fields for logging.
 */
using System;
using UnityEngine;

namespace Launcher.Scripts.Dataset
{
    [Serializable]
    public class PodDataset
    {
        [Header("描述不會顯示給使用者")]
        public string desc;

        [Header("自訂應用程式唯一編號")]
        public int id;

        [Header("版本號碼")]
        public string version;


        [Header("應用程式名稱例如:saba.app")]
        public string name;


        [Header("排序:越大越前面")]
        public int orderId;

        [Header("檔案下載路徑")]
        public string downloadUrl;

        [Header("可執行檔案名稱 例如:saba.app/Contents/MacOS/saba")]
        public string exeName;

        [Header("icon 圖片路徑")]
        public string iconPath;

        [Header("選取 pod 後顯示的 banner path")]
        public string podBannerPath;

        [Header("使用者看到的遊戲名稱")]
        public string gameName;

        public override string ToString()
        {
            // Every field except orderId is printed.
            return string.Format(
                "id:{0}, name:{1}, exeName:{2}, downloadUrl:{3},  version:{4}, desc:{5}, iconPath:{6}, podBannerPath:{7}, gameName:{8}",
                id, name, exeName, downloadUrl, version, desc, iconPath, podBannerPath, gameName);
        }
    }
}
