/*
 * Shows one launch-pad display for the current pod state. Awake maps each state to its display
 * object, Changed hides them all and activates the mapped one, and DoStart routes every button
 * display's click through the single Click action.
 */
using System.Collections.Generic;
using Launcher.Scripts.Domain.Lobby.Launcher.View.State;
using Launcher.Scripts.Domain.Lobby.Pod.FSM;
using UnityEngine;
using UnityEngine.Events;

namespace Launcher.Scripts.Domain.Lobby.Launcher.View
{
    public class PodLaunchBtnStateHandler : MonoBehaviour
    {
        public UnityAction<EPodFSMState> Click;

        [Tooltip("下載中")]
        [SerializeField]
        private PodStaticButtonState btnDownload;

        [Tooltip("遊戲")]
        [SerializeField]
        private PodStaticButtonState btnPlay;

        [Tooltip("遊戲進行中")]
        [SerializeField]
        private PodStaticStateBase goRunning;

        [Tooltip("有新檔案可更新")]
        [SerializeField]
        private PodStaticButtonState btnUpdate;

        [SerializeField]
        private PodStaticDownloadingState podStaticDownloadingState;
        
        private Dictionary<EPodFSMState, PodStaticStateBase> _buttons;

        private void Awake()
        {
            // WaitingToExecute and Stop share the play button, so one object serves both states.
            _buttons = new Dictionary<EPodFSMState, PodStaticStateBase>
            {
                { EPodFSMState.Downloadable, btnDownload },
                { EPodFSMState.WaitingToExecute, btnPlay },
                { EPodFSMState.Stop, btnPlay },
                { EPodFSMState.Downloading, podStaticDownloadingState },
                { EPodFSMState.Play, goRunning },
                { EPodFSMState.Update, btnUpdate }
            };
        }

        public void DoStart()
        {
            foreach (var e in _buttons.Values)
            {
                // Only button displays get a handler; the downloading and running displays are
                // skipped unless they are button states.
                if (e is PodStaticButtonState btn)
                {
                    // Reads Click when the button fires, so LaunchPadController's assignment works
                    // whatever the order.
                    btn.Click = state => { Click?.Invoke(state); };
                }
            }
        }

        public void Changed(EPodFSMState e)
        {
            HideAll();
            _buttons[e]?.DoShow();
            Debug.Log("當前按鈕狀態：" + e);
        }

        /// <summary>
        /// Updates progress even while the downloading display is hidden.
        /// </summary>
        public void SetDownloadingProgress(float progress)
        {
            podStaticDownloadingState.SetProgress(progress);
        }

        private void HideAll()
        {
            if (_buttons.Count == 0) return;

            foreach (var e in _buttons.Values)
            {
                e.DoHide();
            }
        }
    }
}
