namespace Evmedex.Utils;
/// <summary>
/// 符号组合
/// </summary>
[Flags]
public enum SymbolMembers
{
    /// <summary>
    /// 英文大写符号 A-Z
    /// </summary>
    [Chars('A', 'Z')]
    LetterUpper = 1,

    /// <summary>
    /// 英文小写符号 a-z
    /// </summary>
    [Chars('a', 'z')]
    LetterLower = 2,

    /// <summary>
    /// 英文大小写所有字母 A-Z,a-z
    /// </summary>
    Letter = LetterUpper | LetterLower,

    /// <summary>
    /// 数字符号 0-9
    /// </summary>
    [Chars('0', '9')]
    Digital = 4,

    /// <summary>
    /// 十六进制大写符号 0-9，A-F
    /// </summary>
    [Chars('0', '9')]
    [Chars('A', 'F')]
    HexicUpper = Digital | 8,

    /// <summary>
    /// 十六进制小写符号 0-9，a-f
    /// </summary>
    [Chars('0', '9')]
    [Chars('a', 'f')]
    HexicLower = Digital | 16,

    /// <summary>
    /// 十六进制大小写符号 0-9，A-F，a-f
    /// </summary>
    Hexic = HexicUpper | HexicLower,

    /// <summary>
    /// 标点1符号 !"#$&amp;'()*+,-./
    /// </summary>
    [Chars("!\"#$&'()*+,-./")]
    Punctuation1 = 32,

    /// <summary>
    /// 标点2符号 (:;&lt;=&gt;?@)
    /// </summary>
    [Chars("(:;<=>?@)")]
    Punctuation2 = 64,

    /// <summary>
    /// 标点符号 [\]^_`{|}~
    /// </summary>
    [Chars(@"[\]^_`{|}~")]
    Punctuation3 = 128,

    /// <summary>
    /// 标点符号
    /// </summary>
    Punctuation = Punctuation1 | Punctuation2 | Punctuation3,

    /// <summary>
    /// 密码样式 0-9,a-z,A-Z,!@#$%&amp;&lt;&gt;()[]{}\?+-_*/=
    /// </summary>
    [Chars('0', '9')]
    [Chars('a', 'z')]
    [Chars('A', 'Z')]
    [Chars(@"!@#$%&<>()[]{}\?+-_*/=")]
    PasswordStyle = 1 << 8,

    /// <summary>
    /// 所有符号
    /// </summary>
    All = Letter | Hexic | Punctuation | PasswordStyle
}
