/*
 * Where a destination column gets its value: Field, Property or Constant.
 */
namespace Evmedex.ETL
{
    public enum ColumnSourceKind
    {
        Field,
        Property,
        Constant
    }
}
