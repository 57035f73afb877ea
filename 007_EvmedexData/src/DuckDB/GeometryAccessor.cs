/*
 * Reads geometry columns as raw byte arrays, or null for a database null, and turns text values
 * into GeoJSON objects through System.Text.Json.
 */
using GeoJSON.Text;
using System;
using System.Data.Common;
using System.Text.Json;

namespace Evmedex.Data.DuckDB
{
    sealed class GeometryAccessor : DataAccessor
    {
        public override Type Map => typeof(byte[]);

        public override object? Read(DbDataReader reader, int index)
        {
            if(reader.IsDBNull(index))
                return null;
            else
#pragma warning disable CS8603
                return reader.GetBinary(index);
#pragma warning restore CS8603
        }

#pragma warning disable CS8762
        public override bool TryParseValue(string strValue, out object value)
        {
            // Malformed JSON makes the deserializer throw rather than return false, so every
            // normal return reports success.
            value = JsonSerializer.Deserialize<IGeoJSONObject>(strValue, (JsonSerializerOptions?)null);
            return true;
        }
#pragma warning restore CS8762
    }
}
