/*
 * Routes a pointer click to one of three overridable hooks according to the pointer button. The
 * base hooks do nothing, so a subclass overrides only the buttons it needs.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Fenranor.Components.Widget
{
    public class RightClick : MonoBehaviour, IPointerClickHandler
    {
        public void OnPointerClick(PointerEventData eventData)
        {
            // Any other button value falls through, and no hook is called.
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                OnLeftClick();
            }
            else if (eventData.button == PointerEventData.InputButton.Middle)
            {
                OnMiddleClick();
            }
            else if (eventData.button == PointerEventData.InputButton.Right)
            {
                OnRightClick();
            }
        }

        protected virtual void OnLeftClick()
        {
        }

        protected virtual void OnMiddleClick()
        {
        }

        protected virtual void OnRightClick()
        {
        }
    }
}
