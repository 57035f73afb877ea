/*
 * Produces random strings of a set length from a pool of characters. The static constructor uses
 * reflection to read the CharsAttribute entries on each public static field of SymbolMembers and
 * stores one char array per enum value. MakeChars then joins the arrays of every entry whose flags
 * all fall within the requested members. Each SymbolOptions instance holds a pool and a length,
 * and Generate draws every position independently from the pool. _CharsList must be filled before
 * Default is created, because Default is built through MakeChars.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using System.Security.Cryptography;
using Evmedex.Collections;

namespace Evmedex.Utils 
{
    /// <summary>
    /// 指定一个字符域，并使用该域中的所有字符。
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    sealed class CharsAttribute : Attribute
    {
        /// <summary>
        /// 根据指定的首尾字符自动生成域。
        /// </summary>
        /// <param name="first">范围域。</param>
        /// <param name="last">范围域。</param>
        public CharsAttribute(char first, char last)
            : this(MakeArray(first, last))
        {
        }

        /// <summary>
        /// 使用指定的字符组成的集合。
        /// </summary>
        /// <param name="chars">参与生成的字符列表。</param>
        public CharsAttribute(string chars)
            : this(chars.ToArray())
        {
        }

        /// <summary>
        /// 使用指定的字符组成的集合。
        /// </summary>
        /// <param name="chars">参与生成的字符列表。</param>
        public CharsAttribute(char[] chars)
        {
            Chars = chars;
        }

        /// <summary>
        /// 获取参与生成的所有字符。
        /// </summary>
        public char[] Chars { get; }

        private static char[] MakeArray(char first, char last)
        {
            // The range is inclusive, so ('a', 'z') gives 26 characters.
            var arr = new char[last - first + 1];
            for (var i = 0; i < arr.Length; i++)
            {
                arr[i] = first++;
            }
            return arr;
        }
    }

    /// <summary>
    /// 指定要参与生成的部分。
    /// </summary>
    public sealed class SymbolOptions
    {
        private readonly char[] _Chars;

        /// <summary>
        /// 获取默认的字符序列生成定义。
        /// </summary>
        public static readonly SymbolOptions Default;

        static readonly IDictionary<SymbolMembers, char[]> _CharsList;

        private SymbolOptions(char[] chars, Int32 length)
        {
            // The pool from From(string) is the string's characters as given, so a repeated
            // character is drawn more often. For example, "aab" yields 'a' with a 2 in 3 chance at
            // each position.
            this._Chars = chars;
            this.Length = length;
        }

        /// <summary>
        /// 实例化 <see cref="SymbolOptions"/> 类的全新实例。
        /// </summary>
        private SymbolOptions()
            : this(SymbolMembers.LetterUpper | SymbolMembers.LetterLower | SymbolMembers.Digital, 8)
        {
        }

        /// <summary>
        /// 实例化 <see cref="SymbolOptions"/> 类的全新实例。
        /// </summary>
        /// <param name="members">参与生成的别表。</param>
        /// <param name="length">生成验证码的长度。</param>
        private SymbolOptions(SymbolMembers members, int length)
            : this(MakeChars(members), length)
        {
            // Members is set only on this path; an instance made from a string keeps the enum's
            // default value.
            Members = members;
        }

        /// <summary>
        /// 获取创建 <see cref="SymbolOptions"/> 类的新实例时指定的主字符成员。
        /// </summary>
        public SymbolMembers Members { get; }

        /// <summary>
        /// 获取创建 <see cref="SymbolOptions"/> 类的新实例时指定长度。
        /// </summary>
        public Int32 Length { get; }

        /// <summary>
        /// 基于默认的参数配置生成随机字符列表。
        /// </summary>
        /// <param name="random">要使用的随机数生成器，为 null 时使用加密安全的随机数。</param>
        /// <returns>生成的随机字符序列。</returns>
        public String Generate(Random random = null)
        {
            // Both Random.Next and RandomNumberGenerator.GetInt32 treat maxValue as exclusive, so
            // every index of _Chars can be drawn. An empty pool makes the draw throw, and a Length
            // of 0 returns "".
            var minValue = 0;
            var maxValue = _Chars.Length;
            var buff = new Char[Length];

            for (var i = 0; i < Length; i++)
            {
                // Positions are drawn independently, so characters can repeat. The supplied Random
                // is used whenever it is not null.
                buff[i] = _Chars[random != null ? random.Next(minValue, maxValue) : RandomNumberGenerator.GetInt32(minValue, maxValue)];
            }

            return new String(buff);
        }

        static SymbolOptions()
        {
            _CharsList = new Dictionary<SymbolMembers, char[]>();

            // The public static fields of an enum are exactly its named members.
            var fieldInfos = typeof(SymbolMembers).GetFields(BindingFlags.Public | BindingFlags.Static);

            foreach (var fieldInfo in fieldInfos)
            {
                var value = (SymbolMembers)fieldInfo.GetValue(null);
                var set = new Set<char>();
                foreach (var attribute in fieldInfo.GetCustomAttributes(typeof(CharsAttribute)))
                {
                    set.AddRange((attribute as CharsAttribute).Chars);
                }
                // Dictionary.Add throws if two members have the same value.
                _CharsList.Add(value, set.ToArray());
            }

            // Default has no field initializer, so it is created here, after the table above is
            // complete.
            Default = new SymbolOptions();

        }

        private static Char[] MakeChars(SymbolMembers members)
        {
            var set = new Set<char>();
            foreach (var item in _CharsList)
            {
                // An entry is included only when all of its bits are requested. LetterUpper |
                // Digital picks the LetterUpper and Digital entries, and a member whose value is 0
                // would match every request.
                if ((members & item.Key) == item.Key)
                {
                    set.AddRange(item.Value);
                }
            }
            return set.ToArray();
        }

        /// <summary>
        /// 生成自定义的随机字符。
        /// </summary>
        /// <param name="chars">随机序列包含的字符。</param>
        /// <param name="length">要创建的随机字符长度。</param>
        /// <returns>对应的字符序列生成定义。</returns>
        public static SymbolOptions From(string chars, int length = 8) => new SymbolOptions(chars.ToArray(), length);

        /// <summary>
        /// 生成符合指定集合的随机字符。
        /// </summary>
        /// <param name="members">要包含的字符类型。</param>
        /// <returns>对应的字符序列生成定义。</returns>
        public static SymbolOptions From(SymbolMembers members) => From(members, 0);

        /// <summary>
        /// 生成指定长度和元素的随机字符。
        /// </summary>
        /// <param name="members">要包含的字符类型。</param>
        /// <param name="length">要创建的随机字符长度。</param>
        /// <returns>对应的字符序列生成定义。</returns>
        public static SymbolOptions From(SymbolMembers members, int length)
        {
            // A length of zero or below selects a default: 6 for exactly Digital and 8 for any
            // other set. From(members) passes 0 to reach this.
            if (length <= 0)
            {
                if (members == SymbolMembers.Digital)
                {
                    length = 6;
                }
                else
                {
                    length = 8;
                }
            }
            return new SymbolOptions(members, length);
        }
    }
}
