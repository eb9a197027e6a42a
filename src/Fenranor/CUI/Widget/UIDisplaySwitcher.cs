/*
 * Shows or hides its own GameObject using one of four strategies chosen in the Inspector. Move
 * shifts it to a far local position and back to the origin. Hide toggles the active state.
 * MoveAndHide does both. Canvas enables or disables a Canvas on the same object. Show and Hide
 * mirror each other branch for branch, and a mode value outside these four does nothing.
 */
using System.ComponentModel;
using Fenranor.CUI.Exceptions;
using UnityEngine;

namespace Fenranor.CUI.Widget
{
    public class UIDisplaySwitcher : MonoBehaviour
    {
        private enum EType
        {
            [Description("關閉會移動到看不到的地方，顯示會歸0")]
            Move,

            [Description("Gameobject.SetActive(true/false)")]
            Hide,

            [Description("Gameobject.SetActive(true/false)")]
            MoveAndHide,

            [Description("Canvas.enable(true/false)")]
            Canvas,
        }

        /// <summary>
        /// Local offset that parks a Move or MoveAndHide view out of sight. Show resets the
        /// position to Vector3.zero, so these modes assume the view normally rests at its parent's
        /// origin.
        /// </summary>
        private static readonly Vector3 HidePosition = new Vector3(10000f, 10000f, 1f);

        [SerializeField] private EType eType;

        public void Show(bool anima)
        {
            if (eType == EType.Canvas)
            {
                // Canvas mode needs a Canvas on this same GameObject; without one, both Show and
                // Hide throw FenranorCUIException.
                var canvas = GetComponent<Canvas>();
                if (canvas == null)
                {
                    throw new FenranorCUIException("Canvas is null in this gameObject.");
                }

                canvas.enabled = true;
            }
            else if (eType == EType.Hide)
            {
                gameObject.SetActive(true);
            }
            else if (eType == EType.Move)
            {
                transform.localPosition = Vector3.zero;
            }
            else if (eType == EType.MoveAndHide)
            {
                transform.localPosition = Vector3.zero;
                gameObject.SetActive(true);
            }
        }

        public void Hide(bool anima)
        {
            if (eType == EType.Canvas)
            {
                var canvas = GetComponent<Canvas>();
                if (canvas == null)
                {
                    throw new FenranorCUIException("Canvas is null in this gameObject.");
                }

                canvas.enabled = false;
            }
            else if (eType == EType.Hide)
            {
                gameObject.SetActive(false);
            }
            else if (eType == EType.Move)
            {
                transform.localPosition = HidePosition;
            }
            else if (eType == EType.MoveAndHide)
            {
                transform.localPosition = HidePosition;
                gameObject.SetActive(false);
            }
        }
    }
}
