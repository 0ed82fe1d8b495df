/*
 * Checks that BitWriter packs values least significant bit first, that BitReader reads them back,
 * and how reading behaves at the end of the buffer.
 */
using Xunit;

public class BitTests
{
    [Fact]
    public void WriterPacksLowBitsFirstAndReaderReadsThemBack()
    {
        var writer = new BitWriter();
        writer.Write(5, 3);
        writer.Write(true);
        writer.Write(300, 9);
        // 5 in three bits gives 101 and true sets bit 3. 300 (100101100) fills bits 4 to 12. So
        // the low byte is 11001101, 0xCD, the next is 00010010, 0x12, and the output pads to four
        // bytes.
        Assert.Equal(new byte[] { 0xCD, 0x12, 0, 0 }, writer.GetBytes());

        var reader = new BitReader(writer.GetBytes());
        Assert.Equal(5, reader.ReadInt32(3));
        Assert.True(reader.ReadBool());
        Assert.Equal(300, reader.ReadInt32(9));
        Assert.Equal(300u, new BitReader(writer.GetBytes()) { Position = 4 }.ReadUInt32(9));

        var signed = new BitWriter();
        signed.Write(-5, 32);
        Assert.Equal(-5, new BitReader(signed.GetBytes()).ReadInt32(32));

        var fromInt = new BitReader(writer.result);
        Assert.Equal(1, fromInt.Read());
        Assert.True(fromInt.Seek(2));
        Assert.Equal(1, fromInt.Read());
    }

    [Fact]
    public void ReaderPastTheEnd()
    {
        var reader = new BitReader(new byte[] { 0xFF });
        Assert.False(reader.Seek(-1));
        Assert.Equal(0, reader.Position);
        Assert.False(reader.Seek(100));
        // A seek outside the one-byte buffer fails and leaves Position clamped to the last bit.
        Assert.Equal(7, reader.Position);
        Assert.True(reader.ReadBool());
        Assert.False(reader.ReadBool());
        Assert.Equal(-1, reader.Read());

        reader.Position = 4;
        Assert.Throws<System.Exception>(() => reader.ReadInt32(5));
    }
}
