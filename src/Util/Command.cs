/*
 * Builds the byte frames sent to devices, one public method per command, and checks the XOR
 * checksum of received frames. getDefData, getDefData2 or getDefDanteData allocate each frame and
 * write bytes 0 to 10: three start bytes, the big-endian length, the device's AppId and ID bytes,
 * and the big-endian type. They also write a four-byte trailer. Each builder fills its payload
 * from byte 11, and most then call CheckSum(ref), which stores the XOR at Length - 5. Builders
 * with no device argument use the device last passed to FreshDevice or CMD_MATRIX on the
 * getInstance singleton.
 */
using LanleVio.bean;
using System;
using System.Collections.Generic;

namespace LanleVio.Util
{
    public class Command
    {
        /// <summary>
        /// These numbers serve twice: the header builders write 10, 244 and 64 as trailer bytes,
        /// while the same constants also act as plain indexes and bounds elsewhere, such as
        /// UTRAL_LocalID_High as byte index 10 and UTRAL_H1 as the 32-byte device-name width.
        /// Editing one changes every frame.
        /// </summary>
        public const int UTRAL_H0 = 1;
        public const int UTRAL_H1 = 32;
        public const int UTRAL_H2 = 3;
        public const int UTRAL_End = 64;
        public const int UTRAL_LocalID_High = 10;
        public const int UTRAL_LocalID_Low = 244;
        public const int UTRAL_255 = 65535;

        /// <summary>
        /// Command type codes; the builders split CmdType into byte 9 (CmdType / 256) and byte 10
        /// (CmdType % 256), so every code below 256 leaves byte 9 zero. F_CLEAR_BUFF (170) and
        /// F_COPY (85) also appear as the second-to-last trailer byte.
        /// </summary>
        public const int F_Ack = 82;
        public const int F_All_Info = 3;
        public const int F_Dante_Rout_Rec_Recall = 6;
        public const int F_Dante_Rout_Recall = 7;

        public const int F_InputEQ = 69;
        public const int F_OutputEQ = 70;
        public const int F_InputExpGATE = 67;
        public const int F_InputExpCOMP = 71;
        public const int F_OutputExpCOMP = 72;
        public const int F_InputDelay = 73;
        public const int F_OutputDelay = 74;
        public const int F_DC48V = 86;
        public const int F_InputInvert = 122;
        public const int F_OutputInvert = 126;


        public const int F_Sensitive = 81;
        public const int F_In_EQ_Flat = 83;
        public const int F_Out_EQ_Flat = 84;
        public const int F_MUTE = 101;
        public const int F_DUCKER = 75;
        public const int F_DUCKER_PRIORITY = 76;
        public const int F_MATRIX = 78;
        public const int F_CURRENT_SCEN = 96;

        public const int F_COPY = 85;
        public const int F_DEV_NAME = 88;
        public const int F_RD_CHANGE_NAME = 89;
        public const int F_CH_NAME = 90;
        public const int F_SAVE_PRESET = 91;

        public const int F_LOAD_PRESET = 92;
        public const int F_PC_LOAD_PRESET = 93;
        public const int F_RESTORE_DEF_SET = 95;

        public const int F_DEL_PRESET = 98;
        public const int F_METER = 99;
        public const int F_RECEIVE_DEV_PRESET = 97;

        public const int F_EXP_TO_PC = 102;

        public const int F_IMP_TO_DEV = 105;
        public const int F_IMP_TO_DEV_REC = 106;
        public const int F_SYS_RELAY = 109;

        public const int F_FBC_SET = 110;
        public const int F_FBC_STATUS = 111;
        public const int F_FBC_DYN = 112;


        public const int F_IN_GAIN = 120;
        public const int F_OUT_GAIN = 124;

        public const int F_ATO_MIXER = 134;

        public const int F_RESET_FACTORY = 135;
        public const int F_LOCK = 138;
        public const int F_RECEIVE_LOCK = 137;
        public const int F_CHANGE_DAN_ROUT = 141;
        public const int F_ATO_MIXER_OTHER = 87;
        public const int F_GET_DANTE_CHNAME = 148;

        public const int F_RM800_BASIC = 150;
        public const int F_RM800_ZONE_1 = 151;
        public const int F_RM800_ZONE_2 = 152;

        public const int F_RCT_LOAD = 155;

        public const int F_CONFIG_ID = 156;

        public const int F_GPI = 157;
        public const int F_CUT_SUC = 165;
        public const int F_CUT_ERROR = 164;

        public const int F_VOL_PRIORITY = 168;
        public const int F_STOP_METER = 169;
        public const int F_CLEAR_BUFF = 170;

        public const int F_EMG_OUT = 172;
        public const int F_EMG_BROAD = 173;
        public const int F_ALL_DANTE_ROUT = 180;
        //A12 module AGC curve and ANC switch (AGC_ANC_Page)
        public const int F_AGC_SET = 176;
        public const int F_ANC = 177;

        /// <summary>
        /// Written as byte 6 of the hand-built TEST_CMD_ACK frame.
        /// </summary>
        public const int AP_Matrix_A8 = 6;

        //网络矩阵回FBC列号
        public const int FBC_INPUT = 21;

        public LanleVio.bean.ChannelManager chManager;
        /// <summary>
        /// Current device. getDefData takes its AppId, HDevId and LDevId for every header, and
        /// builders without a device argument read their settings from it, so FreshDevice or
        /// CMD_MATRIX(device, chPos) must set it before those builders run.
        /// </summary>
        public LanleVio.bean.Device device;
        /// <summary>
        /// Supplies strChNames for the page-load frames and curDevPos and curDevice for
        /// CMD_PC_PRESET_LOAD.
        /// </summary>
        public DeviceManager devManager;

        /// <summary>
        /// Shared instance, created on the first getInstance call.
        /// </summary>
        public static Command command;

        /// <summary>
        /// Private, so instances come only from getInstance; the new default Device supplies the
        /// header IDs until FreshDevice replaces it.
        /// </summary>
        private Command()
        {
            this.chManager = LanleVio.bean.ChannelManager.getInstance();
            this.devManager = DeviceManager.getInstance();
            this.device = new LanleVio.bean.Device();
        }

        /// <summary>
        /// Creates the instance on the first call and returns that same object afterwards, so the
        /// current device set through it is shared by every caller.
        /// </summary>
        public static Command getInstance()
        {
            if (command == null)
            {
                command = new Command();
            }
            return command;
        }

        /// <summary>
        /// Replaces the current device by reference; later builders that take no device argument
        /// read both the header IDs and their settings from it.
        /// </summary>
        public void FreshDevice(LanleVio.bean.Device device)
        {
            this.device = device;
            ConsoleUtil.Log("current device id ===" + device.StrDevId);
        }

        /// <summary>
        /// Per-frame parameters for the header builders, which read the three start bytes, Length
        /// and CmdType; the header ID bytes come from the Device instead.
        /// </summary>
        private class Cmd
        {
            public byte Start_Bit_0 { get; set; } = 0x01;
            public byte Start_Bit_1 { get; set; } = 0x20;
            public byte Start_Bit_2 { get; set; } = 0x03;
            public byte End_Bit { get; set; } = 0x40;
            /// <summary>
            /// Total frame size including header, checksum and trailer: it sizes the array, is
            /// written big-endian into bytes 3 and 4, and places the checksum at Length - 5 and the
            /// trailer in the last four bytes.
            /// </summary>
            public int Length { get; set; }
            public int AppId_L { get; set; } = 0x06;
            public int AppId_H { get; set; }
            public int DeviceId_L { get; set; }
            public int DeviceId_H { get; set; } = 0x100;
            public int CmdType { get; set; }


        }

        /// <summary>
        /// Verifies a received frame: the XOR of all bytes is zero exactly when the byte stored by
        /// CheckSum(ref) equals the XOR of the others. An empty list yields true.
        /// </summary>
        public static bool CheckSum(List<byte> data)
        {
            int checksum = 0;
            for (int i = 0; i < data.Count; i++)
            {
                checksum = checksum ^ data[i];
            }
            return checksum == 0;
        }

        /// <summary>
        /// 19-byte frame with no payload: bytes 11 to 13 stay zero, CheckSum writes byte 14 and the
        /// trailer fills bytes 15 to 18.
        /// </summary>
        public byte[] CMD_ACK()
        {
            Cmd cmd = new Cmd();
            cmd.Length = 0x13;
            cmd.CmdType = F_Ack;
            var data = getDefData(cmd);
            CheckSum(ref data);
            return data;
        }

        /// <summary>
        /// Same empty 19-byte frame, but the header IDs come from the given device instead of the
        /// current one.
        /// </summary>
        public byte[] CMD_CLEAR_BUFF(LanleVio.bean.Device device)
        {
            Cmd cmd = new Cmd();
            cmd.Length = 0x13;
            cmd.CmdType = F_CLEAR_BUFF;
            var data = getDefData2(cmd, device);
            CheckSum(ref data);
            return data;
        }

        public byte[] CMD_STOP_METER(int flag)
        {
            Cmd cmd = new Cmd();
            cmd.Length = 0x13;
            cmd.CmdType = F_STOP_METER;
            var data = getDefData(cmd);
            // The four ID bytes are overwritten with 0xFF after getDefData, replacing the device's
            // AppId and IDs; this must happen before CheckSum, which covers them.
            data[5] = 0xff;
            data[6] = 0xff;
            data[7] = 0xff;
            data[8] = 0xff;
            // Only the low 8 bits of flag are sent, so 256 arrives as 0.
            data[11] = (byte)flag;
            CheckSum(ref data);
            return data;
        }

        public byte[] CMD_TEST_ERROR()
        {
            int[] errorIndex = new int[2];
            Cmd cmd = new Cmd();
            cmd.Length = 0x13;
            // 0x110 does not fit in one byte, so the header gets 1 in byte 9 and 0x10 in byte 10.
            cmd.CmdType = 0x110;
            var datas = getDefData(cmd);
            datas[11] = (byte)errorIndex[3];
            CheckSum(ref datas);
            return datas;
        }

