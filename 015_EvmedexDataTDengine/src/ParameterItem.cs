namespace Evmedex.Data.TDengine;

/// <summary>
/// 自定义参数项
/// </summary>
internal sealed class ParameterItem
{
    /// <summary>
    /// Index is the position of the parameter, Name its placeholder name, and Kind defaults to a
    /// plain value.
    /// </summary>
    public ParameterItem(int index, string name, ParameterKind kind = ParameterKind.Value)
    {
        Index = index;
        Name = name;
        Kind = kind;
    }

    /// <summary>
    /// 当前参数索引
    /// </summary>
    public int Index { get; }

    /// <summary>
    /// 参数名
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// 参数类型
    /// </summary>
    /// <remarks>内置参数请不要使用Query</remarks>
    public ParameterKind Kind { get; }

    /// <summary>
    /// Puts a '?' in place of each @name of the command outside quotes and backticks, and lists
    /// the names in that order (a name used twice is listed twice); the list is null when there
    /// are none. Example: "SELECT * FROM t WHERE a = @a AND b = '@b'" gives
    /// "SELECT * FROM t WHERE a = ? AND b = '@b'" and [@a].
    /// </summary>
    public static string ResolveCommandText(string commandText, out List<ParameterItem>? parameters)
    {
        parameters = null;
        var text = new System.Text.StringBuilder(commandText.Length);
        char quote = '\0';
        for (int i = 0; i < commandText.Length; i++)
        {
            char c = commandText[i];
            if (quote != '\0')
            {
                // A backslash escapes the next character inside a string.
                if (c == '\\' && i + 1 < commandText.Length)
                    text.Append(c).Append(commandText[++i]);
                else
                {
                    if (c == quote)
                        quote = '\0';
                    text.Append(c);
                }
            }
            else if (c is '\'' or '"' or '`')
            {
                quote = c;
                text.Append(c);
            }
            else if (c == '@' && i + 1 < commandText.Length && IsNameChar(commandText[i + 1]))
            {
                int start = i++;
                while (i + 1 < commandText.Length && IsNameChar(commandText[i + 1]))
                    i++;
                parameters ??= [];
                parameters.Add(new ParameterItem(parameters.Count, commandText[start..(i + 1)]));
                text.Append('?');
            }
            else
                text.Append(c);
        }
        return text.ToString();
    }

    private static bool IsNameChar(char c) => char.IsLetterOrDigit(c) || c == '_';
}

/// <summary>
/// The kind of a parameter item; ResolveCommandText makes Value items.
/// </summary>
internal enum ParameterKind
{
    Value,
    Query,
}
