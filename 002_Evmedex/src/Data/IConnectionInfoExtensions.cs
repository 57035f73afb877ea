/*
 * Typed read accessors over IConnectionInfo for well-known keys. Each one calls GetValue with a
 * ConnectionInfoPartKeys constant. Where a number, flag or list is wanted, it parses the stored
 * text and returns null when the key is absent or the text does not parse. Password can also
 * decrypt a stored cipher password, using the user name.
 */
using System;
using System.Data;
using System.Data.Common;

namespace Evmedex.Data
{
    /// <summary>
    /// IConnectionInfo的扩展方法定义。
    /// </summary>
    public static class IConnectionInfoExtensions
    {
        /// <summary>
        /// 获取连接目标主机。
        /// </summary>
        public static String Host(this IConnectionInfo connectionInfo)
        {
            // Returns null when the key is absent; the other plain string helpers behave the same
            // way.
            return connectionInfo.GetValue(ConnectionInfoPartKeys.Host);
        }

        /// <summary>
        /// 获取连接的目标端口。
        /// </summary>
        public static Int32? Port(this IConnectionInfo connectionInfo)
        {
            // Parses the text form: a missing key or text such as "abc" gives null, while "5432"
            // gives 5432.
            var s = connectionInfo.GetValue(ConnectionInfoPartKeys.Port);
            if (Int32.TryParse(s, out var v))
            {
                return v;
            }

            return null;
        }

        /// <summary>
        /// 获取连接的目标服务所在主机的服务器名称。
        /// </summary>
        public static String Server(this IConnectionInfo connectionInfo)
        {
            return connectionInfo.GetValue(ConnectionInfoPartKeys.Server);
        }

        /// <summary>
        /// 获取连接的目标服务名称。
        /// </summary>
        public static String Service(this IConnectionInfo connectionInfo)
        {
            return connectionInfo.GetValue(ConnectionInfoPartKeys.Service);
        }

        /// <summary>
        /// 获取连接的目标数据库名称。
        /// </summary>
        public static String Database(this IConnectionInfo connectionInfo)
        {
            return connectionInfo.GetValue(ConnectionInfoPartKeys.Database);
        }

        /// <summary>
        /// 获取连接的用户名称。
        /// </summary>
        public static String User(this IConnectionInfo connectionInfo)
        {
            return connectionInfo.GetValue(ConnectionInfoPartKeys.User);
        }

        /// <summary>
        /// 获取连接的用户密码，可能返回null，如果存在加密的密码，将返回未加密前的原始密码。
        /// </summary>
        public static String Password(this IConnectionInfo connectionInfo)
        {
            // A plain password takes precedence. A cipher password is decrypted only when no plain
            // password is set.
            var password = connectionInfo.GetValue(ConnectionInfoPartKeys.Password);
            if (password != null)
            {
                return password;
            }

            // Decryption also receives the user name, read through User(), which may be null when
            // no user was set.
            var encryptedPassword = connectionInfo.GetValue(ConnectionInfoPartKeys.CipherPassword);
            return encryptedPassword == null ? null : Evmedex.Security.SecurityContext.DecryptPassword(connectionInfo.User(), encryptedPassword);
        }

        /// <summary>
        /// 获取连接的超时秒数。
        /// </summary>
        public static Int32? Timeout(this IConnectionInfo connectionInfo)
        {
            // Same parsing rule as Port: null for an absent or non-numeric value. The number is
            // returned as stored, with no range check.
            var value = connectionInfo.GetValue(ConnectionInfoPartKeys.Timeout);
            if (Int32.TryParse(value, out var i))
            {
                return i;
            }

            return null;
        }

        /// <summary>
        /// 获取连接的目标文件或目录路径。
        /// </summary>
        public static String Path(this IConnectionInfo connectionInfo)
        {
            return connectionInfo.GetValue(ConnectionInfoPartKeys.Path);
        }

        /// <summary>
        /// 获取连接的目标是否是只读的。
        /// </summary>
        public static Boolean? ReadOnly(this IConnectionInfo connectionInfo)
        {
            var value = connectionInfo.GetValue(ConnectionInfoPartKeys.ReadOnly);
            // Boolean.TryParse accepts "True" or "false" in any letter case but not "1" or "yes",
            // which give null.
            if (Boolean.TryParse(value, out var b))
            {
                return b;
            }

            return null;
        }

        /// <summary>
        /// 消息消费者的分组标识。
        /// </summary>
        public static String GroupId(this IConnectionInfo connectionInfo)
        {
            return connectionInfo.GetValue(ConnectionInfoPartKeys.GroupId);
        }

        /// <summary>
        /// 获取目标服务的消息主题集合。
        /// </summary>
        public static String[] Topics(this IConnectionInfo connectionInfo)
        {
            // Splits on ',' without trimming, so "a, b" gives "a" and " b". An absent key gives
            // null rather than an empty array.
            return connectionInfo.GetValue(ConnectionInfoPartKeys.Topics)?.Split(',');
        }

        /// <summary>
        /// 获取目标服务的URL地址。
        /// </summary>
        public static String Url(this IConnectionInfo connectionInfo)
        {
            return connectionInfo.GetValue(ConnectionInfoPartKeys.Url);
        }

        /// <summary>
        /// 获取目标服务的API密钥。
        /// </summary>
        public static String APIKey(this IConnectionInfo connectionInfo)
        {
            return connectionInfo.GetValue(ConnectionInfoPartKeys.APIKey);
        }

        /// <summary>
        /// 获取指定的属性配置信息。该方法使用字符串类型，将被转换的文本返回。
        /// </summary>
        /// <param name="key">配置信息的键。</param>
        /// <returns>返回指定键的配置文本，如果连接信息中不存在键则返回null。</returns>
        public static String Property(this IConnectionInfo connectionInfo, String key)
        {
            // Returns the text form for any key, through the same lookup the named helpers use.
            return connectionInfo.GetValue(key);
        }

        /// <summary>
        /// 获取指定的属性配置信息。该方法使用对象类型，将强类型值返回。
        /// </summary>
        /// <param name="key">配置信息的键。</param>
        /// <returns>返回指定键的配置强类型值，如果连接信息中不存在键则返回null。</returns>
        public static Object ObjectProperty(this IConnectionInfo connectionInfo, String key)
        {
            // Returns the typed form; for parts added from text, this is whatever the part type
            // resolved.
            return connectionInfo.GetObject(key);
        }
    }
}
