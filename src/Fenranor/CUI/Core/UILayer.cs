/*
 * Base class for screen-level UI. Awake caches the required UIDisplaySwitcher and then calls the
 * subclass's DoAwake, and Start forwards to DoStart. Show and Hide hand off entirely to that
 * switcher, so how a layer appears depends on the switcher's configured mode.
 */
using Fenranor.CUI.Exceptions;
using Fenranor.CUI.Widget;
using UnityEngine;

namespace Fenranor.CUI.Core
{   
    [RequireComponent(typeof(UIDisplaySwitcher))]
    public abstract class UILayer : MonoBehaviour, IUIView
    {
        private UIDisplaySwitcher _uiDisplaySwitcher;

        /// <summary>
        /// The switcher is cached before DoAwake runs, so a subclass can already call Show or Hide
        /// inside DoAwake.
        /// </summary>
        internal virtual void Awake()
        {
            _uiDisplaySwitcher = GetComponent<UIDisplaySwitcher>();
            DoAwake();
        }

        public abstract void DoAwake();

        private void Start()
        {
            DoStart();
        }
        public abstract void DoStart();

        public void Show(bool anima)
        {
            _uiDisplaySwitcher.Show(anima);
        }

        public void Hide(bool anima)
        {
            _uiDisplaySwitcher.Hide(anima);
        }

        public event ViewEventHandler CloseRequested;
        public event ViewEventHandler ViewDestroyed;
        public event ViewEventHandler OpenRequested;
    }
}
