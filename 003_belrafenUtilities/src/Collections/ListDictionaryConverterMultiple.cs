/*
 * Groups a list on two levels: the KeyValue delegate picks the outer key, KeyInnerValue picks the
 * inner key, and each inner entry holds the items with that pair of keys in list order. Both
 * delegates are called once for each item, outer first.
 */
using System;

namespace belrafen.Utilities.Collections
{
    using System.Collections.Generic;

    [Serializable]
    public static class ListDictionaryConverterMultiple<TKey, TKeyInner, TValue>
    {
        public delegate TKey KeyValue(TValue value);
        public delegate TKeyInner KeyInnerValue(TValue value);

        public static Dictionary<TKey, Dictionary<TKeyInner, TValue[]>> ToDictinary(
            List<TValue> list,
            KeyValue GetKeyValue,
            KeyInnerValue GetKeyInnerValue
            )
        {
            Dictionary<TKey, Dictionary<TKeyInner, TValue[]>> Ret = new Dictionary<TKey, Dictionary<TKeyInner, TValue[]>>();

            foreach (TValue value in list)
            {
                TKey Key = GetKeyValue(value);
                TKeyInner KeyInner = GetKeyInnerValue(value);

                // A new outer key always starts a new inner dictionary with a one-item array; a
                // known outer key with a new inner key adds only the array.
                if (!Ret.ContainsKey(Key))
                {
                    Ret[Key] = new Dictionary<TKeyInner, TValue[]>();
                    Ret[Key][KeyInner] = new TValue[1];
                    Ret[Key][KeyInner][0] = value;
                }
                else if (!Ret[Key].ContainsKey(KeyInner))
                {
                    Ret[Key][KeyInner] = new TValue[1];
                    Ret[Key][KeyInner][0] = value;
                }
                else
                {
                    TValue[] Tmp = Ret[Key][KeyInner];
                    // Appending grows the array by one, copying its items, and stores the new
                    // array back because Array.Resize replaces the reference.
                    Array.Resize(ref Tmp, Tmp.Length + 1);
                    Tmp[Tmp.Length - 1] = value;
                    Ret[Key][KeyInner] = Tmp;
                }
            }

            return Ret;
        }
    }
}
