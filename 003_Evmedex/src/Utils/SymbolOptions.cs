/*
 * Generates random strings of a fixed length from a chosen character set. The static constructor
 * reads the CharsAttribute marks on each public static field of SymbolMembers into a table of
 * character arrays. MakeChars then merges every table entry whose flag bits are all contained in
 * the requested members. Instances come from the From factories or from Default, and Generate
 * draws each character on its own, from the given Random or otherwise from RandomNumberGenerator.
 */
using System.Reflection;
using System.Security.Cryptography;
using Evmedex.Collections;

namespace Evmedex.Utils;

#region 字符特性
/// <summary>
/// 字符范围特性。
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
sealed class CharsAttribute : Attribute
{
    /// <summary>
    /// 指定起始和结尾的字符范围创建特性对象。
    /// </summary>
    /// <param name="first">范围起始字符。</param>
    /// <param name="last">范围结尾字符（包含）。</param>
    public CharsAttribute(char first, char last) : this(MakeArray(first, last)) { }
    /// <summary>
    /// 指定字符集创建特性对象。
    /// </summary>
    /// <param name="chars">字符集。</param>
    public CharsAttribute(string chars) : this(chars.ToArray()) { }
    /// <summary>
    /// 指定字符集创建特性对象。
    /// </summary>
    /// <param name="chars">字符集。</param>
    public CharsAttribute(char[] chars)
    {
        this.Chars = chars;
    }

    /// <summary>
    /// 获取标注的字符集。
    /// </summary>
    public char[] Chars { get; }

    private static char[] MakeArray(char first, char last)
    {
        // The range includes both ends, so 'a' to 'c' gives three characters; a last below first
        // gives a negative size, and creating the array then throws OverflowException.
        char[] chars = new char[last - first + 1];
        for (int i = 0; i < chars.Length; i++)
            chars[i] = first++;
        return chars;
    }
}
#endregion

/// <summary>
/// 字符结构特性。
/// </summary>
public sealed class SymbolOptions
{
    /// <summary>
    /// 用于存放符号集的顺序组成表。
    /// </summary>
    readonly char[] _Chars;
    /// <summary>
    /// 默认字母集。
    /// </summary>
    public static readonly SymbolOptions Default;
    #region 字母集表
    /// <summary>
    /// 各字母集的默认组成表。
    /// </summary>
    private static readonly IDictionary<SymbolMembers, char[]> _CharsList;
    #endregion

    #region 构造函数
    /// <summary>
    /// 使用组成表和长度定义来创建字符结构对象。
    /// </summary>
    /// <param name="chars">字符组成表。</param>
    /// <param name="length">结果长度</param>
    private SymbolOptions(char[] chars, int length)
    {
        this._Chars = chars;
        this.Length = length;
    }
    /// <summary>
    /// 使用默认规则来创建字符结构对象。
    /// </summary>
    private SymbolOptions() : this(SymbolMembers.LetterUpper | SymbolMembers.LetterLower | SymbolMembers.Digital, 8) { }
    /// <summary>
    /// 使用指定成员和长度定义创建字符结构对象。
    /// </summary>
    /// <param name="members">字符集成员定义。</param>
    /// <param name="length">结果长度。</param>
    private SymbolOptions(SymbolMembers members, int length)
        : this(MakeChars(members), length)
    {
        // Only this path records Members; instances built from a raw string keep the default value
        // of SymbolMembers.
        this.Members = members;
    }
    #endregion

    #region 公共属性
    /// <summary>
    /// 获取字符集成员定义。
    /// </summary>
    public SymbolMembers Members { get; }
    /// <summary>
    /// 获取生成结果的长度。
    /// </summary>
    public int Length { get; }
    #endregion

    #region 公共方法
    /// <summary>
    /// 生成符合规则的字符序列。
    /// </summary>
    /// <param name="random">使用的随机序列。</param>
    /// <returns>返回生成的字符序列。</returns>
    public string Generate(Random? random = null)
    {
        int start = 0, count = this._Chars.Length;
        char[] buffer = new char[this.Length];
        for (int i = 0; i < this.Length; ++i)
            buffer[i] = this._Chars[random != null ? random.Next(start, count) : RandomNumberGenerator.GetInt32(start, count)];
        return new String(buffer);
    }
    #endregion

    static SymbolOptions()
    {
        _CharsList = new Dictionary<SymbolMembers, char[]>();
        foreach (FieldInfo fi in typeof(SymbolMembers).GetFields(BindingFlags.Public | BindingFlags.Static))
        {
            SymbolMembers sm = (SymbolMembers)fi.GetValue(null)!;
            Set<char> set = new Set<char>();
            // AllowMultiple lets one field carry several ranges, and all of them are gathered into
            // the same set.
            foreach (var at in fi.GetCustomAttributes(typeof(CharsAttribute)))
                set.AddRange((at as CharsAttribute)!.Chars);
            _CharsList.Add(sm, set.ToArray());
        }
        // Has to run after the table is filled, because the default constructor reaches MakeChars,
        // which reads _CharsList.
        SymbolOptions.Default = new SymbolOptions();
    }
    /// <summary>
    /// 获取指定定义的字符集。
    /// </summary>
    /// <param name="members">字符集成员定义。</param>
    /// <returns>返回字符集。</returns>
    private static char[] MakeChars(SymbolMembers members)
    {
        var set = new Set<char>();
        foreach (KeyValuePair<SymbolMembers, char[]> _kvp in _CharsList)
            if ((members & _kvp.Key) == _kvp.Key)
                set.AddRange(_kvp.Value);
        return set.ToArray();
    }
    /// <summary>
    /// 指定字符集和生成规则创建符号定义。
    /// </summary>
    /// <param name="chars">字符集。</param>
    /// <param name="length">生成结果长度。</param>
    /// <returns>返回符号定义对象。</returns>
    public static SymbolOptions From(string chars, int length = 8)
    {
        // The characters are used in the given order with any repeats kept, so a repeated
        // character is drawn more often.
        return new SymbolOptions(chars.ToArray(), length);
    }
    /// <summary>
    /// 根据指定的字母生成规则创建符号定义。
    /// ~ 如果是纯数字规则的话，长度默认是6。
    /// ~ 否则，长度默认是8。
    /// </summary>
    /// <param name="members">字符集。</param>
    /// <returns>返回一个新的生成规则。</returns>
    public static SymbolOptions From(SymbolMembers members)
    {
        return SymbolOptions.From(members, 0);
    }
    /// <summary>
    /// 根据指定的字母集和生成结果的长度创建生成规则。
    /// 如果指定生成长度为0，则结果字符的长度取决于：
    /// ~ 如果是纯数字规则的话，长度默认是6。
    /// ~ 否则，长度默认是8。
    /// </summary>
    /// <param name="members">字母集定义。</param>
    /// <param name="length">结果字符的长度，如果是0的话，则按照以上两个规则来确定。</param>
    /// <returns>返回一个生成规则。</returns>
    public static SymbolOptions From(SymbolMembers members, int length)
    {
        if (length <= 0)
        {
            // Only the exact Digital value gets 6; Digital | LetterUpper with length 0 still gets
            // 8, and a negative length is treated like 0.
            if (members == SymbolMembers.Digital)
                length = 6;
            else
                length = 8;
        }
        return new SymbolOptions(members, length);
    }
}
