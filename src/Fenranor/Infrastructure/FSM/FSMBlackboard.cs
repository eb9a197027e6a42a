/*
 * String-keyed store of untyped values that FSM exposes through its blackboard methods, so states
 * can share data without referencing each other.
 */
using System.Collections.Generic;

namespace Fenranor.Infrastructure.FSM
{
    public class FSMBlackboard
    {
        private readonly Dictionary<string, object> _data;

        public FSMBlackboard()
        {
            _data = new Dictionary<string, object>();
        }

        public void Set(string key, object value)
        {
            // Set adds or overwrites, so a key holds only its latest value.
            if (!_data.ContainsKey(key))
            {
                _data.Add(key, value);
            }
            else
            {
                _data[key] = value;
            }
        }

        public T Get<T>(string key)
        {
            if (_data.ContainsKey(key))
            {
                // Throws InvalidCastException when the stored value is not a T. A missing key
                // returns default(T), which cannot be told apart from a stored default; TryGet
                // reports the difference.
                return (T)_data[key];
            }

            return default(T);
        }

        public bool TryGet<T>(string key, out T value)
        {
            if (_data.ContainsKey(key))
            {
                value = (T)_data[key];
                return true;
            }

            value = default(T);
            return false;
        }

        public void Remove(string key)
        {
            if (_data.ContainsKey(key))
            {
                _data.Remove(key);
            }
        }

        public bool Contains(string key)
        {
            return _data.ContainsKey(key);
        }

        public void Clear()
        {
            _data.Clear();
        }
    }
}
