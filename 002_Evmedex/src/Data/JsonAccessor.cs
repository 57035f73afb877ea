/*
 * Maps JSON text to parsed JsonDocument values. Database NULL and null or empty text both give
 * null, and only text that fails to parse reports false. Each call returns a new document to the
 * caller.
 */
using System.Data.Common;
using System.Text.Json;

namespace Evmedex.Data;

internal sealed class JsonAccessor : DataAccessor
{
    public override Type Map => typeof(JsonDocument);

    public override string Symbol => "json";

    public override object? Read(DbDataReader reader, int index)
    {
        if(reader.IsDBNull(index)) return null;
        return JsonDocument.Parse(reader.GetString(index));
    }

    public override bool TryParseValue(string? strValue, out object? value)
    {
        if(string.IsNullOrEmpty(strValue)) {
            value = null;
            return true;
        }
        else {
            try {
                value = JsonDocument.Parse(strValue);
                return true;
            } catch {
            }
            value = null;
        }
        return false;
    }
}
