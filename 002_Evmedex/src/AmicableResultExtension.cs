/*
 * Converts a result of any payload type into an AmicableResult<T>, keeping success or failure but
 * never carrying the old payload across.
 */
using System;

namespace Evmedex
{
    /// <summary> The fault extension.</summary>
    public static class AmicableResultExtension
    {
        /// <summary>将操作结果转换为指定类型的操作结果</summary>
        /// <typeparam name="T">新操作的结果集类型。</typeparam>
        /// <param name="result">操作结果</param>
        /// <returns>转换后的操作结果</returns>
        public static AmicableResult<T> As<T>(this AmicableResult result)
        {
            if (result.IsSuccess)
            {
                // Success maps to From(default), so the new Result is default for T rather than
                // the source payload, and any exception held on the source is dropped.
                return AmicableResult<T>.From(default);
            }
            else
            {
                // A GeneralException is split into its message and inner exception, and
                // Failure(string, Exception) wraps them in a fresh GeneralException. The original
                // status code is not kept: both failure branches produce status 1.
                if(result.Exception is GeneralException exception)
                {
                    return AmicableResult<T>.Failure(exception.Message, exception.InnerException);
                }
                return AmicableResult<T>.Failure(result.Exception);
            }
        }
    }
}