        public byte[] CMD_VOL_PRIORITY(int priority)
        {
            Cmd cmd = new Cmd();
            cmd.Length = 0x13;
            cmd.CmdType = F_VOL_PRIORITY;
            var datas = getDefData(cmd);
            // Only the low byte of priority is kept.
            datas[11] = (byte)priority;
            CheckSum(ref datas);
            return datas;
        }

        public byte[] CMD_EMG_OUT(int gpiPos, bean.Gpi gpi)
        {
            Cmd cmd = new Cmd();
            // 209 bytes: byte 11 is gpiPos, and the 16 by 12 selection grid fills bytes 12 to 203
            // row by row, ending just before the checksum at 204. The header comes from the
            // current device field.
            cmd.Length = 0xD1;
            cmd.CmdType = F_EMG_OUT;
            var datas = getDefData2(cmd, device);
            datas[11] = (byte)gpiPos;
            int index = 12;
            // Row-major order: element [i, j] lands at 12 + 12 * i + j, so [1, 0] is byte 24.
            // emgOutSel[gpiPos] must be at least 16 by 12.
            for (int i = 0; i < 16; i++)
            {
                for (int j = 0; j < 12; j++)
                {
                    datas[index++] = (byte)gpi.emgOutSel[gpiPos][i, j];
                }
            }
            CheckSum(ref datas);
            return datas;
        }

        public byte[] CMD_EMG_RECALL(bean.Device device, int gpiPos)
        {
            Cmd cmd = new Cmd();
            // 29 bytes: gpiPos at byte 11, bytes 12 to 23 zero, checksum at 24.
            cmd.Length = 0x1D;
            cmd.CmdType = F_EMG_BROAD;
            ConsoleUtil.Log("发送gpiPos=========" + gpiPos);
            var datas = getDefData2(cmd, device);
            datas[11] = (byte)gpiPos;
            CheckSum(ref datas);
            return datas;
        }

        public byte[] TEST_CMD_ACK()
        {
            // Builds a 19-byte acknowledge by hand from the constants, with no Device: bytes 0 to
            // 2 are 1, 32 and 3, byte 4 is 19, byte 6 is 6, byte 7 is 1, byte 10 is 82 (F_Ack),
            // and bytes 15 to 18 hold the usual trailer.
            byte[] datas = new byte[UTRAL_H1 - 13];
            datas[0] = UTRAL_H0;
            datas[UTRAL_H0] = UTRAL_H1;
            datas[UTRAL_H2 - 1] = UTRAL_H2;
            datas[4] = UTRAL_H1 - 13;
            datas[UTRAL_H0 + 5] = AP_Matrix_A8;
            datas[7] = UTRAL_H0;
            datas[UTRAL_LocalID_High] = F_Ack;

            // Byte 14 is the checksum slot of a 19-byte frame; here it holds the fixed value 112,
            // and CheckSum is not called.
            datas[datas.Length - 5] = F_FBC_DYN;

            datas[datas.Length - 4] = UTRAL_LocalID_High;
            datas[datas.Length - 3] = UTRAL_LocalID_Low;
            datas[datas.Length - 2] = F_CLEAR_BUFF;
            datas[datas.Length - 1] = UTRAL_End;
            return datas;
        }

        public byte[] DANTE_ALL_INFO()
        {
            Cmd cmd = new Cmd();
            cmd.Length = 16;
            cmd.CmdType = F_All_Info;
            // Built by hand rather than through getDefData: the four ID bytes are 0xFF, bytes 3
            // and 9 stay zero and byte 10 is type 3. With 16 bytes, the checksum lands at byte 11
            // and the trailer fills 12 to 15.
            byte[] datas = new byte[cmd.Length];

            datas[0] = 0x01;
            datas[1] = 0x20;
            datas[2] = 0x03;
            datas[4] = 16;
            datas[5] = 0xff;
            datas[6] = 0xff;
            datas[7] = 0xff;
            datas[8] = 0xff;
            datas[UTRAL_LocalID_High] = F_All_Info;
            datas[12] = UTRAL_LocalID_High;
            datas[13] = UTRAL_LocalID_Low;
            datas[14] = F_CLEAR_BUFF;
            datas[15] = UTRAL_End;
            CheckSum(ref datas);
            return datas;
        }

        public byte[] CMD_ACK(LanleVio.bean.Device device)
        {
            Cmd cmd = new Cmd();
            cmd.Length = 0x13;
            cmd.CmdType = F_Ack;
            var datas = getDefData2(cmd, device);
            // Byte 11 carries the device's MeterFlag; the header IDs come from the same device.
            datas[11] = (byte)device.MeterFlag;
            CheckSum(ref datas);
            return datas;
        }

        /// <summary>
        /// Ceiling of datas.Length / 470: 1000 bytes give 2 full chunks plus a 60-byte remainder,
        /// so 3. An empty array gives 0.
        /// </summary>
        public int GetCutDataSum(byte[] datas)
        {
            int count = datas.Length / 470;
            if (datas.Length % 470 > 0)
                count++;
            return count;
        }

        public byte[] GetCutSendData(LanleVio.bean.Device device, int cmdType, byte[] datas, int index)
        {
            // lastChunkSize is what remains after the full chunks, or 470 when the length is an
            // exact multiple: 940 bytes give 2 chunks and a last chunk of 470.
            int chunkCount = GetCutDataSum(datas);
            int lastChunkSize = datas.Length - 470 * (chunkCount - 1);
            Cmd cmd = new Cmd();
            cmd.CmdType = cmdType;
            // Each chunk frame is 500 bytes: header 0 to 10, total length in 11 and 12, this
            // chunk's size in 13 and 14, chunk count in 15, index in 16, IP octets in 17 to 20,
            // bytes 21 to 24 zero, data from 25 to 494, checksum at 495, and a trailer ending in
            // F_COPY.
            cmd.Length = 500;
            var data = getDefDanteData(cmd, device);
            // The total length is big-endian across two bytes, so 1000 becomes 3 and 232; lengths
            // above 65535 lose their high bits.
            data[11] = (byte)(datas.Length / 256);
            data[12] = (byte)(datas.Length % 256);
            if (index < chunkCount - 1)
            {
                // 0x01D6 is 470, the full chunk size, written for every chunk except the last.
                data[13] = 0x01;
                data[14] = 0xD6;
            }
            else
            {
                data[13] = (byte)(lastChunkSize / 256);
                data[14] = (byte)(lastChunkSize % 256);
            }
            // Count and index are single bytes, so only up to 255 chunks can be numbered.
            data[15] = (byte)chunkCount;
            data[16] = (byte)index;

            // Each dotted part is parsed with Convert.ToInt32 and cast to a byte: parts beyond the
            // fourth are ignored, missing parts give zero, and a non-numeric part throws
            // FormatException.
            string[] ipParts = device.Ip.Split('.');
            for (int i = 17, j = 0; i < FBC_INPUT; i++, j++)
            {
                if (ipParts.Length != 0)
                {
                    if (j < ipParts.Length)
                    {
                        data[i] = (byte)Convert.ToInt32(ipParts[j]);
                    }
                    else
                    {
                        data[i] = (byte)(0x00);
                    }
                }
                else
                {
                    break;
                }
            }

            // Copies 470 bytes, or lastChunkSize for the final chunk, from offset 470 * index; for
            // 1000 bytes, index 2 copies bytes 940 to 999 into frame bytes 25 to 84.
            if (index != chunkCount - 1)
                Array.Copy(datas, 470 * index, data, 25, 470);
            else
                Array.Copy(datas, 470 * index, data, 25, lastChunkSize);
            // For F_IMP_TO_DEV, the first chunk leaves byte 495 at zero and only later chunks are
            // checksummed; every other command type checksums all chunks.
            if (cmdType == F_IMP_TO_DEV)
            {
                if (index > 0)
                    CheckSum(ref data);
            }
            else
            {
                CheckSum(ref data);
            }
            return data;
        }

        public byte[] CMD_ACK_2()
        {
            Cmd cmd = new Cmd();
            cmd.Length = 0x13;
            cmd.CmdType = F_Ack;
            // Starts from the 19-byte acknowledge, then puts 10, 1 and 0xA0 into bytes 6 to 8 and
            // 0xDC into byte 14, the checksum slot. Byte 5 keeps the high byte of the current
            // device's AppId, and CheckSum is not called.
            var data = getDefData(cmd);
            data[6] = UTRAL_LocalID_High;
            data[7] = UTRAL_H0;
            data[8] = 0xA0;
            data[0x0E] = 0xDC;
            return data;
        }

        /// <summary>
        /// Patches a finished frame in place and returns the same array: bytes 7 and 8 take the
        /// device IDs and byte 10 takes 105, while byte 9 and the checksum byte are left as they
        /// were. datas must be at least 11 bytes long.
        /// </summary>
        public byte[] CMD_IMPORT_2_DEV(LanleVio.bean.Device device, byte[] datas)
        {
            datas[7] = (byte)device.HDevId;
            datas[8] = (byte)device.LDevId;
            datas[UTRAL_LocalID_High] = F_IMP_TO_DEV;
            return datas;
        }

        public byte[] CMD_Restore_Def_Set()
        {
            // Empty 19-byte frame; only the type differs from CMD_ACK.
            Cmd cmd = new Cmd();
            cmd.Length = 0x13;
            cmd.CmdType = F_RESTORE_DEF_SET;
            var data = getDefData(cmd);
            CheckSum(ref data);
            return data;
        }

        public byte[] CMD_GPI()
        {
            int index = 0x0B;
            Cmd cmd = new Cmd();
            // 40 bytes: two 12-byte GPI blocks at 11 to 22 and 23 to 34, each holding ctrl,
            // inLevel, inGain, eight output gains and priority, then the checksum at 35.
            // PCLoadSceneGPI writes the same block layout.
            cmd.Length = 40;
            cmd.CmdType = F_GPI;
            var data = getDefData(cmd);
            for (int i = 0; i < 2; i++)
            {
                bean.Gpi gpi = device.Gpi[i];
                data[index++] = (byte)gpi.ctrl;
                data[index++] = (byte)gpi.inLevel;
                data[index++] = (byte)gpi.inGain;
                for (int j = 0; j < 8; j++)
                {
                    data[index++] = (byte)gpi.outGains[j];
                }
                data[index++] = (byte)gpi.priority;
            }
            CheckSum(ref data);
            return data;
        }

