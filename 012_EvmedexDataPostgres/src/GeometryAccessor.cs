using Evmedex.Data.Modelling;
using Evmedex.GeoObjects;
using System;
using System.Data.Common;
using System.Text.Json;

namespace Evmedex.Data.Postgres;
/// <summary>
/// Accessor for geometry columns whose text value is JSON that deserializes into a GeoObject.
/// </summary>
internal sealed class GeometryAccessor : DataAccessor
{
    public override Type Map => typeof(byte[]);

    /// <summary>
    /// A database NULL gives null; any other value is read as text and deserialized like
    /// TryParseValue does.
    /// </summary>
    public override object Read(DbDataReader reader, int index)
    {
        if (reader.IsDBNull(index))
            return null!;
        return JsonSerializer.Deserialize<GeoObject>(reader.GetString(index))!;
    }

    /// <summary>
    /// Always reports success; any JsonSerializer exception propagates to the caller instead of
    /// returning false.
    /// </summary>
    public override bool TryParseValue(string strValue, out object? value)
    {
        var geoObject = JsonSerializer.Deserialize<GeoObject>(strValue);
        value = geoObject;
        return true; 
    }

}
