/*
 * Holds one device's channel control names, channel flags, routing flags, and language, lock and
 * page settings, and packs the device name, channel flags and channel names into a byte package of
 * len_sence bytes. The channel count is not fixed: the constructor allocates 13 slots, but RESET
 * reallocates them to left + right, both taken from CDefine for an app ID, and every later channel
 * loop runs over left + right. Until RESET runs, left and right are 0, so InitData, loadPacakge,
 * getPacakgeOfData and copy then process no channels.
 */
using System;
using Microsoft.Win32;
using CommLibrary;
using System.Windows;
using System.IO;
using VAS3000.Adapter;
namespace VAS3000.PagesLevelII
{
    [Serializable]
    public class IORVC100D : VAS3000.PagesLevelII.IOCommon
    {
        public byte[][] m_ChanControlName;
        public byte[] m_RoutingEnableFlag;
        public byte[] m_ChanControlFlag;
        public byte lockflag = 0;
        public byte[] pageFlag;
        public byte[] password;
        public byte[] Firstpassword;
        public byte language = 1;
        public byte IsChangelanguage;
        public int ConnectDevice = 0;
        public int left;
        public int right;
        /// <summary>
        /// Size of m_RoutingEnableFlag, and also the offset InitData subtracts before indexing
        /// CDefine.RVC100Z.
        /// </summary>
        public const int MAX_CH = 7;//最大路由頻道

        public IORVC100D()
        {
            AppID = 41;
            m_ChanControlName = new byte[13][];

            m_ChanControlFlag = new byte[13];
            password = new byte[4];
            Firstpassword = new byte[4];
            

            pageFlag = new byte[3];
            pageFlag[0] = 1;
            for (int i = 0; i < 13; i++)
            {
                m_ChanControlName[i] = new byte[20];
            }
            IsChangelanguage = 0xff;

            m_RoutingEnableFlag = new byte[MAX_CH];

            // Stays 0 until RESET sets it from CDefine.GetRVCLen, and getPacakgeOfData sizes its
            // buffer from it.
            len_sence = 0;
            sFileFilter = "RVC300 File(*.RVC2)|*.RVC2";
            sFileName = "RVC2";
            SetDefault();
        }
        /// <summary>
        /// 重置 IORVC100D
        /// </summary>
        public void RESET(int appid)
        {
            // Replaces the name and flag arrays with new ones of size left + right, dropping the
            // previous names and flags. m_RoutingEnableFlag and pageFlag keep their size.
            left = CDefine.GetRVCNumber(appid);
            right= CDefine.GetRVCNumber2(appid);
            m_ChanControlName = new byte[left + right][];
            m_ChanControlFlag = new byte[left + right];
            for (int i = 0; i < left + right; i++)
            {
                m_ChanControlName[i] = new byte[20];
            }
            len_sence = CDefine.GetRVCLen(appid);
            ConnectDevice = appid;
        }

