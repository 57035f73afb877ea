using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;

namespace Evmedex.Utils
{
    /// <summary>
    /// <see cref="StringBuilder"/> 扩展方法。
    /// </summary>
    public static class StringBuilderExtension
    {
        /// <summary>
        /// 在两者之间带指定间隔符构造一个新的字符串。
        /// </summary>
        /// <typeparam name="T">涉及的集合项类型。</typeparam>
        /// <param name="source"><typeparamref name="T"/> 迭代器。</param>
        /// <param name="toString">将<typeparamref name="T"/>转换为字符串的方法。</param>
        /// <param name="intermediate">间隔符。</param>
        /// <returns>构造完成的字符串。</returns>
        public static StringBuilder ToStringBuilder<T>(this IEnumerable<T> source, Func<T, string> toString, char intermediate)
        {
            StringBuilder builder = new StringBuilder();

            foreach (var item in source)
            {
                // The separator depends on the builder's length, not on position, so leading items
                // that render as empty strings get no separator. For example, "", "a", "b" with
                // ',' gives "a,b". A null source throws.
                if (builder.Length > 0)
                {
                    builder.Append(intermediate);
                }
                builder.Append(toString(item));
            }

            return builder;
        }

        /// <summary>
        /// 在两者之间带指定的方法构造一个新的字符串。
        /// </summary>
        /// <typeparam name="T">涉及的集合项类型。</typeparam>
        /// <param name="enumerable"><see cref="IEnumerable"/> 实例。</param>
        /// <param name="every">构建每一个的方法。</param>
        /// <param name="intermediate">间隔符方法。</param>
        /// <returns>构造完成的字符串。</returns>
        /// <remarks>首个构造的字符串前不会构造间隔符。</remarks>
        public static StringBuilder ToStringBuilder<T>(this IEnumerable<T> enumerable, Action<StringBuilder, T> every, Action<StringBuilder> intermediate)
        {
            var builder = new StringBuilder();

            // A flag rather than builder.Length decides the separator, so empty renderings still
            // get one: three items always give two intermediate calls. A null enumerable yields an
            // empty builder.
            var mark = false;

            if (enumerable != null)
            {
                foreach (var item in enumerable)
                {
                    if (mark)
                    {
                        intermediate(builder);
                    }
                    else
                    {
                        mark = true;
                    }
                    every(builder, item);
                }
            }

            return builder;
        }

        /// <summary>
        /// 添加集合中的每一个元素，并以间隔符分隔。
        /// </summary>
        /// <param name="builder"><see cref="StringBuilder"/> 实例。</param>
        /// <param name="enumerable"><see cref="IEnumerable"/> 实例。</param>
        /// <param name="intermediate">间隔符。</param>
        /// <returns><see cref="StringBuilder"/> 自身。</returns>
        /// <remarks>首个元素前不会构造间隔符。</remarks>
        public static StringBuilder Append(this StringBuilder builder, IEnumerable enumerable, char intermediate)
        {
            // Unlike the generic overloads, a null enumerable throws here. Items go through
            // StringBuilder.Append(object), so each uses its ToString and null items add nothing.
            var mark = false;

            foreach (var item in enumerable)
            {
                if (mark)
                {
                    builder.Append(intermediate);
                }
                else
                {
                    mark = true;
                }
                builder.Append(item);
            }

            return builder;
        }

        /// <summary>
        /// 带指定的方法构造一个新的字符串。
        /// </summary>
        /// <typeparam name="T">涉及的集合项类型。</typeparam>
        /// <param name="builder"><see cref="StringBuilder"/> 实例。</param>
        /// <param name="enumerable"><see cref="IEnumerable"/> 实例。</param>
        /// <param name="every">构建每一个的方法。</param>
        /// <param name="intermediate">间隔符方法。</param>
        /// <returns><see cref="StringBuilder"/> 自身。</returns>
        /// <remarks>首个构造的字符串前不会构造间隔符。</remarks>
        public static StringBuilder Append<T>(this StringBuilder builder, IEnumerable<T> enumerable, Action<StringBuilder, T> every, Action<StringBuilder> intermediate)
        {
            // This appends to the caller's builder, so existing content is kept, and no separator
            // precedes the first new item even when the builder is not empty.
            var mark = false;

            if (enumerable != null)
            {
                foreach (var item in enumerable)
                {
                    if (mark)
                    {
                        intermediate(builder);
                    }
                    else
                    {
                        mark = true;
                    }
                    every(builder, item);
                }
            }

            return builder;
        }

