/*
 * An exception type that carries only a message.
 */
using System;

namespace Launcher.Scripts.Exception
{
    public class LauncherException : System.Exception
    {
        public LauncherException(string message) : base(message)
        {
        }
    }
}
