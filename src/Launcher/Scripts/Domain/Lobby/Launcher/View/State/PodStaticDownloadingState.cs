/*
 * Draws download progress, taken as a fraction, as a bar fill and a rounded percent: 0.456 gives a
 * fill of 0.456 and the text 46%.
 */
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Launcher.Scripts.Domain.Lobby.Launcher.View.State
{
    public class PodStaticDownloadingState : PodStaticStateBase
    {
        [SerializeField]
        private Image progressBar;

        [SerializeField]
        private TextMeshProUGUI progressText;

        private StringBuilder _stringBuilder;

        private void Awake()
        {
            _stringBuilder = new StringBuilder();
        }

        public void SetProgress(float progress)
        {
            _stringBuilder.Clear();
            _stringBuilder.Append(string.Format("{0:F0}", progress * 100));
            _stringBuilder.Append("%");
            // The Image clamps fill to the 0 to 1 range but the text is not clamped, so 1.2 shows
            // 120%.
            progressBar.fillAmount = progress;
            progressText.text = _stringBuilder.ToString();
        }
    }
}
