/*
 * Writes values through the library's binary writer and generic stream extensions and reads them
 * back in the same order, checking each value comes back equal and nothing is left unread. Record
 * and Packet give the object serializer plain and nullable scalars, arrays, enums of two
 * underlying types and a self-nested reference. Sample and AssertSame build and compare the same
 * Record on both sides. Writing and reading share one MemoryStream, so each test rewinds it to
 * position 0 before reading.
 */
using Evmedex.IO;
using Evmedex.Utils;

namespace Evmedex.Tests.Core;

public class BinarySerializationTests
{
    public enum Shade { Light = 1, Dark = 7 }

    public sealed class Record
    {
        public int Id;
        public string? Name;
        /// <summary>
        /// The sample leaves Score null and takes Weight from the test, so both the null and the
        /// present branch of a nullable field get read back.
        /// </summary>
        public int? Score;
        public double? Weight;
        public Shade Shade;
        public long[] Values = [];
        public byte[] Raw = [];
        public DateTime When;
    }

    /// <summary>
    /// Backed by byte, with High at 200, so a non-int enum has to survive the object round trip.
    /// </summary>
    public enum Level : byte { Low = 1, High = 200 }

    public sealed class Packet
    {
        public Level Level;
        public byte[]? Raw;
        public long[]? Values;
        /// <summary>
        /// The sample nests one Packet whose own Next stays null, which ends the chain.
        /// </summary>
        public Packet? Next;
    }

    /// <summary>
    /// The name holds non-ASCII letters, so the text needs more than one byte for some characters.
    /// </summary>
    private static Record Sample(double? weight) => new()
    {
        Id = 5, Name = "ünïcode", Score = null, Weight = weight, Shade = Shade.Dark,
        Values = [3, -4], Raw = [9, 8], When = new DateTime(2024, 2, 29, 13, 45, 10),
    };

    private static void AssertSame(Record expected, Record actual)
    {
        // Scalars are compared as one tuple, and the arrays are checked on their own below,
        // because tuple equality would compare array references rather than contents.
        Assert.Equal((expected.Id, expected.Name, expected.Score, expected.Weight, expected.Shade, expected.When),
            (actual.Id, actual.Name, actual.Score, actual.Weight, actual.Shade, actual.When));
        Assert.Equal(expected.Values, actual.Values);
        Assert.Equal(expected.Raw, actual.Raw);
    }

    [Fact]
    public void Writer_And_Reader_RoundTripValuesInOrder()
    {
        var stream = new MemoryStream();
        var writer = new StreamBinaryWriter(stream);
        writer.Write(42);
        writer.Write("text");
        // ReadString below reads this slot and returns null for it.
        writer.WriteNull();
        writer.Write((int?)null);
        writer.Write((decimal?)-12.345m);
        writer.Write(TimeSpan.FromSeconds(90));
        writer.Write(new byte[] { 1, 2, 3 });
        writer.Write(true);
        writer.Write(ulong.MaxValue);

        stream.Position = 0;
        using var reader = new StreamBinaryReader(stream);
        Assert.Equal(42, reader.ReadInt32());
        Assert.Equal("text", reader.ReadString());
        Assert.Null(reader.ReadString());
        Assert.Null(reader.ReadNullableInt32());
        Assert.Equal(-12.345m, reader.ReadNullableDecimal());
        Assert.Equal(TimeSpan.FromSeconds(90), reader.ReadTimeSpan());
        Assert.Equal(new byte[] { 1, 2, 3 }, reader.ReadBytes());
        Assert.True(reader.ReadBool());
        Assert.Equal(ulong.MaxValue, reader.ReadUInt64());
        // Position equal to Length shows that each read used exactly what its write produced.
        Assert.Equal(reader.Length, reader.Position);
    }

    [Fact]
    public async Task AsyncWriter_And_Reader_RoundTripNullablesAndText()
    {
        var stream = new MemoryStream();
        var writer = new StreamBinaryWriter(stream);
        await writer.WriteAsync((short?)-3);
        await writer.WriteAsync((DateTime?)null);
        await writer.WriteAsync("");
        await writer.WriteAsync((TimeSpan?)TimeSpan.FromMinutes(2));
        await writer.WriteAsync(new byte[] { 4, 5 });

        stream.Position = 0;
        var reader = new StreamBinaryReader(stream);
        Assert.Equal((short)-3, await reader.ReadNullableInt16Async());
        Assert.Null(await reader.ReadNullableDateTimeAsync());
        Assert.Equal("", await reader.ReadStringAsync());
        Assert.Equal(TimeSpan.FromMinutes(2), await reader.ReadNullableTimeSpanAsync());
        Assert.Equal(new byte[] { 4, 5 }, await reader.ReadBytesAsync());
    }

    [Theory]
    [InlineData(null)]
    [InlineData(61.5)]
    public void WriteT_ReadT_RoundTripObjectsField_By_Field(double? weight)
    {
        var stream = new MemoryStream();
        // The array holds both a null and an empty string, and they must come back as different
        // values.
        stream.Write(Sample(weight));
        stream.Write(new[] { "a", null, "" });

        stream.Position = 0;
        AssertSame(Sample(weight), stream.Read<Record>());
        Assert.Equal(new[] { "a", null, "" }, stream.Read<string?[]>());
        Assert.Equal(stream.Length, stream.Position);
    }

    [Fact]
    public async Task WriteAsyncT_ReadAsyncT_RoundTripObjects()
    {
        var stream = new MemoryStream();
        await stream.WriteAsync(Sample(2.5));

        stream.Position = 0;
        AssertSame(Sample(2.5), await stream.ReadAsync<Record>());
        Assert.Equal(stream.Length, stream.Position);
    }

    [Fact]
    public void WriteT_ReadT_RoundTripByteEnumsAndNullBytes()
    {
        var stream = new MemoryStream();
        // The top-level Raw is null, and the nested Packet leaves Values and Next unset, so null
        // arrays and a null object are both written.
        stream.Write(new Packet { Level = Level.High, Raw = null, Next = new Packet { Level = Level.Low } });

        stream.Position = 0;
        var back = stream.Read<Packet>();
        Assert.Equal(Level.High, back.Level);
        Assert.Null(back.Raw);
        Assert.Equal(Level.Low, back.Next!.Level);
        Assert.Null(back.Next.Values);
        Assert.Null(back.Next.Next);
        Assert.Equal(stream.Length, stream.Position);
    }

    [Fact]
    public void FixedLengthText_IsPaddedAndCutAtTheFirstZero()
    {
        var stream = new MemoryStream();
        // Fixed-length text has no length prefix: the short string is padded with zero bytes to 4,
        // and the long one is cut to 3, giving 7 bytes in all.
        stream.Write("ab", 4);
        stream.Write("abcdef", 3);

        stream.Position = 0;
        Assert.Equal(new byte[] { 0x61, 0x62, 0, 0, 0x61, 0x62, 0x63 }, stream.ToArray());
        // Reading 4 bytes ends the text at the first zero, so the padding is dropped.
        Assert.Equal("ab", stream.ReadString(4));
        Assert.Equal("abc", stream.ReadString(3));
    }
}
