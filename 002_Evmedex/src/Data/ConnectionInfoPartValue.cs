/*
 * Holds single connection-info entries and the in-memory connection info built from them. Each
 * ConnectionInfoPartValue pairs a part layout with two forms of one value: the raw text and a
 * typed object. InternalConnectionInfo keeps these values keyed by the layout key, ignoring case.
 * Adding from text resolves the object form, and adding an object builds the text form; both steps
 * go through the part type, which is handed the connection info itself. Readers then fetch either
 * form by key, or gather the non-null object forms into a dictionary.
 */
using Evmedex.Collections;
using System;
using System.Collections.Generic;

namespace Evmedex.Data
{
    /// <summary>
    /// 数据连接信息部件值。
    /// </summary>
    public sealed class ConnectionInfoPartValue
    {
        /// <summary>
        /// 构建一个链接信息部件值的实例。
        /// </summary>
        /// <param name="layout">部件布局。</param>
        /// <param name="objectValue">对象值。</param>
        /// <param name="stringValue">字符串值。</param>
        public ConnectionInfoPartValue(ConnectionInfoPart layout, Object objectValue, String stringValue)
        {
            Layout = layout;
            ObjectValue = objectValue;
            StringValue = stringValue;
        }

        /// <summary>
        /// 获取部件布局。
        /// </summary>
        public ConnectionInfoPart Layout { get; }

        /// <summary>
        /// 获取对象值。
        /// </summary>
        public Object ObjectValue { get; }

        /// <summary>
        /// 获取普通字符串值。
        /// </summary>
        public String StringValue { get; }

        /// <summary>
        /// 将键值对转换成数据连接信息部件值。
        /// </summary>
        /// <param name="key">键。</param>
        /// <param name="value">值。</param>
        /// <returns> 返回数据连接信息部件值。</returns>
        public static ConnectionInfoPartValue From(IConnectionInfo connectionInfo, String key, String value)
        {
            // A key with no default layout still gets a part. Its fallback layout is made from the
            // key alone and typed as String, so unknown keys are kept rather than rejected.
            if (!ConnectionInfoPartLayout.Defaults.TryGet(key, out var info))
            {
                info = ConnectionInfoPartLayout.Create(key, key, ConnectionInfoPartType.String, null, false);
            }

            // Parts created from a bare key are always marked Used.
            var part = new ConnectionInfoPart(info, ConnectionInfoPartRedundancy.Used);

            // The object form comes from the part type's Resolve, which receives the given
            // connection info, so the result may depend on parts already present there.
            Object cValue = info.PartType.Resolve(connectionInfo, value);

            return new ConnectionInfoPartValue(part, cValue, value);
        }
    }
    /// <summary>
    /// 内部数据连接信息。
    /// </summary>
    internal sealed class InternalConnectionInfo : IConnectionInfo, IEnumerable<ConnectionInfoPartValue>
    {
        /// <summary>
        /// Keyed by part.Layout.Layout.Key with OrdinalIgnoreCase, so "Host" and "host" address the
        /// same entry.
        /// </summary>
        private readonly IMappedCollection<ConnectionInfoPartValue, String> _Parts;

