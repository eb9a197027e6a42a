/*
 * Base for dialog views: carries its view id and a message label. It shows itself by moving to the
 * local origin and hides by moving to Constants.HidePosition, so the GameObject stays active
 * either way.
 */
using Launcher.Scripts.DialogSystem.Handler;
using Launcher.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Launcher.Scripts.DialogSystem.Dialog.Views.Base
{
    public class DialogView : MonoBehaviour
    {
        [Tooltip("指定唯一識別編號")] [SerializeField]
        private DialogHandler.EViewId viewId;

        [SerializeField] private Text txtMessage;

        public DialogHandler.EViewId ViewId => viewId;

        public void SetMessage(string value)
        {
            txtMessage.text = value;
        }


        public void DoHide()
        {
            transform.localPosition = Constants.HidePosition;
        }

        public void DoShow()
        {
            transform.localPosition = Vector3.zero;
        }
    }
}
