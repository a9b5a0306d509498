/*
 * Groups a list into a dictionary that maps each key, computed from an item by the caller's
 * KeyValue delegate, to the array of items with that key in list order. The strings ab, b and ac
 * keyed by first letter give a: [ab, ac] and b: [b].
 */
using System;

namespace belrafen.Utilities.Collections
{
    using System.Collections.Generic;

    [Serializable]
    public static class ListDictionaryConverter<TKey, TValue>
    {
        public delegate TKey KeyValue(TValue value);

        public static Dictionary<TKey, TValue[]> ToDictionary(List<TValue> list, KeyValue GetKeyValue)
        {
            Dictionary<TKey, TValue[]> Ret = new Dictionary<TKey, TValue[]>();

            foreach (TValue value in list)
            {
                TKey Key = GetKeyValue(value);

                if (!Ret.ContainsKey(Key))
                {
                    Ret[Key] = new TValue[1];
                    Ret[Key][0] = value;
                }
                else
                {
                    TValue[] Tmp = Ret[Key];
                    // Each repeat of a key grows its array by one, which copies the existing
                    // items, and the new array is stored back because Array.Resize replaces the
                    // reference.
                    Array.Resize(ref Tmp, Tmp.Length + 1);
                    Tmp[Tmp.Length - 1] = value;
                    Ret[Key] = Tmp;
                }
            }

            return Ret;
        }
    }
}