        public byte[] CMD_RELAY_CTRL()
        {
            Cmd cmd = new Cmd();
            // 24 bytes: the two relay states at 11 and 12, bytes 13 to 18 zero, checksum at 19.
            cmd.Length = 24;
            cmd.CmdType = F_SYS_RELAY;
            var data = getDefData(cmd);
            data[11] = (byte)device.relayCtrl_1;
            data[12] = (byte)device.relayCtrl_2;
            CheckSum(ref data);
            return data;
        }

        public byte[] CMD_CHANGE_ALL_ROUT(Device device, int[] status,
            string[] devNames, string[] chNames)
        {
            Cmd cmd = new Cmd();
            // Byte 11 stays zero. Entries start at 12, each 49 bytes long: a status byte, a
            // 16-byte channel name and a 32-byte device name. status, devNames and chNames each
            // need at least eight elements.
            int index = 12;
            cmd.Length = 408;
            cmd.CmdType = F_ALL_DANTE_ROUT;
            var data = getDefData2(cmd, device);
            for (int i = 0; i < 8; i++)
            {
                byte[] chName = null;
                byte[] devName = null;

                data[index++] = (byte)status[i];
                ConsoleUtil.Log("status==========" + status[i] + "=====deviceName=====" + devNames[i]);
                // Null or empty names are not converted; the matching field is skipped below, so
                // it keeps the zeros of the new array.
                if (!string.IsNullOrEmpty(chNames[i]))
                {
                    chName = CommonUtil.ConverStr2ByteArray(chNames[i]);
                }

                if (!string.IsNullOrEmpty(devNames[i]))
                {
                    devName = CommonUtil.ConverStr2ByteArray(devNames[i]);
                }

                if (chName != null)
                {
                    // Copies at most 16 name bytes and zero-fills the rest, so longer names are
                    // cut off.
                    for (int j = 0; j < 16; j++)
                    {
                        if (j < chName.Length)
                        {
                            data[index++] = chName[j];
                        }
                        else
                        {
                            data[index++] = 0;
                        }
                    }
                }
                else
                {
                    index = index + 16;
                }

                if (devName != null)
                {
                    // Device names use the 32-byte width UTRAL_H1, with the same truncation and
                    // zero fill.
                    for (int j = 0; j < UTRAL_H1; j++)
                    {
                        if (j < devName.Length)
                        {
                            data[index++] = devName[j];
                        }
                        else
                        {
                            data[index++] = 0;
                        }
                    }
                }
                else
                {
                    index = index + UTRAL_H1;
                }
            }

            CheckSum(ref data);
            return data;
        }

        public byte[] CMD_CHANGE_DAN_ROUT(Device device, int inRout, int status, string chName, string devName)
        {
            byte[] chNames = null;
            byte[] devNames = null;
            int index = 0x0D;
            Cmd cmd = new Cmd();
            cmd.Length = 0x41;
            cmd.CmdType = F_CHANGE_DAN_ROUT;
            var data = getDefData2(cmd, device);
            // inRout is zero-based and sent one-based, so 0 becomes 1. Byte 12 carries the status,
            // the 16-byte channel name starts at 13, and the 32-byte device name follows at 29.
            data[11] = (byte)(inRout + 1);
            data[12] = (byte)status;

            if (!string.IsNullOrEmpty(chName))
            {
                chNames = CommonUtil.ConverStr2ByteArray(chName);
            }

            if (!string.IsNullOrEmpty(devName))
            {
                devNames = CommonUtil.ConverStr2ByteArray(devName);
            }

            // Unlike CMD_CHANGE_ALL_ROUT, absent names are written as explicit zeros rather than
            // skipped, so index advances the same way in both branches.
            for (int i = 0; i < 16; i++)
            {
                if (chNames == null)
                {
                    data[index++] = 0x00;
                }
                else
                {
                    if (i < chNames.Length)
                    {
                        data[index++] = chNames[i];
                    }
                    else
                    {
                        data[index++] = 0x00;
                    }
                }
            }

            for (int i = 0; i < UTRAL_H1; i++)
            {
                if (devNames == null)
                {
                    data[index++] = 0x00;
                }
                else
                {
                    if (i < devNames.Length)
                    {
                        data[index++] = devNames[i];
                    }
                    else
                    {
                        data[index++] = 0x00;
                    }
                }
            }

            CheckSum(ref data);
            return data;
        }

        public byte[] CMD_RM_BASIC(Device device)
        {
            Cmd cmd = new Cmd();
            // 1329 bytes: device name at 11 to 30, 64 zone names of 20 bytes at 31 to 1310,
            // parameters at 1311 to 1323, checksum at 1324. The header IDs come from the current
            // device, while the payload comes from the device argument.
            cmd.Length = 1329;
            cmd.CmdType = F_RM800_BASIC;
            var datas = getDefData(cmd);

            // Names longer than 20 bytes are cut off, and shorter ones are zero-padded.
            byte[] devNames = CommonUtil.ConverStr2ByteArray(device.TempDevName);
            for (int i = 11, j = 0; i < 31; i++, j++)
            {
                if (j < devNames.Length) { datas[i] = devNames[j]; }
                else { datas[i] = 0; }
            }
            //副机按钮名称
            int index = 31;
            // UTRAL_End is 64 here, the zone count: RmZoneNames needs 64 entries, and zone i
            // occupies bytes from 31 + 20 * i onward.
            for (int i = 0; i < UTRAL_End; i++)
            {
                byte[] names = CommonUtil.ConverStr2ByteArray(device.RmZoneNames[i]);
                for (int j = 0; j < 20; j++)
                {
                    if (j < names.Length)
                    {
                        datas[index++] = names[j];
                    }
                    else { datas[index++] = 0x00; }
                }
            }

            // RmParams[0] to [2] go out unchanged, and RmParams[3] and [4] are sent plus one, at
            // bytes 1311 to 1315; a stored 0 in [3] arrives as 1.
            for (int i = 1311, j = 0; i < 1316; i++, j++)
            {
                datas[i] = j < 3 ? (byte)device.RmParams[j] : ((byte)(device.RmParams[j] + 1));
            }

            datas[1316] = (byte)device.MaxZone;
            datas[1317] = (byte)device.ScreenSaver;
            datas[1318] = (byte)device.tempLockFlag;
            // Exactly four password bytes are copied to 1319 to 1322, so tempPassword must convert
            // to at least four bytes or the indexer throws.
            byte[] pds = CommonUtil.ConverStr2ByteArray(device.tempPassword);
            for (int i = 1319, j = 0; i < 1323; i++, j++)
            {
                datas[i] = pds[j];
            }
            datas[1323] = (byte)device.RmParams[5];
            CheckSum(ref datas);
            return datas;
        }

        public byte[] CMD_RM_ZONE(Device device, int type)
        {
            int index = 12;
            Cmd cmd = new Cmd();
            // 1041 bytes: byte 11 is 32 for F_RM800_ZONE_1 and 64 for any other type, then 32
            // zones of 32 bytes fill 12 to 1035 before the checksum at 1036.
            cmd.Length = 1041;
            cmd.CmdType = type;
            int lastZone = type == F_RM800_ZONE_1 ? 32 : 64;
            var datas = getDefData(cmd);
            datas[11] = (byte)(lastZone);
            for (int i = 0; i < 32; i++)
            {
                var devPos = 0;
                // F_RM800_ZONE_1 covers zones 0 to 31; any other type sends zones 32 to 63.
                int zonePos = type == F_RM800_ZONE_1 ? i : i + 32;
                for (int j = 0; j < 32; j++)
                {
                    // Each of the 16 main devices takes two bytes, high part first and low part
                    // second; devPos advances only after the low byte.
                    if (j % 2 == 0)
                    {
                        datas[index++] = (byte)GetEachZoneDeviceValue(device, 1, zonePos, devPos);
                    }
                    else
                    {
                        datas[index++] = (byte)GetEachZoneDeviceValue(device, 0, zonePos, devPos);
                        devPos++;
                    }
                }
            }
            CheckSum(ref datas);
            return datas;
        }

        /// <summary>
        /// Packs the 12 output flags of Rm800Out[zonePos][mainDevPos] with flag i at bit i. With
        /// highFlag 1, all 12 are summed and shifted right by 8, leaving flags 8 to 11 in bits 0 to
        /// 3; otherwise only flags 0 to 7 are summed. With flags 0 and 9 set the sum is 513, so the
        /// high call returns 2 and the low call 1.
        /// </summary>
        public int GetEachZoneDeviceValue(Device device, int highFlag, int zonePos, int mainDevPos)
        {
            int result = 0;
            for (int i = 0; i < 12; i++)
            {
                if (highFlag == 1)
                {
                    result += device.Rm800Out[zonePos][mainDevPos][i] << i;
                }
                else
                {
                    if (i < 8)
                    {
                        result += (device.Rm800Out[zonePos][mainDevPos][i] << i);
                    }
                }
            }
            if (highFlag == 1)
                result = result >> 8;
            return result;
        }

