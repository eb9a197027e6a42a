/*
 * Sits between an ISocket and higher layers. The constructor subscribes to the socket's connected,
 * login, connection-lost and extension events and re-raises each one through this object's public
 * Action fields. Connect, Disconnect and Update are passed straight through to the socket. Destroy
 * removes those subscriptions so the socket no longer holds this object's handlers.
 */
using System;

namespace Fenranor.Infrastructure.Net
{
    /// <summary>
    /// <example>
    /// 
    /// 1. 初始化.
    ///     var socket = new SocketLayer(new SocketIO());
    /// 
    /// 2. 帳號登入成功後，連線 Socket.
    ///     socket.Connect();
    ///
    /// 3. 監聽上面 Connect 的結果訊息
    ///     socket.onLoginSuccessful += OnLoginSuccessful;
    /// 
    /// 4. 啟動 Update.
    ///     while(true) socket.Update();
    /// </example>
    /// </summary>
    public class SocketLayer
    {
        /// <summary>
        /// These are public delegate fields rather than events, so outside code can also replace or
        /// invoke them directly.
        /// </summary>
        public Action onConnected;
        public Action onLoginSuccessful;
        public Action onLoseConnecting;

        /// <summary>
        /// 服務器回傳的額外通知，主要是防止程式流程還沒跑完
        /// </summary>
        public Action<string, object> onExtensionHandler;

        private readonly ISocket _socket;

        public SocketLayer(ISocket socket)
        {
            _socket = socket;

            // 主要是由下而上冒泡， 直到傳給 view.
            _socket.onConnected += OnConnected;
            _socket.onLoginSuccessful += OnLoginSuccessful;
            _socket.onLoseConnecting += OnLoseConnecting;
            _socket.onExtensionHandler += OnExtensionHandler;
        }

        public void Destroy()
        {
            // Must unsubscribe the same four handlers the constructor added; otherwise the socket
            // keeps referencing this instance.
            _socket.onConnected -= OnConnected;
            _socket.onLoginSuccessful -= OnLoginSuccessful;
            _socket.onLoseConnecting -= OnLoseConnecting;
            _socket.onExtensionHandler -= OnExtensionHandler;
        }

        public void Connect()
        {
            _socket.Connect();
        }

        public void Disconnect()
        {
            _socket.Disconnect();
        }

        public void Update()
        {
            _socket.Update();
        }

        private void OnConnected()
        {
            onConnected?.Invoke();
        }

        private void OnLoginSuccessful()
        {
            onLoginSuccessful?.Invoke();
        }

        private void OnLoseConnecting()
        {
            onLoseConnecting?.Invoke();
        }


        private void OnExtensionHandler(string command, object obj)
        {
            // Each forwarder is null-safe, so events with no subscriber are dropped.
            onExtensionHandler?.Invoke(command, obj);
        }
    }
}
