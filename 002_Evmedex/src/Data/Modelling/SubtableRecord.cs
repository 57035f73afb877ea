/*
 * Holds one row read by the usage table set query: the subtable name, its optional comment, and
 * tag values ordered like the registered tag columns.
 */
namespace Evmedex.Data.Modelling
{
    internal sealed class SubtableRecord
    {
        public SubtableRecord(string name, string comment, params object[] tagValues)
        {
            Name = name;
            Comment = comment;
            TagValues = tagValues;
        }

        public string Name { get; }

        public string Comment { get; }

        public object[] TagValues { get; }
    }
}
