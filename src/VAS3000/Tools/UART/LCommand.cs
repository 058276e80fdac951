using System;

namespace VAS3000.Tools.UART
{
    /// <summary>
    /// Builds one VAS device frame of a fixed total length: 01 20 03, the two-byte length, the
    /// two-byte machine id (AppID), the two-byte device id, the two-byte command, the data from
    /// byte 11, then the XOR checksum, the device id again, 55 and 40 in the last five bytes.
    /// </summary>
    public class LCommand
    {
        public const int HeaderLen = 11;
        public const int TailLen = 5;

        private readonly int totalLen;
        private readonly int cmd;

        public int ID_Machine { get; set; }
        public int Device_ID { get; set; }

        public LCommand(int totalLen, int cmd)
        {
            this.totalLen = totalLen;
            this.cmd = cmd;
        }

        public byte[] getPackage_withoutDataArray()
        {
            byte[] data = buildFrame(Device_ID / 256, Device_ID % 256, 85);
            checkSum(data);
            return data;
        }

        /// <summary>
        /// For commands sent in parts: the part index goes in the first data byte.
        /// </summary>
        public byte[] getPackage_withoutDataArray(int partIndex)
        {
            byte[] data = buildFrame(Device_ID / 256, Device_ID % 256, 85);
            data[HeaderLen] = (byte)partIndex;
            checkSum(data);
            return data;
        }

        /// <summary>
        /// A6 zone frames go to the matrix itself and end with its tail 10 244 170 64.
        /// </summary>
        public byte[] getPackage_withoutDataArray_A6_Zone()
        {
            byte[] data = buildFrame(10, 244, 170);
            checkSum(data);
            return data;
        }

        /// <summary>
        /// Copies the data from byte 11, as much as the frame holds. With isCheckSum false the
        /// caller finishes the frame and sets the checksum itself.
        /// </summary>
        public byte[] getPackage_withDataArray(byte[] mData, bool isCheckSum)
        {
            byte[] data = buildFrame(Device_ID / 256, Device_ID % 256, 85);
            if (mData != null)
            {
                Array.Copy(mData, 0, data, HeaderLen, Math.Min(mData.Length, totalLen - HeaderLen - TailLen));
            }
            if (isCheckSum)
            {
                checkSum(data);
            }
            return data;
        }

        private byte[] buildFrame(int tailH, int tailL, int endFlag)
        {
            byte[] data = new byte[totalLen];
            data[0] = 1;
            data[1] = 32;
            data[2] = 3;
            data[3] = (byte)(totalLen / 256);
            data[4] = (byte)(totalLen % 256);
            data[5] = (byte)(ID_Machine / 256);
            data[6] = (byte)(ID_Machine % 256);
            data[7] = (byte)(Device_ID / 256);
            data[8] = (byte)(Device_ID % 256);
            data[9] = (byte)(cmd / 256);
            data[10] = (byte)(cmd % 256);
            data[totalLen - 4] = (byte)tailH;
            data[totalLen - 3] = (byte)tailL;
            data[totalLen - 2] = (byte)endFlag;
            data[totalLen - 1] = 64;
            return data;
        }

        /// <summary>
        /// The checksum byte makes the XOR of the whole frame zero.
        /// </summary>
        private void checkSum(byte[] data)
        {
            byte sum = 0;
            data[totalLen - TailLen] = 0;
            for (int i = 0; i < totalLen; i++)
            {
                sum ^= data[i];
            }
            data[totalLen - TailLen] = sum;
        }
    }
}
