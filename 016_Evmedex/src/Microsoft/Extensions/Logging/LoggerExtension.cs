/*
 * Shorthand extension methods for ILogger that log a plain message at Debug, Information or Error
 * level; Error also attaches the given exception.
 */
using System;
using Microsoft.Extensions.Logging;

namespace Microsoft.Extensions.Logging;

/// <summary>
/// 为Logger提供简便使用的扩展工具类。
/// </summary>
public static class LoggerExtension
{
    /// <summary>
    /// 简便调用Debug等级的方法。
    /// </summary>
    public static void Debug(this ILogger logger, string message)
    {
        // The message goes through the Log overload that treats it as a template, so braces in the
        // text are read as placeholders.
        logger.Log(LogLevel.Debug, message);
    }

    /// <summary>
    /// 简便调用Info等级的方法。
    /// </summary>
    public static void Info(this ILogger logger, string message)
    {
        logger.Log(LogLevel.Information, message);
    }

    /// <summary>
    /// 简便调用Error等级的方法。
    /// </summary>
    public static void Error(this ILogger logger, string message, Exception exception)
    {
        logger.Log(LogLevel.Error, exception, message);
    }
}
