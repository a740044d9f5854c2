using System;
using System.Collections.Generic;

namespace BrivaTia
{
    /// <summary>
    /// Packs Int16 sequences into a bit stream of short codes. Each value (or, with differences
    /// on, its difference to the previous value, starting from 0) is written as a signed code of
    /// the given width; a value that does not fit is written as the escape code (the most
    /// negative code) followed by the full 16-bit value. Bits are filled from the lowest bit of
    /// each byte on; the bytes are grouped little-endian into 16-bit words.
    /// </summary>
    public static class PackingCodec
    {
        public static void Pack(short[] values, bool differences, int bits, out short[] packed)
        {
            CheckWidth(bits);
            int escape = -(1 << (bits - 1));
            BitWriter writer = new BitWriter();
            int previous = 0;
            for (int i = 0; i < values.Length; i++)
            {
                int code = differences ? values[i] - previous : values[i];
                previous = values[i];
                if (code > escape && code <= -escape - 1)
                {
                    writer.Write(code, bits);
                }
                else
                {
                    writer.Write(escape, bits);
                    writer.Write(values[i], 16);
                }
            }
            byte[] bytes = writer.ToArray();
            packed = new short[(bytes.Length + 1) / 2];
            for (int i = 0; i < packed.Length; i++)
            {
                int low = bytes[2 * i];
                int high = 2 * i + 1 < bytes.Length ? bytes[2 * i + 1] : 0;
                packed[i] = (short)(low | (high << 8));
            }
        }

        public static void Unpack(byte[] bytes, int count, bool differences, int bits, out short[] values)
        {
            CheckWidth(bits);
            int escape = -(1 << (bits - 1));
            values = new short[count];
            int position = 0;
            int previous = 0;
            for (int i = 0; i < count; i++)
            {
                int code = Read(bytes, ref position, bits);
                int value;
                if (code == escape)
                {
                    value = Read(bytes, ref position, 16);
                }
                else
                {
                    value = differences ? previous + code : code;
                }
                values[i] = (short)value;
                previous = values[i];
            }
        }

        private static void CheckWidth(int bits)
        {
            if (bits < 2 || bits > 16)
            {
                throw new ArgumentOutOfRangeException("bits");
            }
        }

        // Reads a signed code of the given width; throws when the stream ends early.
        private static int Read(byte[] bytes, ref int position, int bits)
        {
            if (position + bits > 8 * bytes.Length)
            {
                throw new System.IO.EndOfStreamException("Packed data ends before the last value.");
            }
            int code = 0;
            for (int k = 0; k < bits; k++)
            {
                int bit = (bytes[position >> 3] >> (position & 7)) & 1;
                code = code | (bit << k);
                position++;
            }
            if ((code & (1 << (bits - 1))) != 0)
            {
                code = code - (1 << bits);
            }
            return code;
        }

        private class BitWriter
        {
            private readonly List<byte> bytes = new List<byte>();
            private int used;

            public void Write(int code, int bits)
            {
                for (int k = 0; k < bits; k++)
                {
                    if (this.used == 0)
                    {
                        this.bytes.Add(0);
                    }
                    if (((code >> k) & 1) != 0)
                    {
                        this.bytes[this.bytes.Count - 1] = (byte)(this.bytes[this.bytes.Count - 1] | (1 << this.used));
                    }
                    this.used = (this.used + 1) & 7;
                }
            }

            public byte[] ToArray()
            {
                return this.bytes.ToArray();
            }
        }
    }
}
