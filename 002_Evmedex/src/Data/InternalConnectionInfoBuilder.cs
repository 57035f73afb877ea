/*
 * Builds connection info by writing each setter's value straight into one InternalConnectionInfo,
 * optionally limited to a given set of part keys. String setters go through AddStringPart and
 * typed setters through AddObjectPart, so each value gets both a text and an object form. Setters
 * return the builder for chaining, and Build hands back that same info instance. A password can
 * only be set once a user name is present.
 */
using Evmedex.Collections;
using System;
using System.Collections.Generic;

namespace Evmedex.Data
{
    /// <summary>
    /// 内部数据库连接信息建立者。
    /// </summary>
    internal sealed class InternalConnectionInfoBuilder : ConnectionStringBuilderBase, IConnectionInfoBuilder
    {
        /// <summary>
        /// Null when the builder was created without parts, which turns key checking off.
        /// </summary>
        private readonly IMappedCollection<ConnectionInfoPart, String> _Parts;
        /// <summary>
        /// Build returns this instance itself, so setters called after Build still change the info
        /// already handed out.
        /// </summary>
        private readonly InternalConnectionInfo _ConnectionInfo;

        /// <summary>
        /// 构建一个数据库连接信息建立者实例。
        /// </summary>
        /// <param name="parts">部件集合。</param>
        public InternalConnectionInfoBuilder(IEnumerable<ConnectionInfoPart> parts)
        {
            _ConnectionInfo = new InternalConnectionInfo();
            _Parts = parts?.MapBy(p => p.Layout.Key, false, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Throws ArgumentException for a key outside the allowed parts, compared ignoring case.
        /// Otherwise it returns the key, so calls can be nested inline.
        /// </summary>
        private String CheckKey(String key)
        {
            if (_Parts != null)
            {
                if (!_Parts.TryGet(key, out _))
                {
                    throw new ArgumentException("无效的数据库连接信息键名：" + key, nameof(key));
                }
            }

            return key;
        }

        public IConnectionInfoBuilder SetDatabase(String database)
        {
            _ConnectionInfo.AddStringPart(CheckKey(ConnectionInfoPartKeys.Database), database);
            return this;
        }

        public IConnectionInfoBuilder SetHost(String host)
        {
            _ConnectionInfo.AddStringPart(CheckKey(ConnectionInfoPartKeys.Host), host);
            return this;
        }

        public IConnectionInfoBuilder SetPassword(String password)
        {
            // The user is read from the info being built, so SetUser must come first; a missing or
            // empty user makes this throw InvalidOperationException.
            var user = _ConnectionInfo.User();
            if (!String.IsNullOrEmpty(user))
            {
                _ConnectionInfo.AddStringPart(CheckKey(ConnectionInfoPartKeys.Password), password);
                return this;
            }

            throw new InvalidOperationException("设置用户密码前应先设置数据用户名。");
        }

        public IConnectionInfoBuilder SetCipherPassword(String cipherPassword)
        {
            var user = _ConnectionInfo.User();
            if (!String.IsNullOrEmpty(user))
            {
                _ConnectionInfo.AddObjectPart(CheckKey(ConnectionInfoPartKeys.Password), cipherPassword);
                return this;
            }

            throw new InvalidOperationException("设置用户密码前应先设置数据用户名。");
        }

        public IConnectionInfoBuilder SetPath(String path)
        {
            _ConnectionInfo.AddStringPart(CheckKey(ConnectionInfoPartKeys.Path), path);
            return this;
        }

        public IConnectionInfoBuilder SetPort(Int32 port)
        {
            // Port 0 is not stored, so Port() then reads null; negative values pass through.
            if (port != 0)
            {
                // Uses the key-based AddObjectPart, whose success flag is not returned. If the
                // part type cannot build text for the value, nothing is stored.
                _ConnectionInfo.AddObjectPart(CheckKey(ConnectionInfoPartKeys.Port), port);
            }
            return this;
        }

        public IConnectionInfoBuilder SetProperty(ConnectionInfoPart part, String value)
        {
            // The returned key is ignored; the call is made only for its exception.
            CheckKey(part.Layout.Key);
            _ConnectionInfo.AddStringPart(part, value);
            return this;
        }

        public IConnectionInfoBuilder SetProperty(ConnectionInfoPart part, Object value)
        {
            CheckKey(part.Layout.Key);
            _ConnectionInfo.AddObjectPart(part, value);
            return this;
        }

        public Boolean TrySetProperty(ConnectionInfoPart part, object value)
        {
            CheckKey(part.Layout.Key);
            // Unlike SetProperty(part, Object), this reports whether the part type could build the
            // text form.
            return _ConnectionInfo.AddObjectPart(part, value);
        }

        public IConnectionInfoBuilder SetProperty(String key, String value)
        {
            _ConnectionInfo.AddStringPart(CheckKey(key), value);
            return this;
        }

        public IConnectionInfoBuilder SetProperty(String key, Int32 value)
        {
            _ConnectionInfo.AddObjectPart(CheckKey(key), value);
            return this;
        }

        public IConnectionInfoBuilder SetProperty(String key, bool value)
        {
            _ConnectionInfo.AddObjectPart(CheckKey(key), value);
            return this;
        }

        public IConnectionInfoBuilder SetProperty(String key, String[] value)
        {
            _ConnectionInfo.AddObjectPart(CheckKey(key), value);
            return this;
        }

        public IConnectionInfoBuilder SetReadOnly(Boolean readOnly)
        {
            // Only true is stored. False leaves the key absent, so ReadOnly() reads null rather
            // than false.
            if (readOnly)
            {
                _ConnectionInfo.AddObjectPart(CheckKey(ConnectionInfoPartKeys.ReadOnly), readOnly);
            }
            return this;
        }

        public IConnectionInfoBuilder SetServer(String server)
        {
            _ConnectionInfo.AddStringPart(CheckKey(ConnectionInfoPartKeys.Server), server);
            return this;
        }

        public IConnectionInfoBuilder SetTimeout(Int32 timeout)
        {
            // Unlike SetPort, this stores zero as well.
            _ConnectionInfo.AddObjectPart(CheckKey(ConnectionInfoPartKeys.Timeout), timeout);
            return this;
        }

        public IConnectionInfoBuilder SetUser(String user)
        {
            _ConnectionInfo.AddStringPart(CheckKey(ConnectionInfoPartKeys.User), user);
            return this;
        }

        public IConnectionInfoBuilder SetGroupId(String groupId)
        {
            _ConnectionInfo.AddStringPart(CheckKey(ConnectionInfoPartKeys.GroupId), groupId);
            return this;
        }

        public IConnectionInfoBuilder SetTopics(String[] topics)
        {
            // Topics go in as a String[] object, and the part type produces their text form.
            _ConnectionInfo.AddObjectPart(CheckKey(ConnectionInfoPartKeys.Topics), topics);
            return this;
        }

        public IConnectionInfoBuilder SetUrl(String url)
        {
            _ConnectionInfo.AddStringPart(CheckKey(ConnectionInfoPartKeys.Url), url);
            return this;
        }

        public IConnectionInfoBuilder SetAPIKey(String apiKey)
        {
            _ConnectionInfo.AddStringPart(CheckKey(ConnectionInfoPartKeys.APIKey), apiKey);
            return this;
        }

        public IConnectionInfo Build()
        {
            return _ConnectionInfo;
        }
    }
}
