/*
 * Lists field data types numbered implicitly from Object at zero, so inserting a member renumbers
 * every member after it.
 */
namespace Evmedex.Data;

public enum FieldDataType
{
    Object,
    Integer,
    Long,
    String,
    DateTime,
    Boolean,
    Double,
    Float,
    Decimal,
    Short,
    Blob,
    Byte,
    Guid,
    TimeSpan,
    BooleanArray,
    ULong,
    UInt,
    UShort,
    SByte,
    BigInteger,
    Json,
    Xml,
    Geometry,
}
