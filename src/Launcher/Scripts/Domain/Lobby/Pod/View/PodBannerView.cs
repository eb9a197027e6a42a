using UnityEngine;
using UnityEngine.UI;

namespace Launcher.Scripts.Domain.Lobby.Pod.View
{
    public class PodBannerView : MonoBehaviour
    {
        [SerializeField] private Image imgBanner;

        public void SetBanner(Sprite sprite)
        {
            imgBanner.sprite = sprite;
        }
    }
}
