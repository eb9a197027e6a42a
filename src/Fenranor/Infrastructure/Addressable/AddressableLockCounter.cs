/*
 * Counter with atomic increments and decrements. Every decrement notifies Completed, passing true
 * once the count has fallen to zero or below and false otherwise.
 */
using System;
using System.Threading;
using UnityEngine;

namespace Fenranor.Infrastructure.Addressable
{
    public class AddressableLockCounter
    {
        private int _counter = 0;
        /// <summary>
        /// This is a public delegate field, so assigning to it replaces any earlier subscribers.
        /// </summary>
        public Action<bool> Completed;

        public int Increment()
        {
            return Interlocked.Increment(ref _counter);
        }

        public int Decrement()
        {
            int value = Interlocked.Decrement(ref _counter);
            Debug.Log("AddressableLockCounter::Decrement " + value);
            Completed?.Invoke(value <= 0);
            return value;
        }
    }
}
