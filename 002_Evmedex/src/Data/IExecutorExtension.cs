/*
 * Runs every supplied action against the same executor in enumeration order, then returns that
 * executor so further calls can follow it.
 */
using System;
using System.Collections.Generic;

namespace Evmedex.Data;

public static class IExecutorExtension
{
    // 用于进行方法链调用

    public static IExecutor ForActions(this IExecutor executor, IEnumerable<Action<IExecutor>> actions)
    {
        foreach (Action<IExecutor> action in actions)
        {
            action.Invoke(executor);
        }

        return executor;
    }
}
