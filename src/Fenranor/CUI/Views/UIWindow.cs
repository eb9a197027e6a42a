/*
 * Top-level window that keeps named UIPanels in a StringUIPanelDict component on the same object.
 * It can enable or disable its whole Canvas, hide every panel, or switch to one panel by name. The
 * parameterless Show and Hide toggle the Canvas directly, while the inherited Show(bool) and
 * Hide(bool) go through the UIDisplaySwitcher.
 */
using UnityEngine;
using UnityEngine.UI;
using Fenranor.CUI.Widget;

namespace Fenranor.CUI.Views
{
    [RequireComponent(typeof(Canvas))]
    [RequireComponent(typeof(CanvasScaler))]
    [RequireComponent(typeof(StringUIPanelDict))]
    public class UIWindow : Core.UILayer
    {
        private StringUIPanelDict _panels; 
        private Canvas _canvas;
        
        public override void DoAwake()
        {
            _canvas = GetComponent<Canvas>();
            _panels = GetComponent<StringUIPanelDict>();
            foreach (var key in _panels.Keys())
            {
                var panel = _panels.Find(key).value;
                AddPanel(key, panel);
            }
        }

        public override void DoStart()
        {
        }

        private void AddPanel(string key, UIPanel panel)
        {
            _panels.Add(key, panel);
        }

        public UIPanel Find(string panelName)
        {
            return _panels.Find(panelName).value;
        }

        /// <summary>
        /// Uses as, so a panel of another type yields null instead of throwing.
        /// </summary>
        public T Find<T>(string panelName) where T : UIPanel
        {
            return _panels.Find(panelName).value as T;
        }

        public void Hide()
        {
            _canvas.enabled = false;
        }

        public void Show()
        {
            _canvas.enabled = true;
        }

        /// <summary>
        /// Each hide is non-animated, so every panel raises CloseRequested.
        /// </summary>
        public void HideAll()
        {
            foreach (var panel in _panels.Values())
            {
                panel.Hide(false);
            }
        }

        /// <summary>
        /// Walks every key. The matching panel is shown with the given anima flag, and all others
        /// are hidden at once, which raises CloseRequested on each of them. An unknown name hides
        /// every panel.
        /// </summary>
        public void Change(string panelName, bool anima)
        {
            foreach (var key in _panels.Keys())
            {
                var panel = _panels.Find(key).value;
                if (key.Equals(panelName))
                {
                    panel.Show(anima);
                }
                else
                {
                    panel.Hide(false);
                }
            }
        }   
    }
}
