/*
 * Two shared option sets. The camelCase, null-omitting, unindented one serves connection-info
 * JSON, and the case-insensitive one reads JSON columns when the caller gives no options.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Evmedex.Data;

public static partial class Extensions
{
	private static readonly JsonSerializerOptions DefaultJsonSerializerOptions = new()
	{
		PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
		DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
		WriteIndented = false
	};

	private static readonly JsonSerializerOptions _DefaultJsonSerializerOptions = new()
	{
		PropertyNameCaseInsensitive = true
	};
}
