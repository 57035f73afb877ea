/*
 * Four immutable value holders that pair a key with a display name. IdentifiedResult and
 * DescriptiveIdentifiedResult key by an int id, EncodedResult and DescriptiveEncodedResult by a
 * string code, and the descriptive forms add an optional description. Each is sealed, sets its
 * properties once in the constructor and exposes only getters, so an instance cannot change after
 * it is built.
 */
namespace Evmedex {
    /// <summary>拥有标识键的结果</summary>
    public sealed class IdentifiedResult
    {
        /// <summary>使用键及描述初始化结果</summary>
        /// <param name="id">标识</param>
        /// <param name="name">描述</param>
        public IdentifiedResult(int id, string name)
        {
            // Values are stored unchecked; any int is accepted as an id and a null name stays
            // null.
            Id = id;
            Name = name;
        }
        /// <summary>标识</summary>
        /// <value>标识</value>
        public int Id { get; }

        /// <summary>描述</summary>
        /// <value>描述</value>
        public string Name { get; }
    }

    /// <summary>拥有编码的结果</summary>
    public sealed class EncodedResult
    {
        /// <summary>使用键及描述初始化类对象。</summary>
        /// <param name="code">编码。</param>
        /// <param name="name">名称。</param>
        public EncodedResult(string code, string name)
        {
            // Neither code nor name is validated, so null or empty strings pass through unchanged.
            Code = code;
            Name = name;
        }

        /// <summary>编码。</summary>
        /// <value>编码。</value>
        public string Code { get; }

        /// <summary>名称。</summary>
        /// <value>名称。</value>
        public string Name { get; }
    }

    /// <summary>拥有标识键的描述性结果</summary>
    public sealed class DescriptiveIdentifiedResult
    {
        /// <summary>使用键、描述及详细描述初始化结果</summary>
        /// <param name="id">标识。</param>
        /// <param name="name">描述。</param>
        /// <param name="description">详细描述。</param>
        public DescriptiveIdentifiedResult(int id, string name, string description = null)
        {
            // Description defaults to null when omitted, so readers must treat a missing
            // description as null rather than as an empty string.
            Id = id;
            Name = name;
            Description = description;
        }
        /// <summary>标识。</summary>
        /// <value>标识。</value>
        public int Id { get; }

        /// <summary>描述。</summary>
        /// <value>描述。</value>
        public string Name { get; }

        /// <summary>详细描述。</summary>
        /// <value>详细描述。</value>
        public string Description { get; }
    }

    /// <summary>拥有编码的描述性结果</summary>
    public sealed class DescriptiveEncodedResult
    {
        /// <summary>使用键及描述初始化类对象。</summary>
        /// <param name="code">编码。</param>
        /// <param name="name">名称。</param>
        /// <param name="description">详细描述。</param>
        public DescriptiveEncodedResult(string code, string name, string description = null)
        {
            // The optional description is null when omitted. Code and name are stored without
            // checks.
            Code = code;
            Name = name;
            Description = description;
        }

        /// <summary>编码。</summary>
        /// <value>编码。</value>
        public string Code { get; }

        /// <summary>名称。</summary>
        /// <value>名称。</value>
        public string Name { get; }

        /// <summary>详细描述。</summary>
        /// <value>详细描述。</value>
        public string Description { get; }
    }
}
