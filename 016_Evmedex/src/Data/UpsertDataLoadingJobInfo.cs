/*
 * Reads an upsert job: base attributes, a SQL source from src, and an upsert destination, with its
 * temp table and key columns, from dest.
 */
using System.Xml.Linq;
using Evmedex.Utils;

namespace Evmedex.Data;

sealed class UpsertDataLoadingJobInfo : DataLoadingJobInfoBase, IUpsertDataLoadingJobInfo
{
    public UpsertDataLoadingJobInfo(XElement e)
        : base(e)
    {
        Source =
            new SQLDataLoadingSource(e.Element("src"));

        Destination =
            new UpsertDataLoadingDestination(e.Element("dest"));
    }

    /// <inheritdoc />
    public ISQLDataLoadingSource Source { get; }

    /// <inheritdoc />
    public IUpsertDataLoadingDestination Destination { get; }
}
