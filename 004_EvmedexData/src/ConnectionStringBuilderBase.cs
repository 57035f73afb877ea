/*
 * Supplies static helpers for the connection string builders that derive from this class.
 * SplitConnectionString cuts text such as "Host=db01;Port=5432" into key and value pairs and
 * passes each pair to a caller-supplied mapping, which writes it into an
 * InternalConnectionInfoBuilder. CreateConnectionInfo fills the same kind of builder from separate
 * fields. CheckConnectionInfo tests an IConnectionInfo for the keys a builder marks Required, and
 * SplitServerName splits the host:port form.
 */
#pragma warning disable S2386 // Should not expose mutable static fields

using System.Text.RegularExpressions;

namespace Evmedex.Data;

/// <summary>
/// 表示连接字符串构建器库。
/// </summary>
public abstract class ConnectionStringBuilderBase {
    private static readonly char[] _Splitter = [';'];
    private static readonly char[] _ServerNameSplitter = [':'];
    /// <summary>
    /// Group 1 takes everything before the first '=' and group 2 the rest, which must be at least
    /// one character: "Password=a=b" gives key "Password" and value "a=b", while "Host=" and "Host"
    /// do not match.
    /// </summary>
    private static readonly Regex _ValuePattern = new("^([^=]+)\\=(?:(.+))$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    /// <summary>
    /// 通过连接信息检查是否完整。
    /// </summary>
    /// <param name="connectionStringBuilder">连接字符器构建器。</param>
    /// <param name="connectionInfo">连接信息。</param>
    /// <returns>
    /// <para>如果连接信息完整则获取一个成功执行结果对象。</para>
    /// <para>如果连接信息不完整则获取一个失败执行结果对象。</para>
    /// </returns>
    protected static AmicableResult CheckConnectionInfo(IConnectionStringBuilder connectionStringBuilder, IConnectionInfo connectionInfo) {
        // Only Required parts are checked, and the keys of those absent from the info are gathered
        // so that one failure names all of them.
        var missingFields = connectionStringBuilder.Parts.Where(p => p.Redundancy == ConnectionInfoPartRedundancy.Required).ToList();
        var partNames = new List<string>(missingFields.Count);
        foreach(var field in missingFields) {
            if(!connectionInfo.CheckKey(field.Layout)) {
                partNames.Add(field.Layout.Key);
            }
        }
        return partNames.Count > 0
            ? AmicableResult.Failure(new InvalidOperationException("缺省必需的字段：" + String.Join(',', partNames)))
            : AmicableResult.Succeed();
    }

    /// <summary>
    /// 分割连接字符串。
    /// </summary>
    /// <param name="connectionString">连接字符串。</param>
    /// <param name="mapping">映射回调对象。</param>
    /// <returns>返回解析得到的 <see cref="IConnectionInfo"/> 对象。</returns>
    /// <exception cref="ArgumentException">无效的连接字符串。</exception>
    protected static IConnectionInfo SplitConnectionString(string connectionString, Action<IConnectionInfoBuilder, string, string> mapping) {
        var splits = connectionString.Split(_Splitter, StringSplitOptions.RemoveEmptyEntries);
        // A null part list lets the builder accept any key, so the mapping callback alone decides
        // which setter each pair reaches.
        var builder = new InternalConnectionInfoBuilder(null);
        var sb = new List<string>();
        foreach(var split in splits) {
            var match = _ValuePattern.Match(split);
            if(match.Success) {
                mapping(builder, match.Groups[1].Value, match.Groups[2].Value);
            }
            else {
                // Bad segments are collected rather than thrown at once, so the exception lists
                // every one, one per line. Empty segments from ";;" or a trailing ';' were already
                // dropped by the split.
                sb.Add("不能解析的连接串节：" + split);
            }
        }
        return sb.Count > 0
            ? throw new ArgumentException("无效的连接串,错误提示：" + String.Join("\r\n", sb), nameof(connectionString))
            : builder.Build();
    }

    /// <summary>
    /// 分割服务器名。
    /// </summary>
    /// <param name="serverName">服务器名。</param>
    /// <returns>返回包含主机名和端口的元组。</returns>
    protected static Tuple<string, int> SplitServerName(string serverName) {
        // Splits at the first ':' only: "db01:5432" gives ("db01", 5432) and "db01" gives ("db01",
        // 0). A non-numeric port such as "db01:x" makes Int32.Parse throw FormatException.
        var parts = serverName.Split(_ServerNameSplitter, 2);
        return parts.Length == 1
            ? Tuple.Create(serverName, 0)
            : Tuple.Create(parts[0], Int32.Parse(parts[1]));
    }

    /// <summary>
    /// Quotes a value that holds a separator or a quote, doubling the double quotes inside.
    /// </summary>
    protected static string? QuoteValue(string? value) =>
        (value is null || value.IndexOfAny([';', '=', '"', '\'']) < 0)
            ? value
            : "\"" + value.Replace("\"", "\"\"") + "\"";

    /// <summary>
    /// 创建连接信息对象。
    /// </summary>
    /// <param name="host">主机名。</param>
    /// <param name="port">端口。</param>
    /// <param name="server">服务器名。</param>
    /// <param name="database">数据库名。</param>
    /// <param name="user">用户名。</param>
    /// <param name="password">密码。</param>
    /// <returns>返回 <see cref="IConnectionInfo"/> 对象。</returns>
    protected static IConnectionInfo CreateConnectionInfo(string host, int port, string server, string database, string user, string password) {
        var builder = new InternalConnectionInfoBuilder(null);
        builder.SetHost(host);
        if(port > 0) { builder.SetPort(port); }
        if(!String.IsNullOrEmpty(server)) {
            builder.SetServer(server);
        }
        builder.SetDatabase(database);
        // User must be stored before the password, because SetPassword throws
        // InvalidOperationException without it and the password part type encrypts using the
        // stored user name.
        builder.SetUser(user);
        builder.SetPassword(password);
        return builder.Build();
    }
}
