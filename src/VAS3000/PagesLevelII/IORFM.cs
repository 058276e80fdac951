/*
 * Holds the settings of a device with up to 96 zones and converts them to and from the byte
 * package exchanged with it. The package is a 22-byte header (zone count, 16-byte device name and
 * five single-byte settings) followed by one 68-byte record per active zone. loadPacakge parses
 * that layout, getPacakgeOfData builds it, and getPackNum derives a value from its length.
 * Per-zone data lives in fixed arrays of 96 rows, which the constructor and Data_Res allocate; the
 * helper methods clear, fill or copy these rows by zone index.
 */
using System;
using System.Collections.Generic;

using System.Diagnostics;
using VAS3000.PagesLevelII;
using VAS3000.Adapter;
using VAS3000.PagesLevelII;
using System.Linq;
using System.Windows;

namespace VAS3000.PagesLevelII
{
    [Serializable]
    public class IORFM:IOCommon
    {
        /// <summary>
        /// Static, so every instance shares one file filter and one extension.
        /// </summary>
        public static string fileFilter = "RPM200 File(*.RPM2)|*.RPM2";
        public static string fileExeName = "RPM2";
        /// <summary>
        /// Number of zones actually sent and parsed. loadPacakge caps it at 96, and
        /// getPacakgeOfData writes exactly this many zone records.
        /// </summary>
        public byte m_maxZoneSetting;
        public byte m_chimeSelect;
        /// <summary>
        /// keyFunction and messageSelectIndex hold one byte per zone. loadPacakge stores 0 for any
        /// key function value above 16.
        /// </summary>
        public byte[] keyFunction;
        public byte[] messageSelectIndex;
        /// <summary>
        /// 96 zones of 50 raw bytes each, passed through unchanged in both directions.
        /// </summary>
        public byte[][] m_rpmData;
        public byte[][] m_zoneName;
        public byte m_talkFunKey;
        public byte m_chimeVolume;
        public byte m_micVolume;
        public byte m_priority;
        /// <summary>
        /// Allocates all 96 zones, so every index from 0 to 95 is valid for the per-zone methods
        /// below. At first only one zone is active.
        /// </summary>
        public IORFM()
        {
            m_talkFunKey = 0;

            AppID = 40;

            m_rpmData = new byte[96][];
            for (int i = 0; i < 96; i++)
            {
                m_rpmData[i] = new byte[50];
                Array.Clear(m_rpmData[i], 0, 50);
            }
            m_maxZoneSetting = 1;
            keyFunction = new byte[96];
            messageSelectIndex = new byte[96];
            m_zoneName = new byte[96][];
            for (int i = 0; i < 96; i++)
            {
                m_zoneName[i] = new byte[16];
                setRMPZoneName(i, "Zone");
            }
            m_chimeSelect = 0;
            m_priority = 0;
            m_micVolume = 0;
            m_chimeVolume = 0;
            m_talkFunKey = 1;
            Debug.WriteLine("IORPM 200 i s created now...");


        }
        /// <summary>
        /// Reallocates every array instead of clearing in place, so row references taken earlier
        /// from m_rpmData or m_zoneName no longer track this object. It also enables 6 zones, sets
        /// both volumes to 4 and renames the device.
        /// </summary>
        public void Data_Res()
        {
            m_talkFunKey = 0;

            AppID = 39;

            m_rpmData = new byte[96][];
            for (int i = 0; i < 96; i++)
            {
                m_rpmData[i] = new byte[50];
                Array.Clear(m_rpmData[i], 0, 50);
            }
            m_maxZoneSetting = 6;
            keyFunction = new byte[96];
            messageSelectIndex = new byte[96];
            m_zoneName = new byte[96][];
            for (int i = 0; i < 96; i++)
            {
                m_zoneName[i] = new byte[16];
                setRMPZoneName(i, "Zone");
            }
            m_chimeSelect = 0;
            m_priority = 0;
            m_micVolume = 4;
            m_chimeVolume = 4;
            m_talkFunKey = 1;
            setDevName("RPM-600");

        }
        /// <summary>
        /// 設備連線取得資料包數計算
        /// </summary>
        public int getPackNum()
        {
            // The package length plus 30 is passed to CDefine.gPKCount. For example, with 6 zones
            // the package is 22 + 6 × 68 = 430 bytes, so 460 is passed.
            return CDefine.gPKCount(this.getPacakgeOfData().Length + 30);
        }
        public void setKeyFunction(int keyIndex, byte selectionIndex)
        {
            keyFunction[keyIndex] = selectionIndex;
        }

