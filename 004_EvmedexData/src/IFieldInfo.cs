/*
 * Describes a named field with its FieldDataType and DataAccessor.
 */
using Evmedex.Collections;

namespace Evmedex.Data;

public interface IFieldInfo : INamed
{
    FieldDataType DataType { get; }
    DataAccessor Accessor { get; }
}
