/*
 * Checks the helper extensions. These parse text to numbers, booleans and dates with fallbacks,
 * format and round numbers, and convert bytes to hex and to a compact text form. Other helpers
 * read values and lists from a NameValueCollection, replace whole words outside quotes, and build
 * readable lists. The rest read XML while ignoring namespaces and walk a tree depth first.
 */
using System.Collections.Specialized;
using System.Xml.Linq;
using Evmedex.Utils;

namespace Evmedex.Tests.Core;

public class UtilsExtensionsTests
{
    [Fact]
    public void Helpers_ConvertTextNumbersBytesAndXml()
    {
        Assert.Equal(42, "42".ToInt32());
        Assert.Equal(1.5m, "1.5".ToDecimal());
        Assert.Equal("0A FF", new byte[] { 10, 255 }.ToHexString());
        // 12345 kept to three significant figures is 12300.
        Assert.Equal(12300, 12345.0.ToRoundE3());
        // Only the unquoted word is replaced, so 'name' inside single quotes stays.
        Assert.Equal("x = 'name'", "name = 'name'".Replace(new Dictionary<string, object> { ["name"] = "x" }));

        var root = XElement.Parse("<r xmlns='urn:t' a='1'><c/></r>");
        // c lies in the root's default namespace urn:t, yet the lookup by local name finds it.
        Assert.NotNull(root.ElementWithoutNamespace("c"));
        Assert.Equal(1, root.Attribute("a", int.Parse));
        // BuildAttributeOf joins the items with a space.
        Assert.Equal("a b", new[] { "a", "b" }.BuildAttributeOf("list")!.Value);
    }

    [Theory]
    [InlineData(null, 7, 7)]
    [InlineData("", 7, 7)]
    [InlineData("12x", 7, 7)]
    [InlineData("99999999999", 7, 7)]
    [InlineData("-3", 7, -3)]
    public void ToInt32_GivesTheDefaultForMissingOrUnparsableText(string? text, int fallback, int expected)
    {
        // Null, empty, non-numeric and overflowing text all give the fallback of 7, and only -3
        // parses.
        Assert.Equal(expected, text!.ToInt32(fallback));
    }

    [Fact]
    public void ToValueConversions_ParseEachType()
    {
        Assert.Equal(9_000_000_000L, "9000000000".ToLong());
        // 40000 is past the short range, so ToShort gives 0.
        Assert.Equal((short)0, "40000".ToShort());
        Assert.Equal(2.5m, "bad".ToDecimal(2.5m));
        Assert.True("True".ToBoolean());
        // Unparsable text gives the default passed in, here true.
        Assert.True("maybe".ToBoolean(true));
        Assert.Equal(new DateTime(2024, 5, 6), "2024-05-06".ToDateTime());
        // Empty text gives default(DateTime).
        Assert.Equal(default, "".ToDateTime());
    }

    [Theory]
    [InlineData(new byte[] { })]
    [InlineData(new byte[] { 0xFF, 0x00, 0x7E })]
    [InlineData(new byte[] { 1, 2, 3, 250, 251, 252 })]
    public void CompressedString_RoundTripsWholeByteTriples(byte[] bytes)
    {
        var text = bytes.ToCompressedString();

        // Each three bytes become four chars, so 0 bytes give 0 chars, 3 give 4 and 6 give 8.
        Assert.Equal(bytes.Length * 4 / 3, text.Length);
        Assert.True(text.TryParseCompressedString(out var back));
        Assert.Equal(bytes, back);
        // A space is outside the alphabet, so parsing fails.
        Assert.False("a b".TryParseCompressedString(out _));
    }

    [Fact]
    public void CompressedString_RoundTripsASingleByte()
    {
        // A single byte still round-trips although it is not a whole triple, which is why the
        // length rule above is only tested on multiples of three.
        Assert.True(new byte[] { 0xAB }.ToCompressedString().TryParseCompressedString(out var back));
        Assert.Equal(new byte[] { 0xAB }, back);
    }

