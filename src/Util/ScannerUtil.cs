/*
 * Discovers devices on the local network by broadcasting two kinds of UDP probe and reporting the
 * sender of every datagram that comes back. initSocket must run before start: it arms a
 * five-second cancellation timer and binds both sockets to devManager.localIp, then start launches
 * one sender and one receiver task per socket. Each sender broadcasts its probe twice while each
 * receiver blocks in ReceiveFrom and raises onUDPScanEvent per reply. When the timer fires, the
 * registered callback closes both sockets, which ends the blocked receives, and then raises
 * onEndScanEvent.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace LanleVio.Util
{
    public class ScannerUtil
    {
        /// <summary>
        /// Where both probes are sent; a test points it at 127.0.0.1.
        /// </summary>
        public static IPAddress broadcastAddress = IPAddress.Broadcast;
        public delegate void onDeviceScan(string ip, EventArgs e);
        public delegate void onEndScan(EventArgs e);
        public event ScannerUtil.onDeviceScan onUDPScanEvent;
        public event ScannerUtil.onEndScan onEndScanEvent;


        DeviceManager devManager;

        Socket udpSock_IP210;
        EndPoint remotePoint_IP210;
        const int Port_IP210 =8000;
       

        Socket udpSock_HAF11;
        const string Chek_CMD_HF11 = "HF-A11ASSISTHREAD";
        const int Port_HAF11 =48899;
        EndPoint remotePoint_HAF11;

        /// <summary>
        /// Created per scan by initCancellationToken; its timer starts there, not in start, so a
        /// delay between initSocket and start shortens the listening window.
        /// </summary>
        CancellationTokenSource endConnToken;
        CancellationToken token;


        public static ScannerUtil scanner;


        public static ScannerUtil getInstance()
        {
            if (scanner == null)
            {
                scanner = new ScannerUtil();
            }
            return scanner;
        }

        private ScannerUtil()
        {
            devManager = DeviceManager.getInstance();
        }


        public void initSocket()
        {
            initCancellationToken();
            initIP120();
            initHAF11();
        }

        public void initCancellationToken()
        {
            endConnToken = new CancellationTokenSource();
            // Five seconds from now the source cancels and the callback below runs; the two probes
            // per socket, sent about one and two seconds after start, fall inside that window.
            endConnToken.CancelAfter(5000);
            endConnToken.Token.Register(delegate {
                try
                {
                    // Closing the sockets is what ends the receive loops: ReceiveFrom has no
                    // timeout here, so it only returns by throwing once its socket is closed.
                    if (udpSock_IP210 != null)
                    {
                        udpSock_IP210.Shutdown(SocketShutdown.Both);
                        udpSock_IP210.Close();
                    }

                    if (udpSock_HAF11 != null)
                    {
                        udpSock_HAF11.Shutdown(SocketShutdown.Both);
                        udpSock_HAF11.Close();
                    }
                }
                catch (Exception e)
                {
                    ConsoleUtil.Log("--------關閉Socket異常----" + e.StackTrace.ToString());
                }
                finally
                {
                    // Raised in finally so listeners learn the scan ended even when shutting down
                    // a socket throws.
                    if (onEndScanEvent != null)
                    {
                        onEndScanEvent(new EventArgs());
                    }
                }
            });
        }

        /// <summary>
        /// 開始掃描設備
        /// </summary>
        public void start()
        {
            // With the token passed, a task not yet started when the five seconds run out is not
            // run at all; tasks already running end only through the socket close.
            token = endConnToken.Token;
            Task.Factory.StartNew(recIP120,token);
            Task.Factory.StartNew(sendIP120,token);


            Task.Factory.StartNew(recHAF11,token);
            Task.Factory.StartNew(sendHAF11,token);
        }

        public void initIP120()
        {
            udpSock_IP210 = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            // IPAddress.Parse throws FormatException if devManager.localIp is not a valid address,
            // and Bind throws SocketException if port 7999 is already in use on it.
            IPEndPoint theEndPoint = new IPEndPoint(IPAddress.Parse(devManager.localIp), 7999);
            udpSock_IP210.Bind(theEndPoint);
            udpSock_IP210.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
            //定义网络类型，数据连接类型和网络协议UDP
            IPEndPoint point = new IPEndPoint(broadcastAddress, Port_IP210);
            // broadcastAddress is read here, so changing it only affects sockets initialised
            // afterwards.
            remotePoint_IP210 = point;

        }

        public void initHAF11()
        {
            udpSock_HAF11 = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            // Local and remote port are both 48899, so a device answering to the probe's source
            // port reaches this socket.
            IPEndPoint theEndPoint = new IPEndPoint(IPAddress.Parse(devManager.localIp), Port_HAF11);
            udpSock_HAF11.Bind(theEndPoint);
            udpSock_HAF11.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
            //定义网络类型，数据连接类型和网络协议UDP
            IPEndPoint point = new IPEndPoint(broadcastAddress, Port_HAF11);
            remotePoint_HAF11 = point;
        }


        public void sendIP120()
        {
            try
            {
                int i = 0;
                while (i < 2)
                {
                    // The sleep comes before each send, so the two probes leave about one and two
                    // seconds after start.
                    System.Threading.Thread.Sleep(1000);
                    if (udpSock_IP210 != null)
                    {
                        byte[] buffer = { 0x01, 0x02, 0x00, 0x0C, 0x00, 0x00, 0x00, 0x00, 0x00, 0x01, 0xff, 0xff };
                        // A send after the cancel callback has closed the socket throws, and the
                        // catch below ends the loop with a log entry.
                        udpSock_IP210.SendTo(buffer, buffer.Length, SocketFlags.None, remotePoint_IP210);
                        ConsoleUtil.Log("sendIP120 UDP數據包");
                    }
                    i++;
                }
            }
            catch (Exception e)
            {
                ConsoleUtil.Log("--------發送異常----" + e.StackTrace.ToString());
            }
        }

        public void sendHAF11()
        {
            try
            {
                int i = 0;
                ConsoleUtil.Log("sendHAF11 UDP數據包");
                while (i < 2)
                {
                    System.Threading.Thread.Sleep(1000);
                    if (udpSock_HAF11 != null)
                    {
                        byte[] buffer = Encoding.ASCII.GetBytes(Chek_CMD_HF11);
                        udpSock_HAF11.SendTo(buffer, buffer.Length, SocketFlags.None, remotePoint_HAF11);
                    }
                    i++;
                }
            }
            catch (Exception e)
            {
                ConsoleUtil.Log("--------發送異常----" + e.StackTrace.ToString());
            }

        }

        public void recIP120()
        {
            try
            {
                while (true)
                {
                    //定义接收数据大小和数据类型 
                    byte[] buffer = new byte[1024];
                    // The sender goes into a local endpoint, so remotePoint_IP210 keeps the
                    // broadcast address for the second probe.
                    EndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                    int recSize = udpSock_IP210.ReceiveFrom(buffer, ref sender);
                    // The copy is one byte longer than the datagram, so the logged data ends with
                    // an extra zero byte; a 20-byte reply logs length 21.
                    byte[] data = new byte[recSize+1];
                    Array.Copy(buffer, data, recSize);
                    printAryByte("IP210 data receive ", data);
                    if (onUDPScanEvent != null)
                    {
                        // Raised for every datagram, so one device answering both probes is
                        // reported twice.
                        onUDPScanEvent(sender.ToString(), new EventArgs());
                    }
                }
            }
            catch(Exception e)
            {
                // The loop has no normal exit; this catch is reached when the cancel callback
                // closes the socket or a receive fails.
                ConsoleUtil.Log("--------接收異常----" + e.StackTrace.ToString());
            }
         
        }

        public void recHAF11()
        {
            try
            {
                while (true)
                {
                    //定义接收数据大小和数据类型 
                    byte[] buffer = new byte[1024];

                    ConsoleUtil.Log("========recIP120===");
                        // The sender goes into a local endpoint, so remotePoint_HAF11 keeps the
                        // broadcast address. Because this socket shares port 48899 with the
                        // broadcasts, it can also receive its own probe, whose address
                        // DeviceManager.AddIpAddress drops as the PC's own.
                        EndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                        int recSize = udpSock_HAF11.ReceiveFrom(buffer, ref sender);
                    byte[] data = new byte[recSize + 1];
                    Array.Copy(buffer, data, recSize);
                    printAryByte("haf11 data receive ", data);
                    if (onUDPScanEvent != null)
                    {
                        onUDPScanEvent(sender.ToString(), new EventArgs());
                    }
                    ConsoleUtil.Log("========receive port==="+ sender.ToString());
                }
            }
            catch (Exception e)
            {
                ConsoleUtil.Log("--------接收異常----" + e.StackTrace.ToString());
            }

        }

        public static void printAryByte(string prestr, byte[] mdata)
        {
            // Produces text such as "prefix data length 3  01-02-FF", the bytes in hex joined by
            // dashes as BitConverter.ToString writes them.
            string tempstr = String.Format("{0} data length {1}", prestr, mdata.Length);
            tempstr += "  " + BitConverter.ToString(mdata);
            ConsoleUtil.Log("--------" + tempstr);        
        }



    }
}
