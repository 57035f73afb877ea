using System;
using System.Xml.Linq;

namespace Evmedex.Data
{

    /// <summary>
    /// IRow 的扩展方法类。
    /// </summary>
    public static class RowExtension
    {

        /// <summary>
        /// 将指定序号的列中的值按指定的类型转换并获取。
        /// </summary>
        /// <param name="row"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static int? AsNullableInt32(this IRow row, int index)
        {
            // HasValue is checked first, so an empty column yields null instead of being
            // converted.
            return row.HasValue(index) ? row.AsInt32(index) : null;
        }

        /// <summary>
        /// 将指定序号的列中的值按指定的类型转换并获取。
        /// </summary>
        /// <param name="row"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static long? AsNullableInt64(this IRow row, int index)
        {
            // This method reads through AsLong, the same as AsNullableLong.
            return row.HasValue(index) ? row.AsLong(index) : null;
        }

        /// <summary>
        /// 将指定序号的列中的值按指定的类型转换并获取。
        /// </summary>
        /// <param name="row"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static string AsNullableString(this IRow row, int index)
        {
            // An empty column gives null, while an empty string stays an empty string.
            return row.HasValue(index) ? row.AsString(index) : null;
        }

        /// <summary>
        /// 将指定序号的列中的值按指定的类型转换并获取。
        /// </summary>
        /// <param name="row"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static float? AsNullableFloat(this IRow row, int index)
        {
            return row.HasValue(index) ? row.AsFloat(index) : null;
        }

        /// <summary>
        /// 将指定序号的列中的值按指定的类型转换并获取。
        /// </summary>
        /// <param name="row"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static double? AsNullableDouble(this IRow row, int index)
        {
            return row.HasValue(index) ? row.AsDouble(index) : null;
        }

        /// <summary>
        /// 将指定序号的列中的值按指定的类型转换并获取。
        /// </summary>
        /// <param name="row"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static decimal? AsNullableDecimal(this IRow row, int index)
        {
            return row.HasValue(index) ? row.AsDecimal(index) : null;
        }

        /// <summary>
        /// 将指定序号的列中的值按指定的类型转换并获取。
        /// </summary>
        /// <param name="row"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static long? AsNullableLong(this IRow row, int index)
        {
            // This method reads through AsLong, the same as AsNullableInt64.
            return row.HasValue(index) ? row.AsLong(index) : null;
        }

        /// <summary>
        /// 将指定序号的列中的值按指定的类型转换并获取。
        /// </summary>
        /// <param name="row"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static short? AsNullableShort(this IRow row, int index)
        {
            return row.HasValue(index) ? row.AsShort(index) : null;
        }

        /// <summary>
        /// 将指定序号的列中的值按指定的类型转换并获取。
        /// </summary>
        /// <param name="row"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static DateTime? AsNullableDateTime(this IRow row, int index)
        {
            return row.HasValue(index) ? row.AsDateTime(index) : null;
        }

        /// <summary>
        /// 将指定序号的列中的值按指定的类型转换并获取。
        /// </summary>
        /// <param name="row"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static bool? AsNullableBoolean(this IRow row, int index)
        {
            return row.HasValue(index) ? row.AsBoolean(index) : null;
        }

        /// <summary>
        /// 将指定序号的列中的值按指定的类型转换并获取。
        /// </summary>
        /// <param name="row"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static byte[] AsNullableBinary(this IRow row, int index)
        {
            // An empty column gives null rather than an empty array.
            return row.HasValue(index) ? row.AsBinary(index) : null;
        }

        /// <summary>
        /// 将指定序号的列中的值按指定的类型转换并获取。
        /// </summary>
        /// <param name="row"></param>
        /// <param name="index"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public static string AsNullableText(this IRow row, int index, string encoding = "UTF8")
        {
            // The encoding is passed by name to AsText, with "UTF8" as the default.
            return row.HasValue(index) ? row.AsText(index, encoding) : null;
        }

        /// <summary>
        /// 将指定序号的列中的值按指定的类型转换并获取。
        /// </summary>
        /// <param name="row"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static XElement AsNullableElement(this IRow row, int index)
        {
            // An empty column gives null rather than an empty element.
            return row.HasValue(index) ? row.AsElement(index) : null;
        }

    }

}
