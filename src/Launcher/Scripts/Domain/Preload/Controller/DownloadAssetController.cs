/*
 * Forwards a download progress value to a UILoadingProgress given at construction.
 */
using Launcher.Scripts.Component;
using UnityEngine;

namespace Launcher.Scripts.Domain.Preload.Controller
{
    public class DownloadAssetController : MonoBehaviour
    {
        private readonly UILoadingProgress _loadingProgress;

        public DownloadAssetController(UILoadingProgress loadingProgress)
        {
            _loadingProgress = loadingProgress;
        }

        public void UpdateProgress(float value)
        {
            _loadingProgress.SetDownloadProgress(value);
        }
    }
}