        public byte[] CMD_LOAD_RcPage(Device device)
        {
            Cmd cmd = new Cmd();
            // 559 bytes under F_PC_LOAD_PRESET: 36 status values at 11 to 46, device name at 47 to
            // 66, byte 67 zero, screensaver at 68, lock at 69, password at 70 to 73, 24 channel
            // names of 20 bytes at 74 to 553, checksum at 554.
            cmd.Length = 559;
            cmd.CmdType = F_PC_LOAD_PRESET;
            var datas = getDefData(cmd);

            // Rva200_Status needs at least 36 entries, each sent as one byte.
            int[] statuses = device.Rva200_Status;
            for (int i = 11, j = 0; i < 47; i++, j++)
            {
                datas[i] = (byte)(statuses[j]);
            }

            byte[] devNames = CommonUtil.ConverStr2ByteArray(device.TempDevName);
            for (int i = 47, j = 0; i < 67; i++, j++)
            {
                if (j < devNames.Length)
                {
                    datas[i] = devNames[j];
                }
                else { datas[i] = 0; }
            }

            datas[68] = (byte)device.ScreenSaver;
            datas[69] = (byte)device.tempLockFlag;
            ConsoleUtil.Log("send lock=======" + device.tempLockFlag);
            byte[] pds = CommonUtil.ConverStr2ByteArray(device.tempPassword);
            for (int i = 70, j = 0; i < 74; i++, j++)
            {
                datas[i] = pds[j];
            }
            int index = 74;
            for (int i = 0; i < 24; i++)
            {
                // Channel names come from the DeviceManager, not from the device argument;
                // strChNames needs 24 entries.
                byte[] chNames = CommonUtil.ConverStr2ByteArray(this.devManager.strChNames[i]);
                for (int j = 0; j < 20; j++)
                {
                    if (j < chNames.Length)
                    {
                        datas[index++] = chNames[j];
                    }
                    else { datas[index++] = 0x00; }
                }
            }
            CheckSum(ref datas);
            return datas;
        }

        public byte[] CMD_LOAD_RCTPage(Device device)
        {
            Cmd cmd = new Cmd();
            // 571 bytes under F_RCT_LOAD: fixed 0xFF and 1 at 11 and 12, lock at 13, password at
            // 14 to 17, three page-enable flags at 18 to 20, device name at 21 to 40, routing and
            // volume at 41 to 80, channel names at 81 to 560, screensaver at 562.
            cmd.Length = 571;
            cmd.CmdType = F_RCT_LOAD;
            var datas = getDefData(cmd);

            datas[11] = 0xFF;
            datas[12] = 0x01;
            datas[13] = (byte)device.tempLockFlag;
            byte[] pds = CommonUtil.ConverStr2ByteArray(device.tempPassword);
            for (int i = 14, j = 0; i < 18; i++, j++)
            {
                datas[i] = pds[j];
            }

            for (int i = 18, j = 0; i < FBC_INPUT; i++, j++)
            {
                datas[i] = (byte)device.RctPageEnable[j];
            }

            byte[] devNames = CommonUtil.ConverStr2ByteArray(device.TempDevName);
            for (int i = FBC_INPUT, j = 0; i < 41; i++, j++)
            {
                if (j < devNames.Length)
                {
                    datas[i] = devNames[j];
                }
                else { datas[i] = 0; }
            }

            // Each byte packs the route in the high nibble and the volume in the low nibble: route
            // 2 and volume 5 give 0x25, which is 37. Values above 15 overlap the other nibble.
            for (int i = 41, j = 0; i < 53; i++, j++)
            {
                datas[i] = (byte)((device.RctRoutIn[j] << 4) + device.RctVolIn[j]);
            }

            for (int i = 53, j = 0; i < 61; i++, j++)
            {
                datas[i] = (byte)(device.RctNetIn[j]);
            }

            // Bytes 61 to 72 take RctVolOut[0] to [11], and bytes 73 to 80 take RctNetIn[8] to
            // [15], continuing the eight entries written at 53 to 60. RctNetIn therefore needs 16
            // entries.
            for (int i = 61, j = 0; i < 81; i++, j++)
            {
                if (j < 12)
                    datas[i] = (byte)(device.RctVolOut[j]);
                else
                    datas[i] = (byte)(device.RctNetIn[j - 4]);
            }

            int index = 81;
            for (int i = 0; i < 24; i++)
            {
                byte[] chNames = CommonUtil.ConverStr2ByteArray(this.devManager.strChNames[i]);
                for (int j = 0; j < 20; j++)
                {
                    if (j < chNames.Length)
                    {
                        datas[index++] = chNames[j];
                    }
                    else { datas[index++] = 0x00; }
                }
            }

            datas[562] = (byte)device.ScreenSaver;
            return datas;
        }

        public byte[] CMD_SAVE_PRESET(int pos, string name)
        {
            Cmd cmd = new Cmd();
            // 36 bytes. Byte 11 is the zero-based slot plus one, so slot 0 is sent as 1. The name
            // starts at 12 and is padded with 32, the ASCII space, where other builders pad with
            // zero.
            cmd.Length = 36;
            cmd.CmdType = F_SAVE_PRESET;
            var data = getDefData(cmd);
            data[0x0B] = (byte)(pos + 1);
            byte[] nameBytes = CommonUtil.ConverStr2ByteArray(name);

            for (int i = 12, j = 0; i < UTRAL_H1; i++, j++)
            {
                if (j < nameBytes.Length)
                {
                    data[i] = nameBytes[j];
                }
                else data[i] = 32;
            }
            CheckSum(ref data);
            return data;
        }

        public byte[] CMD_CHANGE_CH_NAME(int pos, byte[] names)
        {
            Cmd cmd = new Cmd();
            cmd.Length = 41;
            cmd.CmdType = F_CH_NAME;
            var data = getDefData(cmd);
            // Positions 0 to 11 are inputs and 12 to 23 are outputs: byte 11 is the position
            // within its bank plus one and byte 12 is the bank, so pos 14 gives 3 and 1.
            data[11] = (byte)(pos < 12 ? (pos + 1) : pos - 12 + 1);
            data[12] = (byte)(pos < 12 ? 0 : 1);

            // Sixteen name bytes at 13 to 28, space-padded and truncated.
            for (int i = 13, j = 0; i < 29; i++, j++)
            {
                if (j < names.Length)
                {
                    data[i] = names[j];
                }
                else data[i] = 32;
            }
            CheckSum(ref data);
            return data;
        }

        public byte[] CMD_CHANGE_DEV_NAME(byte[] names)
        {
            Cmd cmd = new Cmd();
            cmd.Length = 39;
            cmd.CmdType = F_DEV_NAME;
            var data = getDefData(cmd);
            // Sixteen device-name bytes at 11 to 26, space-padded; the checksum sits at 34.
            for (int i = 11, j = 0; i < 27; i++, j++)
            {
                if (j < names.Length)
                {
                    data[i] = names[j];
                }
                else { data[i] = 32; }
            }
            CheckSum(ref data);
            return data;
        }

        public byte[] CMD_CONFIG_ID(bean.Device device)
        {
            Cmd cmd = new Cmd();
            cmd.Length = 28;
            cmd.CmdType = F_CONFIG_ID;
            var data = getDefData2(cmd, device);
            // The header uses the device argument, but its four ID bytes are then forced to 0xFF
            // before CheckSum.
            data[5] = 0xFF;
            data[6] = 0xFF;
            data[7] = 0xFF;
            data[8] = 0xFF;
            // ConfigId is read as hexadecimal: "1A" becomes "0x1A", which Convert.ToInt32 with
            // base 16 accepts, giving 26. Only the low byte is sent, and a non-hex ConfigId throws
            // FormatException.
            string hexStr = "0x" + device.ConfigId;
            int configIdInt = Convert.ToInt32(hexStr, 16);
            data[0x0B] = (byte)configIdInt;
            // Writes the first four IP parts to bytes 13 to 16, so an address with fewer than four
            // parts throws; byte 12 stays zero.
            string[] ipParts = device.Ip.Split('.');
            if (ipParts.Length != 0)
            {
                for (int i = 13, j = 0; i < 17; i++, j++)
                {
                    data[i] = (byte)Convert.ToInt32(ipParts[j]);
                }
            }

            // Six MAC bytes at 17 to 22, just before the checksum at 23.
            for (int i = 17, j = 0; i < 23; i++, j++)
            {
                data[i] = (byte)device.MacAddr[j];
            }

            CheckSum(ref data);
            return data;
        }

        public byte[] CMD_LOAD_PRESET(int pos)
        {
            Cmd cmd = new Cmd();
            cmd.Length = 20;
            cmd.CmdType = F_LOAD_PRESET;
            var data = getDefData(cmd);
            // The slot is sent one-based, as in CMD_SAVE_PRESET and CMD_DELETE_PRESET.
            data[11] = (byte)(pos + 1);
            CheckSum(ref data);
            return data;
        }

        public byte[] CMD_RESET_FACTORY()
        {
            Cmd cmd = new Cmd();
            cmd.Length = 0x13;
            cmd.CmdType = F_RESET_FACTORY;
            var data = getDefData(cmd);
            CheckSum(ref data);
            return data;
        }

        public byte[] CMD_EXP_TO_PC(int pos)
        {
            Cmd cmd = new Cmd();
            cmd.Length = 20;
            cmd.CmdType = F_EXP_TO_PC;
            var data = getDefData(cmd);
            // Unlike load and delete, pos is sent as given, without adding one.
            data[11] = (byte)pos;
            CheckSum(ref data);
            return data;
        }

        public byte[] CMD_DELETE_PRESET(int pos)
        {
            Cmd cmd = new Cmd();
            cmd.Length = 20;
            cmd.CmdType = F_DEL_PRESET;
            var data = getDefData(cmd);
            // 20 bytes: one-based slot at 11, checksum at 15.
            data[11] = (byte)(pos + 1);
            CheckSum(ref data);
            return data;
        }

        public byte[] CMD_RECALL()
        {
            Cmd cmd = new Cmd();
            cmd.Length = 0x13;
            cmd.CmdType = F_CURRENT_SCEN;
            var data = getDefData(cmd);
            // Bytes 11 to 14 are set to 0xFF first. CheckSum runs afterwards, so its XOR covers
            // the three payload bytes, and its result replaces byte 14, the checksum slot.
            data[11] = 0xFF;
            data[12] = 0xFF;
            data[13] = 0xFF;
            data[14] = 0xFF;
            CheckSum(ref data);
            return data;
        }

