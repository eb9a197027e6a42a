/*
 * A test component: pressing the button asks the bridge to load a TextAsset from the battle-map
 * prefix and logs the asset's text when it arrives.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Fenranor.AddressableBridge
{
    public class AddressableBridgeTester : MonoBehaviour
    {
        [SerializeField] private AddressableBridge bridge;
        [SerializeField] private Image icon;
        [SerializeField] private Button btn;

        private void Start()
        {
            btn.onClick.AddListener(OnClicked);
        }

        private void OnClicked()
        {
            Debug.Log("Addressable Download");
            // The generic argument TextAsset makes the method group resolve to the
            // OnLoadingCompleted(TextAsset) overload, so the Sprite overload isn't chosen here.
            bridge.LoadAssetAsync<TextAsset>(AddressableBundleName.BattleMaps, "1_1_1.tmx.xml", OnLoadingCompleted);
        }

        private void OnLoadingCompleted(Sprite sp)
        {
            icon.overrideSprite = sp;
        }

        private void OnLoadingCompleted(TextAsset txt)
        {
            Debug.Log(txt.text);
        }
    }
}
