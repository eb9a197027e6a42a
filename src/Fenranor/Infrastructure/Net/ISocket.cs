/*
 * Network connection contract: Connect, Disconnect and Update drive it, while events report
 * connection, login success, lost connection and string-keyed extension messages.
 */
using System;

namespace Fenranor.Infrastructure.Net
{
    public interface ISocket
    {
        public event Action onConnected;
        public event Action onLoginSuccessful;
        public event Action onLoseConnecting;
        public event Action<string, object> onExtensionHandler;
        public void Connect();
        public void Disconnect();
        public void Update();
    }
}
