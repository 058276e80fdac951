using System;

namespace VAS3000.PagesLevelII
{
    /// <summary>
    /// Base of the VAS device data models (IORFM, IORVC100D, IORPM700, RVC100D_data_3606oex):
    /// the device address, firmware version, 16-byte device name and the file-dialog texts.
    /// </summary>
    [Serializable]
    public class IOCommon
    {
        public const int LEN_DEVN = 16;
        public int AppID;
        public int DevID;
        public int m_McuVer;
        public byte[] m_DeviceName = new byte[LEN_DEVN];
        /// <summary>
        /// Length of the scene data that getPacakgeOfData returns.
        /// </summary>
        public int len_sence;
        public string sFileFilter;
        public string sFileName;

        /// <summary>
        /// Reads the model from received frame data; isRecall means the data still starts with
        /// the frame header.
        /// </summary>
        public virtual void loadPacakge(byte[] m_data, bool isRecall)
        {
        }

        /// <summary>
        /// The model's data as sent to the device.
        /// </summary>
        public virtual byte[] getPacakgeOfData()
        {
            return new byte[0];
        }

        /// <summary>
        /// Stores the name zero-padded in the 16-byte name; a longer name is cut at 16 bytes.
        /// </summary>
        public void setDevName(string strName)
        {
            byte[] name = CommLibrary.UtilCover.stringToBytes(strName ?? "", LEN_DEVN);
            if (m_DeviceName == null || m_DeviceName.Length < LEN_DEVN)
                m_DeviceName = new byte[LEN_DEVN];
            Array.Clear(m_DeviceName, 0, LEN_DEVN);
            Array.Copy(name, m_DeviceName, Math.Min(name.Length, LEN_DEVN));
        }

        public string nameofDevice()
        {
            return CommLibrary.UtilCover.bytesToString(m_DeviceName, LEN_DEVN).Trim();
        }
    }
}
