/*
 * Extension helpers over a match's GroupCollection. They return group text only when the group
 * succeeded, collect every capture of a repeated group, parse a group as an integer, and pass
 * aligned captures from several groups to a callback. Unsuccessful groups yield null or false
 * instead of throwing.
 */
using System.Text.RegularExpressions;

namespace Evmedex.Utils;

/// <summary>
/// 提供正则表达式匹配的辅助方法。
/// </summary>
public static class RegExExtension
{
    /// <summary>
    /// 获取指定名称分组的匹配值，未匹配时返回 null。
    /// </summary>
    public static string TryMatch(this GroupCollection groups, string key)
    {
        var find = groups[key];
        if (find is not null && find.Success)
        {
            return find.Value;
        }
        return null;
    }

    public static bool TryMatch(this GroupCollection groups, int index, out string result)
    {
        var find = groups[index];
        if (find is not null && find.Success)
        {
            result = find.Value;
            return true;
        }
        result = null;
        return false;
    }

    /// <summary>
    /// Returns the value of the first successful group, in the order the indices are given, for
    /// patterns where alternatives capture into different groups.
    /// </summary>
    public static string TryMatch(this GroupCollection groups, params int[] indices)
    {
        foreach (var index in indices)
        {
            var find = groups[index];
            if (find is not null && find.Success)
            {
                return find.Value;
            }
        }
        return null;
    }

    /// <summary>
    /// A quantified group keeps one capture per repetition; for example, (\d)+ on "123" gives group
    /// 1 the captures "1", "2" and "3".
    /// </summary>
    public static string[] TryMatches(this GroupCollection groups, int index)
    {
        Group group = groups[index];
        if (group is not null && group.Success)
        {
            if (group.Captures.Count == 1)
            {
                return [group.Value];
            }
            var result = new string[group.Captures.Count];
            for (int i = 0; i < group.Captures.Count; i++)
            {
                result[i] = group.Captures[i].Value;
            }
            return result;
        }
        return null;
    }

    /// <summary>
    /// The group at the first index sets the repetition count, and capture i of every listed group
    /// is passed together; with zero captures the action is never called. The same args array is
    /// reused and overwritten for each call, so the callback must copy it to keep the values.
    /// </summary>
    public static void ForEachGroup(this GroupCollection groups, Action<string[]> action, params int[] indices)
    {
        int length = indices.Length;
        Group[] gs = new Group[length];
        string[] args = new string[length];
        for (int i = 0; i < length; i++)
        {
            gs[i] = groups[indices[i]];
        }
        int times = gs[0].Captures.Count;
        if (times == 1)
        {
            for (int i = 0; i < length; i++)
            {
                args[i] = gs[i].Value;
            }
            action(args);
        }
        else
        {
            for (int i = 0; i < times; i++)
            {
                for (int j = 0; j < length; j++)
                {
                    args[j] = gs[j].Captures[i].Value;
                }
                action(args);
            }
        }
    }

    /// <summary>
    /// Lazy form of the method above: nothing runs until the result is enumerated, and every result
    /// is produced from the same reused args array.
    /// </summary>
    public static IEnumerable<T> ForEachGroup<T>(this GroupCollection groups, Func<string[], T> action, params int[] indices)
    {
        int length = indices.Length;
        Group[] gs = new Group[length];
        string[] args = new string[length];
        for (int i = 0; i < length; i++)
        {
            gs[i] = groups[indices[i]];
        }
        int times = gs[0].Captures.Count;
        if (times == 1)
        {
            for (int i = 0; i < length; i++)
            {
                args[i] = gs[i].Value;
            }
            yield return action(args);
        }
        else
        {
            for (int i = 0; i < times; i++)
            {
                for (int j = 0; j < length; j++)
                {
                    args[j] = gs[j].Captures[i].Value;
                }
                yield return action(args);
            }
        }
    }

    /// <summary>
    /// result is 0 whenever false is returned, whether the group failed or its text is not an
    /// integer.
    /// </summary>
    public static bool TryParse(this GroupCollection groups, int index, out int result)
    {
        var group = groups[index];
        if (group is not null && group.Success)
        {
            return int.TryParse(group.Value, out result);
        }
        result = 0;
        return false;
    }
}
