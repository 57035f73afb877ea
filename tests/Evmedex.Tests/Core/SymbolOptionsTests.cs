/*
 * Checks the random symbol generator. Default options give eight letters or digits, member flags
 * limit the alphabet, and a length of zero falls back to a default for those members. A given char
 * set yields repeatable output for the same seed.
 */
using Evmedex.Utils;

namespace Evmedex.Tests.Core;

public class SymbolOptionsTests
{
    [Fact]
    public void Default_GeneratesEightLettersOrDigits()
    {
        Assert.Matches("^[A-Za-z0-9]{8}$", SymbolOptions.Default.Generate());
    }

    [Theory]
    [InlineData(SymbolMembers.Digital, 0, "^[0-9]{6}$")]
    [InlineData(SymbolMembers.Digital | SymbolMembers.LetterLower, 0, "^[0-9a-z]{8}$")]
    [InlineData(SymbolMembers.HexicUpper, 12, "^[0-9A-F]{12}$")]
    [InlineData(SymbolMembers.Punctuation2, 5, "^[(:;<=>?@)]{5}$")]
    public void From_Members_DrawsOnlyFromTheirCharsWithTheDefaultLength(SymbolMembers members, int length, string pattern)
    {
        // A length of 0 takes the default, 6 for digits alone and 8 for digits with lowercase,
        // while 12 is kept as given.
        var options = SymbolOptions.From(members, length);

        // Twenty draws per case lower the chance that a char outside the set goes unnoticed.
        Assert.All(Enumerable.Range(0, 20), _ => Assert.Matches(pattern, options.Generate()));
    }

    [Fact]
    public void From_Chars_RepeatsForTheSameSeedAndCoversTheSet()
    {
        var options = SymbolOptions.From("xy", 64);

        // Equal seeds give equal text, so Generate draws only from the Random passed in.
        Assert.Equal(options.Generate(new Random(3)), options.Generate(new Random(3)));
        // Sixty-four draws from x and y are expected to contain both chars.
        Assert.Equal("xy", string.Concat(options.Generate().Distinct().Order()));
    }
}
