using System;
using System.Collections.Generic;
using Launcher.Scripts.DialogSystem.Dialog.Controllers;
using Launcher.Scripts.DialogSystem.Dialog.Views;
using Launcher.Scripts.DialogSystem.Dialog.Views.Base;
using UnityEngine;

namespace Launcher.Scripts.DialogSystem.Handler
{
    /// <summary>
    /// Maps each EViewId to a routine that builds the matching controller for one view in the views
    /// array. DoUpdate checks the id, picks the view by position, hides every view, runs the
    /// controller, then shows the chosen view. Each routine casts to its view subclass, so a slot
    /// holding the wrong subclass throws InvalidCastException.
    /// </summary>
    public class DialogHandler : DialogBaseHandler
    {
        public enum EViewId
        {
            /// <summary>
            /// Values start at 1; DoUpdate subtracts 1 to get the array index.
            /// </summary>
            Id01 = 1,
            Id02,
            Id03,
        }

        [SerializeField] private DialogView[] views;

        private Dictionary<EViewId, Action<DialogView, string, Action, Action>> _actions;

        public override void DoStart()
        {
            _actions = new Dictionary<EViewId, Action<DialogView, string, Action, Action>>
            {
                { EViewId.Id01, DoView1 },
                { EViewId.Id02, DoView2 },
                { EViewId.Id03, DoView3 },
            };
        }

        public void DoUpdate(EViewId viewId, string message)
        {
            // Convenience overload with no callbacks; only the Id03 routine uses callbacks.
            DoUpdate(viewId, message, null, null);
        }

        public void DoUpdate(EViewId viewId, string message, Action onConfirm, Action onCancel)
        {
            if (!_actions.ContainsKey(viewId))
            {
                throw new ArgumentOutOfRangeException("not found by viewId:" + viewId);
            }

            // For example, Id03 = 3 gives index 2, so the views array order must match the enum
            // order.
            var index = (int)viewId - 1;
            var view = views[index];
            // All views are hidden first, so only the chosen one ends up visible.
            foreach (var cell in views)
            {
                cell.DoHide();
            }

            _actions[viewId].Invoke(view, message, onConfirm, onCancel);
            view.DoShow();
        }

        private void DoView1(DialogView view, string message, Action onConfirm, Action onCancel)
        {
            var controller = new DialogView1Controller((DialogView1)view, message);
            controller.Execute();
        }

        private void DoView2(DialogView view, string message, Action onConfirm, Action onCancel)
        {
            var controller = new DialogView2Controller((DialogView2)view, message);
            controller.Execute();
        }

        private void DoView3(DialogView view, string message, Action onConfirm, Action onCancel)
        {
            var controller = new DialogView3Controller((DialogView3)view, message, onConfirm, onCancel);
            controller.Execute();
        }
    }
}
