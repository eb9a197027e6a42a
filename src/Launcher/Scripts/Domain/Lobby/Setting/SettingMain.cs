/*
 * Opens the settings screen by building the resolution controller over the serialized view and
 * restoring saved settings. The close button unloads this scene.
 */
using Launcher.Scripts.Domain.Lobby.Setting.Resolution;
using Launcher.Scripts.Domain.Share;
using Fenranor.Infrastructure.SceneManagement;
using Fenranor.Infrastructure.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace Launcher.Scripts.Domain.Lobby.Setting
{
    public class SettingMain : MonoBehaviour
    {
        [SerializeField] private Button btnClose;

        [SerializeField] private GameResolutionView gameResolutionView;
        
        private GameResolutionController _gameResolutionController;

        // Start is called before the first frame update
        private void Start()
        {
            // The constructor fills the dropdown and attaches listeners, which DoStart needs
            // before it sets the saved values.
            _gameResolutionController = new GameResolutionController(gameResolutionView);
            _gameResolutionController.DoStart();
            
            btnClose.onClick.AddListener(OnClose);
        }
        
        private void OnClose()
        {
            LoadingSceneManager.Instance.Unload(CustomScene.SettingScene);
        }
    }
}
