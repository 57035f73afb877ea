/*
 * Converts connection information to and from a flat key-value form described by the builder's
 * Parts. Deserialize reads a JSON object and feeds each value to an InternalConnectionInfoBuilder.
 * Serialize and the public Expose both go through the private Expose, which checks every entry and
 * renames or masks it. In both directions, unknown keys and missing required parts are collected
 * before anything is thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Evmedex.Collections;

namespace Evmedex.Data;

public static partial class Extensions
{
	public static IConnectionInfo Deserialize(this IConnectionStringBuilder builder, string value)
	{
		// JSON null deserializes to a null dictionary, which is reported as an
		// ArgumentNullException.
		var kvs = JsonSerializer.Deserialize<IDictionary<string, object?>>(value, DefaultJsonSerializerOptions)
		?? throw new ArgumentNullException(nameof(value));
		var infoBuilder = new InternalConnectionInfoBuilder(builder.Parts);
		// Parts are looked up case-insensitively by ObjectKey, falling back to Key. Each match is
		// removed, so whatever remains afterwards is the set of parts the JSON did not supply.
		var mappedParts = builder.Parts.MapBy(p => p.Layout.ObjectKey ?? p.Layout.Key, comparer: StringComparer.OrdinalIgnoreCase);
		var exceptions = new List<Exception>();
		var later = new List<Tuple<ConnectionInfoPart, object?>>();
		foreach (var kv in kvs)
		{
			if (mappedParts.TryRemove(kv.Key, out var part))
			{
				var part_ = part!;
				// A value that TrySetProperty rejects is retried with SetProperty once all other
				// values are in. A failure on that retry is not caught here.
				if (!infoBuilder.TrySetProperty(part_, kv.Value))
				{
					later.Add(new(part_, kv.Value));
				}
			}
			else
			{
				exceptions.Add(new GeneralException(@$"不能解析的统一连接串字段值：{kv.Key} = {kv.Value}"));
			}
		}
		foreach (var lat in later)
		{
			infoBuilder.SetProperty(lat.Item1, lat.Item2);
		}
		var requireds = mappedParts.Where(p => p.Redundancy == ConnectionInfoPartRedundancy.Required);
		if (requireds.Any())
		{
			exceptions.Add(new InvalidOperationException(@"无效的连接信息键名：" + string.Join(",", requireds.Select(r => r.Layout.Key))));
		}
		// All problems are collected and raised together, wrapped in an ArgumentException.
		if (exceptions.Count > 0)
		{
			var inner = exceptions.Count == 1
				? exceptions[0]
				: new AggregateException(exceptions);
			throw new ArgumentException(@"无效的统一连接串。",
				nameof(value),
				inner);
		}
		return infoBuilder.Build();
	}

	private static IDictionary<string, object> Expose(this IConnectionStringBuilder builder, IConnectionInfo connectionInfo, bool withKey = true, bool desensitizing = false)
	{
		// Unlike Deserialize, this lookup uses Key only.
		var mappedParts = builder.Parts.MapBy(p => p.Layout.Key, comparer: StringComparer.OrdinalIgnoreCase);
		var exceptions = new List<Exception>();
		var dictionary = new Dictionary<string, object>();
		foreach (var kvp in connectionInfo)
		{
			if (mappedParts.TryRemove(kvp.Layout.Layout.Key, out var part))
			{
				var part_ = part!;
				var value = kvp.ObjectValue;
				if (value is not null)
				{
					// Sensitive values are masked only when keys are kept. Masking writes one
					// asterisk per character of the string form, so secret becomes ******, or
					// eight asterisks when that form is null. Without masking, the string form
					// replaces the object value.
					if (withKey && part_.Layout.IsSensitive)
					{
						value = desensitizing
							? new string('*', kvp.StringValue?.Length ?? 8)
							: kvp.StringValue;
					}
					var key = part_.Layout.Key;
					// Without keys, a non-empty ObjectKey names the entry, which is also the first
					// name Deserialize looks up.
					if (!string.IsNullOrEmpty(part_.Layout.ObjectKey)
						&& !withKey)
					{
						key = part_.Layout.ObjectKey;
					}
					dictionary.Add(key, value);
				}
				else if (part_.Redundancy == ConnectionInfoPartRedundancy.Required)
				{
					exceptions.Add(new GeneralException(@"必须的键名提供了空值：" + kvp.Layout.Layout.Key));
				}
			}
			else
			{
				exceptions.Add(new GeneralException(@"无效的键名：" + kvp.Layout.Layout.Key + " = " + kvp.StringValue));
			}
		}
		var requireds = mappedParts.Where(p => p.Redundancy == ConnectionInfoPartRedundancy.Required);
		if (requireds.Any())
		{
			exceptions.Add(new GeneralException(@"必须的键名未提供值：" + string.Join(",", requireds.Select(r => r.Layout.Key))));
		}
		if (exceptions.Count > 0)
		{
			throw exceptions.Count == 1
			? exceptions[0]
			: new AggregateException(exceptions);
		}
		return dictionary;
	}

	public static IDictionary<string, object> Expose(this IConnectionStringBuilder builder,
		IConnectionInfo connectionInfo, bool desensitizing = false)
	{
		return builder.Expose(connectionInfo, true, desensitizing);
	}

	/// <summary>
	/// Writes ObjectKey names with raw, unmasked values. Only PropertyNamingPolicy is set, so
	/// dictionary keys are written as given and not camel-cased.
	/// </summary>
	public static string Serialize(this IConnectionStringBuilder builder, IConnectionInfo connectionInfo)
	{
		var dictionary = builder.Expose(connectionInfo, false, false);
		return JsonSerializer.Serialize(dictionary, DefaultJsonSerializerOptions);
	}
}
