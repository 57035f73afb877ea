/*
 * Adds a Name to an ISQLWritingParam, for the table-based destinations that use it.
 */
namespace Evmedex.Data
{
    public interface ITableWritingParam : ISQLWritingParam
    {
        string Name { get; }
    }
}
