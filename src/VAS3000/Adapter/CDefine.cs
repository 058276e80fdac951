using System;

namespace VAS3000.Adapter
{
    /// <summary>
    /// VAS definitions: the packet count of cut frames, the RPM700 message window, the RVC100D
    /// channel layout and the name input check.
    /// </summary>
    public class CDefine
    {
        /// <summary>
        /// Class name of the window that receives the RPM700 page's messages.
        /// </summary>
        public static string VRPM700GUIClass = "VRPM700GUIClass";

        /// <summary>
        /// Default names of the RVC100D source (left) and zone (right) channels.
        /// </summary>
        public static string[] RVC100S = new string[] { "Source 01", "Source 02", "Source 03", "Source 04", "Source 05", "Source 06", "Source 07" };
        public static string[] RVC100Z = new string[] { "Zone 01", "Zone 02", "Zone 03", "Zone 04", "Zone 05", "Zone 06" };

        /// <summary>
        /// Number of 470-byte parts a frame of pCount bytes is cut into.
        /// </summary>
        public static int gPKCount(int pCount)
        {
            return (pCount - 1) / 470 + 1;
        }

        /// <summary>
        /// Left (source) channels of an RVC100D on the device with this AppID.
        /// </summary>
        public static int GetRVCNumber(int appid)
        {
            return RVC100S.Length;
        }

        /// <summary>
        /// Right (zone) channels of an RVC100D on the device with this AppID.
        /// </summary>
        public static int GetRVCNumber2(int appid)
        {
            return RVC100Z.Length;
        }

        /// <summary>
        /// Scene length: the 16-byte device name, then a flag byte and a 20-byte name per channel.
        /// </summary>
        public static int GetRVCLen(int appid)
        {
            return 16 + 21 * (GetRVCNumber(appid) + GetRVCNumber2(appid));
        }

        /// <summary>
        /// True when every character is ASCII (below 128).
        /// </summary>
        public bool InputCheck(string text)
        {
            if (text == null) return false;
            foreach (char c in text)
            {
                if (c >= 128) return false;
            }
            return true;
        }
    }
}
