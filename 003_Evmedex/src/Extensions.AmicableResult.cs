/*
 * Converts a plain AmicableResult to the typed form: success gets a default value, and a
 * GeneralException is rebuilt from its message and inner exception.
 */
using System;

namespace Evmedex;

public static partial class Extensions
{
    public static AmicableResult<T> As<T>(this AmicableResult result)
    {
        if (result.IsSuccess)
            return AmicableResult<T>.From(default(T));
        if (result.Exception is GeneralException gex)
            return AmicableResult<T>.Failure(gex.Message, gex.InnerException);
        return AmicableResult<T>.Failure(result.Exception);
    }
}
