/*
 * Reads a simple job, which has only a dest element and no src; base attributes come from the job
 * element.
 */
using System.Xml.Linq;
using Evmedex.Utils;

namespace Evmedex.Data;

sealed class SimpleDataLoadingJobInfo : DataLoadingJobInfoBase, ISimpleDataLoadingJobInfo
{
    public SimpleDataLoadingJobInfo(XElement e)
        : base(e)
    {
        var eDestination = e.Element("dest");
        Destination = new SimpleDataLoadingDestination(eDestination);
    }

    /// <inheritdoc />
    public ISimpleDataLoadingDestination Destination { get; }
}
