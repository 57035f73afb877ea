// Written for the build: the type and precision codes of TDengine's client interface that the
// binders put in TAOS_MULTI_BIND.buffer_type.
namespace Evmedex.Data.TDengine.Taos.Driver;

/// <summary>
/// The column type codes of TDengine's client interface.
/// </summary>
internal enum TDengineDataType
{
    TSDB_DATA_TYPE_NULL = 0,
    TSDB_DATA_TYPE_BOOL = 1,
    TSDB_DATA_TYPE_TINYINT = 2,
    TSDB_DATA_TYPE_SMALLINT = 3,
    TSDB_DATA_TYPE_INT = 4,
    TSDB_DATA_TYPE_BIGINT = 5,
    TSDB_DATA_TYPE_FLOAT = 6,
    TSDB_DATA_TYPE_DOUBLE = 7,
    /// <summary>
    /// Bytes, also the type of VARCHAR and of text bound in place of a timestamp.
    /// </summary>
    TSDB_DATA_TYPE_BINARY = 8,
    TSDB_DATA_TYPE_TIMESTAMP = 9,
    TSDB_DATA_TYPE_NCHAR = 10,
    TSDB_DATA_TYPE_UTINYINT = 11,
    TSDB_DATA_TYPE_USMALLINT = 12,
    TSDB_DATA_TYPE_UINT = 13,
    TSDB_DATA_TYPE_UBIGINT = 14,
}

/// <summary>
/// The unit of a database's timestamps, counted from 1970-01-01 UTC.
/// </summary>
internal enum TDenginePrecision
{
    TSDB_TIME_PRECISION_MILLI = 0,
    TSDB_TIME_PRECISION_MICRO = 1,
    TSDB_TIME_PRECISION_NANO = 2,
}
