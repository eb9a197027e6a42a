/*
 * Concrete, non-generic SerializableDictionary subclasses, each marked Serializable, giving every
 * key and value pairing a fixed type that Unity's serializer can store.
 */
using System;
using UnityEngine;

namespace Fenranor.Infrastructure.Collections.Dictionaries.Modules
{
    [Serializable] public class IntFloatDictionary : SerializableDictionary<int, float> { }

    [Serializable] public class StringColorDictionary : SerializableDictionary<string, Color> { }

    [Serializable] public class StringGameObjectDictionary : SerializableDictionary<string, GameObject> { }

    [Serializable] public class StringIntDictionary : SerializableDictionary<string, int> { }

    [Serializable] public class StringStringDictionary : SerializableDictionary<string, string> { }
}
