/*
 * Replaces the sprite on a pod banner view with one taken from an Image cloned out of the
 * repository by path.
 */
using Launcher.Scripts.Component;
using Launcher.Scripts.Domain.Lobby.Pod.View;
using UnityEngine;
using UnityEngine.UI;

namespace Launcher.Scripts.Domain.Lobby.Pod.Controller
{
    public class PodBannerController
    {
        private readonly PodBannerView _bannerView;
        private readonly Repository _repository;

        public PodBannerController(PodBannerView bannerView, Repository repository)
        {
            _bannerView = bannerView;
            _repository = repository;
        }

        public void ChangeBanner(string path)
        {
            // A null or empty path is logged and ignored, so the current banner stays as it is.
            if (string.IsNullOrEmpty(path))
            {
                Debug.LogError("Banner path is null or empty");
                return;
            }

            // Only the clone's sprite is passed on to the view; the clone itself is not kept.
            var icon = _repository.Clone<Image>(path, false);
            _bannerView.SetBanner(icon.sprite);
        }
    }
}
