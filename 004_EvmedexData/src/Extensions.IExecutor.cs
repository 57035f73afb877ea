/*
 * Adds parameters to an IExecutor. Null arrays become null parameters, a plain object's properties
 * become named parameters through reflection, and hashed or encrypted strings become unnamed
 * parameters.
 */
using System;
using System.Reflection;
using Evmedex.Security;

namespace Evmedex.Data;

public static partial class Extensions
{
	/// <summary>
	/// A null array adds an unnamed null parameter. Otherwise the whole array is added, from offset
	/// 0 for its full length.
	/// </summary>
	public static IExecutor AddBlobParameter(this IExecutor executor, byte[]? value)
		=> value is null
			? executor.AddNullParameter()
			: executor.AddBlobParameter(value, 0, value.Length);

	/// <summary>
	/// A null array becomes a null parameter; otherwise the bytes are added under name.
	/// </summary>
	public static IExecutor AddBlobParameter(this IExecutor executor, string name, byte[]? value)
		=> value is null
			? executor.AddNullParameter(name)
			: executor.AddBlobParameter(name, value, 0, value.Length);

	public static IExecutor AddArrayParameter<T>(this IExecutor executor, T[]? value)
		=> value is null
			? executor.AddNullParameter()
			: executor.AddArrayParameter(value);

	public static IExecutor AddArrayParameter<T>(this IExecutor executor, string name, T[]? value)
		=> value is null
			? executor.AddNullParameter(name)
			: executor.AddArrayParameter(name, value);

	public static IExecutor AddParameter(this IExecutor executor, string name, byte[]? value)
		=> value is null
			? executor.AddNullParameter(name)
			: executor.AddParameter(name, (object)value);

	/// <summary>
	/// Every public property of the value's runtime type becomes a parameter named after the
	/// property, in the order reflection returns them, which .NET does not guarantee. Supported
	/// types are int, long, string, DateTime, bool, double, float, decimal and byte[], plus
	/// nullable int, double, long, DateTime, bool, float and decimal.
	/// </summary>
	public static IExecutor AddParameters(this IExecutor executor, object value)
	{
		var properties = value.GetType().GetProperties();
		foreach (var property in properties)
		{
			var name = property.Name;
			var type = property.PropertyType;
			var data = property.GetValue(value, null);
			// Each branch casts to the nullable form, so one AddParameter overload per type
			// accepts both null and a value. A non-nullable value-type property never reads as
			// null, so the null test matters only for string and byte[].
			if (type == typeof(int))
			{
				executor.AddParameter(name,
					data is null
					? (int?)null
					: (int)data);
			}
			else if (type == typeof(long))
			{
				executor.AddParameter(name,
					data is null
					? (long?)null
					: (long)data);
			}
			else if (type == typeof(string))
			{
				executor.AddParameter(name,
					data is null
					? null
					: (string)data);
			}
			else if (type == typeof(DateTime))
			{
				executor.AddParameter(name,
					data is null
					? (DateTime?)null
					: (DateTime?)(DateTime)data);
			}
			else if (type == typeof(bool))
			{
				executor.AddParameter(name,
					data is null
					? (bool?)null
					: (bool?)(bool)data);
			}
			else if (type == typeof(double))
			{
				executor.AddParameter(name,
					data is null
					? (double?)null
					: (double?)(double)data);
			}
			else if (type == typeof(float))
			{
				executor.AddParameter(name,
					data is null
					? (float?)null
					: (float?)(float)data);
			}
			else if (type == typeof(decimal))
			{
				executor.AddParameter(name,
					data is null
					? (decimal?)null
					: (decimal?)(decimal)data);
			}
			else if (type == typeof(byte[]))
			{
				executor.AddParameter(name,
					data is null
					? null
					: (object)(byte[])data);
			}
			else if (type.IsGenericType)
			{
				// The Nullable<T> branches add named parameters, like the branches above.
				if (!type.IsGenericTypeDefinition
					&& type.GetGenericTypeDefinition() == typeof(Nullable<>))
				{
					var subType = type.GetGenericArguments()[0];
					if (subType == typeof(int))
					{
						executor.AddParameter(name, (int?)property.GetValue(value, null));
					}
					else if (subType == typeof(double))
					{
						executor.AddParameter(name, (double?)property.GetValue(value, null));
					}
					else if (subType == typeof(long))
					{
						executor.AddParameter(name, (long?)property.GetValue(value, null));
					}
					else if (subType == typeof(DateTime))
					{
						executor.AddParameter(name, (DateTime?)property.GetValue(value, null));
					}
					else if (subType == typeof(bool))
					{
						executor.AddParameter(name, (bool?)property.GetValue(value, null));
					}
					else if (subType == typeof(float))
					{
						executor.AddParameter(name, (float?)property.GetValue(value, null));
					}
					else if (subType == typeof(decimal))
					{
						executor.AddParameter(name, (decimal?)property.GetValue(value, null));
					}
					else
					{
						throw new ArgumentException(string.Format("无法识别的可空类型：{0}", subType.FullName));
					}
				}
				else
				{
					throw new NotSupportedException(string.Format(@"不支持的泛型类型：{0}", type.FullName));
				}
			}
			else
			{
				throw new NotSupportedException(string.Format(@"不支持的参数类型：{0}", type.FullName));
			}
		}
		return executor;
	}

	/// <summary>
	/// Adds an unnamed parameter holding SecurityContext's hash of plainString under key, so only
	/// the hashed text reaches the command.
	/// </summary>
	public static IExecutor HashParameter(this IExecutor executor, string key, string plainString)
		 => executor.AddParameter(SecurityContext.HashPassword(key, plainString));

	/// <summary>
	/// Adds an unnamed parameter holding SecurityContext's encrypted form of plainString under key.
	/// </summary>
	public static IExecutor EncryptParameter(this IExecutor executor, string key, string plainString)
		 => executor.AddParameter(SecurityContext.EncryptPassword(key, plainString));
}