        /// <summary>
        /// Pads with spaces up to maxlenth. A longer string comes back unchanged because the loop
        /// count is then zero or negative. For example, "AB" with 5 gives "AB" plus three spaces.
        /// </summary>
        public static string AddStringLenth(string sourceStr, int maxlenth)
        {
            string str = sourceStr;
            for (int i = 0; i < (maxlenth - sourceStr.Length); i++)
            {
                str += " ";
            }
            return str;
        }
        /// <summary>
        /// Resets flags and settings only; channel names are left as they are. Before RESET, left
        /// and right are 0, so both channel loops do nothing.
        /// </summary>
        public void SetDefault()
        {
            setDevName(Lib.Controls.LocalizationXamManager.GetString("RVC100Name"));
            IsChangelanguage = 0xff;
            language = 1;
            lockflag = 0;
            for (int i = 0; i < left; i++)
                m_ChanControlFlag[i] = 0; 
            for (int i = left; i < left + right; i++)
                m_ChanControlFlag[i] = 0;
            pageFlag[0] = 1;
            pageFlag[1] = 1;
            pageFlag[2] = 1;
            for (int i = 0; i < MAX_CH; i++)
                m_RoutingEnableFlag[i] = 0;
        }
        public void InitData()
        {
            setDevName(Lib.Controls.LocalizationXamManager.GetString("RVC100Name"));
            IsChangelanguage = 0xff;
            language = 1;
            lockflag = 0;
            for (int i = 0; i < left; i++)
                m_ChanControlFlag[i] = 0;
            for (int i = left; i < left + right; i++)
                m_ChanControlFlag[i] = 0;
            pageFlag[0] = 1;
            pageFlag[1] = 1;
            pageFlag[2] = 1;
            // Each default name is padded to 20 characters and encoded as ASCII. The copy loop
            // takes only the first 20 bytes, so a longer name is cut.
            for (int i = 0; i < left; i++)
            {
                byte[] tempName = System.Text.Encoding.ASCII.GetBytes(AddStringLenth(CDefine.RVC100S[i], 20));
                for (int j = 0; j < 20; j++)
                {
                    m_ChanControlName[i][j] = tempName[j];
                }
            }
            for (int i = left; i < left + right; i++)
            {
                // Right-hand names are read from RVC100Z at index i − 7, so they start at
                // RVC100Z[0] only when left equals MAX_CH. For example, with left = 7 and right =
                // 6, i = 7..12 reads entries 0..5.
                byte[] tempName = System.Text.Encoding.ASCII.GetBytes(AddStringLenth(CDefine.RVC100Z[i - MAX_CH], 20));
                for (int j = 0; j < 20; j++)
                {
                    m_ChanControlName[i][j] = tempName[j];
                }
            }
            for (int i = 0; i < MAX_CH; i++)
                m_RoutingEnableFlag[i] = 0;
            // Replaces the device name array with LEN_DEVN spaces, overriding the localized name
            // set at the start of this method.
            m_DeviceName = System.Text.Encoding.ASCII.GetBytes(AddStringLenth("", LEN_DEVN));
        }
        public string nameofDevice()
        {
            // Reads 16 bytes and trims the padding spaces.
            return CommLibrary.UtilCover.BytesToString(m_DeviceName, 16, false).Trim();
        }
        /// <summary>
        /// password and pageFlag are assigned by reference, so afterwards this object and the
        /// source share those arrays, and the following Array.Copy copies password onto itself.
        /// Names and flags are copied for this object's left + right channels, so the source needs
        /// at least that many.
        /// </summary>
        public void copy(IORVC100D mIORV, byte ischangelanguage=0xff)
        {
            if (mIORV != null)
            {
                DevID = mIORV.DevID;
                m_McuVer = mIORV.m_McuVer;
                sFileFilter = mIORV.sFileFilter;
                sFileName = mIORV.sFileName;
                language = mIORV.language;
                lockflag = mIORV.lockflag;
                password = mIORV.password;
                pageFlag=mIORV.pageFlag;
                Array.Copy(mIORV.password, password, 4);
                IsChangelanguage = ischangelanguage;
                Array.Copy(mIORV.m_DeviceName, m_DeviceName, LEN_DEVN);
                for (int k = 0; k < left + right; k++)
                    Array.Copy(mIORV.m_ChanControlName[k], m_ChanControlName[k], 20);
                Array.Copy(mIORV.m_RoutingEnableFlag, m_RoutingEnableFlag, MAX_CH);
                Array.Copy(mIORV.m_ChanControlFlag, m_ChanControlFlag, left + right);
                
            }
        }
        public static string FileFilter = "RVC100D File(*.RVCD)|*.RVCD";
        public static string FileExeName = "RVCD";

        /// <summary>
        /// After an optional 13-byte recall header, the layout is LEN_DEVN name bytes, one flag
        /// byte per channel, then 20 name bytes per channel. For 13 channels that is LEN_DEVN + 13
        /// + 260 bytes.
        /// </summary>
        public override void loadPacakge(byte[] m_data, bool isRecall = false)
        {
            if (m_data.Length <= 18)
                return;

            int currentpos = 0,i;
            int realIndex = 0;
            if (isRecall)//Except Recall Header
                realIndex = 13;
            for (i = 0; i < LEN_DEVN; i++)
            {
                m_DeviceName[i] = m_data[realIndex++];
            }
            for (i = 0; i < left + right; i++)
            {
                m_ChanControlFlag[i] = m_data[realIndex++];
            }

            for (i = 0; i < left + right; i++)
            {
                for (int j = 0; j < 20; j++)
                    m_ChanControlName[i][j] = m_data[realIndex++];
            }
        }

        public override  byte[] getPacakgeOfData()
        {
            int currentpos = 0,i;
            int realIndex = 0;
            // The buffer is len_sence bytes long, as set by RESET. It must hold at least LEN_DEVN
            // + 21 × (left + right) bytes, and any bytes after that stay zero.
            byte[] tempdata = new byte[len_sence];
            for (i = 0; i < LEN_DEVN; i++)
            {
                tempdata[realIndex++] = m_DeviceName[i];
            }
            for (i = 0; i < left + right; i++)
            {
                tempdata[realIndex++] = m_ChanControlFlag[i];
            }

            for (i = 0; i < left + right; i++)
            {
                for (int j = 0; j < 20; j++)
                    tempdata[realIndex++] = m_ChanControlName[i][j];
            }

            // Packing also resets IsChangelanguage to 0xff as a side effect.
            IsChangelanguage = 0xff;
            return tempdata;
        }
    }
}
