/*
 * A launch-pad button display that, once started, reports its Inspector-set state through Click
 * whenever its required Button is pressed.
 */
using System;
using Launcher.Scripts.Domain.Lobby.Pod.FSM;
using UnityEngine;
using UnityEngine.UI;

namespace Launcher.Scripts.Domain.Lobby.Launcher.View.State
{
    [RequireComponent(typeof(Button))]
    public class PodStaticButtonState : PodStaticStateBase
    {
        public Action<EPodFSMState> Click;

        [SerializeField]
        private EPodFSMState state;

        private void Start()
        {
            GetComponent<Button>().onClick.AddListener(() => { Click?.Invoke(state); });
        }
    }
}
