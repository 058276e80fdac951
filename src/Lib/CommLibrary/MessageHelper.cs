using System;
using System.Runtime.InteropServices;

namespace CommLibrary
{
    /// <summary>
    /// The message body: preWph selects the action, preWpl is its argument, and hData/dLength
    /// optionally point at a payload in unmanaged memory.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct COPYDATASTRUCT
    {
        public IntPtr hData;
        public int dLength;
        public int preWph;
        public int preWpl;

        /// <summary>
        /// Copies the dLength payload bytes at hData; empty when there is none.
        /// </summary>
        public byte[] getBitAry()
        {
            if (hData == IntPtr.Zero || dLength <= 0)
            {
                return new byte[0];
            }
            byte[] data = new byte[dLength];
            Marshal.Copy(hData, data, 0, dLength);
            return data;
        }
    }

    public static class MessageHelper
    {
        /// <summary>
        /// The handle of the newest receiver registered under lpClassName, or IntPtr.Zero.
        /// </summary>
        public static IntPtr FindWindow(string lpClassName, string lpWindowName)
        {
            return MessageReceiver.Find(lpClassName);
        }

        /// <summary>
        /// Delivers msg to the receiver hWnd and waits for its handler. lParam points at a copy of
        /// the struct in unmanaged memory, which is freed when the handler returns.
        /// Returns 1 when delivered, 0 when no receiver has that handle.
        /// </summary>
        public static int SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref COPYDATASTRUCT lParam)
        {
            MessageReceiver receiver = MessageReceiver.FromHandle(hWnd);
            if (receiver == null)
            {
                return 0;
            }
            IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf<COPYDATASTRUCT>());
            try
            {
                Marshal.StructureToPtr(lParam, p, false);
                receiver.Deliver(new MessageEventArgs((uint)msg, p));
            }
            finally
            {
                Marshal.FreeHGlobal(p);
            }
            return 1;
        }
    }
}