    [Fact]
    public void ArrangeBytes_RepeatsOrCutsTheSource()
    {
        // A longer target repeats the source in a cycle, so 7 bytes from 1, 2, 3 give 1, 2, 3, 1,
        // 2, 3, 1, and a shorter target cuts the source.
        Assert.Equal(new byte[] { 1, 2, 3, 1, 2, 3, 1 }, new byte[] { 1, 2, 3 }.ArrangeBytes(7));
        Assert.Equal(new byte[] { 1, 2 }, new byte[] { 1, 2, 3 }.ArrangeBytes(2));
    }

    [Theory]
    [InlineData("on", true)]
    [InlineData("ON", true)]
    [InlineData(" ", false)]
    [InlineData("0", false)]
    [InlineData("1", true)]
    [InlineData("False", false)]
    public void GetBoolean_ReadsFormValues(string value, bool expected)
    {
        var values = new NameValueCollection { ["k"] = value };

        // on matches in any case, 1 is true, while 0, False and a blank value are false, and
        // TryGetBoolean succeeds for each of them.
        Assert.Equal(expected, values.GetBoolean("k"));
        Assert.True(values.TryGetBoolean("k", out var parsed));
        Assert.Equal(expected, parsed);
    }

    [Fact]
    public void NameValueCollection_ReadsListsNumbersAndMissingKeys()
    {
        var values = new NameValueCollection { ["ids"] = " 1,2;;3 ", ["n"] = "x" };

        // GetIntegers splits on commas and semicolons, trims and skips empty parts, so " 1,2;;3 "
        // gives 1, 2, 3.
        Assert.Equal(new[] { 1, 2, 3 }, values.GetIntegers("ids"));
        // With ';' as the only separator, "1,2" stays one item, and the empty part between the two
        // semicolons is dropped.
        Assert.Equal(new[] { "1,2", "3" }, values.GetArray("ids", s => s, ';'));
        Assert.Empty(values.GetIntegers("none"));
        Assert.False(values.TryGetInteger("n", out _));
        Assert.Null(values.GetNullableInteger("none"));
        // A missing key gives an empty list or null, while an unparsable value makes TryGetInteger
        // false and GetInteger throw FormatException.
        Assert.Throws<FormatException>(() => values.GetInteger("n"));
    }

    [Fact]
    public void Replace_SkipsQuotedTextAndMatchesWholeWordsIgnoringCase()
    {
        var map = new Dictionary<string, object> { ["a"] = 1, ["$b"] = 2 };

        // Keys match whole words in any case, so A becomes 1 and $b becomes 2, while the
        // double-quoted text and ab, which only contains a, are left as they are.
        Assert.Equal("1 + 2 \"a $b\" ab", "A + $b \"a $b\" ab".Replace(map));
    }

    [Fact]
    public void ToString_LimitsItemsAndBuildParagraphJoinsTheLastWithAnd()
    {
        var items = new[] { "a", "b", "c", "d", "e" };

        // With a limit of 3, the first three items are joined with the last after and, and the
        // total of 5 is added as "and 5 items"; a limit of 5 lists all five with commas.
        Assert.Equal("a, b and c and 5 items", items.ToString(s => s, 3));
        Assert.Equal("a, b, c, d, e", items.ToString(s => s, 5));
        Assert.Equal("a, b and c", items.Take(3).BuildParagraph());
        // BuildParagraph puts and before the last item, and a single item stands alone.
        Assert.Equal("a", items.Take(1).BuildParagraph());
    }

    [Theory]
    [InlineData(0.012345, 0.0123)]
    [InlineData(-1234.0, -1230.0)]
    [InlineData(1e-13, 0.0)]
    [InlineData(99.96, 100.0)]
    public void ToRoundE3_KeepsThreeSignificantFigures(double value, double expected)
    {
        // Three significant figures turn 0.012345 into 0.0123 and -1234 into -1230, 99.96 rounds
        // up to 100, and 1e-13 goes to 0.
        Assert.Equal(expected, value.ToRoundE3(), 12);
    }

    [Fact]
    public void ExpandTree_WalksDepthFirst()
    {
        var children = new Dictionary<int, int[]> { [1] = [2, 4], [2] = [3] };

        // Roots 1 and 5 are walked in order, each node followed by its subtree: 1, 2, then 3 under
        // 2, then 4, then 5. A null child list, as for 3, 4 and 5, ends that branch.
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, new[] { 1, 5 }.ExpandTree(n => children.GetValueOrDefault(n)!));
    }
}
