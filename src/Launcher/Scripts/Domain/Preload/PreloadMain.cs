/*
 * Runs the preload step. It hides the download panel on Awake, shows it on Start and asks
 * AddressableBridge how much data the configured labels still need. A size of zero or less goes
 * straight to the lobby. A positive size, when autoDownload is on, starts a download, and when
 * that download finishes the size is queried again. The loop repeats until nothing is left, and
 * then the lobby scene replaces this one.
 */
using Launcher.Scripts.Domain.Preload.Handler;
using Launcher.Scripts.Domain.Share;
using Fenranor.AddressableBridge;
using Fenranor.Infrastructure.SceneManagement;
using Fenranor.Infrastructure.Singleton;
using Fenranor.Infrastructure.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Launcher.Scripts.Domain.Preload
{
    public class PreloadMain : MonoBehaviour
    {
        [Tooltip("是否開啟自動下載")] [SerializeField]
        private bool autoDownload = true;

        [SerializeField] private string[] addressableLabels = new[] {"default"};

        [SerializeField] private DownloadAssetHandler downloadAssetHandler;

        private void Awake()
        {
            downloadAssetHandler.DoAwake();
        }

        // Start is called before the first frame update
        private void Start()
        {
            downloadAssetHandler.DoShow();
            // OnDownloadDone is also passed as the third callback.
            AddressableBridge.Instance.StartDownloadSize(addressableLabels, OnShowDownloadSize, OnDownloadDone);
        }

        private void OnShowDownloadSize(long size)
        {
            // A size of zero or less means there is nothing to fetch, so the panel is hidden and
            // the lobby loads at once.
            if (size <= 0)
            {
                downloadAssetHandler.DoHide();
                OnDownloadDone();
                return;
            }


            // When autoDownload is off and the size is positive, nothing in this class moves on to
            // the lobby.
            if (autoDownload)
            {
                downloadAssetHandler.DoShow();
                downloadAssetHandler.SetDownloadSize(HttpDataConverter.ConvertBytesToMegabytesString(size));
                AddressableBridge.Instance.StartDownload(
                    addressableLabels,
                    OnDownloadProgress,
                    () =>
                    {
                        // Re-checking the size instead of going straight to the lobby means a
                        // second download starts if anything is still missing.
                        AddressableBridge.Instance.StartDownloadSize(addressableLabels, OnShowDownloadSize,
                            OnDownloadDone);
                    });
            }
        }

        private void OnDownloadCompleted()
        {
            OnDownloadDone();
        }

        private void OnDownloadProgress(float value)
        {
            downloadAssetHandler.UpdateProgress(value);
        }


        private void OnDownloadDone()
        {
            // Single mode unloads the preload scene.
            LoadingSceneManager.Instance.Load(CustomScene.LobbyScene, LoadSceneMode.Single);
        }
    }
}
