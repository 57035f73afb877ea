/*
 * Tests converting geographic coordinates between signed decimal degrees and degree-minute-second
 * text with a hemisphere letter. West and south are negative. Latitude and Longitude parse and
 * print single values, GeoInfo pairs them, GeoPart splits one value into text pieces, and data
 * reader extensions format a column. Text is accepted only when the whole of it is one coordinate.
 */
using System.Data;

namespace Evmedex.Tests.Core;

public class GeoTests
{
    [Fact]
    public void GeoInfo_ParsesPairAndRoundTripsItsText()
    {
        // Longitude comes first, then latitude, split by a full-width comma; ToString joins them
        // with a full-width semicolon.
        Assert.True(GeoInfo.TryParse("-73.5，33.25", out var info));
        Assert.Equal("73°30′0″W；33°15′0″N", info.ToString());

        Assert.True(GeoInfo.TryParse(info.ToString(), out var again));
        // Compared to 9 decimal places, so the trip through text keeps the value.
        Assert.Equal(-73.5, (double)again.Longitude, 9);
        Assert.Equal(33.25, (double)again.Latitude, 9);

        var part = GeoPart.From((Longitude?)again.Longitude);
        Assert.Equal(("W", "73", "30"), (part.Type, part.Degree, part.Minute));
    }

    /// <summary>
    /// For 39.9, 0.9 × 60 gives 54 minutes. For 0.0000833 degrees, × 3600 gives 0.29988 seconds,
    /// printed rounded as 0.3.
    /// </summary>
    [Theory]
    [InlineData(39.9, "39°54′0″N")]
    [InlineData(0.0000833, "0°0′0.3″N")]
    public void Latitude_TextCarriesRoundedSecondsAndReadsBack(double value, string expected)
    {
        Assert.Equal(expected, ((Latitude)value).ToString());
        Assert.True(Latitude.TryLatitude(expected, out var again));
        Assert.Equal(expected, again.ToString());
    }

    [Fact]
    public void Longitude_TextCarriesRoundedSecondsAndReadsBack()
    {
        Assert.Equal("73°18′0″W", ((Longitude)(-73.3)).ToString());
        Assert.True(Longitude.TryLongitude("73°18′0″W", out var again));
        Assert.Equal("73°18′0″W", again.ToString());
    }

    /// <summary>
    /// 36 seconds is 0.01 degree, so 73°30′36″ W is -73.51. The other cases use ASCII quote marks,
    /// another degree sign, a lowercase letter, and plain decimal degrees.
    /// </summary>
    [Theory]
    [InlineData("73°30′36″W", -73.51)]
    [InlineData("W73°30′36″", -73.51)]
    [InlineData("120º0'0\"e", 120.0)]
    [InlineData("12.5", 12.5)]
    public void Longitude_AcceptsSuffixPrefixAndDecimalForms(string text, double expected)
    {
        Assert.True(Longitude.TryLongitude(text, out var value));
        Assert.Equal(expected, (double)value, 9);
    }

    /// <summary>
    /// With no hemisphere letter the value stays positive.
    /// </summary>
    [Theory]
    [InlineData("S33°15′0″", -33.25)]
    [InlineData("33°15′0″s", -33.25)]
    [InlineData("33°15′0″", 33.25)]
    public void Latitude_SouthIsNegative(string text, double expected)
    {
        Assert.True(Latitude.TryLatitude(text, out var value));
        Assert.Equal(expected, (double)value, 9);
    }

    /// <summary>
    /// Empty text, words, a degree count of 123, and text trailing after a valid coordinate are all
    /// rejected.
    /// </summary>
    [Theory]
    [InlineData("")]
    [InlineData("north")]
    [InlineData("123°0′0″")]
    [InlineData("33°15′0″N trailing")]
    public void Latitude_RejectsTextThatIsNotWhollyACoordinate(string text)
    {
        Assert.False(Latitude.TryLatitude(text, out _));
    }

    [Theory]
    [InlineData("1234°0′0″")]
    [InlineData("73°30′36″E x")]
    public void Longitude_RejectsTextThatIsNotWhollyACoordinate(string text)
    {
        Assert.False(Longitude.TryLongitude(text, out _));
    }

    /// <summary>
    /// One part, three parts, or a part that does not parse all fail and leave the out value null.
    /// </summary>
    [Theory]
    [InlineData("12.5")]
    [InlineData("1;2;3")]
    [InlineData("x,1")]
    public void GeoInfo_NeedsExactlyTwoParsableParts(string text)
    {
        Assert.False(GeoInfo.TryParse(text, out var info));
        Assert.Null(info);
    }

    [Fact]
    public void GetNullableCoordinates_FormatReaderValuesWithOrWithoutTheLetter()
    {
        var table = new DataTable();
        table.Columns.Add("v", typeof(double));
        table.Rows.Add(-73.5);
        table.Rows.Add(DBNull.Value);
        using var reader = table.CreateDataReader();

        reader.Read();
        Assert.Equal("73°30′0″W", reader.GetNullableLongitude(0));
        // Passing false drops the letter, and with it the only sign of a negative value.
        Assert.Equal("73°30′0″", reader.GetNullableLongitude(0, false));
        Assert.Equal("73°30′0″", reader.GetNullableLatitude(0, false));
        reader.Read();
        // A DBNull cell gives null rather than text.
        Assert.Null(reader.GetNullableLatitude(0));
    }

    [Fact]
    public void GeoPart_KeepsRawTextAndLeavesPartsNullWhenUnparsable()
    {
        var bad = GeoPart.FromLatitude("nowhere");
        // Unparsable input is kept as it is in Result, while the pieces stay null.
        Assert.Equal("nowhere", bad.Result);
        Assert.Null(bad.Type);

        var south = GeoPart.FromLatitude("-10.5");
        // -10.5 gives S with 10 degrees and 30 minutes, each piece as a string.
        Assert.Equal(("S", "10", "30", "0"), (south.Type, south.Degree, south.Minute, south.Second));
        Assert.Equal("30", GeoPart.FromLatitude("10°30′30″N").Second);
        // A null coordinate gives an empty Result, not null.
        Assert.Equal(string.Empty, GeoPart.From((Latitude?)null).Result);
    }
}
