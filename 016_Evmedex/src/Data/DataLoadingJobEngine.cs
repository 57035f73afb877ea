/*
 * Entry point of the loading engine. LoadFromXML parses configuration, BuildJobExecutingContext
 * wraps a logger and a connection provider into a context, and Execute or ExecuteAsync hand a job
 * to the executor that matches its runtime interface. The four executors are created once as
 * static fields and serve every call, so any state an executor keeps is shared across jobs and
 * threads. The context owns its connection provider, and disposing the context closes the
 * connections and sessions opened through it.
 */
using Evmedex;
using Evmedex.Collections;
using Evmedex.Data.Modelling;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Evmedex.Utils;
using Microsoft.Extensions.Logging;

namespace Evmedex.Data;

/// <summary>
/// 数据加载任务引擎。
/// </summary>
public static class DataLoadingJobEngine
{
    /// <summary>
    /// One shared executor per job kind; both Execute and ExecuteAsync use these same instances.
    /// </summary>
    private static readonly IDataLoadingJobExecutor<ISimpleDataLoadingJobInfo> _SimpleDataLoadingJobExecutor
        = new SimpleDataLoadingJobExecutor();

    private static readonly IDataLoadingJobExecutor<ISQLDataLoadingJobInfo> _SQLDataLoadingJobExecutor
        = new SQLDataLoadingJobExecutor();

    private static readonly IDataLoadingJobExecutor<IBulkCopyDataLoadingJobInfo> _BulkCopyDataLoadingJobExecutor
        = new BulkCopyDataLoadingJobExecutor();

    private static readonly IDataLoadingJobExecutor<IUpsertDataLoadingJobInfo> _UpsertDataLoadingJobExecutor
        = new UpsertDataLoadingJobExecutor();

    /// <summary>
    /// 从XML配置文件中加载任务信息。
    /// </summary>
    /// <param name="e">XML节点</param>
    /// <returns>任务信息</returns>
    public static IDataLoadingJobContextInfo LoadFromXML(XElement e)
    {
        // Only builds the object model: no connection is opened and no enabled flag is checked
        // here.
        return new DataLoadingJobContextInfo(e);
    }

    /// <summary>
    /// 构建任务执行上下文信息。
    /// </summary>
    /// <param name="loggerFactory">日志工厂</param>
    /// <param name="dataProviderFactory">数据提供程序工厂</param>
    /// <param name="dataLoadingConnectionProdiver">数据加载连接供应程序</param>
    /// <returns>任务执行上下文</returns>
    public static IDataLoadingJobExecutingContext BuildJobExecutingContext(
        ILoggerFactory loggerFactory,
        IDataProviderFactory dataProviderFactory,
        IDataLoadingConnectionProdiver dataLoadingConnectionProdiver
        )
    {
        // The context takes ownership of the given provider, so disposing the context also
        // disposes that provider.
        return new DataLoadingJobExecutingContext(loggerFactory, dataLoadingConnectionProdiver);
    }

    /// <summary>
    /// 构建任务执行上下文信息。
    /// </summary>
    /// <param name="loggerFactory">日志工厂</param>
    /// <param name="dataProviderFactory">数据提供程序工厂</param>
    /// <param name="connectionInfos">数据加载连接信息列表</param>
    /// <returns>任务执行上下文</returns>
    public static IDataLoadingJobExecutingContext BuildJobExecutingContext(
        ILoggerFactory loggerFactory,
        IDataProviderFactory dataProviderFactory,
        IEnumerable<IDataLoadingConnectionInfo> connectionInfos
        )
    {
        // Building the provider here creates every listed connection now, so an unknown provider
        // name throws before any job runs; sessions still open only when first used.
        return new DataLoadingJobExecutingContext(
            loggerFactory,
            new DataLoadingConnectionProdiver(dataProviderFactory, connectionInfos)
            );
    }

