/*
 * Stores key/value pairs as a serialized list of DictionaryProperties so Unity can save them on a
 * MonoBehaviour, and gives dictionary-style access by scanning that list. Every lookup, update,
 * removal and contains check walks the list from the start and compares keys with Equals. The
 * first matching entry wins, and the cost grows with the number of entries. Add appends without
 * checking for an existing key, while SetValue and the indexer setter update the first match or
 * fall back to Add.
 */
using System.Collections.Generic;
using Fenranor.Infrastructure.Exceptions;
using UnityEngine;

namespace Fenranor.Infrastructure.Collections.Dictionaries
{
    /// <summary>
    /// 留意：
    /// 如果要實作該類別需要有分別解決 key 與 value.
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    public abstract class SerializableDictionary<TKey, TValue> : MonoBehaviour
    {
        /// <summary>
        /// 用來序列化字典
        /// </summary>
        [SerializeField]
        private List<DictionaryProperties<TKey, TValue>> list;

        /// <summary>
        /// 查詢序列
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public TValue this[TKey key]
        {
            // Reading a key that is absent throws SerializableDictionaryException from Find rather
            // than returning a default.
            get { return Find(key).value; }
            // Writing updates the first matching entry in place or appends a new one, so the
            // indexer never creates a duplicate key.
            set { SetValue(key, value); }
        }

        /// <summary>
        /// 回傳序列的筆數
        /// </summary>
        public int Count => list.Count;

        /// <summary>
        /// 全部的 key.
        /// </summary>
        /// <returns></returns>
        public List<TKey> Keys()
        {
            // Returns a new list in stored order, so changing the returned list does not change
            // the dictionary.
            var keys = new List<TKey>();

            foreach (var properties in list)
            {
                keys.Add(properties.key);
            }

            return keys;
        }

        /// <summary>
        /// 全部的 value.
        /// </summary>
        /// <returns></returns>
        public List<TValue> Values()
        {
            var values = new List<TValue>();

            foreach (var properties in list)
            {
                values.Add(properties.value);
            }

            return values;
        }


        /// <summary>
        /// 加入
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void Add(TKey key, TValue value)
        {
            // Creates the backing list on the first Add if none exists yet.
            if (list == null) list = new List<DictionaryProperties<TKey, TValue>>();
            var properties = new DictionaryProperties<TKey, TValue>
            {
                value = value,
                key = key
            };

            // Appended even if the key already exists; later lookups only see the first entry with
            // that key.
            list.Add(properties);
        }

        /// <summary>
        /// 刪除
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool Remove(TKey key)
        {
            foreach (var properties in list)
            {
                if (properties.key.Equals(key))
                {
                    // Removing inside the foreach is followed at once by return, so the enumerator
                    // is never advanced after the list changes.
                    list.Remove(properties);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 找尋字典
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        /// <exception cref="SerializableDictionaryException"></exception>
        public DictionaryProperties<TKey, TValue> Find(TKey key)
        {
            foreach (var properties in list)
            {
                if (properties.key.Equals(key))
                {
                    return properties;
                }
            }
            
            throw new SerializableDictionaryException($"not found by key:{key}");
        }

        /// <summary>
        /// 設定 value, 使用 key
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void SetValue(TKey key, TValue value)
        {
            foreach (var properties in list)
            {
                if (properties.key.Equals(key))
                {
                    properties.value = value;
                    return;
                }
            }

            Add(key, value);
        }


        /// <summary>
        /// 字典是否包含 key.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool Contains(TKey key)
        {
            foreach (var properties in list)
            {
                if (properties.key.Equals(key))
                {
                    return true;
                }
            }

            return false;
        }


        public List<DictionaryProperties<TKey, TValue>>.Enumerator Enumerator()
        {
            // The enumerator walks the live list, so adding or removing entries during enumeration
            // invalidates it.
            return list.GetEnumerator();
        }

        public void Clear()
        {
            list.Clear();
        }
    }
}
