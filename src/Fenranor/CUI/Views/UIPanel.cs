/*
 * Switchable sub-view whose visibility goes through a UIDisplaySwitcher. A non-animated Show or
 * Hide also raises OpenRequested or CloseRequested, so listeners learn of the change, and
 * OnDestroy raises ViewDestroyed. The switcher is looked up only in DoAwake, so DoAwake must be
 * called before Show or Hide.
 */
using System.Collections.Generic;
using UnityEngine;
using Fenranor.CUI.Widget;
using Fenranor.CUI.Core;

namespace Fenranor.CUI.Views
{
    [RequireComponent(typeof(UIDisplaySwitcher))]
    public class UIPanel : MonoBehaviour, IUIView
    {
        private UIDisplaySwitcher _uiDisplaySwitcher;

        public event ViewEventHandler CloseRequested;
        public event ViewEventHandler ViewDestroyed;
        public event ViewEventHandler OpenRequested;

        protected virtual void OnDestroy()
        {
            ViewDestroyed?.Invoke(this);
        }

        public virtual void DoAwake()
        {
            _uiDisplaySwitcher = GetComponent<UIDisplaySwitcher>();
        }
        
        public virtual void DoStart()
        {
        }

        public void Hide(bool anima)
        {
            _uiDisplaySwitcher.Hide(anima);
            if (!anima)
            {
                CloseRequested?.Invoke(this);
            }
        }

        /// <summary>
        /// With anima true, neither Opened nor OpenRequested runs; only the switcher is told.
        /// </summary>
        public void Show(bool anima)
        {
            _uiDisplaySwitcher.Show(anima);
            if (!anima)
            {
                Opened();
                OpenRequested?.Invoke(this);
            }
        }

        /// <summary>
        /// Override hook that runs before OpenRequested. Show passes no shared data, so the
        /// argument is null on that path.
        /// </summary>
        protected virtual void Opened(Dictionary<string, object> sharedData = null)
        {
        }
    }
}
