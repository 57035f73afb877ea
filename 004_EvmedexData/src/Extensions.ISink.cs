/*
 * Nullable readers for IRow. Each returns null when HasValue is false for the index and otherwise
 * calls the matching As accessor, so a missing value never reaches the typed conversion.
 */
using System;
using Evmedex.Security;

namespace Evmedex.Data;

public static partial class Extensions
{
	public static int? AsNullableInt32(this IRow row, int index)
		 => row.HasValue(index)
			? row.AsInt32(index)
			: (int?)null;

	/// <summary>
	/// Behaves the same as AsNullableLong below; both read through AsLong.
	/// </summary>
	public static long? AsNullableInt64(this IRow row, int index)
		 => row.HasValue(index)
			? row.AsLong(index)
			: (long?)null;

	public static string? AsNullableString(this IRow row, int index)
		 => row.HasValue(index)
			? row.AsString(index)
			: null;

	public static float? AsNullableFloat(this IRow row, int index)
		 => row.HasValue(index)
			? row.AsFloat(index)
			: (float?)null;

	public static double? AsNullableDouble(this IRow row, int index)
		 => row.HasValue(index)
			? row.AsDouble(index)
			: (double?)null;

	public static decimal? AsNullableDecimal(this IRow row, int index)
		=> row.HasValue(index)
			? row.AsDecimal(index)
			: (decimal?)null;

	public static long? AsNullableLong(this IRow row, int index)
		 => row.HasValue(index)
			? row.AsLong(index)
			: (long?)null;

	public static short? AsNullableShort(this IRow row, int index)
		=> row.HasValue(index)
			? row.AsShort(index)
			: (short?)null;

	public static DateTime? AsNullableDateTime(this IRow row, int index)
		 => row.HasValue(index)
			? row.AsDateTime(index)
			: (DateTime?)null;

	public static bool? AsNullableBoolean(this IRow row, int index)
		 => row.HasValue(index)
			? row.AsBoolean(index)
			: (bool?)null;

	public static byte[]? AsNullableBinary(this IRow row, int index)
		 => row.HasValue(index)
			? row.AsBinary(index)
			: null;

	/// <summary>
	/// The encoding is passed to AsText by name and is UTF8 unless the caller gives another.
	/// </summary>
	public static string? AsNullableText(this IRow row, int index, string encoding = "UTF8")
		 => row.HasValue(index)
			? row.AsText(index, encoding)
			: null;

	/// <summary>
	/// Returns the XElement from AsElement, or null when the index has no value.
	/// </summary>
	public static System.Xml.Linq.XElement? AsNullableElement(this IRow row, int index)
		 => row.HasValue(index)
			? row.AsElement(index)
			: null;
}
