/*
 * Extension methods that turn IDataReader and IRow columns into nullable or converted values, add
 * parameters to IExecutor commands, rebuild parent/child trees from flat query rows, bulk-insert
 * objects in chunks, and convert connection information to and from JSON-friendly dictionaries.
 * Most reader helpers follow one pattern: test the column for database NULL first and call the
 * typed getter only when a value is present, so NULL becomes null or a stated default. Tree
 * reading runs in two phases: the row callback only records wrappers tagged with an ordinal, and
 * the end callback links parents, creates nodes, optionally relativizes bodies and fills child
 * arrays, in that order. Connection-info serialization shares one static JsonSerializerOptions
 * instance and one private Expose routine that both the public Expose and Serialize call.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Evmedex.Data.Common.ObjectModel;
using Evmedex.Collections;
using Evmedex.Hierarchizations;
using System.Data;
using Evmedex.Security;

namespace Evmedex.Data
{

    /// <summary>
    /// <see cref="System.Data.IDataReader"/> 形式扩展。
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// 读取字符串，并返回 null 值表示数据库为空值，而非空字符串。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static string GetNullableString(this IDataReader reader, int index)
        {
            // The NULL test has to come first, because the typed getter is only reached for a
            // column that holds a value. An empty string stored in the column is returned as an
            // empty string, so callers can still tell it apart from a NULL.
            if (!reader.IsDBNull(index)) return reader.GetString(index);
            else return null;
        }

        /// <summary>
        /// 读取日期，并返回 null 值表示数据库为空值，而不是 default(<see cref="DateTime"/>)。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static DateTime? GetNullableDateTime(this IDataReader reader, int index)
        {
            // A NULL date comes back as null, so callers never get default(DateTime), which is
            // DateTime.MinValue, standing in for a missing value.
            if (!reader.IsDBNull(index)) return reader.GetDateTime(index);
            else return null;
        }

        /// <summary>
        /// 读取布尔值，并返回 null 值表示数据库为空值，而不是 false。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static bool? GetNullableBoolean(this IDataReader reader, int index)
        {
            // Three states survive the read: true, false and null for NULL. Code that needs a
            // plain bool must choose its own default for null.
            if (!reader.IsDBNull(index)) return reader.GetBoolean(index);
            else return null;
        }

        /// <summary>
        /// 读取整数，并返回 null 值表示数据库为空值，而不是 0。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static int? GetNullableInteger(this IDataReader reader, int index)
        {
            // Gives the same result as GetNullableInt32 below; both read with GetInt32, so the
            // column must be readable as a 32-bit integer.
            if (!reader.IsDBNull(index)) return reader.GetInt32(index);
            else return null;
        }

        /// <summary>
        /// The test is written the other way round from the methods above, but the outcome is the
        /// same: NULL gives null and anything else goes through GetInt16.
        /// </summary>
        public static short? GetNullableInt16(this IDataReader reader, int index)
        {
            if (reader.IsDBNull(index)) return null;
            else return reader.GetInt16(index);
        }

        public static int? GetNullableInt32(this IDataReader reader, int index)
        {
            if (reader.IsDBNull(index)) return null;
            else return reader.GetInt32(index);
        }

        /// <summary>
        /// The column is read with GetInt64, so it must be readable as a 64-bit integer; NULL gives
        /// null.
        /// </summary>
        public static long? GetNullableInt64(this IDataReader reader, int index)
        {
            if (reader.IsDBNull(index)) return null;
            else return reader.GetInt64(index);
        }

        /// <summary>
        /// 读取 Yes/No 情况。
        /// 认为 Yes/Y 的情况下返回 true，否则返回 false。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static bool GetForYesNo(this IDataReader reader, int index)
        {
            // NULL, an empty string and any other text such as "no", "true" or "1" all end up as
            // false. Only "yes" and "y" match, compared with OrdinalIgnoreCase, so "YES", "Yes"
            // and "Y" count too. Surrounding spaces are not trimmed, so " y" gives false.
            if (!reader.IsDBNull(index))
            {
                var value = reader.GetString(index);

                if (string.Equals(value, "yes", StringComparison.OrdinalIgnoreCase)) return true;
                if (string.Equals(value, "y", StringComparison.OrdinalIgnoreCase)) return true;
            }

            return false;
        }

        /// <summary>
        /// 读取双精度浮点值。并返回 null 值表示数据库为空值，而不是 0。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static double? GetNullableDouble(this IDataReader reader, int index)
        {
            // A NULL double becomes null rather than 0.0, so a stored zero and a missing value
            // stay distinguishable.
            if (!reader.IsDBNull(index)) return reader.GetDouble(index);
            else return null;
        }

        /// <summary>
        /// 读取双精度浮点值。并返回 null 值表示数据库为空值，而不是 0。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="index"></param>
        /// <param name="rounding"></param>
        /// <returns></returns>
        public static double? GetNullableDouble(this IDataReader reader, int index, Func<double, double> rounding)
        {
            // The rounding delegate only runs on a real value; NULL returns null without calling
            // it. For example, with rounding v => Math.Round(v, 2), a stored 3.14159 comes back as
            // 3.14.
            if (!reader.IsDBNull(index)) return rounding(reader.GetDouble(index));
            else return null;
        }

        /// <summary>
        /// 读取双精度浮点数，并返回 0 值表示空值。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static Double GetDoubleOrZero(this IDataReader reader, int index)
        {
            // NULL and a stored 0 both come back as 0.0 here, so callers that must tell them apart
            // should use GetNullableDouble instead.
            if (!reader.IsDBNull(index)) return reader.GetDouble(index);
            else return 0.0;
        }

        /// <summary>
        /// 读取小数。并返回 null 值表示数据库为空值，而不是 0。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static decimal? GetNullableDecimal(this IDataReader reader, int index)
        {
            // Read with GetDecimal, so the full decimal precision of the column is kept; NULL
            // gives null.
            if (!reader.IsDBNull(index)) return reader.GetDecimal(index);
            else return null;
        }

        /// <summary>
        /// 读取小数。并返回 null 值表示数据库为空值，而不是 0。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="index"></param>
        /// <param name="rounding"></param>
        /// <returns></returns>
        public static decimal? GetNullableDecimal(this IDataReader reader, int index, Func<decimal, decimal> rounding)
        {
            // As with the double overload, the rounding delegate is skipped for NULL. For example,
            // with rounding d => Math.Round(d, 1), a stored 2.46 comes back as 2.5.
            if (!reader.IsDBNull(index)) return rounding(reader.GetDecimal(index));
            else return null;
        }

        /// <summary>
        /// 读取浮点值。并返回 null 值表示数据库为空值，而不是 0。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static float? GetNullableFloat(this IDataReader reader, int index)
        {
            // Read with GetFloat, so the provider must be able to supply the column as a
            // single-precision value.
            if (!reader.IsDBNull(index)) return reader.GetFloat(index);
            else return null;
        }

        /// <summary>
        /// 读取浮点值。并返回 0 值表示空值。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static Single GetFloatOrZero(this IDataReader reader, int index)
        {
            // NULL and a stored 0 both produce 0.0F, so the two cases cannot be told apart after
            // this call.
            if (!reader.IsDBNull(index)) return reader.GetFloat(index);
            else return 0.0F;
        }

        /// <summary>
        /// 读取枚举，并返回 null 值表示数据库为 NULL，而不是 null。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="reader"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static T? GetNullableEnum<T>(this IDataReader reader, int index) where T : struct
        {
            // The column is read as Int32 and turned into T through Enum.ToObject, which also
            // accepts numbers that match no named member, so a stored 7 comes back as (T)7 even
            // when T names only smaller values. T is only constrained to struct; a non-enum T
            // makes Enum.ToObject throw an ArgumentException.
            if (reader.IsDBNull(index)) return null;
            else return (T)Enum.ToObject(typeof(T), reader.GetInt32(index));
        }

        /// <summary>
        /// 读取 <see cref="Guid"/> 值。并返回 null 值表示数据库为 NULL，而不是 null。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static Guid? GetNullableGuid(this IDataReader reader, int index)
        {
            // Read with GetGuid, so the provider must expose the column as a Guid; NULL gives
            // null.
            if (!reader.IsDBNull(index)) return reader.GetGuid(index);
            else return null;
        }

        /// <summary>
        /// 读取双精度浮点值为单精度浮点值。并返回 null 值表示数据库为空值，而不是 0。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static float? GetNullableDoubleAsFloat(this IDataReader reader, int index)
        {
            // Narrowing a double to float keeps only about seven significant digits, and doubles
            // beyond the float range turn into infinity.
            if (!reader.IsDBNull(index)) return (float)reader.GetDouble(index);
            else return null;
        }

        /// <summary>
        /// 读取小数为单精度浮点值。并返回 null 值表示数据库为空值，而不是 0。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static float? GetNullableDecimalAsFloat(this IDataReader reader, int index)
        {
            // The decimal is converted to float, which keeps only about seven significant digits,
            // so long decimal values are rounded on the way.
            if (!reader.IsDBNull(index)) return (float)(float)reader.GetDecimal(index);
            else return null;
        }

        /// <summary>
        /// 读取小数为双精度浮点值。并返回 null 值表示数据库为空值，而不是 0。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static double? GetNullableDecimalAsDouble(this IDataReader reader, int index)
        {
            // Converting decimal to double can round values that use more significant digits than
            // a double holds, since decimal carries up to 28–29 digits and double about 15–17.
            if (!reader.IsDBNull(index)) return (double)(double)reader.GetDecimal(index);
            else return null;
        }

        /// <summary>
        /// 读取无符号8位整数。并返回 null 值表示数据库为空值。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static byte? GetNullableByte(this IDataReader reader, int index)
        {
            // Read with GetByte, so values stay in the range 0–255; NULL gives null.
            if (!reader.IsDBNull(index)) return reader.GetByte(index);
            else return null;
        }

        /// <summary>
        /// <para>读取8位整数。并返回 null 值表示数据库为空值。</para>
        /// <para>这种读取方式，当数据为C#字节 129 的时候，会读出-127。</para>
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static sbyte? GetNullableSByte(this IDataReader reader, int index)
        {
            // The column is read as an unsigned byte and reinterpreted as a signed one, so the
            // stored bit pattern is kept and only its meaning changes.
            if (reader.IsDBNull(index)) return null;
            else
            {
                var by = reader.GetByte(index);
                // Bytes 0–127 keep their value; bytes 128–255 have 256 subtracted, so 255 becomes
                // -1 and 128 becomes -128, which matches two's-complement reading of the same bit
                // pattern.
                if (by > 127) return (sbyte)(by - 256);
                else return (sbyte)by;
            }
        }

        /// <summary>
        /// 读取字符串，从Binary字段中。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="index"></param>
        /// <param name="encoding">字符串编码使用的编码方式，默认为 <see cref="Encoding.UTF8"/>。</param>
        /// <returns></returns>
        public static String GetStringFromBytes(this IDataReader reader, int index, Encoding encoding)
        {
            // A NULL column returns null before any buffer is allocated; a present but zero-length
            // value decodes to an empty string.
            if (!reader.IsDBNull(index))
            {
                // One 1024-byte buffer is reused for every pass, and each chunk is copied into the
                // MemoryStream before the next read overwrites it.
                var buffer = new byte[1024];

                using (var stream = new MemoryStream())
                {
                    var index2 = 0;
                    int read;

                    // GetBytes copies up to 1024 bytes starting at field offset index2 and returns
                    // how many it copied; index2 then advances so the next call continues where
                    // this one ended. For a 2500-byte value the calls return 1024, 1024, 452 and
                    // finally 0, which ends the loop.
                    while ((read = (int)reader.GetBytes(index, index2, buffer, 0, 1024)) > 0)
                    {
                        stream.Write(buffer, 0, read);
                        index2 += read;
                    }

                    // GetBuffer returns the stream's internal array, which can be longer than the
                    // data written, so stream.Length bounds the decode; this avoids the copy that
                    // ToArray would make. A null encoding argument falls back to UTF-8.
                    return (encoding ?? Encoding.UTF8).GetString(stream.GetBuffer(), 0, (int)stream.Length);
                }
            }
            else return null;
        }

        /// <summary>
        /// 读取字符串，从Binary字段中。使用 <see cref="Encoding.UTF8"/> 编码。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static String GetStringFromBytes(this IDataReader reader, int index)
        {
            // Convenience overload that fixes the encoding to UTF-8 and otherwise behaves exactly
            // like the three-argument version.
            return GetStringFromBytes(reader, index, Encoding.UTF8);
        }

        /// <summary>
        /// 读取二进制数据块。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static Byte[] GetBinary(this IDataReader reader, int index)
        {
            // NULL gives null, while a present zero-length value gives an empty array, because the
            // loop below reads 0 bytes at once and ToArray returns an empty copy.
            if (!reader.IsDBNull(index))
            {
                var buffer = new byte[1024];

                using (var stream = new MemoryStream())
                {
                    var index2 = 0;
                    int read;

                    // Same chunked read as GetStringFromBytes: index2 is the offset inside the
                    // field and grows by the count returned by each call until a call returns 0.
                    while ((read = (int)reader.GetBytes(index, index2, buffer, 0, 1024)) > 0)
                    {
                        stream.Write(buffer, 0, read);
                        index2 += read;
                    }

                    // ToArray makes an exact-length copy, so the returned array does not share
                    // storage with the MemoryStream that is disposed right after.
                    return stream.ToArray();
                }
            }
            else return null;
        }

        /// <summary>
        /// 读取二进制数据块，将数据流转化为一个具体的值。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="reader"></param>
        /// <param name="index"></param>
        /// <param name="converter"></param>
        /// <returns></returns>
        public static T GetBinary<T>(this IDataReader reader, int index, Func<Stream, T> converter)
        {
            // NULL returns default(T) without calling the converter, so for a reference type T the
            // caller gets null.
            if (!reader.IsDBNull(index))
            {
                var buffer = new byte[1024];

                using (var stream = new MemoryStream())
                {
                    var index2 = 0;
                    int read;

                    while ((read = (int)reader.GetBytes(index, index2, buffer, 0, 1024)) > 0)
                    {
                        stream.Write(buffer, 0, read);
                        index2 += read;
                    }

                    // The position has to go back to 0 because writing left it at the end; without
                    // this the converter would see an empty stream.
                    stream.Position = 0;
                    // The stream is disposed by the using block as soon as the converter returns,
                    // so the converter must finish reading it and must not keep a reference to it.
                    return converter(stream);
                }
            }
            else return default;
        }

        /// <summary>
        /// 读取一个以逗号分隔的字符串描述的对象数组。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="reader"></param>
        /// <param name="index"></param>
        /// <param name="tramsform"></param>
        /// <returns></returns>
        public static T[] GetObjectFromXML<T>(this IDataReader reader, int index, Func<string, T> tramsform)
        {
            // No XML is parsed here: the text is split on commas only and each piece is passed to
            // the transform. For example, "1,,2" with int.Parse gives [1, 2] because empty entries
            // are removed. NULL and an empty string both give an empty array, never null.
            var xml = reader.GetNullableString(index);
            if (!string.IsNullOrEmpty(xml))
            {
                return xml.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(tramsform).ToArray();
            }

            return Array.Empty<T>();
        }

        /// <summary>
        /// 将多个字段连接起来，前提是字段均为字符串，且不是 NULL。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="indices"></param>
        /// <returns></returns>
        public static string GetJointedString(this IDataReader reader, params int[] indices)
        {
            // The builder is created only when the first non-NULL field is met, so a call where
            // every field is NULL returns null instead of an empty string.
            StringBuilder builder = default;

            foreach (var index in indices)
            {
                if (!reader.IsDBNull(index))
                {
                    if (builder == null)
                    {
                        builder = new StringBuilder();
                    }

                    // Parts are appended with no separator, so fields "AB", NULL, "C" produce
                    // "ABC". A non-NULL empty string still creates the builder, so "" and NULL
                    // fields together return "" rather than null.
                    builder.Append(reader.GetString(index));
                }
            }

            return builder?.ToString();
        }

        /// <summary>
        /// 获得字符串“on”或 <see cref="string.Empty"/>表示的布尔值。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="index"></param>
        public static string GetOn(this IDataReader reader, int index)
        {
            // There is no NULL test here; the column goes straight to GetBoolean, so nullable
            // columns should be read with GetNullableOn.
            return reader.GetBoolean(index) ? "on" : string.Empty;
        }

        /// <summary>
        /// 获得字符串“on”或 <see cref="string.Empty"/>表示的布尔值。
        /// 并且可以为 null。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="index"></param>
        public static string GetNullableOn(this IDataReader reader, int index)
        {
            // Three results are possible: null for NULL, "on" for true and an empty string for
            // false.
            if (!reader.IsDBNull(index))
            {
                if (reader.GetBoolean(index)) return "on";
                else return string.Empty;
            }
            return null;
        }

        /// <summary>
        /// 获得一个数组，将数据库中以逗号或分号拆分的字符串转换成对象数组。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="index">引擎字段索引。</param>
        /// <param name="creator">创建运算符，根据字符串创建对象。</param>
        /// <param name="splitter">分离器。表示数据库存储时候，进行连接的分割符。</param>
        /// <returns></returns>
        public static T[] GetArray<T>(this IDataReader reader, int index, Func<string, T> creator, params char[] splitter)
        {
            // NULL returns null (the default for an array), whereas a present empty string returns
            // an empty array, so the two cases stay distinct.
            if (!reader.IsDBNull(index))
            {
                var value = reader.GetString(index);

                if (!string.IsNullOrEmpty(value))
                {
                    // When the caller passes no separators, the params array is empty and comma
                    // and semicolon are used together as the defaults.
                    if (splitter == null || splitter.Length == 0)
                    {
                        splitter = new char[] { ',', ';' };
                    }

                    // Empty entries are dropped but whitespace is kept: "a;b,,c" gives "a", "b",
                    // "c", while "a; b" gives "a" and " b".
                    var values = value.Split(splitter, StringSplitOptions.RemoveEmptyEntries);

                    return values.Select(creator).ToArray();
                }

                return Array.Empty<T>();
            }
            return default;
        }

        /// <summary>
        /// 获得一个加密的字符串。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="index">索引。</param>
        /// <param name="key">密钥。</param>
        /// <returns></returns>
        public static string GetHashString(this IDataReader reader, int index, string key)
        {
            // A NULL column returns null without calling SecurityContext; otherwise the stored
            // text is hashed with the key passed as the first argument.
            if (reader.IsDBNull(index)) return default;
            else return SecurityContext.HashPassword(key, reader.GetString(index));
        }

        /// <summary>
        /// 获得一个加密的字符串。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="index">索引</param>
        /// <param name="keyIndex">密钥索引。</param>
        /// <returns></returns>
        public static string GetHashString(this IDataReader reader, int index, int keyIndex)
        {
            // The key column is read with GetString before the value column is checked, and it has
            // no NULL test of its own; a NULL value column still yields null afterwards.
            return GetHashString(reader, index, reader.GetString(keyIndex));
        }

        /// <summary>
        /// 获得一个解密的字符串。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="index">索引。</param>
        /// <param name="key">密钥。</param>
        /// <returns></returns>
        public static string GetDecryptedString(this IDataReader reader, int index, string key)
        {
            // NULL returns null; otherwise the stored text is passed to
            // SecurityContext.DecryptPassword together with the key.
            if (reader.IsDBNull(index)) return default;
            else return SecurityContext.DecryptPassword(key, reader.GetString(index));
        }

        /// <summary>
        /// 获得一个解密的字符串。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="index">索引</param>
        /// <param name="keyIndex">密钥索引。</param>
        /// <returns></returns>
        public static string GetDecryptedString(this IDataReader reader, int index, int keyIndex)
        {
            // As with GetHashString, the key comes from another column of the same row and is read
            // before the value column is tested for NULL.
            return GetDecryptedString(reader, index, reader.GetString(keyIndex));
        }

        /// <summary>
        /// 获得一个已经识别的项。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="identifyIndex">识别码索引。</param>
        /// <param name="nameIndex">名称索引。</param>
        /// <returns></returns>
        public static IdentifiedResult GetIdentified(this IDataReader reader, int identifyIndex, int nameIndex)
        {
            // Neither column is checked for NULL here; both go straight to the typed getters, so
            // this suits rows where id and name are always present.
            return new IdentifiedResult(reader.GetInt32(identifyIndex), reader.GetString(nameIndex));
        }

        /// <summary>
        /// 获得一个明确的项，如果识别码（ID）为 <see cref="DBNull"/> 值，则返回 <see langword="null"/>。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="identifyIndex">识别码索引。</param>
        /// <param name="nameIndex">名称索引。</param>
        /// <returns></returns>
        public static IdentifiedResult GetNullableIdentified(this IDataReader reader, int identifyIndex, int nameIndex)
        {
            // Only the id column decides whether the item exists; once it is present, the name is
            // still read with GetString and gets no NULL test.
            if (reader.IsDBNull(identifyIndex)) return null;
            return new IdentifiedResult(reader.GetInt32(identifyIndex), reader.GetString(nameIndex));
        }

        /// <summary>
        /// 获得一个已经编码的项。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="codeIndex">编码索引。</param>
        /// <param name="nameIndex">名称索引。</param>
        /// <returns></returns>
        public static EncodedResult GetEncoded(this IDataReader reader, int codeIndex, int nameIndex)
        {
            return new EncodedResult(reader.GetString(codeIndex), reader.GetString(nameIndex));
        }

        /// <summary>
        /// 获得一个明确的项，如果编码索引为 <see cref="DBNull"/> 值，则返回 <see langword="null"/>。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="codeIndex">编码索引。</param>
        /// <param name="nameIndex">名称索引。</param>
        /// <returns></returns>
        public static EncodedResult GetNullableEncoded(this IDataReader reader, int codeIndex, int nameIndex)
        {
            if (reader.IsDBNull(codeIndex)) return null;
            return new EncodedResult(reader.GetString(codeIndex), reader.GetString(nameIndex));
        }

        /// <summary>
        /// 获得一个已经解释的已识别项。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="identifyIndex">识别码索引。</param>
        /// <param name="nameIndex">名称索引。</param>
        /// <param name="descriptionIndex">描述索引。</param>
        /// <returns></returns>
        public static DescriptiveIdentifiedResult GetDescriptiveIdentified(this IDataReader reader, int identifyIndex, int nameIndex, int descriptionIndex)
        {
            // The id and name are read without NULL tests, while the description may be NULL and
            // then reaches the result as null.
            return new DescriptiveIdentifiedResult(reader.GetInt32(identifyIndex), reader.GetString(nameIndex), reader.GetNullableString(descriptionIndex));
        }

        /// <summary>
        /// 获得一个已经解释的已识别项，如果编码索引为 <see cref="DBNull"/> 值，则返回 <see langword="null"/>。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="identifyIndex">识别码索引。</param>
        /// <param name="nameIndex">名称索引。</param>
        /// <param name="descriptionIndex">描述索引。</param>
        /// <returns></returns>
        public static DescriptiveIdentifiedResult GetNullableDescriptiveIdentified(this IDataReader reader, int identifyIndex, int nameIndex, int descriptionIndex)
        {
            if (reader.IsDBNull(identifyIndex)) return null;
            // A NULL id returns null before any other column is read; otherwise the result matches
            // GetDescriptiveIdentified.
            return new DescriptiveIdentifiedResult(reader.GetInt32(identifyIndex), reader.GetString(nameIndex), reader.GetNullableString(descriptionIndex));
        }

        /// <summary>
        /// 获得一个已经解释的编码项，如果编码索引为 <see cref="DBNull"/> 值，则返回 <see langword="null"/>。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="codeIndex">编码索引。</param>
        /// <param name="nameIndex">名称索引。</param>
        /// <param name="descriptionIndex">描述索引。</param>
        /// <returns></returns>
        public static DescriptiveEncodedResult GetDescriptiveEncoded(this IDataReader reader, int codeIndex, int nameIndex, int descriptionIndex)
        {
            // This overload performs no NULL test on the code column; only
            // GetNullableDescriptiveEncoded below returns null for a missing code.
            return new DescriptiveEncodedResult(reader.GetString(codeIndex), reader.GetString(nameIndex), reader.GetNullableString(descriptionIndex));
        }

        /// <summary>
        /// 获得一个已经解释的已识别项，如果编码索引为 <see cref="DBNull"/> 值，则返回 <see langword="null"/>。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="codeIndex">编码索引。</param>
        /// <param name="nameIndex">名称索引。</param>
        /// <param name="descriptionIndex">描述索引。</param>
        /// <returns></returns>
        public static DescriptiveEncodedResult GetNullableDescriptiveEncoded(this IDataReader reader, int codeIndex, int nameIndex, int descriptionIndex)
        {
            if (reader.IsDBNull(codeIndex)) return null;
            // When the code is present, the name is read with GetString and the description may
            // come through as null.
            return new DescriptiveEncodedResult(reader.GetString(codeIndex), reader.GetString(nameIndex), reader.GetNullableString(descriptionIndex));
        }

        #region IReaderRow 扩展

        /// <summary>
        /// 读取指定行的指定索引处的 Int32 值，如果为空，则返回 <see langword="null"/>。
        /// </summary>
        /// <param name="row"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static int? AsNullableInt32(this IRow row, int index)
        {
            // HasValue guards every IRow helper in this region, so the typed As... accessor is
            // called only when the column holds a value.
            if (row.HasValue(index)) return row.AsInt32(index);
            else return null;
        }

        /// <summary>
        /// 读取指定行的指定索引处的 Int64 值，如果为空，则返回 <see langword="null"/>。
        /// </summary>
        /// <param name="row"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static long? AsNullableInt64(this IRow row, int index)
        {
            // Reads through AsLong, the same as AsNullableLong below, so both helpers return
            // identical results.
            if (row.HasValue(index)) return row.AsLong(index);
            else return null;
        }

        /// <summary>
        /// 读取指定行的指定索引处的 String 值，如果为空，则返回 <see langword="null"/>。
        /// </summary>
        /// <param name="row"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static string AsNullableString(this IRow row, int index)
        {
            if (row.HasValue(index)) return row.AsString(index);
            else return null;
        }

        /// <summary>
        /// 读取指定行的指定索引处的 Single 值，如果为空，则返回 <see langword="null"/>。
        /// </summary>
        /// <param name="row"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static float? AsNullableFloat(this IRow row, int index)
        {
            if (row.HasValue(index)) return row.AsFloat(index);
            else return null;
        }

        /// <summary>
        /// 读取指定行的指定索引处的 Double 值，如果为空，则返回 <see langword="null"/>。
        /// </summary>
        /// <param name="row"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static double? AsNullableDouble(this IRow row, int index)
        {
            if (row.HasValue(index)) return row.AsDouble(index);
            else return null;
        }

        /// <summary>
        /// 读取指定行的指定索引处的 Decimal 值，如果为空，则返回 <see langword="null"/>。
        /// </summary>
        /// <param name="row"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static decimal? AsNullableDecimal(this IRow row, int index)
        {
            if (row.HasValue(index)) return row.AsDecimal(index);
            else return null;
        }

        /// <summary>
        /// 读取指定行的指定索引处的 Long 值，如果为空，则返回 <see langword="null"/>。
        /// </summary>
        /// <param name="row"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static long? AsNullableLong(this IRow row, int index)
        {
            if (row.HasValue(index)) return row.AsLong(index);
            else return null;
        }

        /// <summary>
        /// 读取指定行的指定索引处的 Short 值，如果为空，则返回 <see langword="null"/>。
        /// </summary>
        /// <param name="row"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static short? AsNullableShort(this IRow row, int index)
        {
            // Reads through AsShort, so the row must be able to supply the column as a 16-bit
            // integer.
            if (row.HasValue(index)) return row.AsShort(index);
            else return null;
        }

        /// <summary>
        /// 读取指定行的指定索引处的 DateTime 值，如果为空，则返回 <see langword="null"/>。
        /// </summary>
        /// <param name="row"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static DateTime? AsNullableDateTime(this IRow row, int index)
        {
            if (row.HasValue(index)) return row.AsDateTime(index);
            else return null;
        }

        /// <summary>
        /// 读取指定行的指定索引处的 Boolean 值，如果为空，则返回 <see langword="null"/>。
        /// </summary>
        /// <param name="row"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static bool? AsNullableBoolean(this IRow row, int index)
        {
            if (row.HasValue(index)) return row.AsBoolean(index);
            else return null;
        }

        /// <summary>
        /// 读取指定行的指定索引处的二进制数据块值，如果为空，则返回 <see langword="null"/>。
        /// </summary>
        /// <param name="row"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static byte[] AsNullableBinary(this IRow row, int index)
        {
            // A missing value gives null here, unlike a present zero-length blob, which comes back
            // from AsBinary as its own value.
            if (row.HasValue(index)) return row.AsBinary(index);
            else return null;
        }

        /// <summary>
        /// 读取指定行的指定索引处的字符串值（通过将字符串转化成二进制块的方式），如果为空，则返回 <see langword="null"/>。
        /// </summary>
        /// <param name="row"></param>
        /// <param name="index"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public static string AsNullableText(this IRow row, int index, string encoding = "UTF8")
        {
            // The encoding is passed by name as a string, defaulting to "UTF8"; the bytes are
            // turned into text inside AsText, not in this helper.
            if (row.HasValue(index)) return row.AsText(index, encoding);
            else return null;
        }

        /// <summary>
        /// 读取指定行的指定索引处的 Literal 描述的 <see cref="XElement"/>，如果为空，则返回 <see langword="null"/>。
        /// </summary>
        /// <param name="row"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static XElement AsNullableElement(this IRow row, int index)
        {
            // The element is built from the column by AsElement; a missing value returns null
            // without parsing anything.
            if (row.HasValue(index)) return row.AsElement(index);
            else return null;
        }

        #endregion

        #region IExecutor 扩展

        /// <summary>
        /// 添加一个二进制参数。如果 <paramref name="value"/> 为 <see langword="null"/>，则添加空值参数。
        /// </summary>
        /// <param name="executor"></param>
        /// <param name="value"></param>
        public static IExecutor AddBlobParameter(this IExecutor executor, byte[] value)
        {
            // A null array becomes an explicit NULL parameter; otherwise the whole array, from
            // offset 0 for value.Length bytes, is handed to the executor.
            if (value == null) return executor.AddNullParameter();

            return executor.AddBlobParameter(value, 0, value.Length);
        }

        /// <summary>
        /// 添加一个二进制参数，如果 <paramref name="value"/> 为 <see langword="null"/>，则添加空值参数。
        /// </summary>
        /// <param name="executor"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public static IExecutor AddBlobParameter(this IExecutor executor, string name, byte[] value)
        {
            if (value == null) return executor.AddNullParameter(name);

            // The cast to object makes the call bind to the object-typed AddParameter overload, so
            // the byte array is passed as a plain value.
            return executor.AddParameter(name, (object)value);
        }

        /// <summary>
        /// 添加一个数组参数。如果 <paramref name="value"/> 为 <see langword="null"/>，则添加空值参数。
        /// </summary>
        /// <param name="executor"></param>
        /// <param name="value"></param>
        public static IExecutor AddArrayParameter<T>(this IExecutor executor, T[] value)
        {
            // A null array becomes a NULL parameter; otherwise the array goes to the executor's
            // own array parameter handling.
            if (value == null) return executor.AddNullParameter();

            return executor.AddArrayParameter(value);
        }

        /// <summary>
        /// 添加一个数组参数，如果 <paramref name="value"/> 为 <see langword="null"/>，则添加空值参数。
        /// </summary>
        /// <param name="executor"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public static IExecutor AddArrayParameter<T>(this IExecutor executor, string name, T[] value)
        {
            // Same null rule as the unnamed overload, with the parameter bound by name.
            if (value == null) return executor.AddNullParameter(name);

            return executor.AddArrayParameter<T>(name, value);
        }

        /// <summary>
        /// 添加一个参数。该参数只会进行必要的转换。如果 <paramref name="value"/> 为 <see langword="null"/>，则添加空值参数。
        /// </summary>
        /// <param name="executor"></param>
        /// <param name="name">参数名称</param>
        /// <param name="value"></param>
        public static IExecutor AddParameter(this IExecutor executor, string name, byte[] value)
        {
            if (value == null) return executor.AddNullParameter(name);

            // The object cast selects the executor's object-typed overload, so this byte[] method
            // does not end up calling itself.
            return executor.AddParameter(name, (object)value);
        }

        /// <summary>
        /// 添加多个参数。
        /// 该扩展仅支持以下属性类型: Int32, String, DateTime, Boolean, Double, Float, Decimal, Byte[], Null<Int32>, Null<Double>, Null<Long>, Null<DateTime>, Null<Boolean>, Null<Float>, Null<Decimal>。
        /// </summary>
        /// <param name="executor"></param>
        /// <param name="value"></param>
        /// <exception cref="NotSupportedException"></exception>
        /// <exception cref="ArgumentException"></exception>
        public static IExecutor AddParameters(this IExecutor executor, object value)
        {
            // Every public instance property of the runtime type becomes one named parameter, so
            // an anonymous object such as new { Id = 5, Name = (string)null } adds an Id of 5 and
            // a NULL Name. An exception from an unsupported property leaves any parameters already
            // added on the executor.
            foreach (var prop in value.GetType().GetProperties())
            {
                // Parameter names are the property names, which the executor prefixes. For
                // example, OrderId binds "@OrderId".
                string name = prop.Name;
                // The declared property type drives the choice, not the runtime type of the value,
                // so a property declared as object holding an int falls through to
                // NotSupportedException.
                var type = prop.PropertyType;
                var rValue = prop.GetValue(value);

                if (type == typeof(int))
                {
                    if (rValue == null) executor.AddParameter(name, default(int?));
                    else executor.AddParameter(name, (int?)(int)rValue);
                }
                else if (type == typeof(long))
                {
                    if (rValue == null) executor.AddParameter(name, default(long?));
                    else executor.AddParameter(name, (long?)(long)rValue);
                }
                else if (type == typeof(string))
                {
                    if (rValue == null) executor.AddParameter(name, default(string));
                    else executor.AddParameter(name, (string)rValue);
                }
                else if (type == typeof(DateTime))
                {
                    if (rValue == null) executor.AddParameter(name, default(DateTime?));
                    else executor.AddParameter(name, (DateTime?)(DateTime)rValue);
                }
                else if (type == typeof(bool))
                {
                    if (rValue == null) executor.AddParameter(name, default(bool?));
                    else executor.AddParameter(name, (bool?)(bool)rValue);
                }
                else if (type == typeof(double))
                {
                    if (rValue == null) executor.AddParameter(name, default(double?));
                    else executor.AddParameter(name, (double?)(double)rValue);
                }
                else if (type == typeof(float))
                {
                    if (rValue == null) executor.AddParameter(name, default(float?));
                    else executor.AddParameter(name, (float?)(float)rValue);
                }
                else if (type == typeof(decimal))
                {
                    if (rValue == null) executor.AddParameter(name, default(decimal?));
                    else executor.AddParameter(name, (decimal?)(decimal)rValue);
                }
                else if (type == typeof(byte[]))
                {
                    // Byte arrays go through the object-typed overload, with a null array passed
                    // as a null object.
                    if (rValue == null) executor.AddParameter(name, (object)null);
                    else executor.AddParameter(name, (object)(byte[])rValue);
                }
                else if (type.IsGenericType)
                {
                    // Closed Nullable<T> property types are recognised here; for int? the generic
                    // argument is int, and a null property value is passed on as a null nullable.
                    if (!type.IsGenericTypeDefinition && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                    {
                        var prop1 = type.GetGenericArguments()[0];

                        if (prop1 == typeof(int))
                        {
                            executor.AddParameter(name, (int?)prop.GetValue(value));
                        }
                        else if (prop1 == typeof(double))
                        {
                            executor.AddParameter(name, (double?)prop.GetValue(value));
                        }
                        else if (prop1 == typeof(long))
                        {
                            executor.AddParameter(name, (long?)prop.GetValue(value));
                        }
                        else if (prop1 == typeof(DateTime))
                        {
                            executor.AddParameter(name, (DateTime?)prop.GetValue(value));
                        }
                        else if (prop1 == typeof(bool))
                        {
                            executor.AddParameter(name, (bool?)prop.GetValue(value));
                        }
                        else if (prop1 == typeof(float))
                        {
                            executor.AddParameter(name, (float?)prop.GetValue(value));
                        }
                        else if (prop1 == typeof(decimal))
                        {
                            executor.AddParameter(name, (decimal?)prop.GetValue(value));
                        }
                        else {
                            // Nullable types outside the listed set, such as Guid? or a nullable
                            // enum, are rejected with an ArgumentException.
                            throw new ArgumentException($"无法识别的可空类型：{prop1.FullName}");
                        }
                    }
                    else
                    {
                        // Any other generic type, for example List<int>, ends in
                        // NotSupportedException.
                        throw new NotSupportedException($"不支持的泛型类型：{type.FullName}");
                    }
                }
                else
                {
                    // Every remaining type ends here, including enums, Guid, short and byte, since
                    // none of them matches the branches above.
                    throw new NotSupportedException($"不支持的参数类型：{type.FullName}");
                }
            }

            return executor;
        }

        /// <summary>
        /// 添加一个加密后的参数。
        /// </summary>
        /// <param name="executor"></param>
        /// <param name="key">密钥。</param>
        /// <param name="plainString">明文。</param>
        /// <returns></returns>
        public static IExecutor HashParameter(this IExecutor executor, string key, string plainString)
        {
            // An unnamed parameter is added whose value is the hash of the plain text under the
            // key, so the plain text itself never becomes a parameter.
            return executor.AddParameter(SecurityContext.HashPassword(key, plainString));
        }

        /// <summary>
        /// 添加一个加密后的参数。
        /// </summary>
        /// <param name="executor"></param>
        /// <param name="key">密钥。</param>
        /// <param name="plainString">明文。</param>
        /// <returns></returns>
        public static IExecutor EncriptParameter(this IExecutor executor, string key, string plainString)
        {
            // Same as HashParameter, except the value is encrypted with EncryptPassword instead of
            // hashed.
            return executor.AddParameter(SecurityContext.EncryptPassword(key, plainString));
        }

        #endregion

        #region IExecutor 结构读取扩展

        /// <summary>
        /// 从数据引擎中按照节点层次结构读取数据。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TK"></typeparam>
        /// <param name="executor"></param>
        /// <param name="idReading"></param>
        /// <param name="parentReading"></param>
        /// <param name="creating"></param>
        /// <param name="relativizer"></param>
        /// <returns></returns>
        public static IEnumerable<IHierarchizedNode<T>> ReadHierarchizedNode<T, TK>(this IExecutor executor, Func<IRow, TK> idReading, Func<IRow, TK?> parentReading, Func<IRow, TK, T> creating, Action<T, T> relativizer = null) where TK : struct, IComparable<TK>
        {
            // The reader only records rows while Read runs; its Roots carry built nodes only after
            // its OnEnd has linked and built the tree.
            var reader = new IdentifiedRowReader<T, TK>(idReading, parentReading, creating, relativizer);

            executor.Read(reader);

            // Roots is a projection over the reader's root list, so it yields the same node
            // objects each time it is enumerated.
            return reader.Roots;
        }

        /// <summary>
        /// 从数据引擎中按照节点层次结构读取数据。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="executor"></param>
        /// <param name="nameReading"></param>
        /// <param name="parentReading"></param>
        /// <param name="creating"></param>
        /// <param name="relativizer"></param>
        /// <param name="ignoreCase"></param>
        /// <returns></returns>
        public static IEnumerable<IHierarchizedNode<T>> ReadHierarchizedNode<T>(this IExecutor executor, Func<IRow, string> nameReading, Func<IRow, string> parentReading, Func<IRow, string, T> creating, Action<T, T> relativizer = null, bool ignoreCase = true)
        {
            // ignoreCase is passed on to the name lookup, so with the default true a parent name
            // "ROOT" finds a row named "root".
            var reader = new NamedRowReader<T>(nameReading, parentReading, creating, relativizer, ignoreCase);

            executor.Read(reader);

            return reader.Roots;
        }

        /// <summary>
        /// 从数据引擎中按照节点层次结构读取数据。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TK"></typeparam>
        /// <param name="executor"></param>
        /// <param name="idReading"></param>
        /// <param name="parentReading"></param>
        /// <param name="creating"></param>
        /// <param name="relativizer"></param>
        /// <param name="cancellationToken">取消令牌。</param>
        /// <returns></returns>
        public static async Task<IEnumerable<IHierarchizedNode<T>>> ReadHierarchizedNodeAsync<T, TK>(this IExecutor executor, Func<IRow, TK> idReading, Func<IRow, TK?> parentReading, Func<IRow, TK, T> creating, Action<T, T> relativizer = null, CancellationToken cancellationToken = default) where TK : struct, IComparable<TK>
        {
            var reader = new IdentifiedRowReader<T, TK>(idReading, parentReading, creating, relativizer);

            // The reader is filled while ReadAsync runs under the token; cancellation before
            // completion means this method does not reach Roots.
            await executor.ReadAsync(reader, cancellationToken);

            return reader.Roots;
        }

        /// <summary>
        /// 从数据引擎中按照节点层次结构读取数据。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="executor"></param>
        /// <param name="nameReading"></param>
        /// <param name="parentReading"></param>
        /// <param name="creating"></param>
        /// <param name="relativizer"></param>
        /// <param name="ignoreCase"></param>
        /// <param name="cancellationToken">取消令牌。</param>
        /// <returns></returns>
        public static async Task<IEnumerable<IHierarchizedNode<T>>> ReadHierarchizedNodeAsync<T>(this IExecutor executor, Func<IRow, string> nameReading, Func<IRow, string> parentReading, Func<IRow, string, T> creating, Action<T, T> relativizer = null, bool ignoreCase = true, CancellationToken cancellationToken = default)
        {
            var reader = new NamedRowReader<T>(nameReading, parentReading, creating, relativizer, ignoreCase);

            // Same as the synchronous named overload, with the read awaited and the cancellation
            // token passed on to the executor.
            await executor.ReadAsync(reader, cancellationToken);

            return reader.Roots;
        }

        /// <summary>
        /// Body and parent are fixed at construction, and children are attached later through
        /// SetChildren, because a parent's node must exist before its children can be created
        /// pointing at it.
        /// </summary>
        sealed class HierarchizedNode<T> : IHierarchizedNode<T>
        {
            IHierarchizedNode<T>[] _Children;

            internal HierarchizedNode(T body, IHierarchizedNode<T> parent = default)
            {
                Body = body;
                Parent = parent;
            }

            public T Body { get; }
            public IHierarchizedNode<T> Parent { get; }
            /// <summary>
            /// Before SetChildren runs, or for a leaf, Children returns an empty array rather than
            /// null.
            /// </summary>
            public IHierarchizedNode<T>[] Children => _Children ?? Array.Empty<IHierarchizedNode<T>>();
            internal void SetChildren(IHierarchizedNode<T>[] children) => _Children = children;
        }

        /// <summary>
        /// Mutable build-time companion to HierarchizedNode: it holds the source object, its
        /// position in the result set, the links found while reading and the finished node once
        /// built.
        /// </summary>
        class HierarchizedNodeWrapper<T>
        {
            readonly List<HierarchizedNodeWrapper<T>> _Children;
            HierarchizedNodeWrapper<T> _Parent;

            protected HierarchizedNodeWrapper(T source, int ordinal)
            {
                Source = source;
                // Ordinal is the position of the row in the result set and is the sort key for
                // every pass below.
                Ordinal = ordinal;
                _Children = new List<HierarchizedNodeWrapper<T>>();
            }

            public T Source { get; }
            public int Ordinal { get; }
            public HierarchizedNode<T> Target { get; private set; }
            public HierarchizedNodeWrapper<T> Parent => _Parent;
            public List<HierarchizedNodeWrapper<T>> Children => _Children;
            /// <summary>
            /// Set while a wrapper is waiting for its parent's node to be built; meeting it again
            /// on the same chain means the parent links loop.
            /// </summary>
            private bool _Building;

            public void SetParent(HierarchizedNodeWrapper<T> parent)
            {
                _Parent = parent;
            }

            static HierarchizedNode<T> BuildBody(HierarchizedNodeWrapper<T> wrapper)
            {
                // Memoised: a wrapper already built returns its node at once, so a shared parent
                // is built only one time however many children reach it.
                if (wrapper.Target != null) return wrapper.Target;
                // For a loop A→B→A, building A flags A and builds B, B flags itself and asks for A
                // again, and A has no node yet while its flag is set, so this throws.
                if (wrapper._Building) throw new InvalidOperationException("The parent chain forms a cycle.");

                var body = wrapper.Source;
                var parent = wrapper.Parent;
                // A wrapper with no parent becomes a root node without touching the flag.
                if (parent == null) return wrapper.Target = new HierarchizedNode<T>(body);

                wrapper._Building = true;
                // The parent is built first so the new node can receive the parent's node through
                // its constructor.
                var parentBody = BuildBody(parent);
                // Once Target is assigned, the flag is no longer consulted, because the memo check
                // at the top returns the cached node first.
                return wrapper.Target = new HierarchizedNode<T>(body, parentBody);
            }

            /// <summary>
            /// Post-order walk: each child's subtree is relativized before the relativizer is
            /// called for the parent and that child. For a root R with children A (ordinal 1) and B
            /// (ordinal 2), where A has child C, the calls are (A, C), then (R, A), then (R, B).
            /// </summary>
            static void Relativize(HierarchizedNodeWrapper<T> wrapper, Action<T, T> relativizer)
            {
                foreach (var child in wrapper.Children.OrderBy(w => w.Ordinal))
                {
                    Relativize(child, relativizer);

                    // Relies on Target already being set for both wrappers, which is why
                    // BuildBodies must run before Relativize.
                    relativizer(wrapper.Target.Body, child.Target.Body);
                }
            }

            /// <summary>
            /// Thanks to the memo, any order would give the same nodes; sorting by ordinal only
            /// makes the build order follow the result set.
            /// </summary>
            public static void BuildBodies(IEnumerable<HierarchizedNodeWrapper<T>> wrappers)
            {
                foreach (var wrapper in wrappers.OrderBy(w => w.Ordinal))
                {
                    BuildBody(wrapper);
                }
            }

            public static void Relativize(IEnumerable<HierarchizedNodeWrapper<T>> wrappers, Action<T, T> relativizer)
            {
                // Roots are walked from the highest ordinal down to the lowest, so the relativizer
                // sees the last-read tree first.
                foreach (var wrapper in wrappers.OrderByDescending(w => w.Ordinal))
                {
                    // Only roots start a walk; every other wrapper is reached through its root's
                    // recursion, so each parent/child pair is passed to the relativizer a single
                    // time.
                    if (wrapper.Parent != null) continue;

                    Relativize(wrapper, relativizer);
                }
            }

            /// <summary>
            /// Fills every node's child array from the wrapper links; it needs the Targets made by
            /// BuildBodies and must come last.
            /// </summary>
            public static void BuildChildren(IEnumerable<HierarchizedNodeWrapper<T>> wrappers)
            {
                foreach (var wrapper in wrappers.OrderBy(w => w.Ordinal))
                {
                    var body = wrapper.Target;
                    // Child order is the order in which children were added to the list, which
                    // follows ascending ordinal because the linking loop in OnEnd runs in that
                    // order.
                    var children = wrapper.Children.Select(w => w.Target).ToArray();

                    body.SetChildren(children);
                }
            }
        }

        /// <summary>
        /// Carries the row's key and parent key so the reader can look rows up by id.
        /// </summary>
        sealed class IdentifiedHierarchizedNodeWrapper<T, TK> : HierarchizedNodeWrapper<T>, IIdentified<TK> where TK : struct, IComparable<TK>
        {
            public IdentifiedHierarchizedNodeWrapper(TK id, TK? parentId, T source, int ordinal) : base(source, ordinal)
            {
                Id = id;
                ParentId = parentId;
            }

            public TK Id { get; }
            public TK? ParentId { get; }
        }

        /// <summary>
        /// Carries the row's name and parent name so the reader can look rows up by name.
        /// </summary>
        sealed class NamedHierarchizedNodeWrapper<T> : HierarchizedNodeWrapper<T>, INamed
        {
            public NamedHierarchizedNodeWrapper(string name, string parentName, T source, int ordinal) : base(source, ordinal)
            {
                Name = name;
                ParentName = parentName;
            }

            public string Name { get; }
            public string ParentName { get; }
        }

        /// <summary>
        /// Row reader for trees keyed by a struct id: rows are buffered during the read and the
        /// whole tree is assembled in OnEnd.
        /// </summary>
        sealed class IdentifiedRowReader<T, TK> : IRowReader where TK : struct, IComparable<TK>
        {
            readonly List<IdentifiedHierarchizedNodeWrapper<T, TK>> _Rows;
            readonly List<HierarchizedNodeWrapper<T>> _Roots;
            readonly Func<IRow, TK> _IdReading;
            readonly Func<IRow, TK?> _ParentReading;
            readonly Func<IRow, TK, T> _Creating;
            readonly Action<T, T> _Relativizer;
            /// <summary>
            /// Counts the rows seen so far; each new wrapper takes the current value, so the first
            /// row has ordinal 0.
            /// </summary>
            int _Ordinal;

            public IdentifiedRowReader(
                Func<IRow, TK> idReading,
                Func<IRow, TK?> parentReading,
                Func<IRow, TK, T> creating,
                Action<T, T> relativizer = default)
            {
                _Rows = new List<IdentifiedHierarchizedNodeWrapper<T, TK>>();
                _Roots = new List<HierarchizedNodeWrapper<T>>();
                _IdReading = idReading;
                _ParentReading = parentReading;
                _Creating = creating;
                _Relativizer = relativizer;
            }

            /// <summary>
            /// Targets are null until OnEnd has built the bodies, and the root list is empty before
            /// OnEnd, so Roots is only meaningful after the read has finished.
            /// </summary>
            public IEnumerable<IHierarchizedNode<T>> Roots => _Roots.Select(w => w.Target);

            public void OnEnd(int rows)
            {
                // Builds an id-keyed lookup over all buffered wrappers so that parents can be
                // found by ParentId.
                var items = Collection.IdentifiedFor<IdentifiedHierarchizedNodeWrapper<T, TK>, TK>(_Rows, true);

                // Ascending ordinal order keeps both the root list and every child list in
                // result-set order.
                foreach (var row in items.OrderBy(w => w.Ordinal))
                {
                    // A row with no parent id becomes a root; only rows with a parent id go
                    // through the lookup.
                    if (row.ParentId is var parentId && parentId.HasValue)
                    {
                        var parent = items[parentId.Value];
                        // A parent is linked only when the lookup returns a wrapper for the id.
                        if (parent != null)
                        {
                            row.SetParent(parent);
                            parent.Children.Add(row);
                        }
                    }
                    else
                    {
                        _Roots.Add(row);
                    }
                }

                // The three steps must run in this order: nodes need parent links, relativizing
                // needs nodes, and child arrays need every node to exist.
                HierarchizedNodeWrapper<T>.BuildBodies(items);

                if (_Relativizer != null)
                {
                    HierarchizedNodeWrapper<T>.Relativize(items, _Relativizer);
                }

                HierarchizedNodeWrapper<T>.BuildChildren(items);
            }

            public void OnRow(IRow row)
            {
                var id = _IdReading(row);
                var parentId = _ParentReading(row);
                // The creating delegate runs while the row is current, and the ordinal is taken
                // before the counter moves on, so it records this row's position.
                _Rows.Add(new IdentifiedHierarchizedNodeWrapper<T, TK>(id, parentId, _Creating(row, id), _Ordinal++));
            }

            public void OnStart()
            {
            }
        }

        /// <summary>
        /// Same two-phase reader as IdentifiedRowReader, but parents are matched by name,
        /// optionally case-insensitively.
        /// </summary>
        sealed class NamedRowReader<T> : IRowReader
        {
            readonly List<NamedHierarchizedNodeWrapper<T>> _Rows;
            readonly List<HierarchizedNodeWrapper<T>> _Roots;
            readonly Func<IRow, string> _NameReading;
            readonly Func<IRow, string> _ParentReading;
            readonly Func<IRow, string, T> _Creating;
            readonly Action<T, T> _Relativizer;
            readonly bool _IgnoreCase;
            int _Ordinal;

            public NamedRowReader(
                Func<IRow, string> nameReading,
                Func<IRow, string> parentReading,
                Func<IRow, string, T> creating,
                Action<T, T> relativizer = default,
                bool ignoreCase = true)
            {
                _Rows = new List<NamedHierarchizedNodeWrapper<T>>();
                _Roots = new List<HierarchizedNodeWrapper<T>>();
                _NameReading = nameReading;
                _ParentReading = parentReading;
                _Creating = creating;
                _Relativizer = relativizer;
                _IgnoreCase = ignoreCase;
            }

            public IEnumerable<IHierarchizedNode<T>> Roots => _Roots.Select(w => w.Target);

            public void OnEnd(int rows)
            {
                // Builds the name lookup, passing the case rule, so that ParentName can be
                // resolved against row names.
                var items = Collection.NamedFor(_Rows, true, _IgnoreCase);

                foreach (var row in items.OrderBy(w => w.Ordinal))
                {
                    // A null or empty parent name makes the row a root.
                    if (string.IsNullOrEmpty(row.ParentName))
                    {
                        _Roots.Add(row);
                        continue;
                    }

                    var parent = items[row.ParentName];
                    // A parent name that the lookup does not resolve also makes the row a root, so
                    // orphans stay visible in the result. A row naming itself as its parent is
                    // linked to itself, and BuildBodies then throws for the loop.
                    if (parent == null)
                    {
                        _Roots.Add(row);
                        continue;
                    }

                    row.SetParent(parent);
                    parent.Children.Add(row);
                }

                // Same fixed order as in the id-based reader: build nodes, optionally relativize,
                // then fill child arrays.
                HierarchizedNodeWrapper<T>.BuildBodies(items);

                if (_Relativizer != null)
                {
                    HierarchizedNodeWrapper<T>.Relativize(items, _Relativizer);
                }

                HierarchizedNodeWrapper<T>.BuildChildren(items);
            }

            public void OnRow(IRow row)
            {
                var name = _NameReading(row);
                var parentName = _ParentReading(row);
                // The name read from the row is passed to the creating delegate together with the
                // row, and the ordinal records the row's position.
                _Rows.Add(new NamedHierarchizedNodeWrapper<T>(name, parentName, _Creating(row, name), _Ordinal++));
            }

            public void OnStart()
            {
            }
        }

        #endregion

        /// <summary>
        /// 获得会话信息。
        /// </summary>
        /// <typeparam name="TSession"></typeparam>
        /// <typeparam name="TBuilder"></typeparam>
        /// <typeparam name="TProvider"></typeparam>
        /// <param name="session"></param>
        /// <returns></returns>
        public static ISQLSessionInfo<TSession, TBuilder, TProvider> GetInfo<TSession, TBuilder, TProvider>(this TSession session)
            where TSession : ISQLSession<TSession, TBuilder, TProvider>
            where TBuilder : ISQLSessionBuilder<TSession, TBuilder, TProvider>
            where TProvider : ISQLSessionBuilderProvider<TSession, TBuilder, TProvider>
        {
            // Wraps the session in a new SQLSessionInfo on every call; nothing is cached between
            // calls.
            return new SQLSessionInfo<TSession, TBuilder, TProvider>(session);
        }

        /// <summary>
        /// 创建一个执行器。
        /// </summary>
        /// <param name="session"></param>
        /// <param name="statementBuilder"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        public static IExecutor NewExecutor(this ISQLSession session, SQLStatementBuilder statementBuilder, string body = default)
        {
            // The statement builder creates the executor itself; body is passed through unchanged
            // and defaults to null.
            return statementBuilder.CreateExecutor(session, body);
        }

        /// <summary>
        /// 创建一个执行器。
        /// </summary>
        /// <param name="session"></param>
        /// <param name="action"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        public static IExecutor NewExecutor(this ISQLSession session, Action<SQLStatementBuilder> action, string body = default)
        {
            // A new SQLStatementBuilder is filled by the action first, and the executor is created
            // from it afterwards.
            var builder = SQLStatementBuilder.Create(action);
            return builder.CreateExecutor(session, body);
        }

        /// <summary>
        /// 批量插入记录到数据库中。
        /// </summary>
        /// <param name="session"></param>
        /// <param name="tableName"></param>
        /// <param name="rows"></param>
        /// <param name="before"></param>
        /// <param name="after"></param>
        public static void InsertBulkBy(this ISQLSession session, string tableName, DataRow[] rows, Func<ISQLSession, bool> before, Func<ISQLSession, bool> after)
        {
            // Forwards the whole array, from index 0 for rows.Length rows, to the ranged overload.
            session.InsertBulkBy(tableName, rows, 0, rows.Length, before, after);
        }

        /// <summary>
        /// 批量插入记录到数据库中。
        /// </summary>
        /// <param name="session"></param>
        /// <param name="tableName"></param>
        /// <param name="rows"></param>
        /// <param name="before"></param>
        /// <param name="after"></param>
        /// <param name="token"></param>
        public static Task InsertBulkByAsync(this ISQLSession session, string tableName, DataRow[] rows, Func<ISQLSession, bool> before, Func<ISQLSession, bool> after, CancellationToken token)
        {
            // Async counterpart that forwards the whole array and the cancellation token to the
            // ranged overload.
            return session.InsertBulkByAsync(tableName, rows, 0, rows.Length, before, after, token);
        }

        /// <summary>
        /// 批量插入记录到数据库中。
        /// </summary>
        /// <typeparam name="TContext"></typeparam>
        /// <param name="session">会话。</param>
        /// <param name="tableName">表名。</param>
        /// <param name="sources">数据源。</param>
        /// <param name="config">配置。</param>
        /// <returns>
        /// 大批量插入到表中的记录数量。
        /// </returns>
        public static int InsertBulkBy<TContext>(this ISQLSession session, string tableName, IEnumerable<TContext> sources, Action<BulkCopyOptionsBuilder<TContext>> config)
        {
            // The options builder starts from the table name, the caller's config adjusts it, and
            // Build fixes the options used for the rest of the call.
            var tbuilder = BulkCopyOptionsBuilder<TContext>.Create(tableName);
            config(tbuilder);
            var options = tbuilder.Build();

            // The DataTable supplies the column schema and creates rows; its columns follow
            // options.Parts in order, each with the field name and CLR type of its part.
            using var table = new DataTable(options.TableName);
            foreach (var part in options.Parts)
            {
                table.Columns.Add(part.FieldName, part.FieldType);
            }

            if (options.RequireEmpty)
            {
                // When RequireEmpty is set, every row of the target table is deleted before
                // copying, using the table name as given.
                session.NewExecutor($"DELETE FROM {tableName};").Execute();
            }

            var tname = tableName;
            var rcommit = options.RequireCommit;
            var ritable = options.RequiredIntermediaryTable;
            // In intermediary mode the chunks go to a temporary table and per-chunk commits are
            // switched off. The temp name swaps dots for underscores and adds a suffix, so
            // "sales.orders" becomes "sales_orders_temp".
            if (ritable)
            {
                rcommit = false;
                tname = tableName.Replace('.', '_') + "_temp";

                var sb = new SQLStatementBuilder();
                sb.Append("CREATE TEMP TABLE ")
                    .Append(tname)
                    .Append(" (")
                    .AppendLine();
                var first = true;
                foreach (var part in options.Parts)
                {
                    if (first) { first = false; }
                    else
                    {
                        sb.Append(',').AppendLine();
                    }
                    // Each column line is the field name, a space and its DataType, with a comma
                    // and line break between columns, for example "\tId integer,".
                    sb.Append('\t').Append(part.FieldName).Append(' ').Append(part.DataType);
                }
                sb.AppendLine().Append(");");

                session.NewExecutor(sb).Execute();
            }

            int total = 0;
            var rows = new List<DataRow>();
            // The sources are enumerated once, and at most one chunk of DataRows is kept in memory
            // at a time.
            foreach (var obj in sources)
            {
                var row = table.NewRow();
                rows.Add(row);

                foreach (var part in options.Parts)
                {
                    part.CopyValue(obj, row);
                }

                // With ChunkSize 500 and 1200 source objects, chunks of 500 and 500 are sent here
                // and the last 200 by the block after the loop; a ChunkSize of 0 or less sends
                // everything in that final block.
                if (options.ChunkSize > 0 && rows.Count >= options.ChunkSize)
                {
                    total += rows.Count;
                    // The before callback always returns false and the after callback returns
                    // rcommit, which is false in intermediary mode so the temp-table chunks are
                    // not committed one by one.
                    session.InsertBulkBy(tname, rows.ToArray(), (_) => false, (_) => rcommit);
                    rows.Clear();
                    table.Rows.Clear();
                }
            }

            // Sends the partial last chunk, or the whole input when chunking is off; an empty
            // source sends nothing.
            if (rows.Count > 0)
            {
                total += rows.Count;
                session.InsertBulkBy(tname, rows.ToArray(), (_) => false, (_) => rcommit);
                rows.Clear();
                table.Rows.Clear();
            }

            if (ritable)
            {
                var sb = new SQLStatementBuilder();
                // Copies every column from the temp table into the real table, lists the columns
                // explicitly in the same order on both sides, then drops the temp table.
                sb.Append("INSERT INTO ")
                    .Append(tableName).Append('(')
                    .Append(string.Join(", ", options.Parts.Select(p => p.FieldName))).Append(')')
                    .AppendLine()
                    .Append("SELECT ").Append(string.Join(", ", options.Parts.Select(p => p.FieldName)))
                    .AppendLine()
                    .Append("FROM ").Append(tname);
                session.NewExecutor(sb).Execute();
                session.NewExecutor("DROP TABLE " + tname).Execute();
                if (options.RequireCommit)
                {
                    // In intermediary mode the single commit happens only after the copy and the
                    // drop have both run.
                    session.Commit();
                }
            }

            // The count is the number of rows handed to bulk insert, not a count reported back by
            // the database.
            return total;
        }

        /// <summary>
        /// 批量插入记录到数据库中。
        /// </summary>
        /// <typeparam name="TContext"></typeparam>
        /// <param name="session">会话。</param>
        /// <param name="tableName">表名。</param>
        /// <param name="sources">数据源。</param>
        /// <param name="config">配置。</param>
        /// <param name="token"></param>
        /// <returns>
        /// 大批量插入到表中的记录数量。
        /// </returns>
        public static async Task<int> InsertBulkByAsync<TContext>(this ISQLSession session, string tableName, IEnumerable<TContext> sources, Action<BulkCopyOptionsBuilder<TContext>> config, CancellationToken token)
        {
            // Async mirror of InsertBulkBy with the same chunking, temp-table naming and commit
            // rules, awaiting each database call with the token.
            var tbuilder = BulkCopyOptionsBuilder<TContext>.Create(tableName);
            config(tbuilder);
            var options = tbuilder.Build();

            using var table = new DataTable(options.TableName);
            foreach (var part in options.Parts)
            {
                table.Columns.Add(part.FieldName, part.FieldType);
            }

            if (options.RequireEmpty)
            {
                await session.NewExecutor($"DELETE FROM {tableName};").ExecuteAsync(token);
            }

            var tname = tableName;
            var rcommit = options.RequireCommit;
            var ritable = options.RequiredIntermediaryTable;
            if (ritable)
            {
                rcommit = false;
                tname = tableName.Replace('.', '_') + "_temp";

                var sb = new SQLStatementBuilder();
                sb.Append("CREATE TEMP TABLE ")
                    .Append(tname)
                    .Append(" (")
                    .AppendLine();
                var first = true;
                foreach (var part in options.Parts)
                {
                    if (first) { first = false; }
                    else
                    {
                        sb.Append(',').AppendLine();
                    }
                    sb.Append('\t').Append(part.FieldName).Append(' ').Append(part.DataType);
                }
                sb.AppendLine().Append(");");

                await session.NewExecutor(sb).ExecuteAsync(token);
            }

            int total = 0;
            var rows = new List<DataRow>();
            foreach (var obj in sources)
            {
                var row = table.NewRow();
                rows.Add(row);

                foreach (var part in options.Parts)
                {
                    part.CopyValue(obj, row);
                }

                // Same chunk rule as the synchronous version: flush once the buffered rows reach
                // ChunkSize, and only when ChunkSize is positive.
                if (options.ChunkSize > 0 && rows.Count >= options.ChunkSize)
                {
                    total += rows.Count;
                    await session.InsertBulkByAsync(tname, rows.ToArray(), (_) => false, (_) => rcommit, token);
                    rows.Clear();
                    table.Rows.Clear();
                }
            }

            if (rows.Count > 0)
            {
                total += rows.Count;
                await session.InsertBulkByAsync(tname, rows.ToArray(), (_) => false, (_) => rcommit, token);
                rows.Clear();
                table.Rows.Clear();
            }

            if (ritable)
            {
                var sb = new SQLStatementBuilder();
                sb.Append("INSERT INTO ")
                    .Append(tableName).Append('(')
                    .Append(string.Join(", ", options.Parts.Select(p => p.FieldName))).Append(')')
                    .AppendLine()
                    .Append("SELECT ").Append(string.Join(", ", options.Parts.Select(p => p.FieldName)))
                    .AppendLine()
                    .Append("FROM ").Append(tname);
                await session.NewExecutor(sb).ExecuteAsync(token);
                await session.NewExecutor("DROP TABLE " + tname).ExecuteAsync(token);

                if (options.RequireCommit)
                {
                    // Commit is called synchronously even in this async path, after the copy and
                    // drop have been awaited.
                    session.Commit();
                }
            }

            return total;
        }

        /// <summary>
        /// 获得最后一行的 id 并返回为 32 位整数。
        /// </summary>
        /// <param name="session"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        public static int? GetLastRowId32(this IDbSQLSession session, string table)
        {
            // The id is narrowed to a 32-bit nullable by an explicit cast, and a missing id stays
            // null.
            var id = session.GetLastRowId(table);
            return (int?)id; // 32位
        }

        /// <summary>
        /// 创建会话。
        /// </summary>
        /// <param name="builder"></param>
        /// <returns></returns>
        public static IDbSQLSession GetSession(this IDbSQLSessionBuilder builder)
        {
            // Each call builds a new session from the builder.
            return builder.Build();
        }

        /// <inheritdoc cref="IConnectionStringBuilder.Build(Action{IConnectionInfoBuilder}, string)" />
        public static IConnectionInfo Build(this IConnectionStringBuilder builder, Action<IConnectionInfoBuilder> action)
        {
            // The info builder starts from the parts that the connection-string builder defines,
            // the action sets values on it, and Build produces the result.
            var builder2 = new InternalConnectionInfoBuilder(builder.Parts);

            action(builder2);

            return builder2.Build();
        }

        /// <inheritdoc cref="IConnectionStringBuilder.Build{T}(Action{IConnectionInfoBuilder, T}, string, T)" />
        public static IConnectionInfo Build<T>(this IConnectionStringBuilder builder, T state, Action<IConnectionInfoBuilder, T> action)
        {
            var builder2 = new InternalConnectionInfoBuilder(builder.Parts);

            // The state is handed to the action as an argument, so the action can use it without
            // capturing it in a closure.
            action(builder2, state);

            return builder2.Build();
        }

        /// <summary>
        /// Shared by Serialize and Deserialize. PropertyNamingPolicy does not rename dictionary
        /// keys, so keys stay as the layout keys, and null values are left out when writing.
        /// </summary>
        static readonly JsonSerializerOptions DefaultJsonSerializerOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            WriteIndented = false,
        };

        /// <inheritdoc cref="IConnectionStringBuilder.Deserialize(IConnectionInfo, string)" />
        public static IConnectionInfo Deserialize(this IConnectionStringBuilder builder, string value)
        {
            // Values arrive as JsonElement objects because the target type is object; a JSON
            // literal null deserializes to null and is turned into ArgumentNullException.
            var dict = JsonSerializer.Deserialize<IDictionary<string, object>>(value, DefaultJsonSerializerOptions) ?? throw new ArgumentNullException(nameof(value));
            var result = new InternalConnectionInfoBuilder(builder.Parts);
            // Parts are keyed by ObjectKey when one is set, otherwise by Key, case-insensitively.
            // TryRemove consumes each matched part, so whatever stays in the map afterwards was
            // never supplied.
            var values = builder.Parts.MapBy(p => p.Layout.ObjectKey ?? p.Layout.Key, false, StringComparer.OrdinalIgnoreCase);
            var exceptions = new List<Exception>();
            var invokes = new List<(ConnectionInfoPart, object)>();

            foreach (var kv in dict)
            {
                if (values.TryRemove(kv.Key, out var part0))
                {
                    if (!result.TrySetProperty(part0, kv.Value))
                    {
                        // Values that TrySetProperty rejects are kept and set again only after
                        // every other key has been applied.
                        invokes.Add((part0, kv.Value));
                    }
                }
                else
                {
                    // An unknown key is recorded and the loop continues, so one call reports every
                    // bad key at once.
                    exceptions.Add(new GeneralException($"不能解析的统一连接串字段值：{kv.Key} = {kv.Value}", null));
                }
            }

            foreach (var (part, value2) in invokes)
            {
                // The second pass uses SetProperty, which can throw; such an exception escapes
                // directly instead of being collected.
                result.SetProperty(part, value2);
            }

            // Any required part still in the map had no key in the JSON, so its layout key is
            // reported.
            var notSufficientParts = values.Where(p => p.Redundancy == ConnectionInfoPartRedundancy.Required);
            if (notSufficientParts.Any())
            {
                exceptions.Add(new InvalidOperationException("无效的连接信息键名：" + string.Join(",", notSufficientParts.Select(p => p.Layout.Key))));
            }

            if (exceptions.Count > 0)
            {
                // A single problem is passed through as the inner exception unwrapped, and several
                // are collected into an AggregateException. In both cases the caller gets an
                // ArgumentException.
                var exception = exceptions.Count == 1 ? exceptions[0] : new AggregateException(exceptions);
                throw new ArgumentException("无效的统一连接串。", nameof(value), exception);
            }

            return result.Build();
        }

        static IDictionary<string, object> Expose(this IConnectionStringBuilder builder, IConnectionInfo connectionInfo, bool withKey = true, bool desensitizing = false)
        {
            // Parts are keyed by Layout.Key here, case-insensitively, and TryRemove again marks
            // each part as seen so leftovers can be checked afterwards.
            var values = builder.Parts.MapBy(p => p.Layout.Key, false, StringComparer.OrdinalIgnoreCase);
            var exceptions = new List<Exception>();
            var dict = new Dictionary<string, object>();

            foreach (var part1 in connectionInfo)
            {
                // A key that is not among the builder's parts, or one seen a second time after its
                // part was removed, is reported as an invalid key.
                if (values.TryRemove(part1.Layout.Layout.Key, out var part0))
                {
                    var obj = part1.ObjectValue;
                    if (obj != null)
                    {
                        // Sensitive values are only rewritten in the withKey form; Serialize
                        // passes withKey false and therefore writes the raw ObjectValue.
                        if (withKey && part0.Layout.IsSensitive)
                        {
                            if (desensitizing)
                            {
                                // Masking keeps the length of the text, so "secret" becomes
                                // "******", and eight asterisks are used when there is no string
                                // form.
                                obj = new string('*', part1.StringValue?.Length ?? 8);
                            }
                            else
                            {
                                obj = part1.StringValue;
                            }
                        }

                        var key = part0.Layout.Key;
                        if (!string.IsNullOrEmpty(part0.Layout.ObjectKey))
                        {
                            // Without keys, the ObjectKey name is used when one exists, which
                            // matches the ObjectKey-first lookup in Deserialize.
                            if (!withKey) key = part0.Layout.ObjectKey;
                        }

                        dict.Add(key, obj);
                    }
                    else
                    {
                        // A null value is skipped silently unless the part is required, in which
                        // case it is reported.
                        if (part0.Redundancy == ConnectionInfoPartRedundancy.Required)
                        {
                            exceptions.Add(new GeneralException("必须的键名提供了空值：" + part1.Layout.Layout.Key, null));
                        }
                    }
                }
                else
                {
                    exceptions.Add(new GeneralException("无效的键名：" + part1.Layout.Layout.Key + " = " + part1.StringValue, null));
                }
            }

            // Required parts that the connection info never mentioned are still in the map and are
            // reported together in one message.
            var notSufficientParts = values.Where(p => p.Redundancy == ConnectionInfoPartRedundancy.Required);
            if (notSufficientParts.Any())
            {
                exceptions.Add(new GeneralException("必须的键名未提供值：" + string.Join(",", notSufficientParts.Select(p => p.Layout.Key)), null));
            }

            if (exceptions.Count > 0)
            {
                // Unlike Deserialize, errors are not wrapped in ArgumentException: one error is
                // thrown as it is and several as an AggregateException.
                throw exceptions.Count == 1 ? exceptions[0] : new AggregateException(exceptions);
            }

            return dict;
        }

        /// <summary>
        /// 将 <see cref="IConnectionInfo"/> 序列化为易于 JSON 序列化和反序列化的对象，
        /// 并且完全公开所有可能的敏感度信息。
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="connectionInfo"></param>
        /// <param name="desensitizing">敏感信息脱敏。</param>
        public static IDictionary<string, object> Expose(this IConnectionStringBuilder builder, IConnectionInfo connectionInfo, bool desensitizing = false)
        {
            // Uses the Key names and, for sensitive parts, either the masked or the string form of
            // the value.
            return Expose(builder, connectionInfo, true, desensitizing);
        }

        /// <summary>
        /// 序列化 <see cref="IConnectionInfo"/>。
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="connectionInfo"></param>
        /// <returns></returns>
        public static string Serialize(this IConnectionStringBuilder builder, IConnectionInfo connectionInfo)
        {
            // Uses ObjectKey names and raw values, the same mapping that Deserialize reads back.
            var dict = Expose(builder, connectionInfo, false, false);
            return JsonSerializer.Serialize(dict, DefaultJsonSerializerOptions);
        }

        /// <summary>
        /// 获得一个实例。
        /// </summary>
        /// <param name="sessionBuilderProvider"></param>
        /// <param name="conectionInfo"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException">如果一些必须的连接字段并未指定。</exception>
        public static IDbSQLSessionBuilder Get(this IDbSQLSessionBuilderProvider sessionBuilderProvider, IConnectionInfo conectionInfo)
        {
            // Every required part is checked with CheckKey, and all missing keys are reported
            // together before any connection string is built.
            var requiredParts = sessionBuilderProvider.ConnectionStringBuilder.Parts.Where(p => p.Redundancy == ConnectionInfoPartRedundancy.Required);
            var missingsParts = new List<string>();

            foreach (var part in requiredParts)
            {
                if (!conectionInfo.CheckKey(part.Layout))
                {
                    missingsParts.Add(part.Layout.Key);
                }
            }

            if (missingsParts.Count > 0)
            {
                throw new InvalidOperationException("连接信息缺省必要的字段：" + string.Join(",", missingsParts));
            }

            // Only after validation is the connection string built from the info and passed on to
            // the provider.
            var connectionString = sessionBuilderProvider.ConnectionStringBuilder.Build(conectionInfo);
            var result = sessionBuilderProvider.Get(connectionString);
            return result;
        }

        /// <summary>
        /// 获得一个实例。
        /// </summary>
        /// <param name="sessionBuilderProvider"></param>
        /// <param name="conectionInfo"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException">如果一些必须的连接字段并未指定。</exception>
        public static ILocalSQLSessionBuilder Get(this ILocalSQLSessionBuilderProvider sessionBuilderProvider, IConnectionInfo conectionInfo)
        {
            // Same required-key check as the database provider overload, applied to the local
            // provider's connection-string builder.
            var requiredParts = sessionBuilderProvider.ConnectionStringBuilder.Parts.Where(p => p.Redundancy == ConnectionInfoPartRedundancy.Required);
            var missingsParts = new List<string>();

            foreach (var part in requiredParts)
            {
                if (!conectionInfo.CheckKey(part.Layout))
                {
                    missingsParts.Add(part.Layout.Key);
                }
            }

            if (missingsParts.Count > 0)
            {
                throw new InvalidOperationException("连接信息缺省必要的字段：" + string.Join(",", missingsParts));
            }

            var connectionString = sessionBuilderProvider.ConnectionStringBuilder.Build(conectionInfo);
            var result = sessionBuilderProvider.Get(connectionString);
            return result;
        }

        /// <summary>
        /// 创建一个数据融合源。该数据源关联到指定数据会话的指定表。
        /// </summary>
        /// <param name="session"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        public static DataMergingSource GetTableSource(this ISQLSession session, string table)
        {
            // Creates a merging source bound to the given session and table; nothing is read when
            // the source is created.
            return new DataMergingTableSource(session, table);
        }

        /// <summary>
        /// 获得一个查询类型的数据融合源。该数据源可以查询指定会话中的指定查询。
        /// </summary>
        /// <param name="session"></param>
        /// <param name="query"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static DataMergingSource GetQuerySource(this ISQLSession session, string query, Action<IExecutor> action = default)
        {
            // The action, when supplied, is stored with the query together with the session.
            return new DataMergingQuerySource(session, query, action);
        }

        /// <summary>
        /// 获得一个查询类型的数据融合源。该数据源可以查询指定会话中的指定查询。
        /// </summary>
        /// <param name="query"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static DataMergingSource GetEmbedingQuerySource(this SQLStatementBuilder query, Action<IExecutor> action = default)
        {
            // The statement builder is turned into text once, here, so later changes to the
            // builder do not reach the source.
            return new DataMergingEmbedingQuerySource(query.ToString(), action);
        }

        /// <summary>
        /// 获得一个数据融合源。该数据源可以列出一个实例源中的指定可枚举实例。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="config">配置。</param>
        /// <returns></returns>
        public static DataMergingSource GetEnumerableSource<T>(this IEnumerable<T> source, Action<DataMergingEnumerableSourceBuilder<T>> config)
        {
            var sb = new DataMergingEnumerableSourceBuilder<T>();
            // The config fills the source builder before Build ties it to the given sequence.
            config(sb);
            return sb.Build(source);
        }

        /// <summary>
        /// 获得一个数据融合源。该数据源可以列出一个实例源中的指定可枚举实例。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TState"></typeparam>
        /// <param name="source"></param>
        /// <param name="state">状态。</param>
        /// <param name="config"></param>
        /// <returns></returns>
        public static DataMergingSource GetEnumerableSource<T, TState>(this IEnumerable<T> source, TState state, Action<DataMergingEnumerableSourceBuilder<T, TState>> config)
        {
            var sb = new DataMergingEnumerableSourceBuilder<T, TState>(state);
            // The state is given to the builder's constructor, so the config sees a builder that
            // already holds it.
            config(sb);
            return sb.Build(source);
        }
    }
}
