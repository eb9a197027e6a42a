using Fenranor.Components.Widget;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Launcher.Scripts.Domain.Lobby.Pod.View
{
    /// <summary>
    /// Pod view holding the app data set by PodFactory. Serialized values are overwritten at
    /// runtime.
    /// </summary>
    public class Pod : RightClick
    {
        public UnityAction Click;
        public UnityAction RightClick;

        [SerializeField] private int appId;
        [SerializeField] private string appName;
        [SerializeField] private string exeName;
        [SerializeField] private string downloadUrl;
        [SerializeField] private string version;
        [SerializeField] private string bannerPath;
        [SerializeField] private Text txtGameName;

        public int AppId => appId;
        public string AppName => appName;
        public string ExeName => exeName;
        public string DownloadUrl => downloadUrl;
        public string Version => version;
        public string BannerPath => bannerPath;

        public void SetInfo(int appId, string appName, string exeName, string downloadUrl, string version,
            string bannerPath, string gameName)
        {
            this.appId = appId;
            this.appName = appName;
            this.exeName = exeName;
            this.downloadUrl = downloadUrl;
            this.version = version;
            this.bannerPath = bannerPath;
            txtGameName.text = gameName;
        }

        protected override void OnLeftClick()
        {
            Click?.Invoke();
        }

        protected override void OnRightClick()
        {
            RightClick?.Invoke();
        }
    }
}
