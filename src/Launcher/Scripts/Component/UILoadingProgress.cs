/*
 * Pushes loading‑screen values into two text labels and a slider. The two SetDownloadProgress
 * overloads are separate: the string one writes the label and the float one moves the slider.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Launcher.Scripts.Component
{
    public class UILoadingProgress : MonoBehaviour
    {
        [Tooltip("預計下載檔案大小")]
        [SerializeField]
        private TextMeshProUGUI txtDownloadSize;

        [Tooltip("下載進度")]
        [SerializeField]
        private TextMeshProUGUI txtDownloadProgress;

        [SerializeField]
        private Slider downloadProgressSlider;

        public void SetDownloadSize(string value)
        {
            txtDownloadSize.text = value;
        }

        public void SetDownloadProgress(string value)
        {
            txtDownloadProgress.text = value;
        }

        public void SetDownloadProgress(float value)
        {
            // The value is taken in whatever min/max range the slider is set to in the editor.
            downloadProgressSlider.value = value;
        }
    }
}
