/*
 * Parses the root configuration element into a job context. It reads an optional connection table
 * keyed by case-insensitive id, builds the job list through DataLoadingJobInfoBase.LoadJobInfo,
 * and reads the name and comment attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Evmedex.Utils;
using Evmedex.Collections;

namespace Evmedex.Data;

sealed class DataLoadingJobContextInfo : IDataLoadingJobContextInfo
{
    public DataLoadingJobContextInfo(XElement e)
    {
        var eConnectionInfos = e.Element("connection-strings");
        // Without a connection-strings element, ConnectionInfos stays null rather than empty.
        if (eConnectionInfos != null)
        {
            ConnectionInfos = eConnectionInfos
                .Elements("connection-string")
                .Select<XElement, IDataLoadingConnectionInfo>(e1 => new DataLoadingConnectionInfo(e1))
                .MapBy(x => x.Id, false, StringComparer.OrdinalIgnoreCase);
        }
        // ToList runs LoadJobInfo on every job at once, so a bad mode or a malformed job fails
        // while loading, not later while executing.
        JobInfos =
            e.Element("jobs")
            .Elements("job")
            .Select(e2 => DataLoadingJobInfoBase.LoadJobInfo(e2))
            .ToList();
        Name = e.ReadAttribute("name");
        Comment = e.ReadAttribute("comment");
    }

    /// <summary>
    /// 作业名称。
    /// </summary>
    public string? Name { get; }

    /// <summary>
    /// 作业说明。
    /// </summary>
    public string? Comment { get; }

    /// <inheritdoc />
    public IMappedCollection<IDataLoadingConnectionInfo, string>? ConnectionInfos { get; }

    /// <summary>
    /// 作业信息列表。
    /// </summary>
    public IEnumerable<IDataLoadingJobInfo> JobInfos { get; }
}
