/*
 * A destination index: its name and a single Columns string.
 */
namespace Evmedex.ETL
{
    public interface IDataLoadDestinationIndex
    {
        string Name { get; }

        string Columns { get; }
    }
}
