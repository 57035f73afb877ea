/*
 * Shared base for the four job kinds: it reads id, comment and enabled from the job element, and
 * LoadJobInfo picks the subclass from the mode attribute.
 */
using System;
using System.Xml.Linq;
using Evmedex.Utils;
using Evmedex.Collections;
using Microsoft.Extensions.Logging;
using Evmedex.Data.Modelling;

namespace Evmedex.Data;

/// <summary>
/// 数据加载作业信息。
/// </summary>
abstract class DataLoadingJobInfoBase : IDataLoadingJobInfo
{
    protected DataLoadingJobInfoBase(XElement e)
    {
        Id = e.ReadAttribute("id");
        Comment = e.ReadAttribute("comment");
        // enabled defaults to true; bool.Parse accepts true or false in any letter case and throws
        // FormatException on other text.
        Enabled = e.Attribute("enabled", s => bool.Parse(s), true);
    }

    /// <inheritdoc/>
    public string Id { get; }

    /// <inheritdoc/>
    public string? Comment { get; }

    /// <inheritdoc/>
    public bool Enabled { get; }

    /// <summary>
    /// 从节点加载作业信息。
    /// </summary>
    public static IDataLoadingJobInfo LoadJobInfo(XElement e)
    {
        // Lower-casing makes mode case-insensitive, so SQL or Bulk match as well.
        var mode = e.ReadAttribute("mode").ToLower();
        switch (mode)
        {
            case "simple":
                return new SimpleDataLoadingJobInfo(e);
            case "sql":
                return new SQLDataLoadingJobInfo(e);
            case "bulk":
                return new BulkCopyDataLoadingJobInfo(e);
            case "upsert":
                return new UpsertDataLoadingJobInfo(e);
            default:
                // An unknown mode throws here, and because the job list is built eagerly, this
                // stops the whole configuration load.
                throw new Exception($"不能识别的数据加载模式：{e.ReadAttribute("mode")}");
        }
    }
}
