/*
 * Combines lists into new lists. Join appends the lists in order through ShareJoin, where
 * ListJoinType decides what happens to an item equal to one already in the result. And keeps the
 * items of the first list that every other list also contains. Equality is the default comparison
 * used by List.Contains, and each check scans the whole list.
 */
using System;

namespace belrafen.Utilities.Collections
{
    using System.Collections.Generic;

    [Serializable]
    public static class ListHelper<T>
    {
        public static List<T> Join(List<T> listA, List<T> listB, ListJoinType joinType)
        {
            List<T> Ret = new List<T>();

            ShareJoin(ref Ret, listA, joinType);
            ShareJoin(ref Ret, listB, joinType);

            return Ret;
        }

        public static List<T> Join(ListJoinType joinType, params List<T>[] lists)
        {
            List<T> Ret = new List<T>();

            foreach (List<T> list in lists)
            {
                ShareJoin(ref Ret, list, joinType);
            }

            return Ret;
        }

        /// <summary>
        /// Order and repeats follow listA: {1,2,2} and {2,5} give {2,2}.
        /// </summary>
        public static List<T> And(List<T> listA, List<T> listB)
        {
            List<T> Ret = new List<T>();

            foreach (T obj in listA)
            {
                if (listB.Contains(obj))
                {
                    Ret.Add(obj);
                }
            }

            return Ret;
        }

        public static List<T> And(params List<T>[] lists)
        {
            List<T> Ret = new List<T>();

            // No lists give an empty result; one list gives a copy of it.
            if (lists.Length != 0)
            {
                foreach (T obj in lists[0])
                {
                    bool Contains = true;
                    for (int i = 1, n1 = lists.Length; i < n1; i++)
                    {
                        Contains &= lists[i].Contains(obj);
                    }

                    if (Contains)
                    {
                        Ret.Add(obj);
                    }
                }
            }

            return Ret;
        }

        /// <summary>
        /// Duplicates are checked against the whole result so far, including earlier items of the
        /// same list. With A {1,2,2} and B {2,3}, Join gives {1,2,2,2,3}, Cancel and any other type
        /// give {1,2,3}, and RaiseException throws at the second 2.
        /// </summary>
        private static void ShareJoin(ref List<T> retList, List<T> joinList, ListJoinType joinType)
        {
            foreach (T obj in joinList)
            {
                if (retList.Contains(obj))
                {
                    switch (joinType)
                    {
                        case ListJoinType.RaiseException:
                            {
                                string message = string.Format("項目 {0} は既に存在します。重複する項目の追加は許可されません。", obj.ToString());
                                throw new Exception(message);
                            }
                        case ListJoinType.Join:
                            retList.Add(obj);
                            break;
                        case ListJoinType.Cancel:
                            continue;
                        default:
                            break;
                    }
                }
                else
                {
                    retList.Add(obj);
                }
            }
        }
    }
}
