/*
 * Provides a key-based equality comparer, a cached reflection view of enum types with their
 * display descriptions, and an exception for types that cannot be serialized. EnumInfo.Load builds
 * an EnumInfo once per enum type under a lock and returns the cached instance on later calls.
 * GetDescription<T> goes through Load<T> and then resolves a value to a description, splitting a
 * flag combination into member descriptions when the enum carries FlagsAttribute.
 */
using System.ComponentModel;
using System.Reflection;
using System.Text;

namespace Evmedex.Utils;

/// <summary>
/// 比较器。
/// </summary>
/// <typeparam name="T">数据类型。</typeparam>
/// <typeparam name="V">比较数据类型。</typeparam>
internal sealed class CommonEqualityComparer<T, V> : IEqualityComparer<T>
{
    private Func<T, V> keySelector;
    private IEqualityComparer<V> comparer;

    /// <summary>
    /// 使用指定的函数和比较器创建比较器对象。
    /// </summary>
    /// <param name="keySelector">选取比较值的函数。</param>
    /// <param name="comparer">比较对象。</param>
    public CommonEqualityComparer(Func<T, V> keySelector, IEqualityComparer<V> comparer)
    {
        this.keySelector = keySelector;
        this.comparer = comparer;
    }
    /// <summary>
    /// 使用指定的函数创建比较器对象。
    /// </summary>
    /// <param name="keySelector">选取比较值的函数。</param>
    public CommonEqualityComparer(Func<T, V> keySelector) : this(keySelector, EqualityComparer<V>.Default) { }
    public bool Equals(T? x, T? y)
    {
        // Both arguments go to keySelector as they are, null included, so the selector has to
        // accept null when the compared items can be null.
        return this.comparer.Equals(this.keySelector(x), this.keySelector(y));
    }
    public int GetHashCode(T obj)
    {
        return this.comparer.GetHashCode(this.keySelector(obj));
    }
}

/// <summary>
/// 枚举成员定义。
/// </summary>
public sealed class EnumMember
{
    public EnumMember(int id, string desc)
    {
        this.Id = id;
        this.Description = desc;
    }

    /// <summary>
    /// 表示可枚举类型成员的整数值。
    /// </summary>
    public int Id { get; }

    /// <summary>
    /// 可枚举类型成员的描述信息。
    /// </summary>
    public string Description { get; }
}

/// <summary>
/// 可枚举类型定义。
/// </summary>
public sealed class EnumInfo : IEnumerable<EnumMember>
{
    private EnumInfo(Type enumType)
    {
        this.Name = enumType.Name;
        this.Flags = enumType.IsDefined(typeof(FlagsAttribute));
        // The public static fields of an enum are exactly its named members; each one takes its
        // DescriptionAttribute text, or its field name when that attribute is absent.
        this.Members = enumType.GetFields(BindingFlags.Public | BindingFlags.Static)
                               .Select(delegate (FieldInfo fi)
                               {
                                   DescriptionAttribute? da = fi.GetCustomAttribute<DescriptionAttribute>();
                                   if (da != null)
                                       return new EnumMember((int)fi.GetValue(null)!, da.Description);
                                   else
                                       return new EnumMember((int)fi.GetValue(null)!, fi.Name);
                               })
                               .Where(x => x != null).OrderBy(x => x.Id).ToArray();
    }

    /// <summary>
    /// 获取可枚举类型的名称。
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// 获取可枚举类型是否采用标记（组合）模式。
    /// </summary>
    public bool Flags { get; }
    /// <summary>
    /// 获取可枚举类型的成员。
    /// </summary>
    public EnumMember[] Members { get; }