        public byte[] CMD_RECALL(Device device)
        {
            Cmd cmd = new Cmd();
            cmd.Length = 0x13;
            cmd.CmdType = F_CURRENT_SCEN;
            // Same frame, with the header IDs taken from the given device.
            var data = getDefData2(cmd, device);
            data[11] = 0xFF;
            data[12] = 0xFF;
            data[13] = 0xFF;
            data[14] = 0xFF;
            CheckSum(ref data);
            return data;
        }

        public byte[] CMD_COPY(int sourcePos, int type, int[] selections)
        {
            Cmd cmd = new Cmd();
            // 33 bytes: one-based source channel at 11, type at 12, twelve selection flags at 13
            // to 24 (selections needs 12 entries), checksum at 28.
            cmd.Length = 0x21;
            cmd.CmdType = F_COPY;
            var data = getDefData(cmd);
            data[11] = (byte)(sourcePos + 1);
            data[12] = (byte)type;
            for (int i = 13, j = 0; i < 25; i++, j++)
            {
                data[i] = (byte)selections[j];
            }
            CheckSum(ref data);
            return data;
        }

        /**
         * PC载入
         *
         * @param device
         * @return
         */
        public byte[] CMD_PC_PRESET_LOAD(Device device)
        {
            // Takes chPos from the device currently selected in the DeviceManager when curDevPos
            // is non-negative, otherwise resets it to 0; this happens before any section is
            // written.
            if (devManager.curDevPos >= 0)
                device.chPos = devManager.curDevice.chPos;
            else
                device.chPos = 0;
            Cmd cmd = new Cmd();
            // 3808 bytes; the checksum lands at 3803, after the last section.
            cmd.Length = 3808;
            cmd.CmdType = F_PC_LOAD_PRESET;
            var datas = getDefData(cmd);

            // Each writer gets its absolute start offset and advances its own local index, so
            // section sizes must fit these offsets. The sections are: name 11 to 26, DSP 31 to
            // 2610, matrix 2911 to 3454, FBC 3455 to 3579, automix 3580 to 3609, relay 3610 and
            // 3611, device info 3628 to 3656, ducker 3657 to 3776, and GPI 3777 to 3800. Gaps
            // between sections stay zero.
            int loadStartPos = 11;
            PCLoadCurrentPresetName(device, datas, loadStartPos);
            loadStartPos = 0x1F;
            PCLoadSceneDsp(device, datas, loadStartPos);
            loadStartPos = 2911;
            PCLoadSceneMatrix(device, datas, loadStartPos);
            loadStartPos = 3455;
            PCLoadFbcSet(device, datas, loadStartPos);
            loadStartPos = 3580;
            PCLoadSceneAutoMix(device, datas, loadStartPos);
            loadStartPos = 3610;
            PCLoadSceneRelay(device, datas, loadStartPos);
            loadStartPos = 3628;
            PCLoadSceneDevInfo(device, datas, loadStartPos);
            loadStartPos = 3657;
            PCLoadSceneDucker(device, datas, loadStartPos);
            loadStartPos = 3777;
            PCLoadSceneGPI(device, datas, loadStartPos);
            CheckSum(ref datas);
            return datas;
        }

        public void PCLoadCurrentPresetName(Device device, byte[] datas, int index)
        {
            byte[] name = CommonUtil.ConverStr2ByteArray(device.CurPresetName);
            // The bound 27 is absolute, so only a start index of 11 gives the 16-byte field;
            // longer names are cut, and shorter ones are zero-padded.
            for (int i = index, j = 0; i < 27; i++, j++)
            {
                if (j < name.Length)
                {
                    datas[i] = name[j];
                }
                else datas[i] = 0x00;
            }
        }

        public void PCLoadFbcSet(Device device, byte[] datas, int index)
        {
            // A 125-byte section: five settings, 24 filter status bytes, 24 frequency pairs and 24
            // gain pairs.
            int eqCount = 24;
            var fbc = device.fbc;
            datas[index++] = (byte)fbc.stFliter;
            datas[index++] = (byte)fbc.bypass;
            datas[index++] = (byte)fbc.gain;
            datas[index++] = (byte)fbc.mode;
            datas[index++] = (byte)fbc.release;

            for (int i = 0; i < eqCount; i++)
            {
                int status = fbc.filterStatus[i];
                ConsoleUtil.Log("status======" + status);
                // Only status 2 is sent as is; any other status is written as 0.
                datas[index++] = status == 2 ? (byte)status : (byte)0;
            }

            for (int i = 0; i < eqCount; i++)
            {
                // Filters whose status is not 2 skip their two bytes, leaving zeros. Frequencies
                // are big-endian, so 1000 becomes 3 and 232; the gains below are handled the same
                // way.
                if (fbc.filterStatus[i] == 2)
                {
                    var freq = fbc.m_eqEdit[i].Freq;
                    ConsoleUtil.Log("freq======" + freq);
                    datas[index++] = (byte)(freq / 256);
                    datas[index++] = (byte)(freq % 256);
                }
                else index += 2;
            }

            for (int i = 0; i < eqCount; i++)
            {
                if (fbc.filterStatus[i] == 2)
                {
                    var gain = fbc.m_eqEdit[i].Gain;
                    ConsoleUtil.Log("gain======" + gain);
                    datas[index++] = (byte)(gain / 256);
                    datas[index++] = (byte)(gain % 256);
                }
                else index += 2;
            }
        }

        public void PCLoadSceneGPI(Device device, byte[] datas, int index)
        {
            // The same 12-byte block per GPI as CMD_GPI, two blocks in all.
            for (int i = 0; i < 2; i++)
            {
                var gpis = device.Gpi;
                datas[index++] = (byte)gpis[i].ctrl;
                datas[index++] = (byte)gpis[i].inLevel;
                datas[index++] = (byte)gpis[i].inGain;
                for (int j = 0; j < 8; j++)
                {
                    datas[index++] = (byte)gpis[i].outGains[j];
                }
                datas[index++] = (byte)gpis[i].priority;
            }
        }

        public void PCLoadSceneDucker(Device device, byte[] datas, int index)
        {
            var ducker = device.ducker;

            // Eight channels of 10 bytes, each byte holding two levels as nibbles with the even
            // one high: levels 3 and 12 pack to 0x3C, which is 60. CMD_Duck_Priority builds the
            // same nibbles through hex strings.
            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < UTRAL_LocalID_High; j++)
                {
                    datas[index++] = (byte)((ducker.arrLevel[i][2 * j] << 4) + ducker.arrLevel[i][2 * j + 1]);
                }
            }

