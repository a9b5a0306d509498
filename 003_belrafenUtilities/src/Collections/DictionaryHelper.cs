/*
 * Merges dictionaries that share key and value types into a new dictionary and only reads the
 * inputs. Both Join overloads check their arguments and then feed each input, in argument order,
 * to ShareJoin, which copies the entries and uses DictionaryJoinType to settle keys that are
 * already present. First and last therefore mean first and last in argument order.
 */
using System;

namespace belrafen.Utilities.Collections
{
    using System.Collections.Generic;

    public static class DictionaryHelper<TKey, TValue>
    {
        public static Dictionary<TKey, TValue> Join(Dictionary<TKey, TValue> dictionaryA, Dictionary<TKey, TValue> dictionaryB, DictionaryJoinType joinType)
        {
            if (dictionaryA == null)
            {
                throw new ArgumentNullException("dictionaryA", "dictionaryA パラメータが null (Nothing in Visual Basic) 参照です。");
            }

            if (dictionaryB == null)
            {
                throw new ArgumentNullException("dictionaryB", "dictionaryB パラメータが null (Nothing in Visual Basic) 参照です。");
            }

            // Built with the default key comparer, so a comparer given to an input dictionary is
            // not carried over.
            Dictionary<TKey, TValue> ret = new Dictionary<TKey, TValue>();

            ShareJoin(ref ret, dictionaryA, joinType);
            ShareJoin(ref ret, dictionaryB, joinType);

            return ret;
        }

        public static Dictionary<TKey, TValue> Join(DictionaryJoinType joinType, params Dictionary<TKey, TValue>[] dictionaries)
        {
            if (dictionaries == null)
            {
                throw new ArgumentNullException("dictionaries", "dictionaries パラメータが null (Nothing in Visual Basic) 参照です。");
            }

            // At least one dictionary is required; with exactly one, the result holds the same
            // entries.
            if (dictionaries.Length == 0)
            {
                throw new ArgumentException("dictionaries パラメータには要素が存在しません。", "dictionaries");
            }

            Dictionary<TKey, TValue> ret = new Dictionary<TKey, TValue>();

            foreach (Dictionary<TKey, TValue> dictionary in dictionaries)
            {
                ShareJoin(ref ret, dictionary, joinType);
            }

            return ret;
        }

        /// <summary>
        /// Example with A {x:1} joined to B {x:2}: LastWinning gives x:2, FirstWinning gives x:1,
        /// RaiseException throws when it reaches x in B, and any other join type also keeps x:1.
        /// </summary>
        private static void ShareJoin(ref Dictionary<TKey, TValue> retDic, Dictionary<TKey, TValue> joinDic, DictionaryJoinType joinType)
        {
            foreach (TKey key in joinDic.Keys)
            {
                TValue value = joinDic[key];

                if (retDic.ContainsKey(key))
                {
                    switch (joinType)
                    {
                        case DictionaryJoinType.RaiseException:
                            {
                                // The exception carries the key's text and ends the whole Join, so
                                // the partly filled result is never returned.
                                string message = string.Format("キー {0} は既に存在します。重複するキーの登録は許可されません。", key.ToString());
                                throw new Exception(message);
                            }
                        case DictionaryJoinType.LastWinning:
                            retDic[key] = value;
                            break;
                        case DictionaryJoinType.FirstWinning:
                            // continue, like the default branch's break, skips the assignment and
                            // keeps the value stored earlier.
                            continue;
                        default:
                            break;
                    }
                }
                else
                {
                    retDic[key] = value;
                }
            }
        }
    }
}
