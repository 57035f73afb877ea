/*
 * Job context: a name, an optional comment, connection settings held in an IMappedCollection with
 * string keys, and the job descriptions that use them.
 */
using Evmedex.Collections;
using System.Collections.Generic;

namespace Evmedex.Data
{
    public interface IDataLoadingJobContextInfo
    {
        string Name { get; }

        string? Comment { get; }

        IMappedCollection<IDataLoadingConnectionInfo, string> ConnectionInfos { get; }

        IEnumerable<IDataLoadingJobInfo> JobInfos { get; }
    }
}
