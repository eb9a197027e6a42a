/*
 * Bootstraps the launcher: Awake applies the saved screen resolution and settles dev mode, and
 * Start hides the update popup, initializes the scene loader, then either loads the preload scene
 * or runs a version check. A failed check waits retryVersionCheckDelaySeconds and repeats the
 * whole check. A successful one points Addressables at the reported location and compares
 * versions. A match moves to the preload scene, and a mismatch shows the popup with the reported
 * download URL and code.
 */
using Fenranor.Infrastructure.SceneManagement;
using Fenranor.Infrastructure.Singleton;
using UnityEngine;
using UnityEngine.SceneManagement;
using Launcher.Scripts.Domain.Intro.Controller;
using Launcher.Scripts.Domain.Intro.View;
using Launcher.Scripts.Domain.Share;
using Fenranor.AddressableBridge;
using System.Collections;
using Launcher.Scripts.Config;
using Launcher.Scripts.Saving;
using Launcher.Utils;

namespace Launcher.Scripts.Domain.Intro
{
    public class IntroMain : MonoBehaviour
    {
        [Tooltip("true=強置不會進行版本比對")]
        [SerializeField]
        private bool forceDebug = true;

        [SerializeField]
        private bool devMode = true;

        [SerializeField]
        private AddressableBridge addressableBridge;

        [SerializeField]
        private LauncherVersionView messageView;

        [SerializeField]
        private string addressableSplitLabel = "HostingServicePort";

        [Tooltip("版本檢查重試耗盡後，等待多少秒再整輪重試")]
        [SerializeField]
        private float retryVersionCheckDelaySeconds = 8f;

        private LauncherVersionController _messageController;

        private void Awake()
        {
            GameConfigManager.DetectResolution();
            
            var resolution = UserSaving.GetResolution();
            
            Screen.SetResolution(resolution.x, resolution.y, UserSaving.GetFullScreen());
            
            CheckDevMode();
        }

        private void Start()
        {
            _messageController = new LauncherVersionController(messageView);
            _messageController.DoHide();

            // Initialized before either branch because both paths end in LoadingSceneManager.Load.
            LoadingSceneManager.Instance.Init(addressableBridge);


            if (!devMode)
            {
                CheckVersion();
            }
            else
            {
                GoNextScene();
            }
        }

        private void CheckVersion()
        {
            // Each attempt subscribes again, so both handlers unsubscribe first; without that,
            // every retry would stack another pair of handlers and one response would fire them
            // repeatedly.
            GameConfigManager.Instance.onVersionCheckSuccessful += VersionCheckResult;
            GameConfigManager.Instance.onVersionCheckFailed += VersionCheckFailed;
            GameConfigManager.Instance.PostVersion();
        }

        private void UnsubscribeVersionCheck()
        {
            GameConfigManager.Instance.onVersionCheckSuccessful -= VersionCheckResult;
            GameConfigManager.Instance.onVersionCheckFailed -= VersionCheckFailed;
        }

        private void VersionCheckFailed(string error)
        {
            UnsubscribeVersionCheck();
            Debug.LogErrorFormat("版本檢查失敗，將於 {0} 秒後整輪重試: {1}", retryVersionCheckDelaySeconds, error);
            StartCoroutine(ERetryVersionCheck());
        }

        private IEnumerator ERetryVersionCheck()
        {
            yield return new WaitForSeconds(retryVersionCheckDelaySeconds);
            CheckVersion();
        }

        private void VersionCheckResult()
        {
            UnsubscribeVersionCheck();
            
            Debug.LogFormat("Get application version: {0}", Application.version);
            var result = GameConfigManager.Instance.GetLauncherVersion(Constants.PlatformName());
            // Runs before the version comparison, so the Addressables URL is set whether or not an
            // update is required.
            AddressableBridge.Instance.SetCustomUrl(addressableSplitLabel, result.addressable, ".json");

            // Exact string equality: a reported "1.2" against an application version of "1.2.0"
            // counts as a mismatch and shows the popup.
            if (result.version.Equals(Application.version))
            {
                GoNextScene();
            }
            else
            {
                _messageController.DoShow(result.url, result.code);
                Debug.LogFormat("Need to update version: {0}", result.version);
            }
        }

        private void GoNextScene()
        {
            LoadingSceneManager.Instance.Load(CustomScene.PreloadScene, LoadSceneMode.Single);
        }

        private void CheckDevMode()
        {
            // With forceDebug true, devMode keeps its Inspector value; otherwise it is forced
            // false, so a build with forceDebug unset always runs the version check.
            if (forceDebug) return;
            
            devMode = false;
        }
    }
}