        /// <summary>
        /// Copies into this object's existing arrays, so both objects must already hold 96 rows of
        /// 50-byte data and 16-byte names. A null source leaves this object unchanged.
        /// </summary>
        public void copyFrom(IORFM srcRFM)
        {
            if (srcRFM != null)
            {
                AppID = srcRFM.AppID;
                DevID = srcRFM.DevID;
                m_priority = srcRFM.m_priority;
                m_chimeSelect = srcRFM.m_chimeSelect;
                m_micVolume = srcRFM.m_micVolume;
                m_chimeVolume = srcRFM.m_chimeVolume;

                m_talkFunKey = srcRFM.m_talkFunKey;
                m_McuVer = srcRFM.m_McuVer;
                m_maxZoneSetting = srcRFM.m_maxZoneSetting;
                Array.Clear(m_DeviceName, 0, 16);
                Array.Copy(srcRFM.m_DeviceName, m_DeviceName, 16);
                Array.Copy(srcRFM.keyFunction, keyFunction, 96);
                Array.Copy(srcRFM.messageSelectIndex, messageSelectIndex, 96);
                for (int i = 0; i < 96; i++)
                {
                    Array.Clear(m_rpmData[i], 0, 50);
                    Array.Copy(srcRFM.m_rpmData[i], m_rpmData[i], 50);
                    Array.Clear(m_zoneName[i], 0, 16);
                    Array.Copy(srcRFM.m_zoneName[i], m_zoneName[i], 16);
                }
            }
        }

        public void clearRPMData_withZonindex(int index)
        {
            Array.Clear(m_rpmData[index], 0, 50);
        }
        public void resetAllZoneData()
        {
            for (int i = 0; i < 96; i++)
            {
                clearRPMData_withZonindex(i);
            }
        }
        /// <summary>
        /// Replaces the row with a new 50-byte array filled with 0xFF rather than writing into the
        /// old one. clearRPMData_withZonindex, by contrast, zeroes the row in place.
        /// </summary>
        public void setRPMData_withZonindex(int index)
        {
            m_rpmData[index] = Enumerable.Repeat((byte)0xff, 50).ToArray();
        }
        public void setAllZoneDatas()
        {
            for (int i = 0; i < 96; i++)
            {
                setRPMData_withZonindex(i);
            }
        }


        public string nameOfZone(int chindex)
        {
            return CommLibrary.UtilCover.bytesToString(m_zoneName[chindex], 16);
        }



        /// <summary>
        /// Copies mdata[i].Length bytes per zone, so mdata needs at least 96 rows and no row may be
        /// longer than 16 bytes, or Array.Copy throws. When a row is shorter, the bytes after it
        /// keep their old values.
        /// </summary>
        public void copyAllZoneName(byte[][] mdata)
        {
            if (mdata == null)
                return;
            for (int i = 0; i < 96; i++)
            {
                Array.Copy(mdata[i], m_zoneName[i], mdata[i].Length);
            }
        }

        /// <summary>
        /// Clears all 16 bytes before copying, so a shorter name is followed by zeros rather than
        /// by the tail of the previous name.
        /// </summary>
        public void setRMPZoneName(int index, string strname)
        {
            byte[] tmp = CommLibrary.UtilCover.stringToBytes(strname, 16);
            Array.Clear(m_zoneName[index], 0, 16);
            Array.Copy(tmp, m_zoneName[index], tmp.Length);
        }
        public void resetAllZoneName()
        {
            if (m_zoneName == null)
                return;
            for (int i = 0; i < 96; i++)
            {
                Array.Clear(m_zoneName[i], 0, 16);
            }
        }
        /// <summary>
        /// Builds a flat 4800-byte buffer holding the 50-byte data of all 96 zones in order,
        /// regardless of m_maxZoneSetting, with no names or key bytes. Zone i starts at byte i ×
        /// 50.
        /// </summary>
        public byte[] getPacakgeIIOfData()
        {

            int index = 0;
            byte[] sendbuf = new byte[50 * 96];

            for (int i = 0; i < 96; i++)
            {
                for (int k = 0; k < 50; k++)
                {
                    sendbuf[index++] = m_rpmData[i][k];
                }
                CommLibrary.IPProces.printAryByte("Set RPM zone" + i, m_rpmData[i]);
            }
            return sendbuf;
        }
        /// <summary>
        /// load data package from external data array
        /// <para> this action is taken as once the  data is received </para>
        /// </summary>

