/*
 * Reads a SQL job: base attributes from the job element, then a SQL source from the src child and
 * a SQL destination from the dest child.
 */
using System.Xml.Linq;
using Evmedex.Utils;

namespace Evmedex.Data;

sealed class SQLDataLoadingJobInfo : DataLoadingJobInfoBase, ISQLDataLoadingJobInfo
{
    public SQLDataLoadingJobInfo(XElement e)
        : base(e)
    {
        Source =
            new SQLDataLoadingSource(e.Element("src"));

        Destination =
            new SQLDataLoadingDestination(e.Element("dest"));
    }

    /// <inheritdoc />
    public ISQLDataLoadingSource Source { get; }

    /// <inheritdoc />
    public ISQLDataLoadingDestination Destination { get; }
}
