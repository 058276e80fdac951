using System;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using CommLibrary;
using LanleVio.bean;

namespace LanleVio.Util
{
    /// <summary>
    /// Helpers shared by the windows, pages and converters: named page messages, UI-thread and
    /// delayed execution, ASCII conversion, table lookup and device pictures.
    /// </summary>
    public static class CommonUtil
    {
        /// <summary>
        /// Sends msg to the receiver registered under strClass, with wph and wpl in the
        /// COPYDATASTRUCT and no payload. Nothing happens if no receiver has that name.
        /// </summary>
        public static void sendMsgWithoutData(string strClass, int msg, int wph, int wpl)
        {
            IntPtr intPtr = MessageHelper.FindWindow(strClass, null);
            if (intPtr == IntPtr.Zero)
            {
                ConsoleUtil.Log("No find the window, " + strClass + "   the handle is null");
                return;
            }
            COPYDATASTRUCT cds = default(COPYDATASTRUCT);
            cds.preWph = wph;
            cds.preWpl = wpl;
            cds.hData = IntPtr.Zero;
            MessageHelper.SendMessage(intPtr, msg, IntPtr.Zero, ref cds);
        }

        /// <summary>
        /// Runs action on obj's UI thread: at once when already there, else queued.
        /// </summary>
        public static void Echo(DispatcherObject obj, Action action)
        {
            if (obj.CheckAccess())
            {
                action();
            }
            else
            {
                obj.Dispatcher.BeginInvoke(action);
            }
        }

        /// <summary>
        /// Runs action once on a background thread after delay milliseconds.
        /// </summary>
        public static void InvokeDelayTask(Action action, int delay)
        {
            TaskExecute.getInstance().DelayExecute(delay, action);
        }

        public static void printAryByte(string prestr, byte[] mdata)
        {
            if (mdata == null)
            {
                ConsoleUtil.Log("--------" + prestr + " data null");
                return;
            }
            ScannerUtil.printAryByte(prestr, mdata);
        }

        /// <summary>
        /// One char per byte. NUL becomes a space, so callers can Trim the padding.
        /// </summary>
        public static string ConverASCIIByte2String(byte[] datas)
        {
            char[] chs = new char[datas.Length];
            for (int i = 0; i < datas.Length; i++)
            {
                chs[i] = datas[i] == 0 ? ' ' : (char)datas[i];
            }
            return new string(chs);
        }

        /// <summary>
        /// ASCII bytes of str, as long as str; empty for null.
        /// </summary>
        public static byte[] ConverStr2ByteArray(string str)
        {
            if (str == null)
            {
                return new byte[0];
            }
            byte[] datas = new byte[str.Length];
            for (int i = 0; i < str.Length; i++)
            {
                datas[i] = str[i] > 0x7F ? (byte)ASCII.SpaceChar : (byte)str[i];
            }
            return datas;
        }

        /// <summary>
        /// True for a byte outside printable ASCII, which is shown as a space.
        /// </summary>
        public static bool IsNotInAscllRange(byte b)
        {
            return b < 0x20 || b > 0x7E;
        }

        /// <summary>
        /// True when every char is a keyboard character (0x20 to 0x7E).
        /// </summary>
        public static bool isInAscII(string str)
        {
            foreach (char c in str)
            {
                if (c < 0x20 || c > 0x7E)
                {
                    return false;
                }
            }
            return true;
        }

        public static double checkAvalibleInput(double value, double min, double max)
        {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }

        /// <summary>
        /// Index of value in the ascending table: an exact hit, else the first entry above it,
        /// always within 0 to len - 1.
        /// </summary>
        public static int search(double[] table, int len, double value)
        {
            int low = 0, high = len - 1;
            while (low <= high)
            {
                int mid = (low + high) / 2;
                if (table[mid] == value) return mid;
                if (table[mid] < value) low = mid + 1;
                else high = mid - 1;
            }
            return Math.Max(0, Math.Min(low, len - 1));
        }

        public static int search(int[] table, int len, double value)
        {
            return search(Array.ConvertAll(table, x => (double)x), len, value);
        }

        /// <summary>
        /// As search, for a table in descending order.
        /// </summary>
        public static int searchOpp(double[] table, int len, double value)
        {
            int low = 0, high = len - 1;
            while (low <= high)
            {
                int mid = (low + high) / 2;
                if (table[mid] == value) return mid;
                if (table[mid] > value) low = mid + 1;
                else high = mid - 1;
            }
            return Math.Max(0, Math.Min(low, len - 1));
        }

        /// <summary>
        /// True for a main matrix unit, false for the sub-devices.
        /// </summary>
        public static bool IsBelongMatrixSeries(int appId)
        {
            return appId == DeviceManager.A8_ID || appId == DeviceManager.A12_ID;
        }

        /// <summary>
        /// Receiver name of the page that shows the sub-device dev, or "" for none.
        /// </summary>
        public static string GetSubMsgPageAckStatus(Device dev)
        {
            if (dev == null) return "";
            if (dev.AppId == DeviceManager.RIO_200_ID) return "IO822Page";
            if (dev.AppId == DeviceManager.RVA_200_ID || dev.AppId == DeviceManager.RVC1000_ID) return "RcPage";
            if (dev.AppId == DeviceManager.RVC100D_ID) return "RctPage";
            if (dev.AppId == DeviceManager.RPM200_ID) return "M800RMPage";
            return "";
        }

        [DllImport("iphlpapi.dll", ExactSpelling = true)]
        private static extern int SendARP(int destIp, int srcIp, byte[] macAddr, ref int macLen);

        /// <summary>
        /// MAC of a LAN host as "XX-XX-XX-XX-XX-XX", asked by ARP; "" when it does not answer.
        /// </summary>
        public static string GetRemoteMac(string ip)
        {
            try
            {
                byte[] mac = new byte[6];
                int len = mac.Length;
                int dest = BitConverter.ToInt32(IPAddress.Parse(ip).GetAddressBytes(), 0);
                if (SendARP(dest, 0, mac, ref len) != 0) return "";
                return BitConverter.ToString(mac, 0, len);
            }
            catch (Exception ex)
            {
                ConsoleUtil.Log("GetRemoteMac error: " + ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Loads the program's picture Resources/Images/fileName, frozen so any thread may use it.
        /// Null when there is no such picture.
        /// </summary>
        public static BitmapImage getImageFromStream(string fileName)
        {
            try
            {
                Stream stream = Application.GetResourceStream(new Uri("pack://application:,,,/Resources/Images/" + fileName))?.Stream;
                if (stream == null) return null;
                using (stream)
                {
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = stream;
                    image.EndInit();
                    image.Freeze();
                    return image;
                }
            }
            catch (Exception ex)
            {
                ConsoleUtil.Log("getImageFromStream error: " + ex.Message);
                return null;
            }
        }
    }
}
