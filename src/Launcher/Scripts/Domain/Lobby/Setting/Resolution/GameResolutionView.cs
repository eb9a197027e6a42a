/*
 * Wraps the resolution dropdown and full-screen toggle, forwarding user changes through the
 * onResize and onFullScreen callbacks that GameResolutionController assigns. It also lets the
 * controller add options and set the displayed values.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Launcher.Scripts.Domain.Lobby.Setting.Resolution
{
    public class GameResolutionView : MonoBehaviour
    {
        public UnityAction<string> onResize;
        public UnityAction<bool> onFullScreen;
        
        [SerializeField] private Toggle fullScreenToggle;
        
        [SerializeField] private TMP_Dropdown resolutionDropdown;

        public void AddOptionData(TMP_Dropdown.OptionData optionData)
        {
            resolutionDropdown.options.Add(optionData);
        }
        
        /// <summary>
        /// Call this once, after all options are added. Each call adds another listener pair.
        /// </summary>
        public void DoStart()
        {
            resolutionDropdown.onValueChanged.AddListener((id) =>
            {
                // Sends the option's text, such as "1280x720", rather than its index.
                onResize?.Invoke(resolutionDropdown.options[id].text);
            });
            
            fullScreenToggle.onValueChanged.AddListener((value) =>
            {
                onFullScreen?.Invoke(value);
            });
        }

        public void SetDefaultResolution(Vector2Int resolution)
        {
            // FindIndex yields -1 when no option's text matches the saved "WxH" string.
            resolutionDropdown.value = resolutionDropdown.options.FindIndex(option => option.text == $"{resolution.x}x{resolution.y}");
        }

        public void SetFullScreen(bool isFullScreen)
        {
            fullScreenToggle.isOn = isFullScreen;
        }
    }
}