    /// <summary>
    /// 执行指定的作业任务。
    /// </summary>
    /// <param name="context">任务执行上下文</param>
    /// <param name="jobInfo">任务信息</param>
    public static void Execute(
        IDataLoadingJobExecutingContext context,
        IDataLoadingJobInfo jobInfo)
    {
        // Cases are tested top to bottom, so a job object that implements more than one of these
        // interfaces goes to the first matching executor. A job whose Enabled is false is skipped
        // without any log entry.
        switch (jobInfo)
        {
            #region Simple

            case ISimpleDataLoadingJobInfo simpleJobInfo:
                if (simpleJobInfo.Enabled)
                {
                    _SimpleDataLoadingJobExecutor.Execute(context, simpleJobInfo);
                }
                break;

            #endregion Simple

            #region SQL

            case ISQLDataLoadingJobInfo sqlJobInfo:
                if (sqlJobInfo.Enabled)
                {
                    _SQLDataLoadingJobExecutor.Execute(context, sqlJobInfo);
                }
                break;

            #endregion SQL

            #region Bulk Copy

            case IBulkCopyDataLoadingJobInfo bulkCopyJobInfo:
                if (bulkCopyJobInfo.Enabled)
                {
                    _BulkCopyDataLoadingJobExecutor.Execute(context, bulkCopyJobInfo);
                }
                break;

            #endregion Bulk Copy

            #region Upsert

            case IUpsertDataLoadingJobInfo upsertJobInfo:
                if (upsertJobInfo.Enabled)
                {
                    _UpsertDataLoadingJobExecutor.Execute(context, upsertJobInfo);
                }
                break;

            #endregion Upsert
            default:
                // An unrecognized job type is logged as an error rather than thrown, so the call
                // returns normally and the caller can go on to the next job.
                context.Logger.LogError($"不能识别的任务类别：{jobInfo.GetType()}，任务标识：{jobInfo.Id}，任务说明：{jobInfo.Comment}");
                break;
        }
    }

    /// <summary>
    /// 异步执行指定的作业任务。
    /// </summary>
    /// <param name="context">任务执行上下文</param>
    /// <param name="jobInfo">任务信息</param>
    /// <param name="cancellationToken">取消标记</param>
    /// <returns>任务</returns>
    public static async Task ExecuteAsync(
        IDataLoadingJobExecutingContext context,
        IDataLoadingJobInfo jobInfo,
        CancellationToken cancellationToken)
    {
        // Same dispatch as Execute, with the same case order and the same silent skip of disabled
        // jobs. The token is only passed on to the executor, so a skipped or unrecognized job
        // completes without observing cancellation.
        switch (jobInfo)
        {
            #region Simple

            case ISimpleDataLoadingJobInfo simpleJobInfo:
                if (simpleJobInfo.Enabled)
                {
                    await _SimpleDataLoadingJobExecutor.ExecuteAsync(context, simpleJobInfo, cancellationToken);
                }
                break;

            #endregion Simple

            #region SQL

            case ISQLDataLoadingJobInfo sqlJobInfo:
                if (sqlJobInfo.Enabled)
                {
                    await _SQLDataLoadingJobExecutor.ExecuteAsync(context, sqlJobInfo, cancellationToken);
                }
                break;

            #endregion SQL

            #region Bulk Copy

            case IBulkCopyDataLoadingJobInfo bulkCopyJobInfo:
                if (bulkCopyJobInfo.Enabled)
                {
                    await _BulkCopyDataLoadingJobExecutor.ExecuteAsync(context, bulkCopyJobInfo, cancellationToken);
                }
                break;

            #endregion Bulk Copy

            #region Upsert

            case IUpsertDataLoadingJobInfo upsertJobInfo:
                if (upsertJobInfo.Enabled)
                {
                    await _UpsertDataLoadingJobExecutor.ExecuteAsync(context, upsertJobInfo, cancellationToken);
                }
                break;

            #endregion Upsert
            default:
                context.Logger.LogError($"不能识别的任务类别：{jobInfo.GetType()}，任务标识：{jobInfo.Id}，任务说明：{jobInfo.Comment}");
                break;
        }
    }
}
