/*
 * Splits names into word spans for the naming policies: TokenPart records where a word starts in
 * the character array and how long it is, and each policy joins those spans in its own style
 * through Rename. The three shared policy instances hold no fields.
 */
using System.Collections.Generic;

namespace Evmedex.Data;

public readonly struct TokenPart(int index, int length)
{
    public int Index { get; } = index;
    public int Length { get; } = length;
}

public abstract class NamingPolicy
{
    public static readonly NamingPolicy PascalCase = new PascalCaseNamingPolicy();
    public static readonly NamingPolicy CamelCase = new CamelCaseNamingPolicy();
    public static readonly NamingPolicy SnakeCase = new SnakeCaseNamingPolicy();

    /// <summary>
    /// 重命名，输出符合该命名规范的名称
    /// </summary>
    /// <param name="original">原始名称</param>
    /// <returns>按命名规范重命名后的名称</returns>
    public abstract string Rename(string original);

    /// <summary>
    /// 分隔字符串
    /// </summary>
    /// <param name="original">原始字符串</param>
    /// <returns>各分段的位置与长度</returns>
    protected IEnumerable<TokenPart> Separate(char[] original)
    {
        // Runs lazily as an iterator, so each enumeration rescans the array; an underscore ends a
        // word and belongs to no span, and each upper-case letter starts a new word, so "IOStream"
        // splits into "I", "O" and "Stream".
        int itemStart = 0;
        int itemLength = 0;
        int pos = 0;
        while (pos < original.Length)
        {
            char c = original[pos++];

            switch (c)
            {
                // 如果是下划线，则以当前位置为当前项结果
                case '_':
                    // Leading or repeated underscores produce no empty word.
                    if (itemLength > 0)
                    {
                        yield return new TokenPart(itemStart, itemLength);
                        itemLength = 0;
                        itemStart = pos;
                    }
                    break;
                // 如果当前项开始于大写字母，则将该大写字母设定为下一项开始
                case char when char.IsUpper(c):
                    if (itemLength > 0)
                    {
                        yield return new TokenPart(itemStart, itemLength);
                    }
                    itemLength = 1;
                    itemStart = pos - itemLength;
                    break;
                // 如果当前项没有开始，则开始当前项
                case var _ when itemLength == 0:
                    itemLength = 1;
                    itemStart = pos - itemLength;
                    break;
                case var _:
                    itemLength++;
                    break;
            }
        }

        // Emits the word still open at the end of the array.
        if (itemLength > 0)
        {
            yield return new TokenPart(itemStart, itemLength);
        }
    }
}
