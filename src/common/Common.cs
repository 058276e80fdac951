/*
 * Shares static state between pages: a Device list for each page, a meter state and a byte
 * inverter.
 */
using CommLibrary;
using LanleVio.bean;
using System.Collections.Generic;
using System.Linq;

namespace LanleVio.common
{
    class Common
    {
        public static List<Device> Data_For_Eq_Show = new List<Device>();
        public static List<Device> Data_For_AGC_Show = new List<Device>();
        public static List<Device> Data_For_Gate_Show = new List<Device>();
        public static List<Device> Data_For_COMP_Show = new List<Device>();
        public static List<Device> Data_For_Gain_Show = new List<Device>();
        public static List<Device> Data_For_System_Page_Show = new List<Device>();
        public static int Meter_State;
        /// <summary>
        /// Returns a new array in which each zero becomes 1 and any nonzero becomes 0, so {0, 5, 1}
        /// gives {1, 0, 0}. The input is untouched, and an empty input gives an empty result.
        /// </summary>
        public static byte[] Reverse01(byte[] BS)
        {
            List<byte> NBS = new List<byte>();
            for (int i = 0; i < BS.Length; i++)
            {
                NBS.Add((BS[i] != 0) ? (byte)(0) : (byte)(1));
            }
            return NBS.ToArray();
        }
    }
}
