/*
 * Reads single bits out of a byte array, taking bytes in order and, within each byte, the least
 * significant bit first. The public Position field is one bit cursor shared by Read, ReadBool, the
 * two multi-bit reads and Seek, so every call continues where the previous one stopped. Multi-bit
 * reads place the first bit read at bit 0 of the result, which is the same order in which
 * BitWriter packs its bits.
 */
using System;

public class BitReader
{
    public int Position = 0;
    private byte[] source = null;

    public BitReader(byte[] source)
    {
        this.source = source;
    }

    public BitReader(int source)
    {
        // The bytes come out in the machine's byte order; on a little-endian machine, bit n of the
        // int is then read as bit n of the stream.
        this.source = BitConverter.GetBytes(source);
    }

    public int Length
    {
        get
        {
            return this.source.Length * 8;
        }
    }

    public uint ReadUInt32(int bitCount)
    {
        uint result = 0;

        // If the data runs out midway, the bits already read stay consumed, and Position is left
        // past them when the exception is thrown.
        for (var i = 0; i < bitCount; i++)
        {
            var v = this.Read();

            if (v < 0)
            {
                throw new Exception(@"Cannot read needed count of the bits");
            }

            // The first bit read lands at bit 0, as in ReadInt32.
            result |= (uint)v << i;
        }

        return result;
    }

    public int ReadInt32(int bitCount)
    {
        int result = 0;

        for (var i = 0; i < bitCount; i++)
        {
            var v = this.Read();

            if (v < 0)
            {
                throw new Exception(@"Cannot read needed count of the bits");
            }
            // Each 1 bit adds its power of two: if the first three bits read are 1, 0, 1, the
            // result so far is 1 + 4 = 5.
            if (v == 1)
            {
                result += (1 << i);
            }
        }

        return result;
    }

    public bool ReadBool()
    {
        // At the end of the data Read returns -1, so this yields false instead of throwing.
        return this.Read() == 1;
    }

    /// <summary>
    /// Returns 0 or 1 and advances by one bit, or returns -1 without moving once Position reaches
    /// Length. Position 10 maps to byte 1, bit 2 (mask 4).
    /// </summary>
    public int Read()
    {
        if (this.Position >= this.Length)
        {
            return -1;
        }

        var byteIndex = this.Position / 8;
        var bitIndex = this.Position % 8;

        this.Position++;

        var curbyte = this.source[byteIndex];

        var result = 0;
        if ((curbyte & (1 << bitIndex)) > 0)
        {
            result = 1;
        }

        return result;
    }

    /// <summary>
    /// Moves by a signed number of bits and clamps to the range 0 to Length - 1, returning false
    /// whenever clamping happened; a seek past the end therefore leaves the last bit still
    /// readable.
    /// </summary>
    public bool Seek(int shift)
    {
        this.Position += shift;

        if (this.Position < 0)
        {
            this.Position = 0;
            return false;
        }
        if (this.Position >= this.Length)
        {
            this.Position = this.Length - 1;
            return false;
        }

        return true;
    }
}
