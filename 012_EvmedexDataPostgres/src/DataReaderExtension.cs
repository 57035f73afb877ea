/*
 * Reads a column as an array of strings: a NULL column gives an empty array, a smallint array is
 * converted element by element to text, a single string becomes a one-element array, and any other
 * array has each element converted with ToString, with null elements staying null.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace Evmedex.Data.Postgres
{
    public static class DataReaderExtension
    {
        public static string?[] GetStringArray(this DbDataReader reader, int index)
        {
            if (!reader.IsDBNull(index))
            {
                object value = reader.GetValue(index);
                // The short[] case is tested before the general Array case, so smallint arrays
                // always go through the LINQ conversion.
                if (value is short[] shorts)
                {
                    return ((IEnumerable<short>)shorts).Select((short x) => x.ToString()).ToArray();
                }

                if (value is string text)
                {
                    return [text];
                }

                if (value is Array array)
                {
                    string?[] result = new string?[array.Length];
                    for (int i = 0; i < array.Length; i++)
                    {
                        result[i] = array.GetValue(i)?.ToString();
                    }

                    return result;
                }

                return (value as string[])!;
            }

            return [];
        }
    }
}