            // Five bytes per channel; actValues is split by 100, not 256, so 250 becomes 2 and 50.
            for (int i = 0; i < 8; i++)
            {
                datas[index++] = (byte)ducker.thresValues[i];
                datas[index++] = (byte)ducker.depthValues[i];
                datas[index++] = (byte)(ducker.actValues[i] / 100);
                datas[index++] = (byte)(ducker.actValues[i] % 100);
                datas[index++] = (byte)(ducker.bypassValues[i]);
            }
        }

        public void PCLoadSceneDevInfo(Device device, byte[] datas, int index)
        {
            byte[] name = CommonUtil.ConverStr2ByteArray(device.DeviceName);
            ConsoleUtil.Log("load devname===========" + device.DeviceName);
            // Sixteen name bytes, space-padded and truncated.
            for (int i = 0; i < 16; i++)
            {
                if (i < name.Length)
                {
                    datas[index++] = name[i];
                }
                else datas[index++] = 0x20;
            }

            // Jumps to absolute offset 3648, so the section expects to start at 3628. The version
            // byte follows, three bytes are skipped, four password bytes fill 3652 to 3655 and
            // lockFlag goes to 3656. password must convert to at least four bytes.
            index = 3648;
            datas[index++] = (byte)device.Version;
            index = index + 3;
            byte[] pwds = CommonUtil.ConverStr2ByteArray(device.password);
            for (int i = 0; i < 4; i++)
            {
                datas[index++] = pwds[i];
            }
            datas[index++] = (byte)device.lockFlag;
        }

        public void PCLoadSceneRelay(Device device, byte[] datas, int index)
        {
            // The two relay states, as in CMD_RELAY_CTRL.
            datas[index++] = (byte)device.relayCtrl_1;
            datas[index++] = (byte)device.relayCtrl_2;
        }

        public void PCLoadSceneAutoMix(Device device, byte[] datas, int index)
        {
            // The 30 bytes are laid out as two skipped bytes, the time split by 100 (1530 gives 15
            // and 30), another skipped byte, the power, then 24 channel flags.
            index++;
            index++;
            datas[index++] = (byte)(device.autoMix.autoMixTime / 100);
            datas[index++] = (byte)(device.autoMix.autoMixTime % 100);
            index++;
            datas[index++] = (byte)(device.autoMix.autoMixPower);
            for (int i = 0; i < 24; i++)
            {
                // Only channels 0 to 19 are written; the last four bytes stay zero.
                if (i < 20)
                {
                    datas[index++] = (byte)(device.autoMix.autoMix[i]);
                }
                else index++;
            }
        }

        public void PCLoadSceneMatrix(Device device, byte[] datas, int index)
        {
            Matrix mat = device.matrix;
            // The 22 by 22 gains, row by row: 484 bytes.
            for (int i = 0; i < 22; i++)
            {
                for (int j = 0; j < 22; j++)
                {
                    datas[index++] = (byte)mat.Gain[i][j];
                }
            }

            // Each of the 20 rows becomes a mask with column j at bit j, sent big-endian in three
            // bytes: columns 0 and 17 set give 0x020001, sent as 2, 0 and 1. Only 20 status
            // columns are packed, although the gains have 22.
            for (int i = 0; i < 20; i++)
            {
                int result = 0;
                for (int j = 0; j < 20; j++)
                {
                    result += mat.Status[i][j] << j;
                }
                datas[index++] = (byte)(result >> 16);
                datas[index++] = (byte)((result >> 8) & 0xFF);
                datas[index++] = (byte)(result & 0xFF);
            }
        }

        public void PCLoadSceneDsp(Device device, byte[] datas, int index)
        {
            // Input channels 0 to 11 take 104 bytes each, from 31 to 1278. Channel 12 jumps to
            // 1471, and the outputs take 95 bytes each, ending at 2610, because they have no gate,
            // sensitivity or 48V bytes.
            for (int i = 0; i < 24; i++)
            {
                bean.CHEdit ch = device.m_ChanelEdit[i];
                if (i == 12) index = 1471;
                if (i < 12)
                {
                    datas[index++] = (byte)ch.invert;
                    datas[index++] = (byte)ch.chGain;
                    Lib.Controls.LimitEdit gateData = ch.gateExpData;
                    datas[index++] = (byte)gateData.limit_threshold;
                    datas[index++] = (byte)(gateData.limit_attack / 256);
                    datas[index++] = (byte)(gateData.limit_attack % 256);
                    datas[index++] = (byte)(gateData.limit_release / 256);
                    datas[index++] = (byte)(gateData.limit_release % 256);
                    datas[index++] = (byte)gateData.limit_ratio;
                    datas[index++] = (byte)gateData.limit_bypas;
                }
                else
                {
                    datas[index++] = (byte)ch.invert;
                    datas[index++] = (byte)ch.chGain;
                }
                datas[index++] = (byte)ch.delayPower;
                datas[index++] = (byte)(ch.delayTime / 256);
                datas[index++] = (byte)(ch.delayTime % 256);
                datas[index++] = (byte)ch.eqAll_bypas;
                //EQ
                for (int j = 8; j < UTRAL_LocalID_High; j++)
                {
                    // Bands 8 and 9 come first: their type is 0 when TypeIndex is 0 and TypeIndex
                    // plus 3 otherwise, and the sixth byte of each is skipped. The loop bound
                    // UTRAL_LocalID_High is 10 here.
                    FFT.EQParam eq = ch.m_eqEdit[j];
                    int eqTypeIndex = eq.TypeIndex;
                    datas[index++] = (eqTypeIndex > 0) ? ((byte)(eqTypeIndex + 3)) : (byte)0;
                    datas[index++] = (byte)(eq.GainIndex);
                    datas[index++] = (byte)(eq.QIndex);
                    // The frequency index is split by 100, so 1250 becomes 12 and 50.
                    datas[index++] = (byte)(eq.FreqIndex / 100);
                    datas[index++] = (byte)(eq.FreqIndex % 100);
                    index++;
                }

                // Bands 0 to 7 follow, with the type sent as TypeIndex plus one and a bypass byte
                // of their own.
                for (int j = 0; j < 8; j++)
                {
                    var eq = ch.m_eqEdit[j];
                    int eqTypeIndex = eq.TypeIndex;
                    datas[index++] = (byte)(eqTypeIndex + 1);
                    datas[index++] = (byte)(eq.GainIndex);
                    datas[index++] = (byte)(eq.QIndex);
                    datas[index++] = (byte)(eq.FreqIndex / 100);
                    datas[index++] = (byte)(eq.FreqIndex % 100);
                    datas[index++] = eq.ByPass;
                }

                //Dyn
                Lib.Controls.LimitEdit dynGateData = ch.dynLimitData;
                datas[index++] = (byte)dynGateData.limit_threshold;
                datas[index++] = (byte)(dynGateData.limit_attack / 256);
                datas[index++] = (byte)(dynGateData.limit_attack % 256);
                datas[index++] = (byte)(dynGateData.limit_release / 256);
                datas[index++] = (byte)(dynGateData.limit_release % 256);
                datas[index++] = (byte)dynGateData.limit_ratio;
                datas[index++] = (byte)dynGateData.limit_gain;
                datas[index++] = (byte)dynGateData.limit_bypas;

                datas[index++] = (byte)ch.chMute;
                if (i < 12)
                {
                    datas[index++] = (byte)ch.sensitivityindex;
                    datas[index++] = (byte)ch.DC48VFlag;
                }

                // Here strChNames comes from the device argument, unlike in the page-load
                // builders; names are padded with spaces to 20 bytes.
                byte[] names = CommonUtil.ConverStr2ByteArray(device.strChNames[i]);
                for (int j = 0; j < 20; j++)
                {
                    if (j < names.Length)
                    {
                        datas[index++] = names[j];
                    }
                    else
                    {
                        datas[index++] = 0x20;
                    }
                }
            }
        }

        public byte[] CMD_MATRIX(int chPos)
        {
            // Reads the chPos matrix row from the current device.
            int[] chMatStatus = device.matrix.Status[chPos];
            int[] chMatGain = device.matrix.Gain[chPos];
            Cmd cmd = new Cmd();
            // 59 bytes: one-based channel at 11, gains for columns 0 to 19 at 12 to 31, byte 32
            // zero, the column-21 gain at 33 (inputs only), status flags at 34 to 53, checksum at
            // 54.
            cmd.Length = 59;
            cmd.CmdType = F_MATRIX;
            var data = getDefData(cmd);
            data[11] = (byte)(chPos + 1);
            for (int i = 12, j = 0; i < UTRAL_H1; i++, j++)
            {
                data[i] = (byte)(chMatGain[j]);
            }

            // Outputs (chPos 12 and up) leave byte 33 zero.
            if (chPos < 12) data[33] = (byte)device.matrix.Gain[chPos][FBC_INPUT];

            for (int i = 34, j = 0; i < 54; i++, j++)
            {
                data[i] = (byte)(chMatStatus[j]);
            }
            CheckSum(ref data);
            return data;
        }

        /// <summary>
        /// CMD_MATRIX for the given device, which becomes the current one.
        /// </summary>
        public byte[] CMD_MATRIX(LanleVio.bean.Device device, int chPos)
        {
            // Changes the current device for all later builders, not just this call.
            this.device = device;
            return CMD_MATRIX(chPos);
        }

        /// <summary>
        /// AGC of module ch (sent 1-based): bytes 12 to 19 are the four curve points as x, y,
        /// then attack, release and the bypass flag.
        /// </summary>
        public byte[] AGC_SET(LanleVio.bean.Device device, int ch)
        {
            bean.CHEdit edit = device.m_ChanelEdit[ch];
            Cmd cmd = new Cmd();
            cmd.Length = 28;
            cmd.CmdType = F_AGC_SET;
            // With four points, the curve occupies 12 to 19, attack lands at 20, release at 21 and
            // bypass at 22, just before the checksum at 23. The header IDs come from the device
            // argument.
            var data = getDefData2(cmd, device);
            data[11] = (byte)(ch + 1);
            int index = 12;
            for (int i = 0; i < bean.CHEdit.AGC_POINTS; i++)
            {
                data[index++] = (byte)edit.AGC_Datas[i][0];
                data[index++] = (byte)edit.AGC_Datas[i][1];
            }
            data[index++] = (byte)edit.AGC_Attack;
            data[index++] = (byte)edit.AGC_Release;
            data[index] = (byte)edit.AGC_bypass;
            CheckSum(ref data);
            return data;
        }

        /// <summary>
        /// ANC bypass flag of module ch (sent 1-based).
        /// </summary>
        public byte[] ANC_C(LanleVio.bean.Device device, int ch)
        {
            Cmd cmd = new Cmd();
            // 19 bytes: ANCPassby at 12, checksum at 14.
            cmd.Length = 0x13;
            cmd.CmdType = F_ANC;
            var data = getDefData2(cmd, device);
            data[11] = (byte)(ch + 1);
            data[12] = (byte)device.m_ChanelEdit[ch].ANCPassby;
            CheckSum(ref data);
            return data;
        }

        public byte[] CMD_Fbc_Set()
        {
            bean.Fbc fbc = device.fbc;
            Cmd cmd = new Cmd();
            // 23 bytes: bypass, gain, mode and release at 11 to 14, checksum at 18; stFliter is
            // sent by CMD_Fbc_Dyn instead.
            cmd.Length = 23;
            cmd.CmdType = F_FBC_SET;
            var data = getDefData(cmd);
            data[11] = (byte)fbc.bypass;
            data[12] = (byte)fbc.gain;
            data[13] = (byte)fbc.mode;
            data[14] = (byte)fbc.release;
            CheckSum(ref data);
            return data;
        }

        public byte[] CMD_Fbc_Dyn(int clrDyn, int clrAll)
        {
            bean.Fbc fbc = device.fbc;
            Cmd cmd = new Cmd();
            // 22 bytes: stFliter at 11 and the two clear flags at 12 and 13, checksum at 17.
            cmd.Length = 22;
            cmd.CmdType = F_FBC_DYN;
            var data = getDefData(cmd);
            data[11] = (byte)fbc.stFliter;
            data[12] = (byte)clrDyn;
            data[13] = (byte)clrAll;
            CheckSum(ref data);
            return data;
        }

        public byte[] ALL_INFO()
        {
            // A 16-byte query with the current device's IDs and no payload; it returns without
            // CheckSum, so byte 11 stays zero.
            Cmd cmd = new Cmd();
            cmd.Length = 16;
            cmd.CmdType = F_All_Info;
            var data = getDefData(cmd);
            data[0x0C] = UTRAL_LocalID_High;
            data[0x0D] = UTRAL_LocalID_Low;
            data[0x0E] = F_CLEAR_BUFF;
            return data;
        }

        public byte[] DETECT_ALL_INFO()
        {
            // The same 16-byte query as ALL_INFO, but with the four ID bytes set to 0xFF as in
            // DANTE_ALL_INFO; it is also returned without CheckSum.
            Cmd cmd = new Cmd();
            cmd.Length = 16;
            cmd.CmdType = F_All_Info;
            var data = getDefData(cmd);
            data[5] = 0xFF;
            data[6] = 0xFF;
            data[7] = 0xFF;
            data[8] = 0xFF;
            data[UTRAL_LocalID_High + 2] = UTRAL_LocalID_High;
            data[UTRAL_LocalID_High + 3] = UTRAL_LocalID_Low;
            data[UTRAL_LocalID_High + 4] = F_CLEAR_BUFF;
            return data;
        }

        public byte[] CMD_AutoMixer()
        {
            int index = 0x0B;
            int value1 = 0;
            int value2 = 0;
            Cmd cmd = new Cmd();
            // 31 bytes: twelve flags paired into six bytes at 11 to 16, checksum at 26.
            cmd.Length = 31;
            cmd.CmdType = F_ATO_MIXER;
            var data = getDefData(cmd);
            for (int i = 0; i < 12; i++)
            {
                // Each even flag is held until its odd partner arrives, then GetAutoMixByte packs
                // the pair.
                if (i % 2 == 0)
                {
                    value1 = device.autoMix.autoMix[i];
                }
                else
                {
                    value2 = device.autoMix.autoMix[i];
                    data[index++] = GetAutoMixByte(value1, value2);
                }
            }

            CheckSum(ref data);
            return data;
        }

        public byte[] CMD_Lock(int lockFlag, byte[] pwds)
        {
            Cmd cmd = new Cmd();
            // 24 bytes: four password bytes at 11 to 14 (pwds needs four), lockFlag at 15,
            // checksum at 19.
            cmd.Length = 24;
            cmd.CmdType = F_LOCK;
            var data = getDefData(cmd);
            for (int i = 11, j = 0; i < 15; i++, j++)
            {
                data[i] = pwds[j];
            }

            data[15] = (byte)lockFlag;
            CheckSum(ref data);
            return data;
        }

        public byte[] CMD_GET_DANTE_CH_NAME()
        {
            Cmd cmd = new Cmd();
            // 16 bytes with no payload; the checksum sits at 11.
            cmd.Length = 16;
            cmd.CmdType = F_GET_DANTE_CHNAME;
            var data = getDefData(cmd);
            CheckSum(ref data);
            return data;
        }

        public byte[] CMD_DANTE_ROUT_RECALL()
        {
            Cmd cmd = new Cmd();
            cmd.Length = 16;
            cmd.CmdType = F_Dante_Rout_Recall;
            var data = getDefData(cmd);
            // Header ID bytes 5 to 8 are forced to 0xFF before the checksum.
            for (int i = 5; i < 9; i++)
            {
                data[i] = 0xFF;
            }
            CheckSum(ref data);
            return data;
        }

        public byte[] CMD_AutoMixer_Other()
        {
            Cmd cmd = new Cmd();
            cmd.Length = 25;
            cmd.CmdType = F_ATO_MIXER_OTHER;
            var data = getDefData(cmd);
            // 25 bytes: power at 11 and time at 15 as a single byte, so only its low byte
            // survives, unlike the split by 100 in PCLoadSceneAutoMix. Bytes 12 to 14 are zero,
            // and the checksum sits at 20.
            data[11] = (byte)device.autoMix.autoMixPower;
            data[15] = (byte)device.autoMix.autoMixTime;
            CheckSum(ref data);
            return data;
        }

        /// <summary>
        /// The first flag goes in the low nibble and the second in the high one: (1, 0) gives 0x01
        /// and (0, 1) gives 0x10. Any other pair, including values other than 0 and 1, gives 0x11.
        /// </summary>
        public byte GetAutoMixByte(int value1, int value2)
        {
            if (value1 == 0 && value2 == 0)
                return 0x00;
            else if (value1 == 1 && value2 == 0)
                return 0x01;
            else if (value1 == 0 && value2 == 1)
                return 0x10;
            else
                return 0x11;
        }

        /// <summary>
        /// String form of the same mapping, so "01" means only the first flag is set.
        /// </summary>
        public string GetAutoMHexStr(int value1, int value2)
        {
            if (value1 == 0 && value2 == 0)
                return "00";
            else if (value1 == 1 && value2 == 0)
                return "01";
            else if (value1 == 0 && value2 == 1)
                return "10";
            else
                return "11";
        }

        public byte[] CMD_Duck_Priority(int chPos)
        {
            // 27 bytes: chPos at 11 as given, ten packed level bytes at 12 to 21, checksum at 22.
            string str = "";
            int index = 0x0C;
            var ducker = device.ducker;
            Cmd cmd = new Cmd();
            cmd.Length = 27;
            cmd.CmdType = F_DUCKER_PRIORITY;
            var data = getDefData(cmd);
            data[11] = (byte)chPos;
            // Each even level becomes the high hex digit and the next odd level the low one, and
            // the two-digit string is then parsed as hex: 3 and 12 give "3C", which is 60.
            for (int i = 0; i < UTRAL_LocalID_High * 2; ++i)
            {
                if (i % 2 == 0)
                {
                    str = getHexNum(ducker.arrLevel[chPos][i]);
                }
                else
                {
                    str = str + getHexNum(ducker.arrLevel[chPos][i]);
                    data[index++] = byte.Parse(str, System.Globalization.NumberStyles.HexNumber);
                    str = "";
                }
            }
            CheckSum(ref data);
            return data;
        }
        /// <summary>
        /// Maps 0 to 9 to their digit and 10 to 14 to A to E; 15 and anything above become F. A
        /// negative value yields a string such as "-3", which byte.Parse with HexNumber rejects.
        /// </summary>
        public string getHexNum(int num)
        {
            if (num < UTRAL_LocalID_High) { return "" + num; }
            else if (num == UTRAL_LocalID_High)
                return "A";
            else if (num == 11)
                return "B";
            else if (num == 12)
                return "C";
            else if (num == 13)
                return "D";
            else if (num == 14)
                return "E";
            else return "F";
        }

        public byte[] IN_DELAY(int chPos)
        {
            int index = 0;
            int delayTime = device.m_ChanelEdit[chPos].delayTime;
            Cmd cmd = new Cmd();
            cmd.Length = 23;
            // Channels 0 to 11 use the input type and 12 to 23 the output type; byte 11 is the
            // position within the bank plus one, so chPos 13 gives 2.
            cmd.CmdType = (chPos < 12 ? F_InputDelay : F_OutputDelay);
            var data = getDefData(cmd);
            if (chPos > 11)
                index = chPos - 12;
            else
                index = chPos;
            data[11] = (byte)(index + 1);
            data[12] = (byte)(device.m_ChanelEdit[chPos].delayPower);
            // The delay time is big-endian: 300 becomes 1 and 44.
            data[13] = (byte)(delayTime / 256);
            data[14] = (byte)(delayTime % 256);
            CheckSum(ref data);
            return data;
        }

        public byte[] DC48V(Device device)
        {
            Cmd cmd = new Cmd();
            cmd.Length = 31;
            cmd.CmdType = F_DC48V;
            // The flags come from the device argument, but the header IDs come from the current
            // device.
            var data = getDefData(cmd);
            int index = 0x0B;
            // Twelve 48V flags at 11 to 22, one per input; the checksum sits at 26.
            for (int i = 0; i < 12; i++)
            {
                data[index++] = (byte)device.m_ChanelEdit[i].DC48VFlag;
            }
            CheckSum(ref data);
            return data;
        }

        public byte[] CMD_Invert(Device device, int chPos)
        {
            Cmd cmd = new Cmd();
            cmd.Length = 31;
            cmd.CmdType = (chPos < 12 ? F_InputInvert : F_OutputInvert);
            var data = getDefData(cmd);
            int index = 0x0B;

            // Sends the whole bank: all 12 input flags when chPos is below 12, otherwise all 12
            // output flags from channels 12 to 23.
            for (int i = 0; i < 12; i++)
            {
                int realIndex = 0;
                if (chPos < 12)
                {
                    realIndex = i;
                    data[index++] = (byte)device.m_ChanelEdit[realIndex].invert;
                }
                else
                {
                    realIndex = i + 12;
                    data[index++] = (byte)device.m_ChanelEdit[realIndex].invert;
                }
            }
            CheckSum(ref data);
            return data;
        }

        public byte[] EQ_FLAT(int chPos)
        {
            int index = 0;
            Cmd cmd = new Cmd();
            cmd.Length = 20;
            cmd.CmdType = (chPos < 12 ? F_In_EQ_Flat : F_Out_EQ_Flat);
            var data = getDefData(cmd);
            if (chPos > 11)
                index = chPos - 12;
            else
                index = chPos;
            // The position within the bank, one-based; the checksum sits at 15.
            data[11] = (byte)(index + 1);
            CheckSum(ref data);
            return data;
        }

        public byte[] CMD_Mute()
        {
            Cmd cmd = new Cmd();
            cmd.Length = 31;
            cmd.CmdType = F_MUTE;
            var data = getDefData(cmd);
            int index = 0x0B;
            // Twelve bytes, one per channel pair, with input i and output i + 12 combined by
            // GetMuteData.
            for (int i = 0; i < 12; i++)
            {
                data[index++] = (byte)GetMuteData(i);
            }

            CheckSum(ref data);
            return data;
        }

        public byte[] CMD_Ducker(int pos)
        {
            var ducker = device.ducker;
            Cmd cmd = new Cmd();
            cmd.Length = 22;
            cmd.CmdType = F_DUCKER;
            var data = getDefData(cmd);
            // pos is sent as given. Byte 14 stays zero, and byte 15 carries only the low byte of
            // act, unlike the split by 100 in PCLoadSceneDucker.
            data[11] = (byte)pos;
            data[12] = (byte)(ducker.thresValues[pos]);
            data[13] = (byte)(ducker.depthValues[pos]);

            data[15] = (byte)(ducker.actValues[pos]);

            data[16] = (byte)(ducker.bypassValues[pos]);
            CheckSum(ref data);
            return data;
        }

        public byte[] CMD_Gain(int type)
        {
            int TYPE_IN = 0;
            int TYPE_OUT = 1;
            Cmd cmd = new Cmd();
            cmd.Length = 31;
            // Type 0 selects the inputs; any other value selects the outputs, channels 12 to 23.
            cmd.CmdType = (type == TYPE_IN ? F_IN_GAIN : F_OUT_GAIN);
            var data = getDefData(cmd);
            for (int i = 11, j = 0; j < 12; j++)
            {
                int index = type == TYPE_IN ? j : j + 12;
                data[i++] = (byte)(device.m_ChanelEdit[index].chGain);
            }
            CheckSum(ref data);
            return data;
        }

        /// <summary>
        /// Input mute goes in the high nibble and output mute in the low one: input 1 with output 0
        /// gives 16. Any other combination, including values other than 0 and 1, gives 17. chPos
        /// must be 0 to 11.
        /// </summary>
        public int GetMuteData(int chPos)
        {
            int data1 = device.m_ChanelEdit[chPos].chMute;
            int data2 = device.m_ChanelEdit[chPos + 12].chMute;
            if (data1 == 0 && data2 == 0) return 0;
            else if (data1 == 0 && data2 == 1) return 1;
            else if (data1 == 1 && data2 == 0) return 16;
            else return 17;
        }

        public byte[] CMD_Sensitive()
        {
            Cmd cmd = new Cmd();
            cmd.Length = 31;
            cmd.CmdType = F_Sensitive;
            var data = getDefData(cmd);
            int index = 0x0B;
            // Twelve input sensitivity indexes at 11 to 22.
            for (int i = 0; i < 12; i++)
            {
                data[index++] = (byte)device.m_ChanelEdit[i].sensitivityindex;
            }
            CheckSum(ref data);
            return data;
        }

        public byte[] IN_GATE_EXP(Device device, int chPos)
        {
            var lData = device.m_ChanelEdit[chPos].gateExpData;
            Cmd cmd = new Cmd();
            // 27 bytes, for inputs only; the channel is chPos plus one, with no bank reduction.
            // The fields run bypass, threshold, ratio, attack, release, an order that differs from
            // PCLoadSceneDsp.
            cmd.Length = 27;
            cmd.CmdType = F_InputExpGATE;
            var data = getDefData(cmd);
            data[11] = (byte)(chPos + 1);
            data[12] = (byte)lData.limit_bypas;
            data[13] = (byte)lData.limit_threshold;
            data[14] = (byte)lData.limit_ratio;
            // Attack and release are big-endian pairs: attack 500 becomes 1 and 244.
            data[15] = (byte)(lData.limit_attack / 256);
            data[16] = (byte)(lData.limit_attack % 256);
            data[17] = (byte)(lData.limit_release / 256);
            data[18] = (byte)(lData.limit_release % 256);
            CheckSum(ref data);
            return data;
        }

        public byte[] COM_DYN(Device device, int chPos)
        {
            int index = 0;
            var lData = device.m_ChanelEdit[chPos].dynLimitData;
            Cmd cmd = new Cmd();
            cmd.Length = 28;
            // Inputs use F_InputExpCOMP and channels 12 to 23 use F_OutputExpCOMP; byte 11 is the
            // bank position plus one. The fields follow the dynamics order of PCLoadSceneDsp.
            cmd.CmdType = (chPos < 12 ? F_InputExpCOMP : F_OutputExpCOMP);
            var data = getDefData(cmd);
            if (chPos > 11)
                index = chPos - 12;
            else
                index = chPos;
            data[11] = (byte)(index + 1);
            data[12] = (byte)lData.limit_threshold;
            data[13] = (byte)(lData.limit_attack / 256);
            data[14] = (byte)(lData.limit_attack % 256);
            data[15] = (byte)(lData.limit_release / 256);
            data[16] = (byte)(lData.limit_release % 256);
            data[17] = (byte)lData.limit_ratio;
            data[18] = (byte)lData.limit_gain;
            data[19] = (byte)lData.limit_bypas;
            CheckSum(ref data);
            return data;
        }

        public byte[] EQ_DSP(FFT.EQParam eq, int chPos, int eqPos)
        {
            int index = 0;
            Cmd cmd = new Cmd();
            cmd.Length = 28;
            // 28 bytes: bank position at 11, band number at 12, type at 13, frequency at 14 and
            // 15, Q at 16, gain at 17, band bypass at 18, channel EQ bypass at 19, checksum at 23.
            cmd.CmdType = (chPos < 12 ? F_InputEQ : F_OutputEQ);
            var data = getDefData(cmd);
            if (chPos > 11)
                index = chPos - 12;
            else
                index = chPos;
            data[11] = (byte)(index + 1);
            data[12] = convertEQPos(eqPos);
            // The type encoding matches PCLoadSceneDsp: bands 0 to 7 send TypeIndex plus one, and
            // bands 8 and 9 send 0 or TypeIndex plus 3.
            if (eqPos < 8)
                data[13] = (byte)(eq.TypeIndex + 1);
            else
                data[13] = (eq.TypeIndex > 0) ? ((byte)(3 + eq.TypeIndex)) : ((byte)0);

            data[14] = (byte)(eq.FreqIndex / 100);
            data[15] = (byte)(eq.FreqIndex % 100);
            data[16] = (byte)(eq.QIndex);
            data[17] = (byte)(eq.GainIndex);
            data[18] = (eq.ByPass);
            data[19] = (byte)device.m_ChanelEdit[chPos].eqAll_bypas;
            CheckSum(ref data);
            return data;
        }

        /// <summary>
        /// Band numbering on the wire: band 8 is 1, band 9 is 2, and bands 0 to 7 are 3 to 10, the
        /// same order in which PCLoadSceneDsp writes them.
        /// </summary>
        public byte convertEQPos(int eqPos)
        {
            if (eqPos == 8)
                return 1;
            else if (eqPos == 9)
                return 2;
            else return (byte)(eqPos + 3);
        }

        private byte[] getDefData(Cmd cmd)
        {
            // The new array is zeroed, so fields a builder does not write go out as 0. Every
            // builder here uses a Length of at least 16, which keeps bytes 0 to 10, the checksum
            // slot at Length - 5 and the trailer apart.
            byte[] data = new byte[cmd.Length];
            if (data != null)
            {
                data[0] = cmd.Start_Bit_0;
                data[1] = cmd.Start_Bit_1;
                data[2] = cmd.Start_Bit_2;
                // Big-endian length: 1329 becomes 5 and 49.
                data[3] = (byte)(cmd.Length / 256);
                data[4] = (byte)(cmd.Length % 256);
                //dcc id
                data[5] = (byte)(device.AppId / 256);
                data[6] = (byte)(device.AppId % 256);
                data[7] = (byte)(device.HDevId);
                data[8] = (byte)(device.LDevId);
                data[9] = (byte)(cmd.CmdType / 256);
                // UTRAL_LocalID_High is 10 here and serves as an index: byte 10 holds the low byte
                // of the type.
                data[UTRAL_LocalID_High] = (byte)(cmd.CmdType % 256);
                // Fixed four-byte trailer: 10, 244, 170, 64.
                data[cmd.Length - 4] = (byte)(UTRAL_LocalID_High);
                data[cmd.Length - 3] = (byte)(UTRAL_LocalID_Low);
                data[cmd.Length - 2] = (byte)(F_CLEAR_BUFF);
                data[cmd.Length - 1] = (byte)(UTRAL_End);
                return data;
            }
            else return data;
        }

        /// <summary>
        /// Same layout as getDefData, but the IDs come from the device argument, and the current
        /// device is left unchanged.
        /// </summary>
        private byte[] getDefData2(Cmd cmd, bean.Device device)
        {
            byte[] data = new byte[cmd.Length];
            if (data != null)
            {
                data[0] = cmd.Start_Bit_0;
                data[1] = cmd.Start_Bit_1;
                data[2] = cmd.Start_Bit_2;
                data[3] = (byte)(cmd.Length / 256);
                data[4] = (byte)(cmd.Length % 256);
                //dcc id
                data[5] = (byte)(device.AppId / 256);
                data[6] = (byte)(device.AppId % 256);
                data[7] = (byte)(device.HDevId);
                data[8] = (byte)(device.LDevId);
                data[9] = (byte)(cmd.CmdType / 256);
                data[UTRAL_LocalID_High] = (byte)(cmd.CmdType % 256);
                data[cmd.Length - 4] = (byte)(UTRAL_LocalID_High);
                data[cmd.Length - 3] = (byte)(UTRAL_LocalID_Low);
                data[cmd.Length - 2] = (byte)(F_CLEAR_BUFF);
                data[cmd.Length - 1] = (byte)(UTRAL_End);
                return data;
            }
            else return data;
        }

        /// <summary>
        /// Same layout using the device argument, except that the second-to-last trailer byte is
        /// F_COPY (85) instead of F_CLEAR_BUFF; only GetCutSendData calls it.
        /// </summary>
        private byte[] getDefDanteData(Cmd cmd, bean.Device device)
        {
            byte[] data = new byte[cmd.Length];
            if (data != null)
            {
                data[0] = cmd.Start_Bit_0;
                data[1] = cmd.Start_Bit_1;
                data[2] = cmd.Start_Bit_2;
                data[3] = (byte)(cmd.Length / 256);
                data[4] = (byte)(cmd.Length % 256);
                //dcc id
                data[5] = (byte)(device.AppId / 256);
                data[6] = (byte)(device.AppId % 256);
                data[7] = (byte)(device.HDevId);
                data[8] = (byte)(device.LDevId);
                data[9] = (byte)(cmd.CmdType / 256);
                data[UTRAL_LocalID_High] = (byte)(cmd.CmdType % 256);
                data[cmd.Length - 4] = (byte)(UTRAL_LocalID_High);
                data[cmd.Length - 3] = (byte)(UTRAL_LocalID_Low);
                data[cmd.Length - 2] = (byte)(F_COPY);
                data[cmd.Length - 1] = (byte)(UTRAL_End);
                return data;
            }
            else return data;
        }

        /// <summary>
        /// Stores at Length - 5 the XOR of every other byte, so the XOR of the whole frame becomes
        /// 0, which is the condition CheckSum(List) tests. It must run after every other byte is
        /// written.
        /// </summary>
        public static void CheckSum(ref byte[] data)
        {
            int length = data.Length;
            // Zeroing the slot first keeps any value already there out of the XOR, so calling it
            // twice gives the same result.
            data[length - 5] = 0;
            byte checksum = 0;
            for (int i = 0; i < length; i++)
            {
                checksum ^= data[i];
            }
            data[length - 5] = checksum;
        }
    }
}
