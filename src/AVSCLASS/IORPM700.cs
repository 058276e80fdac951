/*
 * Holds a panel device's configuration and converts it to and from the flat byte packages
 * exchanged with the device. The state lives in fixed-size byte buffers: 64 zones, each with 25
 * twelve-bit key-status words and a 16-byte name, plus 300 key names and 16 message names of 16
 * bytes each. Alongside these are the language mode, zone count, device name, talk key, volumes
 * and priority. getPacakgeOfData and loadPacakge use one layout for everything, the PartI and
 * PartII variants split it into zone data and key names, and message names travel separately. Only
 * the first m_maxZoneSetting zones go into or come out of a package.
 */
namespace LanleVio.AVSCLASS
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using VAS3000.Adapter;
    using VAS3000.PagesLevelII;
    using CommLibrary;
    using System.Diagnostics;
    using System.Windows;

    [Serializable]
    public class IORPM700 : IOCommon
    {
        /// <summary>
        /// Width in bytes of the device name buffer inherited from IOCommon.
        /// </summary>
        public const int Len_Dev = 16;
        public byte devLanguageMode;
        /// <summary>
        /// Number of zones included in packages. loadPacakge accepts 0 to 64.
        /// </summary>
        public int m_maxZoneSetting;
        public byte mPriority;
        public byte m_chimeVolume;
        public byte mMicVolume;
        public byte mTalkFunKey;
        public byte[] m_surveParm;
        public const int Len_SurveParm = 6;
        public const int MaxZone = 64;

        public const int MaxKeyNumber = 300;
        public const int Len_Name = 16;
        /// <summary>
        /// Flat 300 × 16 byte block in row-major order, so key n occupies bytes n*16 to n*16+15.
        /// The offset arithmetic in setKeyName, keyNameOfindex and copyFrom relies on this.
        /// </summary>
        public byte[,] m_keyName = new byte[MaxKeyNumber, Len_Name]; // 300 * 16B

        /// <summary>
        /// Holds 64 zones × 25 words, with the inner arrays allocated by the constructor. Each word
        /// carries 12 bits and is sent as two 6-bit bytes.
        /// </summary>
        public ushort[][] m_keyStatus = new ushort[64][];

        public byte[][] m_zoneName;
        public const int Max_MsgNum = 16;
        public const int Max_MsgLenName = 16;
        public byte[][] m_msgName;
        /// <summary>
        /// A value of 0 makes getPackNum size the configuration package. Any other value sizes the
        /// message-name package.
        /// </summary>
        public byte indexOfPanelFlag = 0;

        public const int Max_RPM700Zones = 64;

        /// <summary>
        /// Number of key-status words per zone.
        /// </summary>
        public const int Max_PerPage = 25;

        public int currentZoneindex;

        /// <summary>
        /// Zeroes every zone's key status and restores the default names Zone01 to Zone64. Key
        /// names and message names are left as they are.
        /// </summary>
        public void initialConfigure()
        {
            for (int i = 0; i < 64; i++)
            {
                clearAllKeyStatus(i);
                setRMPZoneName(i, string.Format("Zone{0}", (i + 1).ToString("D2")));
            }
        }

        public void setKeyName(string strKName, int indexkey)
        {
            if (indexkey < 0 || indexkey >= MaxKeyNumber)
                return;
            // Clears the key's 16-byte row in the flattened block before copying.
            Array.Clear(m_keyName, indexkey * 16, 16);
            // Padding counts characters, not bytes, and only the first 16 encoded bytes are
            // copied. Example: "Key1" becomes 4 text bytes followed by 12 zeros.
            byte[] utf8Bytes = Encoding.UTF8.GetBytes(strKName.Trim().PadRight(16, '\0'));
            Buffer.BlockCopy(utf8Bytes, 0, m_keyName, indexkey * 16, 16);
        }

        public string keyNameOfindex(int index)
        {
            byte[] keyN = new byte[Len_Name];
            Array.Clear(keyN, 0, 16);
            // Copies the requested row out of the flat block, starting at byte offset index * 16.
            Buffer.BlockCopy(m_keyName, index * 16, keyN, 0, Len_Name);
            return UtilCover.BytesToUTF8String(keyN, Len_Name).Trim();
        }

        public string nameForDevice()
        {
            return UtilCover.bytesToString(m_DeviceName, Len_Name).Trim();
        }

        public void clearAllKeyStatus(int zonindex)
        {
            if (zonindex < 0 || zonindex >= Max_RPM700Zones)
                return;
            // Zeroes all 25 words. Indexes outside 0 to 63 are ignored.
            Array.Clear(m_keyStatus[zonindex], 0, Max_PerPage);
        }

        public void selectAllKeyStatus(int zonindex)
        {
            if (zonindex < 0 || zonindex >= Max_RPM700Zones)
                return;
            // 0xFFF sets all 12 bits of each word. A new array replaces the zone's old one, so any
            // reference held to the old array keeps the old values.
            m_keyStatus[zonindex] = Enumerable.Repeat<ushort>(0xFFF, Max_PerPage).ToArray<ushort>();
        }

        public IORPM700()
        {
            if (m_surveParm == null)
            {
                m_surveParm = new byte[Len_SurveParm];
            }

            mTalkFunKey = 0; //low byte is TalkFunKey 
            // Every new instance gets the fixed application id 56. copyFrom overwrites it with the
            // source's value.
            AppID = 56;
            if (m_keyName == null)
                m_keyName = new byte[MaxKeyNumber, Len_Name];
            if (m_keyStatus == null)
                m_keyStatus = new ushort[64][];
            // Allocates each zone's 25-word row. clearAllKeyStatus, copyFrom and the package
            // loaders index into these rows.
            for (int i = 0; i < Max_RPM700Zones; i++)
            {
                m_keyStatus[i] = new ushort[Max_PerPage];
            }
            devLanguageMode = 0;//default
            m_maxZoneSetting = 1;//just one zone now.
            m_zoneName = new byte[64][];
            for (int i = 0; i < 64; i++)
            {
                m_zoneName[i] = new byte[16];
                // The D2 format pads the number to two digits, giving Zone01 for zone 0 and Zone64
                // for zone 63.
                setRMPZoneName(i, string.Format("Zone{0}", (i + 1).ToString("D2")));
            }

            m_msgName = new byte[16][];
            for (int i = 0; i < 16; i++)
                m_msgName[i] = new byte[16];
            mPriority = 0;
            mMicVolume = 0;
            mTalkFunKey = 0;
            Debug.WriteLine("IORPM 200 i s created now...");
        }

        /// <summary>
        /// Copies at most 16 bytes, and shorter input leaves the rest of the name zeroed. Null
        /// leaves the name unchanged.
        /// </summary>
        public void setDevNamebytes(byte[] devname)
        {
            if (devname != null)
            {
                Array.Clear(m_DeviceName, 0, Len_Dev);
                if (devname.Length >= Len_Dev)
                {
                    Array.Copy(devname, m_DeviceName, Len_Dev);
                }
                else
                {
                    Array.Copy(devname, m_DeviceName, devname.Length);
                }
            }
        }

        public void setDevNameStr(string devname)
        {
            // Null or empty text leaves the current name untouched. Otherwise the trimmed text
            // replaces it, clamped to 16 bytes.
            if ((object)devname != null && devname.Length >= 1)
            {
                Array.Clear(m_DeviceName, 0, Len_Dev);
                byte[] tempData = UtilCover.stringToUTF8Bytes(devname.Trim(), Len_Dev);
                if (tempData.Length >= Len_Dev)
                {
                    Array.Copy(tempData, m_DeviceName, Len_Dev);
                }
                else
                {
                    Array.Copy(tempData, m_DeviceName, tempData.Length);
                }
            }
        }

        /// <summary>
        /// Passes the selected payload's length plus 30 to CDefine.gPKCount. Example: with a
        /// nonzero flag the message payload is 256 bytes, so 286 is passed.
        /// </summary>
        public int getPackNum()
        {
            if (indexOfPanelFlag == 0)
                return CDefine.gPKCount(this.getPacakgeOfData().Length + 30);
            else
                return CDefine.gPKCount(this.getRPM700MsgData().Length + 30);
        }

        public void setKeyFunction(int keyIndex, byte selectionIndex)
        {
        }

        /// <summary>
        /// Copies the whole state into this object's existing buffers, including all 64 zones
        /// regardless of m_maxZoneSetting. Arrays already handed out therefore stay the ones in
        /// use. A null source changes nothing.
        /// </summary>
        public void copyFrom(IORPM700 srcRFM)
        {
            if (srcRFM != null)
            {
                AppID = srcRFM.AppID;
                DevID = srcRFM.DevID;
                devLanguageMode = srcRFM.devLanguageMode;
                mPriority = srcRFM.mPriority;
                mMicVolume = srcRFM.mMicVolume;
                m_chimeVolume = srcRFM.m_chimeVolume;
                mTalkFunKey = srcRFM.mTalkFunKey;

                m_McuVer = srcRFM.m_McuVer;
                m_maxZoneSetting = srcRFM.m_maxZoneSetting;

                Array.Clear(m_DeviceName, 0, Len_Dev);  // 16
                Array.Copy(srcRFM.m_DeviceName, m_DeviceName, Len_Dev);

                for (int i = 0; i < 64; i++)
                {
                    Array.Clear(m_keyStatus[i], 0, 25);
                    Array.Copy(srcRFM.m_keyStatus[i], m_keyStatus[i], 25);

                    Array.Clear(m_zoneName[i], 0, 16);
                    Array.Copy(srcRFM.m_zoneName[i], m_zoneName[i], 16);
                }

                Array.Clear(m_keyName, 0, 300 * 16); // 300 *16
                // Block copy treats both two-dimensional arrays as one run of 4800 bytes.
                Buffer.BlockCopy(srcRFM.m_keyName, 0, m_keyName, 0, 300 * 16);// 300 *16

                for (int i = 0; i < 16; i++)
                {
                    Array.Clear(m_msgName[i], 0, 16);
                    Array.Copy(srcRFM.m_msgName[i], m_msgName[i], 16);
                }
            }
        }

        /// <summary>
        /// Zeroes key status for all 64 zones and leaves zone names in place.
        /// </summary>
        public void resetAllZoneData()
        {
            for (int i = 0; i < Max_RPM700Zones; i++)
            {
                this.clearAllKeyStatus(i);
            }
        }

        public string nameOfZone(int chindex)
        {
            return UtilCover.bytesToString(m_zoneName[chindex], 16);
        }

        /// <summary>
        /// Expects at least 64 rows. Each row is copied at its own length without clearing the
        /// target first, so bytes past a short row keep their earlier values.
        /// </summary>
        public void copyAllZoneName(byte[][] mdata)
        {
            if (mdata == null)
                return;
            for (int i = 0; i < Max_RPM700Zones; i++)
            {
                Array.Copy(mdata[i], m_zoneName[i], mdata[i].Length);
            }
        }

        /// <summary>
        /// Accepts indexes 0 to 15 and non-empty text. The trimmed, encoded name is clamped to 16
        /// bytes and the rest of the row is zeroed.
        /// </summary>
        public void setMessageName(int index, string msgName)
        {
            if (index < 0 || index >= 16 || string.IsNullOrEmpty(msgName))
                return;
            byte[] temps = UtilCover.stringToUTF8Bytes(msgName.Trim(), Max_MsgLenName);
            Array.Clear(m_msgName[index], 0, Max_MsgLenName);
            if (temps.Length > Max_MsgLenName)
                Array.Copy(temps, m_msgName[index], Max_MsgLenName);
            else
                Array.Copy(temps, m_msgName[index], temps.Length);
        }

        public string nameOfMessage(int chindex)
        {
            return UtilCover.BytesToUTF8String(m_msgName[chindex], Len_Name);
        }

        /// <summary>
        /// Copies as many bytes as the converter returns into the cleared 16-byte row. Unlike
        /// message names, the text is not trimmed here.
        /// </summary>
        public void setRMPZoneName(int index, string strname)
        {
            if (index < 0 || index >= 64 || string.IsNullOrEmpty(strname))
                return;
            byte[] temps = UtilCover.stringToUTF8Bytes(strname, Len_Name);
            Array.Clear(m_zoneName[index], 0, Len_Name);
            Array.Copy(temps, m_zoneName[index], temps.Length);
        }

        public void resetAllZoneName()
        {
            if (m_zoneName == null)
                return;
            for (int i = 0; i < 64; i++)
            {
                Array.Clear(m_zoneName[i], 0, Len_Name);
            }
        }

        /// <summary>
        /// Clears the names of only the first m_maxZoneSetting zones, the ones a package carries.
        /// </summary>
        public void resetCurrentZoneNumberNames()
        {
            if (m_zoneName == null)
                return;
            for (int i = 0; i < m_maxZoneSetting; i++)
            {
                Array.Clear(m_zoneName[i], 0, Len_Name);
            }
        }

        /// <summary>
        /// Parses the layout that getPacakgeOfData writes, after an 11-byte prefix when isRecall is
        /// true. A zone count above 64 stops parsing with only devLanguageMode already updated.
        /// Each key-status word is rebuilt from two bytes masked to 6 bits: low 0x05 and high 0x01
        /// give (1 &lt;&lt; 6) | 5 = 69.
        /// </summary>
        public override void loadPacakge(byte[] m_data, bool isRecall)
        {
            int i = 0;
            int pos = 0;

            if (isRecall)
                pos += 11;
            devLanguageMode = m_data[pos++];

            // The zone count is big-endian: bytes 0x00 and 0x03 give 3.
            int zoneCount = m_data[pos++] * 256 + m_data[pos++];
            if (zoneCount > Max_RPM700Zones)
                return;
            m_maxZoneSetting = zoneCount;
            for (i = 0; i < 16; i++)
            {
                m_DeviceName[i] = m_data[pos++];
            }

            this.mTalkFunKey = m_data[pos++];
            this.m_chimeVolume = m_data[pos++];
            this.mMicVolume = m_data[pos++];
            this.mPriority = m_data[pos++];

            int j = 0;
            for (i = 0; i < m_maxZoneSetting; i++)
            {
                for (j = 0; j < Max_PerPage; j++)
                {
                    byte low = (byte)(m_data[pos++] & 0x3F);
                    byte high = (byte)(m_data[pos++] & 0x3F);
                    this.m_keyStatus[i][j] = (ushort)((high << 6) | low);
                }
                for (j = 0; j < 16; j++)
                {
                    m_zoneName[i][j] = m_data[pos++];
                }
            }

            for (j = 0; j < MaxKeyNumber; j++)
            {
                for (int k = 0; k < Len_Name; k++)
                {
                    m_keyName[j, k] = m_data[pos++];
                }
            }
            Debug.WriteLine("receive all RFM/RPM data {0} finished ", pos);
            return;
        }

        /// <summary>
        /// 加载原RPM700的数据结构
        /// </summary>
        /// <param name="package"></param>
        public void loadRPM700_Package(byte[] package, int flag)
        {
            // Flag 1 loads zone data, and any other value loads key names.
            if (flag == 1)
                this.loadPacakgePartI(package);
            else
                this.loadPacakgePartII(package);
        }

        /// <summary>
        /// Parses the getPacakgeOfDataPartI layout from fixed offset 12 onward. No language-mode
        /// byte is read, so devLanguageMode keeps its value. A zone count above 64 aborts before
        /// anything changes.
        /// </summary>
        public void loadPacakgePartI(byte[] m_data)
        {
            int i = 0;
            int pos = 0;
            pos = 12;

            int zoneCount = m_data[pos++] * 256 + m_data[pos++];
            if (zoneCount > Max_RPM700Zones)
                return;
            m_maxZoneSetting = zoneCount;
            for (i = 0; i < 16; i++)
            {
                m_DeviceName[i] = m_data[pos++];
            }

            this.mTalkFunKey = m_data[pos++];
            this.m_chimeVolume = m_data[pos++];
            this.mMicVolume = m_data[pos++];
            this.mPriority = m_data[pos++];

            int j = 0;
            for (i = 0; i < m_maxZoneSetting; i++)
            {
                for (j = 0; j < Max_PerPage; j++)
                {
                    byte low = (byte)(m_data[pos++] & 0x3F);
                    byte high = (byte)(m_data[pos++] & 0x3F);
                    this.m_keyStatus[i][j] = (ushort)((high << 6) | low);
                }
                for (j = 0; j < 16; j++)
                {
                    m_zoneName[i][j] = m_data[pos++];
                }
            }

            Debug.WriteLine("receive all RFM/RPM data {0} finished ", pos);
            return;
        }

        /// <summary>
        /// Reads 300 × 16 key-name bytes from offset 12, filling the flat block in row-major order.
        /// </summary>
        public void loadPacakgePartII(byte[] m_data)
        {
            int j;
            int pos = 0;
            int i = 0;

            pos = 12;
            for (j = 0; j < MaxKeyNumber; j++)
            {
                for (int k = 0; k < Len_Name; k++)
                {
                    m_keyName[j, k] = m_data[pos++];
                }
            }

            Debug.WriteLine("receive all RFM/RPM data {0} finished ", pos);
            return;
        }

        /// <summary>
        /// 加载RPM700的消息信息
        /// </summary>
        /// <param name="m_data"></param>
        /// <param name="isRecall"></param>
        public void loadRPM700MsgData(byte[] m_data, bool isRecall)
        {
            int i = 0;
            int j = 0;
            int pos = 0;

            // Recalled data has an 11-byte prefix before the 256 name bytes.
            if (isRecall)
                pos += 11;
            for (i = 0; i < 16; i++)
            {
                for (j = 0; j < 16; j++)
                {
                    m_msgName[i][j] = m_data[pos++];
                }
            }
        }

        /// <summary>
        /// 提取RPM700的信息
        /// </summary>
        /// <returns></returns>
        public byte[] getRPM700MsgData()
        {
            // Always yields 256 bytes: message 0's 16 bytes first, then message 1's, and so on.
            List<byte> bParas = new List<byte>();
            int i = 0;
            int j = 0;

            for (i = 0; i < 16; i++)
            {
                for (j = 0; j < 16; j++)
                {
                    bParas.Add(m_msgName[i][j]);
                }
            }
            return bParas.ToArray();
        }
     
        /// <summary>
        /// Layout is language mode, zone count high and low bytes, 16 name bytes, talk key, chime
        /// volume, mic volume and priority (23 bytes in all). Then come 66 bytes per zone (25 key
        /// words as 50 bytes plus 16 name bytes), then 4800 key-name bytes. One zone gives 23 + 66
        /// + 4800 = 4889 bytes.
        /// </summary>
        public override byte[] getPacakgeOfData()
        {
            List<byte> bParas = new List<byte>();
            int i = 0;
            bParas.Add(this.devLanguageMode);
            bParas.Add((byte)(m_maxZoneSetting / 256));
            bParas.Add((byte)(m_maxZoneSetting % 256));

            for (i = 0; i < 16; i++)
            {
                bParas.Add(m_DeviceName[i]);
            }
            bParas.Add(this.mTalkFunKey);
            bParas.Add(m_chimeVolume);
            bParas.Add(this.mMicVolume);
            bParas.Add(this.mPriority);

            int j = 0;
            for (i = 0; i < m_maxZoneSetting; i++)
            {
                for (j = 0; j < Max_PerPage; j++)
                {
                    ushort usKeyStatus = this.m_keyStatus[i][j];

                    // Splits a 12-bit word into two 6-bit bytes, low first, so 0xFFF gives 0x3F
                    // and 0x3F. Bits above bit 11 are dropped.
                    byte high = (byte)((usKeyStatus & 0xFC0) >> 6);
                    byte low = (byte)(usKeyStatus & 0x3F);
                    bParas.Add(low);
                    bParas.Add(high);
                }
                for (j = 0; j < 16; j++)
                {
                    bParas.Add(m_zoneName[i][j]);
                }
            }

            for (j = 0; j < MaxKeyNumber; j++)
            {
                for (i = 0; i < Len_Name; i++)
                {
                    bParas.Add(this.m_keyName[j, i]);
                }
            }
            return bParas.ToArray();
        }

        public byte[] getPacakgeOfDataPartI()
        {
            List<byte> bParas = new List<byte>();
            int i = 0;
            // The first byte is a literal 1 in place of the language mode. Part II starts with 2
            // instead.
            bParas.Add(1);
            bParas.Add((byte)(m_maxZoneSetting / 256));
            bParas.Add((byte)(m_maxZoneSetting % 256));

            for (i = 0; i < 16; i++)
            {
                bParas.Add(m_DeviceName[i]);
            }
            bParas.Add(this.mTalkFunKey);
            bParas.Add(m_chimeVolume);
            bParas.Add(this.mMicVolume);
            bParas.Add(this.mPriority);

            int j = 0;
            for (i = 0; i < m_maxZoneSetting; i++)
            {
                for (j = 0; j < Max_PerPage; j++)
                {
                    ushort usKeyStatus = m_keyStatus[i][j];

                    byte high = (byte)((usKeyStatus & 0xFC0) >> 6);
                    byte low = (byte)(usKeyStatus & 0x3F);
                    bParas.Add(low);
                    bParas.Add(high);
                }

                for (j = 0; j < 16; j++)
                {
                    bParas.Add(m_zoneName[i][j]);
                }
            }
            return bParas.ToArray();
        }

        /// <summary>
        /// 按键的名称信息
        /// </summary>
        /// <returns></returns>
        public byte[] getPacakgeOfDataPartII()
        {
            List<byte> bParas = new List<byte>();
            int j;
            int i = 0;

            // A leading 2 followed by the 4800 key-name bytes, 4801 in all.
            bParas.Add(2);
            for (j = 0; j < MaxKeyNumber; j++)
            {
                for (i = 0; i < Len_Name; i++)
                {
                    bParas.Add(this.m_keyName[j, i]);
                }
            }

            return bParas.ToArray();
        }

        public void setAllDataToDefault()
        {

        }

        #region filter field here
        /// <summary>
        /// Text in the description|pattern form taken by a file dialog's Filter property.
        /// </summary>
        public static string fileFilter = "RPM200 File(*.RPM2)|*.RPM2";

        public static string fileExeName = "RPM2";
        #endregion
    }
}
