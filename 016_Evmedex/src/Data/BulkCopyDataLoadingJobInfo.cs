/*
 * Reads a bulk-copy job: the base class takes id, comment and enabled, then the src child feeds a
 * SQL source and the dest child feeds a bulk-copy destination.
 */
using System.Xml.Linq;
using Evmedex.Utils;

namespace Evmedex.Data;

sealed class BulkCopyDataLoadingJobInfo : DataLoadingJobInfoBase, IBulkCopyDataLoadingJobInfo
{
    public BulkCopyDataLoadingJobInfo(XElement e)
        : base(e)
    {
        Source =
            new SQLDataLoadingSource(e.Element("src"));

        Destination =
            new BulkCopyDataLoadingDestination(e.Element("dest"));
    }

    /// <inheritdoc />
    public ISQLDataLoadingSource Source { get; }

    /// <inheritdoc />
    public IBulkCopyDataLoadingDestination Destination { get; }
}
