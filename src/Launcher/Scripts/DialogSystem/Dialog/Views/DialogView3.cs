using Launcher.Scripts.DialogSystem.Dialog.Views.Base;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Launcher.Scripts.DialogSystem.Dialog.Views
{
    /// <summary>
    /// Dialog view with confirm and cancel buttons. The Start listeners call the current
    /// ConfirmAction or CancelAction at click time, so controllers can assign them after Start.
    /// </summary>
    public class DialogView3 : DialogView
    {
        public Action ConfirmAction;
        public Action CancelAction;

        [SerializeField] private Button btnConfirm;

        [SerializeField] private Button btnCancel;

        private void Start()
        {
            btnConfirm.onClick.AddListener(() => { ConfirmAction?.Invoke(); });
            btnCancel.onClick.AddListener(() => { CancelAction?.Invoke(); });
        }
    }
}
