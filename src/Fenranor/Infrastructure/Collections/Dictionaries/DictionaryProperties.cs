using System;

namespace Fenranor.Infrastructure.Collections.Dictionaries
{
    /// <summary>
    /// 序列化字典所要用到的類別.
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    [Serializable]
    public class DictionaryProperties<TKey, TValue>
    {
        /// <summary>
        /// Public fields rather than properties, so field-based serializers can store each
        /// key/value pair.
        /// </summary>
        public TKey key;
        public TValue value;
    }
}
