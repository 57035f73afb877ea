/*
 * Reads DuckDB GEOMETRY columns as raw bytes, while TryParseValue parses text values as JSON into
 * a GeoObject and reports success whenever deserialization does not throw.
 */
using Evmedex.Data.Modelling;
using Evmedex.GeoObjects;
using System;
using System.Data.Common;

namespace Evmedex.Data.DuckDBImpl
{
    sealed class GeometryAccessor : DataAccessor
    {
        public override Type Map => typeof(byte[]);

        public override object Read(DbDataReader reader, int index)
        {
            return reader.GetBinary(index)!;
        }

        public override bool TryParseValue(string strValue, out object value)
        {
            value = System.Text.Json.JsonSerializer.Deserialize<GeoObject>(strValue);
            return true;
        }
    }
}
