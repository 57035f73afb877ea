/*
 * Converts strings to numbers, dates, booleans and enums, falling back to a value instead of
 * throwing; trims strings; and substitutes named tokens in text. Each conversion overload without
 * a default passes a fixed fallback to the overload that takes one, and that overload returns the
 * fallback for null, empty or unparsable input. Replace builds one alternation regex from the
 * dictionary keys and walks the source one character at a time to split it into quoted and
 * unquoted runs. Only the unquoted runs go to AppendByMatched, which writes each match's value in
 * place of the matched text. Quoted runs are copied unchanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;

namespace Evmedex.Utils
{
    /// <summary>
    /// <see cref="String"/> 类型的扩展方法。
    /// </summary>
    public static class StringExtension
    {
        /// <summary>
        /// 将 <paramref name="source"/> 安全转换为整型。
        /// </summary>
        /// <param name="source">要转换的字符串。</param>
        /// <returns>方法将返回转换成功的值或0。</returns>
        public static int ToInt32(this string source)
        {
            // The fallback is 0, so "abc", null and "" all give 0, the same as a parsed "0".
            return source.ToInt32(0);
        }

        /// <summary>
        /// 将 <paramref name="source"/> 安全转换为整型。
        /// </summary>
        /// <param name="source">要转换的字符串。</param>
        /// <param name="defaultValue">
        /// 默认的整型值，当 <paramref name="source"/> 不能转换为整型时返回。
        /// </param>
        /// <returns>方法将返回转换成功的值或 <paramref name="defaultValue"/> 。</returns>
        public static int ToInt32(this string source, int defaultValue)
        {
            // Null and empty are answered here without calling TryParse.
            if (String.IsNullOrEmpty(source))
                return defaultValue;

            // TryParse leaves value at 0 on failure, so the reassignment is what makes a non-zero
            // defaultValue take effect. "12.5" fails, and so does "3000000000", which is beyond
            // Int32 range.
            if (!Int32.TryParse(source, out var value))
                value = defaultValue;

            return value;
        }

        /// <summary>
        /// 将 <paramref name="source"/> 安全转换为长整型。
        /// </summary>
        /// <param name="source">要转换的字符串。</param>
        /// <returns>方法将返回转换成功的值或0。</returns>
        public static long ToLong(this string source)
        {
            return source.ToLong(0);
        }

        /// <summary>
        /// 将 <paramref name="source"/> 安全转换为长整型。
        /// </summary>
        /// <param name="source">要转换的字符串。</param>
        /// <param name="defaultValue">
        /// 默认的长整型值，当 <paramref name="source"/> 不能转换为长整型时返回。
        /// </param>
        /// <returns>方法将返回转换成功的值或 <paramref name="defaultValue"/> 。</returns>
        public static long ToLong(this string source, long defaultValue)
        {
            if (String.IsNullOrEmpty(source))
                return defaultValue;

            // Input outside the Int64 range, or with a fractional part, fails and yields
            // defaultValue.
            if (!Int64.TryParse(source, out var value))
                value = defaultValue;

            return value;
        }

        /// <summary>
        /// 将 <paramref name="source"/> 安全转换为短整型。
        /// </summary>
        /// <param name="source">要转换的字符串。</param>
        /// <returns>方法将返回转换成功的值或0。</returns>
        public static short ToShort(this string source)
        {
            return source.ToShort(0);
        }

        /// <summary>
        /// 将 <paramref name="source"/> 安全转换为短整型。
        /// </summary>
        /// <param name="source">要转换的字符串。</param>
        /// <param name="defaultValue">
        /// 默认的短整型值，当 <paramref name="source"/> 不能转换为短整型时返回。
        /// </param>
        /// <returns>方法将返回转换成功的值或 <paramref name="defaultValue"/> 。</returns>
        public static short ToShort(this string source, short defaultValue)
        {
            if (String.IsNullOrEmpty(source))
                return defaultValue;

            // Only -32768 to 32767 parse, so "40000" yields defaultValue.
            if (!Int16.TryParse(source, out var value))
                value = defaultValue;

            return value;
        }

        /// <summary>
        /// 将 <paramref name="source"/> 安全转换为小数。
        /// </summary>
        /// <param name="source">要转换的字符串。</param>
        /// <returns>方法将返回转换成功的值或0。</returns>
        public static decimal ToDecimal(this string source)
        {
            return source.ToDecimal(0);
        }

        /// <summary>
        /// 将 <paramref name="source"/> 安全转换为小数。
        /// </summary>
        /// <param name="source">要转换的字符串。</param>
        /// <param name="defaultValue">
        /// 默认的小数值，当 <paramref name="source"/> 不能转换为小数时返回。
        /// </param>
        /// <returns>方法将返回转换成功的值或 <paramref name="defaultValue"/> 。</returns>
        public static decimal ToDecimal(this string source, decimal defaultValue)
        {
            if (String.IsNullOrEmpty(source))
                return defaultValue;

            // The parse uses the current culture, so whether "1.5" or "1,5" is read as one and a
            // half depends on it.
            if (!Decimal.TryParse(source, out var value))
                value = defaultValue;

            return value;
        }

        /// <summary>
        /// 将 <paramref name="source"/> 安全转换为日期和时间。
        /// </summary>
        /// <param name="source">要转换的字符串。</param>
        /// <returns>方法将返回转换成功的值或已定义的最早时间。</returns>
        public static DateTime ToDateTime(this string source)
        {
            return source.ToDateTime(DateTime.MinValue);
        }

        /// <summary>
        /// 将 <paramref name="source"/> 安全转换为日期和时间。
        /// </summary>
        /// <param name="source">要转换的字符串。</param>
        /// <param name="defaultValue">
        /// 默认的日期和时间，当 <paramref name="source"/> 不能转换为日期和时间时返回。
        /// </param>
        /// <returns>方法将返回转换成功的值或 <paramref name="defaultValue"/> 。</returns>
        public static DateTime ToDateTime(this string source, DateTime defaultValue)
        {
            if (String.IsNullOrEmpty(source))
                return defaultValue;

            // The accepted date formats follow the current culture.
            if (!DateTime.TryParse(source, out var value))
                value = defaultValue;

            return value;
        }

        /// <summary>
        /// 将 <paramref name="source"/> 安全转换为布尔值。
        /// </summary>
        /// <param name="source">要转换的字符串。</param>
        /// <returns>方法将返回转换成功的值或 <b>false</b> 。</returns>
        public static bool ToBoolean(this string source)
        {
            return source.ToBoolean(false);
        }

        /// <summary>
        /// 将 <paramref name="source"/> 安全转换为布尔值。
        /// </summary>
        /// <param name="source">要转换的字符串。</param>
        /// <param name="defaultValue">
        /// 默认的布尔值，当 <paramref name="source"/> 不能转换为布尔值时返回。
        /// </param>
        /// <returns>方法将返回转换成功的值或 <paramref name="defaultValue"/> 。</returns>
        public static bool ToBoolean(this string source, bool defaultValue)
        {
            if (String.IsNullOrEmpty(source))
                return defaultValue;

            // Boolean.TryParse accepts only "true" and "false", in any case and with surrounding
            // whitespace, so "1" or "yes" yield defaultValue.
            if (!Boolean.TryParse(source, out var value))
                value = defaultValue;

            return value;
        }

        /// <summary>
        /// 将 <paramref name="value"/> 安全转换为指定的枚举类型值。
        /// </summary>
        /// <typeparam name="T">枚举的类型。</typeparam>
        /// <param name="value">要转换的字符串。</param>
        /// <param name="ignoreCase">是否忽略大小写比较。</param>
        /// <param name="enumValue">
        /// 转换为枚举类型的值。
        /// </param>
        /// <returns>方法返回一个指示是否转换成功。</returns>
        public static bool TryParseEnum<T>(this string value, bool ignoreCase, out T enumValue)
            where T : struct
        {
            // Numeric strings such as "5" also succeed, even when no member has that value. A T
            // that is a struct but not an enum makes Enum.TryParse throw rather than return false.
            return Enum.TryParse(value, ignoreCase, out enumValue);
        }

        /// <summary>
        /// 截除首尾空白字符。
        /// </summary>
        /// <param name="source">要截除的字符串。</param>
        /// <returns>截除完的字符串，或当截除后为空白字符串时返回 <b>null</b> 。</returns>
        public static string TrimToNull(this string source)
        {
            // Null and whitespace-only input both give null rather than an empty string, so
            // callers test one value for absence. For example, "  a " gives "a".
            return String.IsNullOrWhiteSpace(source) ? null : source.Trim();
        }

        /// <summary>
        /// 截除字符串的最后一个字符。
        /// </summary>
        /// <param name="value">
        /// 带有源字符串的字符串对象。
        /// </param>
        /// <returns>
        /// 返回一个新的字符串，它是截除源字符串的最后一个字符后获得的。
        /// </returns>
        public static string TrimEndChar(this string value)
        {
            // An empty string has no last character and is returned unchanged; "ab" gives "a".
            if (value.Length > 0)
            {
                return value.Substring(0, value.Length - 1);
            }

            return value;
        }

        /// <summary>
        /// Writes segment to destBuilder, with each regex match replaced by a value from vals. In
        /// the regex built by Replace, each alternative is one capturing group, so group j pairs
        /// with vals[j - 1].
        /// </summary>
        private static void AppendByMatched(StringBuilder destBuilder, string segment, Regex regex, object[] vals)
        {
            // Matches come back left to right and do not overlap, so the copy below can advance
            // monotonically.
            var matches = regex.Matches(segment);
            if (matches.Count > 0)
            {
                // start is the end of the part of segment already written.
                var start = 0;
                for (var i = 0; i < matches.Count; i++)
                {
                    var match = matches[i];
                    // Text between the previous match and this one is copied verbatim.
                    if (match.Index > start)
                    {
                        destBuilder.Append(segment.Substring(start, match.Index - start));
                    }
                    var groups = match.Groups;
                    // Group 0 is the whole match, so the key groups start at 1. Only the
                    // alternative that matched has a successful group.
                    for (int j = 1; j < groups.Count; j++)
                    {
                        Group @group = groups[j];
                        if (@group.Success)
                        {
                            destBuilder.Append(vals[j - 1]);
                        }
                    }
                    // Moving past the match drops the matched key text from the output.
                    start = match.Index + match.Length;
                }
                // Copies whatever follows the last match.
                if (start < segment.Length)
                {
                    destBuilder.Append(segment.Substring(start));
                }
            }
            else
            {
                // With no match, the segment is written as it stands.
                destBuilder.Append(segment);
            }
        }

        /// <summary>
        /// 匹配字符串中的特定标识，并将其替换为特定的值。
        /// </summary>
        /// <param name="source">要处理的数据源。</param>
        /// <param name="replacement">包含要查找和替换的值的字典。</param>
        /// <returns>替换完成的字符串。</returns>
        public static string Replace(this string source, IDictionary<string, object> replacement)
        {
            // An empty dictionary returns source unchanged without building a regex.
            if (replacement.Count > 0)
            {
                // Values are stored in dictionary enumeration order, which is also the order of
                // the capturing groups built below.
                var replacements = new object[replacement.Count];
                var sb = new StringBuilder("(?:");
                int i = 0;
                foreach (var item in replacement)
                {
                    if (i > 0)
                    {
                        sb.Append('|');
                    }
                    // Only '$' is escaped, so any other character in a key keeps its regex
                    // meaning. With keys "$a" and "$b", the pattern is "(?:(\$a\b)|(\$b\b))". The
                    // trailing \b stops "$a" from matching inside "$ab".
                    var split = item.Key.Replace("$", "\\$");
                    sb.Append('(').Append(split).Append("\\b)");
                    replacements[i++] = item.Value;
                }
                sb.Append(')');

                // With IgnoreCase, "$A" in the text also matches the key "$a". The regex is built
                // and compiled again on every call.
                var regex = new Regex(sb.ToString(), RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);

                // mode 0 is outside quotes, 1 is inside single quotes and 2 is inside double
                // quotes. last is the start of the run not yet written.
                int pos = 0, mode = 0, last = 0;
                var stringBuilder = new StringBuilder();
                while (pos < source.Length)
                {
                    var ch = source[pos];

                    int newMode = 0;

                    switch (mode)
                    {
                        case 0:
                            // An opening quote ends the current unquoted run.
                            if (ch == '\'')
                            {
                                newMode = 1;
                            }
                            else if (ch == '"')
                            {
                                newMode = 2;
                            }

                            if (newMode > 0)
                            {
                                // The unquoted text up to, but not including, the quote gets
                                // substitution. The quote then becomes the start of the quoted
                                // run.
                                var len = pos - last;

                                if (len > 0)
                                {
                                    AppendByMatched(stringBuilder, source.Substring(last, len), regex, replacements);
                                }

                                mode = newMode;
                                last = pos;
                            }
                            break;
                        case 1:
                            if (ch == '\'')
                            {
                                // last points at the opening quote, so len covers both quotes and
                                // is at least 2. With "$a" mapped to 1, "x=$a,'$a'" becomes
                                // "x=1,'$a'".
                                var len = pos - last + 1;

                                if (len > 0)
                                {
                                    stringBuilder.Append(source.Substring(last, len));
                                }

                                mode = 0;
                                // Resuming after the closing quote means a doubled quote such as
                                // '' closes and then at once reopens a quoted run, so the text is
                                // still copied as written.
                                last = pos + 1;
                            }
                            break;
                        case 2:
                            if (ch == '"')
                            {
                                var len = pos - last + 1;

                                if (len > 0)
                                {
                                    stringBuilder.Append(source.Substring(last, len));
                                }

                                mode = 0;
                                last = pos + 1;
                            }
                            break;
                    }

                    pos++;
                }

                // An unclosed quote leaves mode non-zero. Outside debug builds, last still points
                // at that opening quote, so the tail below receives substitution inside the quoted
                // text too.
                Debug.Assert(mode == 0);
                if (last < source.Length)
                {
                    AppendByMatched(stringBuilder, source.Substring(last), regex, replacements);
                }
                // The result replaces source, so both paths share the return below.
                source = stringBuilder.ToString();
            }

            return source;
        }
    }
}
