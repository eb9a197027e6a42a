/*
 * Base MonoBehaviour for a lobby screen that owns one event dispatcher, a window, named view
 * controllers and a handler, and runs their lifecycles in a fixed order. Awake builds the
 * dispatcher and the controller table, lets the subclass register panels and its handler, then
 * awakens the controllers, the handler and finally the subclass hook. Start repeats that order.
 */
using Fenranor.CUI.Views;
using System.Collections.Generic;
using UnityEngine;
using Launcher.Scripts.Domain.Lobby.Handler;
using Launcher.Scripts.Domain.Lobby.Base.Controller;
using Fenranor.Infrastructure.Event;

namespace Launcher.Scripts.Domain.Lobby.Base
{
    public abstract class LobbyGUIBase<TWindow, THandler> : MonoBehaviour, ILobbyGUIBase
        where TWindow : UIWindow
        where THandler : IGUIHandler
    {
        protected EventDispatcher EventDispatcher => _eventDispatcher;

        private Dictionary<string, ILobbyViewController> _viewControllers;

        private EventDispatcher _eventDispatcher;

        protected abstract void InitHandler();
        protected abstract void InitPanel();
        protected abstract TWindow GetWindow();
        protected abstract THandler GetHandler();

        protected virtual void Awake()
        {
            _eventDispatcher = new EventDispatcher();
            
            GetWindow().DoAwake();
            
            // Created before InitPanel so that AddController calls made there have a table to
            // write to.
            _viewControllers = new Dictionary<string, ILobbyViewController>();
            
            InitPanel();
            
            InitHandler();
            
            foreach (var e in _viewControllers.Values)
            {
                e.DoAwake();
            }
            
            GetHandler().DoAwake();
            
            DoAwake();
        }

        private void Start()
        {
            GetWindow().DoStart();
            
            foreach (var e in _viewControllers.Values)
            {
                e.DoStart();
            }
            
            GetHandler().DoStart();
            
            DoStart();
        }

        protected virtual void DoAwake()
        {
        }

        protected virtual void DoStart()
        {
        }

        protected void AddController(string controllerName, ILobbyViewController controller)
        {
            // Dictionary.Add throws on a duplicate name.
            _viewControllers.Add(controllerName, controller);
        }

        public T1 GetController<T1>(string controllerName) where T1 : class, ILobbyViewController
        {
            // Throws for an unknown name; returns null when the stored controller is not a T1.
            return _viewControllers[controllerName] as T1;
        }
    }
}
