/*
 * Fits an array of bytes, shorts, ints or longs to a requested length, with four copies of one
 * algorithm that differ only in element type. A shorter input is repeated from its start until the
 * result is full. An input at least as long is folded onto the result by wrapping the write index,
 * and the OperatorType decides whether later elements AND, OR or XOR into what earlier ones wrote,
 * or overwrite it. SymmetricCrypt uses the byte version to turn key text into a key and an IV of
 * the algorithm's size.
 */
namespace belrafen.Utilities
{
    using System;

    [Serializable]
    public static class ArrayValue
    {
        /// <summary>
        /// Always returns a new array of exactly size elements and never writes to value. Worked
        /// example for the folding path with value {3,6,5,12} and size 2: And gives {1,4}, Or
        /// {7,14}, Xor {6,10}, and any other operator {5,12}.
        /// </summary>
        public static byte[] ResizeByteArray(byte[] value, int size, OperatorType type)
        {
            byte[] Ret = new byte[size];

            // Taken only when value is strictly shorter; equal lengths go to the folding path,
            // where every operator then amounts to a plain copy. value must hold at least one
            // element here, because it is read from index 0.
            if (value.Length < size)
            {
                int SrcIndex = 0;
                for (int RetIndex = 0, RetLength = Ret.Length; RetIndex < RetLength; RetIndex++)
                {
                    // SrcIndex wraps to 0 after the last element, so value {1,2,3} with size 5
                    // yields {1,2,3,1,2}.
                    Ret[RetIndex] = value[SrcIndex++];
                    if (SrcIndex >= value.Length)
                    {
                        SrcIndex = 0;
                    }
                }
            }
            else
            {
                // RetIndex wraps to 0 after each size writes, so source element k lands in slot k
                // mod size; with {3,6,5,12} and size 2, slot 0 receives 3 then 5 and slot 1
                // receives 6 then 12.
                int RetIndex = 0;
                for (int SrcIndex = 0, SrcLength = value.Length; SrcIndex < SrcLength; SrcIndex++)
                {
                    switch (type)
                    {
                        case OperatorType.And:
                            // The first size elements are copied so the AND starts from real
                            // values rather than the zeros of the new array; later ones are ANDed
                            // in, giving {3&5, 6&12} = {1,4}. The cast is needed because & on
                            // bytes yields int.
                            Ret[RetIndex] = (SrcIndex < size) ? value[SrcIndex] : (byte)(Ret[RetIndex] & value[SrcIndex]);
                            RetIndex++;
                            break;
                        case OperatorType.Or:
                            // Or and Xor need no first-pass case because the result starts zeroed
                            // and x|0 and x^0 are x; the example gives {3|5, 6|12} = {7,14} for Or
                            // and {3^5, 6^12} = {6,10} for Xor.
                            Ret[RetIndex++] |= value[SrcIndex];
                            break;
                        case OperatorType.Xor:
                            Ret[RetIndex++] ^= value[SrcIndex];
                            break;
                        default:
                            // Any other operator value overwrites, so each slot keeps the last
                            // element that wraps onto it: {5,12} in the example.
                            Ret[RetIndex++] = value[SrcIndex];
                            break;
                    }
                    if (RetIndex >= Ret.Length)
                    {
                        RetIndex = 0;
                    }
                }
            }

            return Ret;
        }

        /// <summary>
        /// Passes OperatorType.None as the folding operator.
        /// </summary>
        public static byte[] ResizeByteArray(byte[] value, int size)
        {
            return ResizeByteArray(value, size, OperatorType.None);
        }