        public override void loadPacakge(byte[] m_data, bool isRecall)
        {
            int index = 0, i = 0;
            int realIndex = 0;
            // The header is 22 bytes: zone count, 16-byte name and five single-byte settings. With
            // a recall header, 11 more bytes come first, so 33 is the shortest input accepted.
            if (m_data == null || m_data.Length < 33)
                return;
            if (isRecall)//Except Recall Header
                realIndex += 11;
            // The count is clamped to 96 because it indexes the per-zone arrays below.
            m_maxZoneSetting = m_data[realIndex++];
            if (m_maxZoneSetting > m_rpmData.Length)
                m_maxZoneSetting = (byte)m_rpmData.Length;



            for (i = 0; i < 16; i++)
            {
                m_DeviceName[i] = m_data[realIndex++];
            }
            m_chimeSelect = m_data[realIndex++];
            m_talkFunKey = m_data[realIndex++];
            m_chimeVolume = m_data[realIndex++];
            m_micVolume = m_data[realIndex++];
            m_priority = m_data[realIndex++];
            // Zone records start after the header: offset 33 with a recall prefix, 22 without.
            realIndex = isRecall ? 33 : 22;
            // Each zone record is 68 bytes: 50 data, 16 name, one key function and one message
            // index. The loop stops when the next full record would run past the input, and zones
            // beyond that point keep their earlier values. For example, 33 + 2 × 68 = 169 bytes of
            // recall data fill two zones.
            for (index = 0; index < m_maxZoneSetting && realIndex + 68 <= m_data.Length; index++)
            {
                for (i = 0; i < 50; i++)
                {
                    m_rpmData[index][i] = m_data[realIndex++];
                }
                for (i = 0; i < 16; i++)
                {
                    m_zoneName[index][i] = m_data[realIndex++];
                }
                byte keyFunc=m_data[realIndex++];
                keyFunction[index] = (byte)((keyFunc<=16)?keyFunc:0);
                messageSelectIndex[index] = m_data[realIndex++];
            }
            Debug.WriteLine("receive all RFM/RPM data {0} finished ", realIndex);



        }
        /// <summary>
        /// Writes the same layout loadPacakge reads when there is no recall prefix: 22 header
        /// bytes, then 68 bytes per active zone, giving 22 + 68 × m_maxZoneSetting bytes in total.
        /// </summary>
        public override byte[] getPacakgeOfData()
        {
            List<byte> dataBuffer = new List<byte>();
            int i = 0;
            int j = 0;

            dataBuffer.Add(this.m_maxZoneSetting);

            for (j = 0; j < 16; j++)
            {
                dataBuffer.Add(this.m_DeviceName[j]);
            }

            dataBuffer.Add(this.m_chimeSelect);
            dataBuffer.Add(this.m_talkFunKey);
            dataBuffer.Add(this.m_chimeVolume);
            dataBuffer.Add(this.m_micVolume);
            dataBuffer.Add(this.m_priority);
            
            for (i = 0; i < this.m_maxZoneSetting; i++)
            {
                for (j = 0; j < 50; j++)
                {
                    dataBuffer.Add(this.m_rpmData[i][j]);
                }

                for (j = 0; j < 16; j++)
                {
                    dataBuffer.Add(this.m_zoneName[i][j]);
                }
                dataBuffer.Add(this.keyFunction[i]);
                dataBuffer.Add(this.messageSelectIndex[i]);
            }
            return dataBuffer.ToArray();
        }

        /// <summary>
        /// Resets zone data, key functions and message indexes for all 96 zones. Zone names, the
        /// zone count and the header settings are left unchanged.
        /// </summary>
        public void setAllDataToDefault()
        {
            for (int i = 0; i < 96; i++)
            {
                m_rpmData[i] = new byte[50];
                Array.Clear(m_rpmData[i], 0, 50);
                keyFunction[i] = 0;
                messageSelectIndex[i] = 0;
            }
        }
    }
}
