/*
 * Controls the download panel during preload. It shows or hides the panel by moving it between the
 * origin and Constants.HidePosition, and it forwards size and progress text or values to a
 * serialized UILoadingProgress. The _isShow flag makes repeated show or hide calls do nothing.
 */
using Launcher.Scripts.Component;
using Launcher.Utils;
using UnityEngine;

namespace Launcher.Scripts.Domain.Preload.Handler
{
    public class DownloadAssetHandler : MonoBehaviour
    {
        [SerializeField] private UILoadingProgress loadingProgress;
        private bool _isShow;

        public void DoAwake()
        {
            // Setting the flag first makes the DoHide call below actually move the panel off
            // screen.
            _isShow = true;
            DoHide();
        }

        public void DoHide()
        {
            if (!_isShow)
                return;
            transform.localPosition = Constants.HidePosition;
            _isShow = false;
        }

        public void DoShow()
        {
            if (_isShow)
                return;
            transform.localPosition = Vector3.zero;
            _isShow = true;
        }

        public void UpdateProgress(float value)
        {
            // Both UpdateProgress overloads call the same methods as the matching
            // SetDownloadProgress overloads.
            loadingProgress.SetDownloadProgress(value);
        }

        public void UpdateProgress(string value)
        {
            loadingProgress.SetDownloadProgress(value);
        }

        public void SetDownloadSize(string value)
        {
            loadingProgress.SetDownloadSize(value);
        }

        public void SetDownloadProgress(float value)
        {
            loadingProgress.SetDownloadProgress(value);
        }

        public void SetDownloadProgress(string value)
        {
            loadingProgress.SetDownloadProgress(value);
        }
    }
}
