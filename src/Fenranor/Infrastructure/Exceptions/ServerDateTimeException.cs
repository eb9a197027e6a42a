/*
 * Exception that only passes its message to the base Exception.
 */
using System;

namespace Fenranor.Infrastructure.Exceptions
{
    public class ServerDateTimeException : Exception
    {
        public ServerDateTimeException(string message) : base(message)
        {
        }
    }
}
