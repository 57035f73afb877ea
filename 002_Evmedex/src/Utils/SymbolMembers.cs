/*
 * Flags enum of character groups; each Chars attribute gives a range or a literal set, and the
 * bits combine into sets.
 */
namespace Evmedex.Utils;

/// <summary>
/// 字符集和符号
/// </summary>
[Flags]
public enum SymbolMembers
{
    [Chars('A', 'Z')]
    LetterUpper = 1,

    [Chars('a', 'z')]
    LetterLower = 2,

    Letter = LetterUpper | LetterLower,

    [Chars('0', '9')]
    Digital = 4,

    /// <summary>
    /// HexicUpper is Digital | 8, which is 12, so it includes the Digital bit; HexicLower is 4 |
    /// 16, which is 20.
    /// </summary>
    [Chars('0', '9')]
    [Chars('A', 'F')]
    HexicUpper = Digital | 8,

    [Chars('0', '9')]
    [Chars('a', 'f')]
    HexicLower = Digital | 16,

    Hexic = HexicUpper | HexicLower,

    [Chars("!\"#$&'()*+,-./")]
    Punctuation1 = 32,

    [Chars("(:;<=>?@)")]
    Punctuation2 = 64,

    [Chars("[\\]^_`{|}~")]
    Punctuation3 = 128,

    Punctuation = Punctuation1 | Punctuation2 | Punctuation3,

    [Chars('0', '9')]
    [Chars('A', 'Z')]
    [Chars('a', 'z')]
    [Chars("!@#$%&<>()[]{}\\?+-_*/=")]
    PasswordStyle = 256,

    /// <summary>
    /// All is 3 | 28 | 224 | 256, which is 511, so every defined bit is set.
    /// </summary>
    All = Letter | Hexic | Punctuation | PasswordStyle,
}
