using Launcher.Scripts.DialogSystem.Dialog.Views.Base;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Launcher.Scripts.DialogSystem.Dialog.Views
{
    /// <summary>
    /// Dialog view with one confirm button; the Start listener calls whatever ConfirmAction holds
    /// at click time, so controllers can swap it later.
    /// </summary>
    public class DialogView2 : DialogView
    {
        public Action ConfirmAction;

        [SerializeField] private Button btnConfirm;

        private void Start()
        {
            btnConfirm.onClick.AddListener(() => { ConfirmAction?.Invoke(); });
        }
    }
}
