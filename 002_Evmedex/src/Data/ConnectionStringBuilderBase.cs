/*
 * Static helpers for builders that convert between connection strings and connection info.
 * SplitConnectionString parses "key=value;key=value" text and hands each pair to a caller-supplied
 * mapping, which writes into a fresh builder that accepts any key. CreateConnectionInfo assembles
 * info from separate fields, and SplitServerName breaks "host:port" apart. CheckConnectionInfo
 * verifies that every part a builder marks Required is present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Evmedex.Data
{
    /// <summary>
    /// 数据库连接串建立者基础类。
    /// </summary>
    public abstract class ConnectionStringBuilderBase
    {
        private static readonly Char[] _Splitter = new Char[] { ';' };

        private static readonly Char[] _ServerNameSplitter = new Char[] { ':' };

        /// <summary>
        /// Group 1 is everything before the first '=' and group 2 is the rest, which must be
        /// non-empty and may itself contain '='. "Password=a=b" gives key "Password" and value
        /// "a=b", while "Timeout=" does not match. Whitespace is not trimmed.
        /// </summary>
        private static readonly Regex _ValuePattern = new Regex(@"^([^=]+)\=(?:(.+))$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

        /// <summary>
        /// 检查连接信息是否能够满足连接串建立者的要求。
        /// </summary>
        /// <param name="connectionStringBuilder">数据库连接串建立者。</param>
        /// <param name="connectionInfo">数据库连接信息对象。</param>
        protected static AmicableResult CheckConnectionInfo(IConnectionStringBuilder connectionStringBuilder, IConnectionInfo connectionInfo)
        {
            // Only Required parts are checked, and every missing key is gathered so the failure
            // message lists them all, e.g. "Host,Database".
            var requiredParts = connectionStringBuilder.Parts.Where(p => p.Redundancy == ConnectionInfoPartRedundancy.Required);
            List<String> errors = new List<String>();
            foreach (var p in requiredParts)
            {
                if (!connectionInfo.CheckKey(p.Layout))
                {
                    errors.Add(p.Layout.Key);
                }
            }

            if (errors.Count > 0)
            {
                return AmicableResult.Failure(new InvalidOperationException("缺省必需的字段：" + String.Join(",", errors)));
            }

            return AmicableResult.Succeed();
        }

        /// <summary>
        /// 将连接串拆分为连接信息；如此的方式通常获取的部件值都采用字符串形式。常用于将外部连接串转换为连接信息。
        /// </summary>
        /// <param name="connectionString">连接串。</param>
        /// <param name="mapping">映射函数。</param>
        protected static IConnectionInfo SplitConnectionString(String connectionString, Action<IConnectionInfoBuilder, String, String> mapping)
        {
            // Empty segments are dropped, so "Host=a;;Port=1;" yields two segments; a value can
            // never contain ';'.
            var datas = connectionString.Split(_Splitter, StringSplitOptions.RemoveEmptyEntries);
            // A null part list means the builder accepts any key.
            InternalConnectionInfoBuilder cib = new InternalConnectionInfoBuilder(null);
            List<String> errors = new List<String>();
            foreach (var line in datas)
            {
                var m = _ValuePattern.Match(line);
                if (m.Success)
                {
                    mapping(cib, m.Groups[1].Value, m.Groups[2].Value);
                }
                else
                {
                    errors.Add("不能解析的连接串节：" + line);
                }
            }

            if (errors.Count > 0)
            {
                // Thrown only after every segment has been tried, listing each unparsable segment.
                // Mapping calls already made are discarded along with the builder.
                throw new ArgumentException("无效的连接串,错误提示：" + String.Join("\r\n", errors), nameof(connectionString));
            }

            return cib.Build();
        }

        /// <summary>
        /// 分割服务器名得到主机和端口。
        /// </summary>
        /// <param name="serverName">服务器名。</param>
        protected static Tuple<String, Int32> SplitServerName(String serverName)
        {
            // Splits at the first ':' only: "db:5432" gives ("db", 5432) and "db" gives port 0.
            // "db:x" or "a:b:c" make Int32.Parse throw FormatException.
            var loginIdParts = serverName.Split(_ServerNameSplitter, 2);
            if (loginIdParts.Length == 1)
            {
                return new Tuple<String, Int32>(serverName, 0);
            }
            return new Tuple<String, Int32>(loginIdParts[0], Int32.Parse(loginIdParts[1]));
        }

        /// <summary>
        /// 创建链接信息。
        /// </summary>
        /// <param name="host">主机。</param>
        /// <param name="port">端口。</param>
        /// <param name="server">服务器名。</param>
        /// <param name="database">数据库名。</param>
        /// <param name="user">用户名。</param>
        /// <param name="password">密码。</param>
        protected static IConnectionInfo CreateConnectionInfo(String host, Int32 port, String server, String database, String user, String password)
        {
            var cib = new InternalConnectionInfoBuilder(null);
            cib.SetHost(host);
            // A port of 0 or below and an empty server are left out rather than stored.
            if (port > 0)
            {
                cib.SetPort(port);
            }
            if (!String.IsNullOrEmpty(server))
            {
                cib.SetServer(server);
            }

            cib.SetDatabase(database);
            // The user must be set before the password, because SetPassword throws when no user
            // name is present; an empty user therefore makes this method throw.
            cib.SetUser(user);
            cib.SetPassword(password);

            return cib.Build();
        }
    }
}