        /// <summary>
        /// 添加集合中的每一个元素。
        /// </summary>
        /// <typeparam name="T">涉及的集合项类型。</typeparam>
        /// <param name="builder"><see cref="StringBuilder"/> 实例。</param>
        /// <param name="enumerable"><see cref="IEnumerable"/> 实例。</param>
        /// <param name="every">构建每一个的方法。</param>
        /// <returns><see cref="StringBuilder"/> 自身。</returns>
        public static StringBuilder Append<T>(this StringBuilder builder, IEnumerable<T> enumerable, Action<StringBuilder, T> every)
        {
            // There is no null check, so a null enumerable throws.
            foreach (var item in enumerable)
            {
                every(builder, item);
            }

            return builder;
        }

        /// <summary>
        /// 符合条件时执行指定的方法。
        /// </summary>
        /// <param name="builder"><see cref="StringBuilder"/> 实例。</param>
        /// <param name="expression">要判断的条件。</param>
        /// <param name="action">要执行的方法。</param>
        /// <returns><see cref="StringBuilder"/> 自身。</returns>
        public static StringBuilder AppendIf(this StringBuilder builder, bool expression, Action<StringBuilder> action)
        {
            // The builder is returned whether or not action ran, so calls can chain.
            if (expression)
            {
                action(builder);
            }

            return builder;
        }

        /// <summary>
        /// 当 <paramref name="builder"/> 不为空时构造一个换行。
        /// </summary>
        /// <param name="builder">要构造的 <see cref="StringBuilder"/> 实例。</param>
        /// <returns>构造完成的实例。</returns>
        public static StringBuilder NewLine(this StringBuilder builder)
        {
            // Skipping the break on an empty builder keeps output from starting with a blank line.
            if (builder.Length > 0)
            {
                builder.AppendLine();
            }

            return builder;
        }

        /// <summary>
        /// 条件为真时执行 <paramref name="action1"/> 方法，否则执行 <paramref name="action2"/> 方法。
        /// </summary>
        /// <param name="builder"><see cref="StringBuilder"/> 实例。</param>
        /// <param name="expression">要判断的条件。</param>
        /// <param name="action1">条件为真式要执行的方法。</param>
        /// <param name="action2">条件为假式要执行的方法。</param>
        /// <returns><see cref="StringBuilder"/> 自身。</returns>
        public static StringBuilder Append(this StringBuilder builder, bool expression, Action<StringBuilder> action1, Action<StringBuilder> action2)
        {
            // Exactly one of the two actions runs.
            if (expression)
            {
                action1(builder);
            }
            else
            {
                action2(builder);
            }

            return builder;
        }

        /// <summary>
        /// 附加指定的内容到引号中。
        /// </summary>
        /// <param name="builder"><see cref="StringBuilder"/> 实例。</param>
        /// <param name="comma">要使用的引号。</param>
        /// <param name="content">要附加的内容。</param>
        /// <returns><see cref="StringBuilder"/> 自身。</returns>
        public static StringBuilder AppendQuotes(this StringBuilder builder, char comma, string content)
        {
            // content is appended unchanged, so a quote character inside it is not escaped. Null
            // content gives two adjacent quotes.
            return builder.Append(comma).Append(content).Append(comma);
        }

        /// <summary>
        /// 附加指定的内容到引号中。
        /// </summary>
        /// <param name="builder"><see cref="StringBuilder"/> 实例。</param>
        /// <param name="comma">要使用的引号，可以是单引号也可以是双引号，或者多个引号。</param>
        /// <param name="content">要附加的内容。</param>
        /// <returns><see cref="StringBuilder"/> 自身。</returns>
        public static StringBuilder AppendQuotes(this StringBuilder builder, string comma, string content)
        {
            return builder.Append(comma).Append(content).Append(comma);
        }

        /// <summary>
        /// 附加指定的内容到双引号中。
        /// </summary>
        /// <param name="builder"><see cref="StringBuilder"/> 实例。</param>
        /// <param name="content">要附加的内容。</param>
        /// <returns><see cref="StringBuilder"/> 自身。</returns>
        public static StringBuilder AppendQuotes(this StringBuilder builder, string content)
        {
            return builder.AppendQuotes('"', content);
        }
    }
}
