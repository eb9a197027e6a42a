/*
 * Singleton that routes messages to two handlers, a bubble pop and a modal dialog, sharing one
 * canvas. Every message call first hides all handlers, which also stops the canvas drawing, then
 * re‑enables the canvas and fills and shows one handler. Start calls DoStart on each handler and
 * must run before any message call, because DialogHandler builds its view table there.
 */
using Launcher.Scripts.DialogSystem.Handler;
using Fenranor.Infrastructure.Singleton;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Launcher.Scripts.DialogSystem
{
    public class DialogManager : FNSingletonBehaviorBase<DialogManager>
    {
        [FormerlySerializedAs("bubbleHandler")]
        [Header("Handlers")]
        [Tooltip("泡泡訊息不會影響使用者在進行遊戲，往往只是一般訊息告知")]
        [SerializeField] private PopHandler popHandler;

        [Tooltip("此訊息會影響使用者，會彈跳出訊息確認框，使用者必須要確認或取消將取訊息關閉")]
        [SerializeField] private DialogHandler dialogHandler;

        // ref
        [Header("UI")]
        [SerializeField] private Canvas canvas;

        private List<IDialogHandler> _handlers;

        protected override void DoAwake()
        {
            base.DoAwake();

            // The list is built in DoAwake so it exists before Start walks it.
            _handlers = new List<IDialogHandler>
            {
                popHandler,
                dialogHandler
            };
        }

        private void Start()
        {
            foreach (var handler in _handlers)
            {
                handler.DoStart();
            }
        }

        /// <summary>
        /// 訊息 DialogView1、DialogView2
        /// </summary>
        public void DoDialogMessage(DialogHandler.EViewId viewId, string message)
        {
            // HideAll disables the canvas, so SetEnableDraw(true) must come after it, not before.
            HideAll();
            SetEnableDraw(true);
            dialogHandler.DoUpdate(viewId, message);
            dialogHandler.DoShow();
        }

        public void DoBubbleMessage(string message)
        {
            HideAll();
            SetEnableDraw(true);
            popHandler.Show(message);
        }


        /// <summary>
        /// onCancel may be omitted; the cancel button then only closes the dialog.
        /// </summary>
        public void DoConfirmMessage(string message, Action onConfirm, Action onCancel = null)
        {
            HideAll();
            SetEnableDraw(true);
            dialogHandler.DoUpdate(DialogHandler.EViewId.Id03, message, onConfirm, onCancel);
            dialogHandler.DoShow();
        }

        public void HideAll()
        {
            foreach (var handler in _handlers)
            {
                handler.DoHide();
            }

            SetEnableDraw(false);
        }

        private void SetEnableDraw(bool value)
        {
            canvas.enabled = value;
        }
    }
}
