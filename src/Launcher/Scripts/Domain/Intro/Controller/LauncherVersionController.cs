/*
 * Shows and hides the update-required popup by moving its view between the origin and a hide
 * position, sets the displayed code, and opens the stored download URL when the view reports a
 * click.
 */
using Launcher.Scripts.Domain.Intro.View;
using Launcher.Utils;
using UnityEngine;

namespace Launcher.Scripts.Domain.Intro.Controller
{
    public class LauncherVersionController
    {
        private readonly LauncherVersionView _view;

        private string _downloadUrl;

        public LauncherVersionController(LauncherVersionView view)
        {
            _view = view;
            _view.onClick = Redirect;
        }

        public void DoShow(string downloadUrl, int code)
        {
            _downloadUrl = downloadUrl;
            _view.transform.localPosition = Vector3.zero;
            _view.SetCode(code);
        }

        public void DoHide()
        {
            _view.transform.localPosition = Constants.HidePosition;
        }

        /// <summary>
        /// Opens whatever URL the latest DoShow stored.
        /// </summary>
        private void Redirect()
        {
            Application.OpenURL(_downloadUrl);
        }
    }
}