        /// <summary>
        /// Same repeat-or-fold algorithm as ResizeByteArray for short elements; the And branch
        /// casts back to short because &amp; on shorts yields int.
        /// </summary>
        public static short[] ResizeShortArray(short[] value, int size, OperatorType type)
        {
            short[] Ret = new short[size];

            if (value.Length < size)
            {
                int SrcIndex = 0;
                for (int RetIndex = 0, RetLength = Ret.Length; RetIndex < RetLength; RetIndex++)
                {
                    Ret[RetIndex] = value[SrcIndex++];
                    if (SrcIndex >= value.Length)
                    {
                        SrcIndex = 0;
                    }
                }
            }
            else
            {
                int RetIndex = 0;
                for (int SrcIndex = 0, SrcLength = value.Length; SrcIndex < SrcLength; SrcIndex++)
                {
                    switch (type)
                    {
                        case OperatorType.And:
                            Ret[RetIndex] = (SrcIndex < size) ? value[SrcIndex] : (short)(Ret[RetIndex] & value[SrcIndex]);
                            RetIndex++;
                            break;
                        case OperatorType.Or:
                            Ret[RetIndex++] |= value[SrcIndex];
                            break;
                        case OperatorType.Xor:
                            Ret[RetIndex++] ^= value[SrcIndex];
                            break;
                        default:
                            Ret[RetIndex++] = value[SrcIndex];
                            break;
                    }
                    if (RetIndex >= Ret.Length)
                    {
                        RetIndex = 0;
                    }
                }
            }

            return Ret;
        }

        public static short[] ResizeShortArray(short[] value, int size)
        {
            return ResizeShortArray(value, size, OperatorType.None);
        }

        /// <summary>
        /// Same algorithm for int elements; no cast is needed because &amp; on ints already yields
        /// int.
        /// </summary>
        public static int[] ResizeIntArray(int[] value, int size, OperatorType type)
        {
            int[] Ret = new int[size];

            if (value.Length < size)
            {
                int SrcIndex = 0;
                for (int RetIndex = 0, RetLength = Ret.Length; RetIndex < RetLength; RetIndex++)
                {
                    Ret[RetIndex] = value[SrcIndex++];
                    if (SrcIndex >= value.Length)
                    {
                        SrcIndex = 0;
                    }
                }
            }
            else
            {
                int RetIndex = 0;
                for (int SrcIndex = 0, SrcLength = value.Length; SrcIndex < SrcLength; SrcIndex++)
                {
                    switch (type)
                    {
                        case OperatorType.And:
                            Ret[RetIndex] = (SrcIndex < size) ? value[SrcIndex] : (Ret[RetIndex] & value[SrcIndex]);
                            RetIndex++;
                            break;
                        case OperatorType.Or:
                            Ret[RetIndex++] |= value[SrcIndex];
                            break;
                        case OperatorType.Xor:
                            Ret[RetIndex++] ^= value[SrcIndex];
                            break;
                        default:
                            Ret[RetIndex++] = value[SrcIndex];
                            break;
                    }
                    if (RetIndex >= Ret.Length)
                    {
                        RetIndex = 0;
                    }
                }
            }

            return Ret;
        }

        public static int[] ResizeIntArray(int[] value, int size)
        {
            return ResizeIntArray(value, size, OperatorType.None);
        }

        /// <summary>
        /// Same algorithm for long elements.
        /// </summary>
        public static long[] ResizeLongArray(long[] value, int size, OperatorType type)
        {
            long[] Ret = new long[size];

            if (value.Length < size)
            {
                int SrcIndex = 0;
                for (int RetIndex = 0, RetLength = Ret.Length; RetIndex < RetLength; RetIndex++)
                {
                    Ret[RetIndex] = value[SrcIndex++];
                    if (SrcIndex >= value.Length)
                    {
                        SrcIndex = 0;
                    }
                }
            }
            else
            {
                int RetIndex = 0;
                for (int SrcIndex = 0, SrcLength = value.Length; SrcIndex < SrcLength; SrcIndex++)
                {
                    switch (type)
                    {
                        case OperatorType.And:
                            Ret[RetIndex] = (SrcIndex < size) ? value[SrcIndex] : (Ret[RetIndex] & value[SrcIndex]);
                            RetIndex++;
                            break;
                        case OperatorType.Or:
                            Ret[RetIndex++] |= value[SrcIndex];
                            break;
                        case OperatorType.Xor:
                            Ret[RetIndex++] ^= value[SrcIndex];
                            break;
                        default:
                            Ret[RetIndex++] = value[SrcIndex];
                            break;
                    }
                    if (RetIndex >= Ret.Length)
                    {
                        RetIndex = 0;
                    }
                }
            }

            return Ret;
        }

        public static long[] ResizeLongArray(long[] value, int size)
        {
            return ResizeLongArray(value, size, OperatorType.None);
        }
    }
}
