/*
 * Exception raised by LoadingSceneManager when it is used before Init.
 */
using System;

namespace Fenranor.Infrastructure.Exceptions
{
    public class LoadingSceneException : Exception
    {
        public LoadingSceneException(string message) : base(message)
        {
        }
    }
}
