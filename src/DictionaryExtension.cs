/*
 * Looks up key, returning the value type's default, such as null or 0, when the key is absent.
 */
using System.Collections.Generic;
using UnityEngine;

public static class DictionaryExtension
{
    public static Tvalue TryGet<Tkey, Tvalue>(this Dictionary<Tkey, Tvalue> dict, Tkey key)
    {
        dict.TryGetValue(key, out Tvalue value);
        return value;
    }
}
