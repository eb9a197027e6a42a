/*
 * Generic base for lobby controllers that pair a UI panel with the window that owns it and an
 * event dispatcher. DoAwake and DoStart run the panel's own lifecycle first and then the subclass
 * hooks, while DoShow and DoHide pass straight to the panel. Coroutines and HTTP requests run on
 * the window component, since the controller is not a MonoBehaviour, and events go through the
 * injected dispatcher.
 */
using System;
using System.Collections;
using Fenranor.CUI.Views;
using Fenranor.Infrastructure.Event;
using Fenranor.Infrastructure.Http;
using UnityEngine;

namespace Launcher.Scripts.Domain.Lobby.Base.Controller
{
    public class LobbyViewController<T1, T2, T3> : ILobbyViewController
        where T1 : UIPanel
        where T2 : UIWindow
        where T3 : EventDispatcher
    {
        protected readonly T1 View;
        protected readonly T2 Window;

        private readonly T3 _eventDispatcher;

        protected LobbyViewController(T1 view, T2 window, T3 eventDispatcher)
        {
            View = view;
            Window = window;
            _eventDispatcher = eventDispatcher;
        }

        /// <summary>
        /// The panel initializes before the Awake hook, so subclasses can rely on an awakened View.
        /// </summary>
        public void DoAwake()
        {
            View.DoAwake();
            Awake();
        }

        public void DoStart()
        {
            View.DoStart();
            Start();
        }

        public void DoShow(bool anima)
        {
            View.Show(anima);
        }

        public void DoHide(bool anima)
        {
            View.Hide(anima);
        }

        protected virtual void Start()
        {
        }

        protected virtual void Awake()
        {
        }

        /// <summary>
        /// Coroutines live on Window, so they end when that window's GameObject is deactivated or
        /// destroyed.
        /// </summary>
        protected void StartCoroutine(IEnumerator enumerator)
        {
            Window.StartCoroutine(enumerator);
        }

        /// <summary>
        /// Only stops a coroutine when given the same enumerator instance that was started.
        /// </summary>
        protected void StopCoroutine(IEnumerator enumerator)
        {
            Window.StopCoroutine(enumerator);
        }

        protected void StopAllCoroutines()
        {
            Window.StopAllCoroutines();
        }

        /// <summary>
        /// Started on Window like other coroutines, so the request coroutine stops if the window
        /// goes inactive.
        /// </summary>
        protected void HttpPostRequest(string api, WWWForm www, Action<string> onSuccess, Action<string> onFail)
        {
            StartCoroutine(HttpPostMan.Post(api, www, onSuccess, onFail, 0));
        }

        protected void HttpGetRequest(string api, Action<string> onSuccess, Action<string> onFail)
        {
            StartCoroutine(HttpPostMan.Get(api, onSuccess, onFail, 0));
        }

        protected void Dispatch(EventBase evt)
        {
            _eventDispatcher.Dispatch(evt);
        }

        protected void AddEventListener(string eventName, Action<EventBase> e)
        {
            _eventDispatcher.AddEventListener(eventName, e);
        }

        protected void RemoveEventListener(string eventName, Action<EventBase> e)
        {
            _eventDispatcher.RemoveEventListener(eventName, e);
        }

        protected void RemoveAllEventListeners()
        {
            _eventDispatcher.RemoveAllListeners();
        }
    }
}
