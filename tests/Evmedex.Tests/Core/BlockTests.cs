/*
 * Checks block reading in Evmedex.IO. BlockReader reads back exactly what StreamBinaryWriter
 * wrote. A read past the end throws BlockBufferException and leaves the position unchanged.
 * Length-prefixed fields decode to an empty value, null or a sub-block. Nullable fields start with
 * a marker byte.
 */
using Evmedex.IO;

namespace Evmedex.Tests.Core;

public class BlockTests
{
    [Fact]
    public void BlockReader_ParsesWhatStreamBinaryWriterWrote()
    {
        var stream = new MemoryStream();
        var writer = new StreamBinaryWriter(stream);
        writer.Write((short)-2);
        writer.Write("abc");
        writer.Write((long?)null);
        writer.Write((double?)1.25);
        writer.Write(new DateTime(2020, 1, 2, 6, 0, 0));
        writer.Write(7.5m);

        using var reader = new BlockReader(Block.From(stream.ToArray()));
        Assert.Equal((short)-2, reader.ReadInt16());
        Assert.Equal("abc", reader.ReadString());
        Assert.Null(reader.ReadNullableInt64());
        Assert.Equal(1.25, reader.ReadNullableDouble());
        Assert.Equal(new DateTime(2020, 1, 2, 6, 0, 0), reader.ReadDateTime());
        Assert.Equal(7.5m, reader.ReadDecimal());
        // Position equal to Length shows that the reads used every written byte and no more.
        Assert.Equal(reader.Length, reader.Position);
    }

    [Fact]
    public void ReadBeyondTheEnd_ThrowsAndLeavesThePosition()
    {
        var block = new Block(new byte[] { 1, 0, 0 }, 0, 3);
        block.Skip(1);

        // After skipping 1 of 3 bytes only 2 remain, so the 4-byte read fails. The position stays
        // at 1, and the two zero bytes still read as Int16 0.
        Assert.Throws<BlockBufferException>(() => block.ReadInt32());
        Assert.Equal(1, block.Position);
        Assert.Equal((short)0, block.ReadInt16());
    }

    [Fact]
    public void LengthPrefixedReads_GiveEmptyOrNullAndSubBlocksReadTheirOwnBytes()
    {
        // Going by the asserts, each field starts with a two-byte little-endian length. A length
        // of 0 gives an empty string and FF FF gives null bytes. A length of 3 makes a sub-block
        // of the next three bytes, and the last length and its two bytes form the string.
        byte[] data = [0, 0, 0xFF, 0xFF, 3, 0, 7, 8, 9, 2, 0, 0x68, 0x69];
        var block = Block.From(data);

        Assert.Equal("", block.ReadString());
        Assert.Null(block.ReadBytes());
        var inner = block.ReadBuffer();
        Assert.Equal("hi", block.ReadString());

        Assert.Equal(new byte[] { 7, 8, 9 }, inner.ReadBytes(3));
        // The sub-block holds only its own three bytes, so reading past them throws even though
        // the outer block had more.
        Assert.Throws<BlockBufferException>(() => inner.ReadInt8());
        // The outer block has been read to its end, yet offset 6 still gives 7 and 8. So the
        // offset counts from the start of the block's bytes, not from its position.
        Assert.Equal(new byte[] { 7, 8 }, block.ReadBuffer(6, 2).ReadBytes(2));
    }

    [Fact]
    public void NullableReads_TakeAMarkerByteFirst()
    {
        // Marker 0 gives null. Marker 1 is followed by four little-endian bytes for 42. Marker 5
        // still counts as present, so any nonzero marker seems to be taken as a value.
        var block = Block.From([0, 1, 42, 0, 0, 0, 5, 1]);

        Assert.Null(block.ReadNullableInt32());
        Assert.Equal(42, block.ReadNullableInt32());
        Assert.Equal(true, block.ReadNullableBool());
    }
}