    /// <summary>
    /// 获取指定标识值的枚举成员描述信息。
    /// </summary>
    /// <param name="value">指定的标识值。</param>
    /// <returns>返回指定标识值的成员描述信息。</returns>
    public string? GetDescription(int value)
    {
        // An exact match wins, so a member defined as a combination is reported under its own
        // description.
        EnumMember? em = this.Members.FirstOrDefault(m => m.Id == value);
        if (em != null)
            return em.Description;
        if (this.Flags && value > 0)
        {
            StringBuilder sb = new StringBuilder();
            // Walks the members from the largest Id down and takes each one whose bits are all set
            // in what remains; with Read=1, Write=2 and Exec=4, value 5 takes Exec, leaves 1,
            // takes Read and gives "Exec,Read" in their descriptions.
            for (int i = this.Members.Length - 1; i >= 0; --i)
            {
                EnumMember m = this.Members[i];
                if ((m.Id & value) == m.Id)
                {
                    if (sb.Length > 0)
                        sb.Append(',');
                    sb.Append(m.Description);
                    value -= m.Id;
                    if (value == 0)
                        break;
                }
            }
            // Bits that match no member are dropped without notice; null comes back only when
            // nothing matched, or for a non-flags value with no exact match.
            if (sb.Length > 0)
                return sb.ToString();
        }
        return null;
    }

    #region IEnumerable 成员
    public IEnumerator<EnumMember> GetEnumerator()
    {
        return ((IEnumerable<EnumMember>)this.Members).GetEnumerator();
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return this.Members.GetEnumerator();
    }
    #endregion

    /// <summary>
    /// 加载指定可枚举的类型信息。
    /// </summary>
    /// <param name="enumType">指定的枚举类型。</param>
    /// <returns>返回该可枚举类型的信息。</returns>
    public static EnumInfo Load(Type enumType)
    {
        if (!enumType.IsEnum)
            throw new ArgumentException($"{enumType}不是枚举类型。");
        // The lock makes check-and-add one step, so concurrent first loads of the same type still
        // leave one cached instance.
        lock (_EnumLock)
        {
            if (_EnumInfos.ContainsKey(enumType))
                return _EnumInfos[enumType];
            EnumInfo ei = new EnumInfo(enumType);
            _EnumInfos.Add(enumType, ei);
            return ei;
        }
    }
    /// <summary>
    /// 加载指定可枚举的类型信息。
    /// </summary>
    /// <typeparam name="T">指定的枚举类型。</typeparam>
    /// <returns>返回该可枚举类型的信息。</returns>
    public static EnumInfo Load<T>()
    {
        return Load(typeof(T));
    }

    /// <summary>
    /// 获取指定枚举类型的枚举值描述信息。
    /// </summary>
    /// <typeparam name="T">枚举值类型。</typeparam>
    /// <param name="enumValue">枚举值。</param>
    /// <returns>返回该枚举值的描述信息。</returns>
    public static string? GetDescription<T>(T enumValue)
        where T : IConvertible
    {
        // Converts the value with a null format provider; Load<T> throws ArgumentException when T
        // is not an enum.
        return Load<T>().GetDescription(enumValue.ToInt32(null));
    }

    /// <summary>
    /// 可枚举类型表线程锁。
    /// </summary>
    private static readonly Object _EnumLock = new object();
    /// <summary>
    /// 可枚举类型的信息表。
    /// </summary>
    private static readonly Dictionary<Type, EnumInfo> _EnumInfos = new Dictionary<Type, EnumInfo>();
}

/// <summary>
/// 串行化异常。
/// </summary>
public sealed class SerializationException : Exception
{
    /// <summary>
    /// 使用类型对象来创建串行化异常对象。
    /// </summary>
    /// <param name="sourceType">类型对象。</param>
    public SerializationException(Type sourceType)
    {
        this.SourceType = sourceType;
    }

    /// <summary>
    /// 获取发生异常的类型。
    /// </summary>
    public Type SourceType { get; private set; }

    /// <summary>
    /// 获取异常消息内容。
    /// </summary>
    public override string Message
    {
        // The message names the type that could not be serialized.
        get { return $"类型{this.SourceType}不支持二进制串行化"; }
    }
}
