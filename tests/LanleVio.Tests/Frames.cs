using System.Linq;
using System.Text;
using Xunit;

namespace LanleVio.Tests
{
    /// <summary>
    /// The program's frame layout: 01 20 03, length in bytes 3-4, device address 5-8 (AppId
    /// high/low, HDevId, LDevId), command 9-10, payload, checksum at length - 5 that makes the whole
    /// frame XOR to 0, tail 0A F4 AA 40.
    /// </summary>
    internal static class Frames
    {
        public static readonly byte[] AllDevices = { 0xFF, 0xFF, 0xFF, 0xFF };

        public static void Check(byte[] f, int length, byte[] address, int cmd, bool checksum = true)
        {
            Assert.Equal(length, f.Length);
            Assert.Equal(new byte[] { 0x01, 0x20, 0x03, (byte)(length / 256), (byte)(length % 256) }, f.Take(5));
            Assert.Equal(address, f.Skip(5).Take(4));
            Assert.Equal(cmd, f[9] * 256 + f[10]);
            Assert.Equal(new byte[] { 0x0A, 0xF4, 0xAA, 0x40 }, f.Skip(length - 4));
            if (checksum)
            {
                Assert.Equal(0, f.Aggregate(0, (x, b) => x ^ b));
            }
        }

        /// <summary>
        /// A frame as the unit sends it, payload and checksum left 0.
        /// </summary>
        public static byte[] Build(int cmd, int length, byte[] address = null)
        {
            byte[] f = new byte[length];
            f[0] = 0x01; f[1] = 0x20; f[2] = 0x03;
            f[3] = (byte)(length / 256); f[4] = (byte)(length % 256);
            if (address != null) address.CopyTo(f, 5);
            f[9] = (byte)(cmd / 256); f[10] = (byte)(cmd % 256);
            f[length - 4] = 0x0A; f[length - 3] = 0xF4; f[length - 2] = 0xAA; f[length - 1] = 0x40;
            return f;
        }

        public static string Ascii(byte[] f, int start, int count)
        {
            return Encoding.ASCII.GetString(f, start, count);
        }
    }
}
