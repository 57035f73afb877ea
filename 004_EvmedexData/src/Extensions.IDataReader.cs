/*
 * Typed readers for IDataReader columns. Most return null or a default for DBNull and otherwise
 * call the matching typed getter. The rest convert array-valued columns, read binary fields in
 * blocks, split delimited text, join columns, map flags to strings, hash or decrypt through
 * SecurityContext, or deserialize JSON text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.Json;
using Evmedex.Collections;
using Evmedex.Security;

namespace Evmedex.Data;

public static partial class Extensions
{
	/// <summary>
	/// Accepts a value that is already T[], copies any other sequence of T, and wraps a single T in
	/// a one-element array. Any other value, DBNull included, raises an error, so callers that need
	/// null handling use the GetNullable...Array variants.
	/// </summary>
	private static T[] GetArray<T>(this IDataReader reader, int index)
	{
		var value = reader.GetValue(index);
		if (value is T[] array)
		{
			return array;
		}
		if (value is IEnumerable<T> sequence)
		{
			return [.. sequence];
		}
		if (value is T typedValue)
		{
			return [typedValue];
		}
		throw new GeneralException($@"无法解析为数组类型：{value.GetType()}");
	}

	public static float[] GetFloatArray(this IDataReader reader, int index)
		 => GetArray<float>(reader, index);

	public static int[] GetInt32Array(this IDataReader reader, int index)
		 => GetArray<int>(reader, index);

	public static double[] GetDoubleArray(this IDataReader reader, int index)
		 => GetArray<double>(reader, index);

	public static long[] GetInt64Array(this IDataReader reader, int index)
		 => GetArray<long>(reader, index);

	public static string? GetNullableString(this IDataReader reader, int index)
		 => reader.IsDBNull(index)
			? null
			: reader.GetString(index);

	public static DateTime? GetNullableDateTime(this IDataReader reader, int index)
		 => reader.IsDBNull(index)
			? null
			: reader.GetDateTime(index);

	public static bool? GetNullableBoolean(this IDataReader reader, int index)
		 => reader.IsDBNull(index)
			? null
			: reader.GetBoolean(index);

	public static int? GetNullableInteger(this IDataReader reader, int index)
		 => reader.IsDBNull(index)
			? null
			: reader.GetInt32(index);

	public static short? GetNullableInt16(this IDataReader reader, int index)
		 => reader.IsDBNull(index)
			? null
			: reader.GetInt16(index);

	public static int? GetNullableInt32(this IDataReader reader, int index)
		 => reader.IsDBNull(index)
			? null
			: reader.GetInt32(index);

	public static long? GetNullableInt64(this IDataReader reader, int index)
		 => reader.IsDBNull(index)
			? null
			: reader.GetInt64(index);

	/// <summary>
	/// Only yes or y, in any letter case, give true. DBNull and any other text, such as no or 1,
	/// give false.
	/// </summary>
	public static bool GetForYesNo(this IDataReader reader, int index)
	{
		if (!reader.IsDBNull(index))
		{
			var content = reader.GetString(index);
			if (string.Equals(content, "yes", StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			if (string.Equals(content, "y", StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
		}
		return false;
	}

	public static double? GetNullableDouble(this IDataReader reader, int index)
		 => reader.IsDBNull(index)
			? null
			: reader.GetDouble(index);

	public static double? GetNullableDouble(this IDataReader reader, int index, Func<double, double> rounding)
		 => reader.IsDBNull(index)
			? null
			: rounding(reader.GetDouble(index));

	public static double GetDoubleOrZero(this IDataReader reader, int index)
		 => reader.IsDBNull(index)
			? 0
			: reader.GetDouble(index);

	public static decimal? GetNullableDecimal(this IDataReader reader, int index)
		 => reader.IsDBNull(index)
			? null
			: reader.GetDecimal(index);

	public static decimal? GetNullableDecimal(this IDataReader reader, int index, Func<decimal, decimal> rounding)
		 => reader.IsDBNull(index)
			? null
			: rounding(reader.GetDecimal(index));

	public static float? GetNullableFloat(this IDataReader reader, int index)
		 => reader.IsDBNull(index)
			? null
			: reader.GetFloat(index);

	public static float GetFloatOrZero(this IDataReader reader, int index)
		 => reader.IsDBNull(index)
			? 0
			: reader.GetFloat(index);

	/// <summary>
	/// Reads the column as Int32 and converts it to T without checking that the number is a defined
	/// member.
	/// </summary>
	public static T GetEnum<T>(this IDataReader reader, int index) where T : Enum
		=> (T)Enum.ToObject(typeof(T), reader.GetInt32(index));

	/// <summary>
	/// For DBNull this returns default(T), which for an enum type is its zero value rather than
	/// null.
	/// </summary>
	public static T? GetNullableEnum<T>(this IDataReader reader, int index) where T : Enum
		=> reader.IsDBNull(index)
			? default
			: (T)Enum.ToObject(typeof(T), reader.GetInt32(index));

	public static Guid? GetNullableGuid(this IDataReader reader, int index)
		 => reader.IsDBNull(index)
			? null
			: reader.GetGuid(index);

	public static float? GetNullableDoubleAsFloat(this IDataReader reader, int index)
		 => reader.IsDBNull(index)
			? null
			: (float?)reader.GetDouble(index);

	public static float? GetNullableDecimalAsFloat(this IDataReader reader, int index)
		 => reader.IsDBNull(index)
			? null
			: (float?)reader.GetDecimal(index);

	public static double? GetNullableDecimalAsDouble(this IDataReader reader, int index)
		 => reader.IsDBNull(index)
			? null
			: (double?)reader.GetDecimal(index);

	public static byte? GetNullableByte(this IDataReader reader, int index)
		 => reader.IsDBNull(index)
			? null
			: reader.GetByte(index);

	/// <summary>
	/// The column is read as a byte and reinterpreted as two's complement. Values 0 to 127 stay as
	/// they are and 128 to 255 map to -128 to -1, so 200 becomes -56.
	/// </summary>
	public static sbyte? GetNullableSByte(this IDataReader reader, int index)
	{
		if (reader.IsDBNull(index))
		{
			return null;
		}
		var value = reader.GetByte(index);
		return value > sbyte.MaxValue
			? (sbyte)(value - 256)
			: (sbyte)value;
	}

	public static float[]? GetNullableFloatArray(this IDataReader reader, int index)
		 => reader.IsDBNull(index)
			? null
			: reader.GetFloatArray(index);

	public static int[]? GetNullableInt32Array(this IDataReader reader, int index)
		 => reader.IsDBNull(index)
			? null
			: reader.GetInt32Array(index);

	public static double[]? GetNullableDoubleArray(this IDataReader reader, int index)
		 => reader.IsDBNull(index)
			? null
			: reader.GetDoubleArray(index);

	public static long[]? GetNullableInt64Array(this IDataReader reader, int index)
		 => reader.IsDBNull(index)
			? null
			: reader.GetInt64Array(index);

	public static string? GetStringFromBytes(this IDataReader reader, int index, Encoding encoding)
	{
		if (!reader.IsDBNull(index))
		{
			var buffer = new byte[1024];
			using var ms = new System.IO.MemoryStream();
			var offset = 0;
			int n;
			// Stops at the field's length: MySql.Data throws when asked past its end.
			var length = reader.GetBytes(index, 0, null, 0, 0);
			// Reads 1024-byte blocks from offset until the reported length is reached or a read
			// returns nothing. A 2500-byte field takes reads of 1024, 1024 and 452.
			while (offset < length && (n = (int)reader.GetBytes(index, offset, buffer, 0, 1024)) > 0)
			{
				ms.Write(buffer, 0, n);
				offset += n;
			}
			// GetBuffer avoids a copy, so decoding is limited to the stream's Length bytes. A null
			// encoding falls back to UTF-8.
			return (encoding ?? Encoding.UTF8).GetString(ms.GetBuffer(), 0, (int)ms.Length);
		}
		return null;
	}

	public static string? GetStringFromBytes(this IDataReader reader, int index)
		 => GetStringFromBytes(reader, index, Encoding.UTF8);

	/// <summary>
	/// Uses the same block loop as GetStringFromBytes and returns a copy of the collected bytes.
	/// </summary>
	public static byte[]? GetBinary(this IDataReader reader, int index)
	{
		if (!reader.IsDBNull(index))
		{
			var buffer = new byte[1024];
			using var ms = new System.IO.MemoryStream();
			var offset = 0;
			int n;
			// Stops at the field's length: MySql.Data throws when asked past its end.
			var length = reader.GetBytes(index, 0, null, 0, 0);
			while (offset < length && (n = (int)reader.GetBytes(index, offset, buffer, 0, 1024)) > 0)
			{
				ms.Write(buffer, 0, n);
				offset += n;
			}
			return ms.ToArray();
		}
		return null;
	}

	/// <summary>
	/// For DBNull this returns default(T) without calling the converter.
	/// </summary>
	public static T? GetBinary<T>(this IDataReader reader, int index, Func<System.IO.Stream, T> converter)
	{
		if (!reader.IsDBNull(index))
		{
			var buffer = new byte[1024];
			using var ms = new System.IO.MemoryStream();
			var offset = 0;
			int n;
			// Stops at the field's length: MySql.Data throws when asked past its end.
			var length = reader.GetBytes(index, 0, null, 0, 0);
			while (offset < length && (n = (int)reader.GetBytes(index, offset, buffer, 0, 1024)) > 0)
			{
				ms.Write(buffer, 0, n);
				offset += n;
			}
			// The stream is handed over with its position at the start, and it is disposed once the
			// converter returns.
			ms.Position = 0;
			return converter(ms);
		}
		return default;
	}

	/// <summary>
	/// Splits the text on commas, drops empty entries and transforms each piece, so a,,b gives
	/// transform(a) and transform(b). Null or empty text gives an empty array.
	/// </summary>
	public static T[] GetObjectFromXML<T>(this IDataReader reader, int index, Func<string, T> tramsform)
	{
		var text = reader.GetNullableString(index);
		return string.IsNullOrEmpty(text)
			? []
			: [.. from r in text.Split(',', StringSplitOptions.RemoveEmptyEntries) select tramsform(r)];
	}

	/// <summary>
	/// Concatenates the non-null columns in the given order with no separator. The result is null
	/// only when every listed column is null or no index is given.
	/// </summary>
	public static string? GetJointedString(this IDataReader reader, params int[] indices)
	{
		StringBuilder? sb = null;
		foreach (var i in indices)
		{
			if (!reader.IsDBNull(i))
			{
				sb ??= new StringBuilder();
				sb.Append(reader.GetString(i));
			}
		}
		return sb is null
			? null
			: sb.ToString();
	}

	/// <summary>
	/// Maps true to on and false to an empty string. GetNullableOn does the same but returns null
	/// for DBNull.
	/// </summary>
	public static string GetOn(this IDataReader reader, int index)
		  => reader.GetBoolean(index)
			? @"on"
			: string.Empty;

	public static string? GetNullableOn(this IDataReader reader, int index)
		 => reader.IsDBNull(index)
			? null
			: reader.GetBoolean(index)
				? "on"
				: string.Empty;

	/// <summary>
	/// DBNull gives null and empty text gives an empty array. With no splitter given, both commas
	/// and semicolons split, so 1;2,,3 calls creator on 1, 2 and 3.
	/// </summary>
	public static T[]? GetArrayFromString<T>(this IDataReader reader, int index, Func<string, T> creator, params char[] splitter)
	{
		if (!reader.IsDBNull(index))
		{
			var text = reader.GetString(index);
			if (!string.IsNullOrEmpty(text))
			{
				if (splitter is null
					|| splitter.Length == 0)
				{
					splitter = [',', ';'];
				}
				return [.. text.Split(splitter, StringSplitOptions.RemoveEmptyEntries).Select(creator)];
			}
			return [];
		}
		return null;
	}

	public static string? GetHashString(this IDataReader reader, int index, string key)
		=> reader.IsDBNull(index)
			? null
			: SecurityContext.HashPassword(key, reader.GetString(index));

	/// <summary>
	/// Both keyIndex overloads read the key as a string from another column of the same row.
	/// </summary>
	public static string? GetHashString(this IDataReader reader, int index, int keyIndex)
		=> reader.GetHashString(index, reader.GetString(keyIndex));

	public static string? GetDecryptedString(this IDataReader reader, int index, string key)
		 => reader.IsDBNull(index)
			? null
			: SecurityContext.DecryptPassword(key, reader.GetString(index));


	public static string? GetDecryptedString(this IDataReader reader, int index, int keyIndex)
		 => reader.GetDecryptedString(index, reader.GetString(keyIndex));


	public static T? GetStringAsJson<T>(this IDataReader reader, int oridinal, JsonSerializerOptions? jsonOptions = null)
	{
		// Only a string value is deserialized; any other value, DBNull included, gives default.
		// Without options, the case-insensitive defaults are used.
		if ((reader.GetValue(oridinal) is string jsonString))
		{
			return JsonSerializer.Deserialize<T>(jsonString, jsonOptions ?? _DefaultJsonSerializerOptions);
		}
		return default;
	}

	public static T? GetNullableStringAsJson<T>(this IDataReader reader, int oridinal, JsonSerializerOptions? jsonOptions = null)
	{
		if (reader.IsDBNull(oridinal))
		{
			return default;
		}
		return reader.GetStringAsJson<T>(oridinal, jsonOptions);
	}

	public static T[] GetStringArrayAsJson<T>(this IDataReader reader, int oridinal, JsonSerializerOptions? jsonOptions = null)
	{
		// A string value holds a whole JSON array. A value that is a sequence of strings has each
		// element deserialized on its own. Anything else gives an empty array.
		var value = reader.GetValue(oridinal);
		if (value is string jsonString)
		{
			return JsonSerializer.Deserialize<T[]>(jsonString, jsonOptions ?? _DefaultJsonSerializerOptions);
		}
		if (value is IEnumerable<string> strings)
		{
			return [.. strings.Select(s => JsonSerializer.Deserialize<T>(s, jsonOptions ?? _DefaultJsonSerializerOptions)!)];
		}
		return [];
	}

	public static T[]? GetNullableStringArrayAsJson<T>(this IDataReader reader, int oridinal, JsonSerializerOptions? jsonOptions = null)
	{
		if (reader.IsDBNull(oridinal))
		{
			return null;
		}
		return reader.GetStringArrayAsJson<T>(oridinal, jsonOptions);
	}
}
