using System;

namespace Lib.Controls
{
    /// <summary>
    /// Bit packing and number helpers. A "bit byte" array holds one flag a byte (0 off, non-zero
    /// on); element i is bit i of the packed value.
    /// </summary>
    public static class CUlitity
    {
        /// <summary>Splits a byte into 8 flags, bit 0 first.</summary>
        public static byte[] catsByteHLToByteAry8(byte b)
        {
            byte[] r = new byte[8];
            for (int i = 0; i < 8; i++)
                r[i] = (byte)((b >> i) & 1);
            return r;
        }

        /// <summary>Packs the first 6 flags into bits 0..5.</summary>
        public static byte convertByte6ToLow6(byte[] data)
        {
            return (byte)Pack(data, 6);
        }

        /// <summary>Packs the first 12 flags into bits 0..11.</summary>
        public static ushort combine12BitBytesToUnit16(byte[] data)
        {
            return (ushort)Pack(data, 12);
        }

        /// <summary>Splits bits 0..11 into 12 flags, bit 0 first.</summary>
        public static byte[] separateUInt16To12BitBytes(ushort v)
        {
            byte[] r = new byte[12];
            for (int i = 0; i < 12; i++)
                r[i] = (byte)((v >> i) & 1);
            return r;
        }

        public static double fRound(double value, int digits)
        {
            return Math.Round(value, digits, MidpointRounding.AwayFromZero);
        }

        /// <summary>v limited to min..max.</summary>
        public static int limitValue(int v, int max, int min)
        {
            return v > max ? max : (v < min ? min : v);
        }

        private static int Pack(byte[] data, int bits)
        {
            int v = 0;
            for (int i = 0; i < bits && data != null && i < data.Length; i++)
                if (data[i] != 0)
                    v |= 1 << i;
            return v;
        }
    }

    /// <summary>Delay conversion: the device counts delay in samples at 48 kHz.</summary>
    public static class CDelayControl
    {
        private const int SamplesPerMs = 48;

        /// <summary>Milliseconds to the nearest sample count, so a shown delay (4 decimals) types back to its count.</summary>
        public static int decodeDelayvalue(double ms)
        {
            return (int)Math.Round(ms * SamplesPerMs, MidpointRounding.AwayFromZero);
        }
    }
}
