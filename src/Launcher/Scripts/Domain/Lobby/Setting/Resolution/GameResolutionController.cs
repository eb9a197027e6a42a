/*
 * Fills the resolution dropdown from the display's supported modes, with one entry per distinct
 * width and height. It connects the view's resize and full-screen events to Screen and UserSaving.
 * Construction runs Init, which adds the options and listeners, and DoStart then restores the
 * saved choices. Options and saved values both use the "WxH" text form, so dropdown entries can be
 * parsed back into numbers and matched against saved ones.
 */
using System;
using System.Collections.Generic;
using Launcher.Scripts.Saving;
using TMPro;
using UnityEngine;

namespace Launcher.Scripts.Domain.Lobby.Setting.Resolution
{
    public class GameResolutionController
    {
        private readonly GameResolutionView _view;

        public GameResolutionController(GameResolutionView view)
        {
            _view = view;

            Init();
        }

        private void Init()
        {
            var resolutions = Screen.resolutions;
            // Reversing the array lists the options in the opposite order to Screen.resolutions.
            // It also means the first mode seen for each size is the one kept.
            Array.Reverse(resolutions);
            var resolutionSet = new HashSet<UnityEngine.Resolution>();
            foreach (UnityEngine.Resolution resolution in resolutions)
            {
                bool isExist = false;
                // Entries are compared on width and height only, so 1920x1080 at 60 Hz and at 144
                // Hz give a single "1920x1080" option.
                foreach (var exist in resolutionSet)
                {
                    if (exist.width == resolution.width && exist.height == resolution.height)
                    {
                        isExist = true;
                        break;
                    }
                }

                if (!isExist)
                {
                    TMP_Dropdown.OptionData optionData =
                        new TMP_Dropdown.OptionData($"{resolution.width}x{resolution.height}");
                    _view.AddOptionData(optionData);
                    resolutionSet.Add(resolution);
                }
            }

            // Listeners are attached only after every option has been added.
            _view.DoStart();

            _view.onResize = OnScreenResize;
            _view.onFullScreen = OnFullScreen;
        }

        private void OnFullScreen(bool value)
        {
            UserSaving.SetFullScreen(value);
            Screen.fullScreen = value;
        }

        /// <summary>
        /// Call this after construction. Because the listeners already exist, changing the dropdown
        /// index or the toggle here can raise their events and re-apply the saved values.
        /// </summary>
        public void DoStart()
        {
            if (UserSaving.HasResolution())
                _view.SetDefaultResolution(UserSaving.GetResolution());
            _view.SetFullScreen(UserSaving.GetFullScreen());
        }

        private void OnScreenResize(string resolutionStr)
        {
            // Parses the option text: "1920x1080" splits into "1920" and "1080", giving width 1920
            // and height 1080.
            var resolutionValue = resolutionStr.Split('x');
            var width = int.Parse(resolutionValue[0]);
            var height = int.Parse(resolutionValue[1]);
            var resolution = new Vector2Int(width, height);
            Debug.LogFormat("OnScreenResize: {0}x{1}", width, height);
            // Uses the saved full-screen flag instead of reading Screen.fullScreen.
            Screen.SetResolution(resolution.x, resolution.y, UserSaving.GetFullScreen());
            UserSaving.SetResolution(resolution);
        }
    }
}
