// Written for the build: the members and types that PostgreSQLModeler reads table and column rows
// into and that no file of the first commit holds (ReadColumnInfo, ParseTableOptions,
// TableProperties, TableStorage, TableDistributionPolicy).
using System.Data.Common;
using Evmedex.Data.Modelling;

namespace Evmedex.Data.Postgres
{
    internal sealed partial class PostgreSQLModeler
    {
        /// <summary>
        /// Reads one row of the column queries. A default starting with nextval(' marks a serial
        /// column; types outside pg_catalog are qualified with their schema, e.g.
        /// "public.geometry".
        /// </summary>
        private static TableColumnInfo ReadColumnInfo(DbDataReader reader)
        {
            var isAutoInc = !reader.IsDBNull(9) && reader.GetString(9).StartsWith("nextval('");
            var typeSchema = reader.GetString(6);
            var typeName = reader.GetString(7);
            var dataType = PostgreSQLColumnDataType.Parse(typeSchema == "pg_catalog" ? typeName : typeSchema + "." + typeName,
                isAutoInc, !reader.GetBoolean(4), () => reader.GetInt32(8));
            return new TableColumnInfo(reader.GetString(0), reader.GetString(1), reader.GetString(2), reader.GetInt16(3), dataType,
                reader.GetNullableString(9), reader.GetNullableString(11));
        }

        /// <summary>
        /// Turns reloptions entries such as "appendonly=true" into key/value pairs; entries that
        /// are not a plain key=value are left out.
        /// </summary>
        private static KeyValuePair<string, string>[] ParseTableOptions(string[] options)
            => options.Select(o => _TableOptionPattern.Match(o)).Where(m => m.Success)
                .Select(m => KeyValuePair.Create(m.Groups[1].Value, m.Groups[2].Value)).ToArray();
    }

    /// <summary>
    /// Storage kinds of a Greenplum table (pg_class.relstorage).
    /// </summary>
    internal enum TableStorage
    {
        Regular,
        AppendOnly,
        AppendOptimized,
        External,
        ForeignTable,
        Virtual,
        Materialized,
    }

    /// <summary>
    /// Greenplum distribution policy (gp_distribution_policy.policytype 'p' or 'r').
    /// </summary>
    internal enum TableDistributionPolicy
    {
        Partitioned,
        Replicated,
    }

    /// <summary>
    /// Greenplum storage, options and distribution of a table, as LoadTableInfos reads them.
    /// </summary>
    internal sealed class TableProperties
    {
        public TableStorage Storage { get; set; }

        public KeyValuePair<string, string>[] Options { get; set; } = [];

        public TableDistributionPolicy DistributionPolicy { get; set; }

        public int NumberOfSegments { get; set; }

        /// <summary>
        /// 1-based column numbers of the distribution key.
        /// </summary>
        public int[] DistributionColumnIndics { get; set; } = [];

        /// <summary>
        /// Writes the options and the distribution into the table's properties under the names
        /// BuildScript reads: each option by its own key (appendonly, orientation, ...),
        /// distributed_policy "r" or "p" and distributed_keys as space-separated column numbers;
        /// a partitioned table without key columns gets no distribution entry.
        /// </summary>
        public TableInfo CopyTo(TableInfo table)
        {
            foreach (var option in Options)
                table.Properties[option.Key] = option.Value;
            if (DistributionPolicy == TableDistributionPolicy.Replicated)
                table.Properties["distributed_policy"] = "r";
            else if (DistributionColumnIndics.Length > 0)
            {
                table.Properties["distributed_policy"] = "p";
                table.Properties["distributed_keys"] = string.Join(' ', DistributionColumnIndics);
            }
            return table;
        }
    }
}
