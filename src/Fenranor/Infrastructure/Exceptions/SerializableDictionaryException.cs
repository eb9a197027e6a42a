/*
 * Exception thrown by SerializableDictionary.Find when no entry has the requested key.
 */
using System;

namespace Fenranor.Infrastructure.Exceptions
{
    public class SerializableDictionaryException : Exception
    {
        public SerializableDictionaryException(string message) : base(message)
        {
        }
    }
}