        /// <summary>
        /// 构建一个链接信息的实例。
        /// </summary>
        /// <param name="parts">部件集合。</param>
        public InternalConnectionInfo(IEnumerable<ConnectionInfoPartValue> parts = null)
        {
            // With no parts given, starts from an empty collection that uses the same key selector
            // and comparer as the populated case.
            if (parts == null)
            {
                _Parts = MappedCollection.Empty<ConnectionInfoPartValue, String>(cipv => cipv.Layout.Layout.Key, StringComparer.OrdinalIgnoreCase);
            }
            else
            {
                _Parts = parts.MapBy(p => p.Layout.Layout.Key, false, StringComparer.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// 添加一个字符串值的部件。
        /// </summary>
        /// <param name="key">键名。</param>
        /// <param name="value">值。</param>
        public void AddStringPart(String key, String value)
        {
            if (!ConnectionInfoPartLayout.Defaults.TryGet(key, out var info))
            {
                info = ConnectionInfoPartLayout.Create(key, key, ConnectionInfoPartType.String, null, false);
            }

            AddStringPart(new ConnectionInfoPart(info, ConnectionInfoPartRedundancy.Used), value);
        }
        /// <summary>
        /// 添加一个字符串值的部件。
        /// </summary>
        /// <param name="part">部件。</param>
        /// <param name="value">值。</param>
        public void AddStringPart(ConnectionInfoPart part, String value)
        {
            // Text is the source here: the raw value is kept as StringValue and the resolved
            // object becomes ObjectValue. Passing this lets resolution see parts added earlier, so
            // the order of calls can matter.
            Object cValue = part.Layout.PartType.Resolve(this, value);
            var cipwv = new ConnectionInfoPartValue(part, cValue, value);
            _Parts.AddOrUpdate(cipwv);
        }

        /// <summary>
        /// 添加一个对象值的部件。
        /// </summary>
        /// <param name="key">键名。</param>
        /// <param name="value">值。</param>
        public void AddObjectPart(String key, Object value)
        {
            // Uses the same default-or-fallback layout lookup as AddStringPart. The success flag
            // of the part overload is dropped, so a value the part type cannot build text for is
            // not stored and nothing reports it.
            if (!ConnectionInfoPartLayout.Defaults.TryGet(key, out var info))
            {
                info = ConnectionInfoPartLayout.Create(key, key, ConnectionInfoPartType.String, null, false);
            }

            AddObjectPart(new ConnectionInfoPart(info, ConnectionInfoPartRedundancy.Used), value);
        }
        /// <summary>
        /// 添加一个对象值的部件。
        /// </summary>
        /// <param name="part">部件。</param>
        /// <param name="value">值。</param>
        /// <returns>返回是否成功。</returns>
        public Boolean AddObjectPart(ConnectionInfoPart part, Object value)
        {
            // The object is the source here: TryBuild must produce the text form before the pair
            // is stored. On failure the collection is left unchanged and false is returned.
            if (part.Layout.PartType.TryBuild(this, value, out var tValue))
            {
                var cipwv = new ConnectionInfoPartValue(part, value, tValue);
                _Parts.AddOrUpdate(cipwv);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Collects the typed values, skipping parts whose ObjectValue is null; the dictionary uses
        /// the same case-insensitive comparer as the parts.
        /// </summary>
        public IDictionary<String, Object> BuildTechInfo()
        {
            var keySet = new Dictionary<String, Object>(StringComparer.OrdinalIgnoreCase);
            foreach (var i in _Parts)
            {
                var value = i.ObjectValue;
                if (value != null)
                {
                    keySet.Add(i.Layout.Layout.Key, value);
                }
            }
            return keySet;
        }

        /// <summary>
        /// 检查是否包括键名。
        /// </summary>
        /// <param name="layout">要检查的键部件布局。</param>
        /// <returns>返回指定键是否存在于连接信息中。</returns>
        public Boolean CheckKey(IConnectionInfoPartLayout layout)
        {
            // Presence is checked by layout key only; the stored value may still be null.
            return _Parts.TryGet(layout.Key, out _);
        }

        /// <summary>
        /// 获取指定的键值数据。
        /// </summary>
        /// <param name="key">键名。</param>
        /// <returns>返回字符串形式键名。</returns>
        public String GetValue(String key)
        {
            // Returns the text form, or null when the key is absent, so an absent key and a stored
            // null cannot be told apart here.
            if (_Parts.TryGet(key, out var cipwv))
            {
                return cipwv.StringValue;
            }

            return null;
        }

        /// <summary>
        /// 获取指定的键对象数据。
        /// </summary>
        public Object GetObject(String key)
        {
            // Same lookup as GetValue, but returns the typed form.
            if (_Parts.TryGet(key, out var cipwv))
            {
                return cipwv.ObjectValue;
            }

            return null;
        }

        public IEnumerator<ConnectionInfoPartValue> GetEnumerator()
        {
            return _Parts.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _Parts.GetEnumerator();
        }
    }
}
