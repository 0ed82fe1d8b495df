/*
 * Packs bits into a single int, placing each written bit at Position and then advancing it, with
 * the lowest bit of a value going to the lowest free position. GetBytes returns that int's four
 * bytes, so only the first 32 bit positions reach the output.
 */
using System;

public class BitWriter
{

    public int Position = 0;
    public int result = 0;

    public BitWriter()
    {
        this.result = 0;
    }

    public byte[] GetBytes()
    {
        //INFO IMPORTANT: this function is ready for using only while writing 4 bytes
        return BitConverter.GetBytes(this.result);
    }


    public void Write(bool b)
    {
        this.Write(b ? 1 : 0, 1);
    }

    public void Write(int value, int bitCount)
    {
        for (var i = 0; i < bitCount; i++)
        {
            if ((value & (1 << i)) != 0)
            {
                this.result |= (1 << this.Position);
            }
            this.Position++;
        }
    }

    /// <summary>
    /// Write only ORs bits in, so seeking back and writing again can set earlier bits but never
    /// clear them; only a negative position is clamped.
    /// </summary>
    public bool Seek(int shift)
    {
        this.Position += shift;

        if (this.Position < 0)
        {
            this.Position = 0;
            return false;
        }

        return true;
    }
}
