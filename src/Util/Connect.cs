using LanleVio.bean;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace LanleVio.Util
{
    /// <summary>
    /// The X86-mode link: one long TCP session to the selected unit on FastTcpUtil.TCP_PORT. Every
    /// read is raised as onReceiveEvent(ip, exact copy); frames queued by NotifySendThread go out in
    /// order from one send thread; the ACK heartbeat of BaseConn runs beside them. When the link
    /// drops, conn goes false, onConnectStatusEvent(false) is raised and the unit is probed every
    /// RETRY_TIME ms; once it answers, onConnectStatusEvent(true) is raised and startTcpConn picks
    /// the new socket up. closeSocket is a wanted close: it stops the probing as well.
    /// </summary>
    public class Connect : BaseConn
    {
        public delegate void onReceive(string ip, byte[] datas, EventArgs e);
        public delegate void onConnectStatus(bool connStatus, EventArgs e);
        public event onReceive onReceiveEvent;
        public event onConnectStatus onConnectStatusEvent;

        public const int SEND_GAP = 95;
        public const int RETRY_TIME = 3000;

        private string ip;
        private Socket socket;
        private BlockingCollection<byte[]> sendQueue = new BlockingCollection<byte[]>();
        private CancellationTokenSource sessionToken;
        private CancellationTokenSource watchToken;
        private readonly object locker = new object();

        static Connect connect;
        static readonly object instLock = new object();
        public static Connect getInstance()
        {
            lock (instLock)
            {
                if (connect == null)
                {
                    connect = new Connect();
                }
                return connect;
            }
        }

        /// <summary>
        /// Ends any running session and takes ip as the unit to connect to.
        /// </summary>
        public void init(string ip)
        {
            closeSocket();
            lock (locker)
            {
                this.ip = ip;
            }
        }

        /// <summary>
        /// Starts the receive, send and ACK threads, connecting to the last IP first unless the
        /// probe after a lost link already did. A running session is left as it is. When the unit
        /// cannot be reached, the link is reported down and probed as after a loss.
        /// </summary>
        public void startTcpConn(ObservableCollection<Device> devList)
        {
            lock (locker)
            {
                this.devList = devList;
                if (conn) return;
                if (socket == null && ip != null) socket = Open(ip);
                if (socket != null)
                {
                    conn = true;
                    sessionToken = new CancellationTokenSource();
                    Socket s = socket;
                    CancellationToken token = sessionToken.Token;
                    Task.Factory.StartNew(() => ReceiveTcp(s), TaskCreationOptions.LongRunning);
                    Task.Factory.StartNew(() => SendTcp(s, token), TaskCreationOptions.LongRunning);
                    Task.Factory.StartNew(() => SendACK(token), TaskCreationOptions.LongRunning);
                    return;
                }
            }
            if (ip != null) LinkLost(null);
        }

        public override void NotifySendThread(byte[] cmd)
        {
            sendQueue.Add(cmd);
        }

        /// <summary>
        /// With isDelay the frame is queued after delayMs, which gives a link opened just before
        /// the time to come up.
        /// </summary>
        public void NotifySendThread(byte[] cmd, bool isDelay, int delayMs)
        {
            if (isDelay)
                Task.Delay(delayMs).ContinueWith(t => NotifySendThread(cmd));
            else
                NotifySendThread(cmd);
        }

        private Socket Open(string ip)
        {
            Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                s.Connect(new IPEndPoint(IPAddress.Parse(ip), FastTcpUtil.TCP_PORT));
                return s;
            }
            catch (Exception e)
            {
                ConsoleUtil.Log("連接TCP異常==" + ip + "==" + e.Message);
                s.Close();
                return null;
            }
        }

        /// <summary>
        /// Each non-empty read, up to 8192 bytes, is raised as an array of exact size with the
        /// unit's address. A read of 0 bytes or an error means the link is lost.
        /// </summary>
        private void ReceiveTcp(Socket s)
        {
            try
            {
                string address = ((IPEndPoint)s.RemoteEndPoint).Address.ToString();
                byte[] bytes = new byte[8192];
                int received;
                while ((received = s.Receive(bytes)) > 0)
                {
                    byte[] data = new byte[received];
                    Array.Copy(bytes, 0, data, 0, received);
                    if (onReceiveEvent != null)
                    {
                        onReceiveEvent(address, data, new EventArgs());
                    }
                }
            }
            catch (Exception e)
            {
                ConsoleUtil.Log("Receive-TCP異常==" + e.Message);
            }
            LinkLost(s);
        }

        private void SendTcp(Socket s, CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    byte[] cmd = sendQueue.Take(token);
                    Thread.Sleep(SEND_GAP);
                    CommonUtil.printAryByte("發送的命令===", cmd);
                    s.Send(cmd);
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                ConsoleUtil.Log("發送TCP異常==" + e.Message);
                LinkLost(s);
            }
        }

        protected override void SendFrame(byte[] cmd)
        {
            Socket s = socket;
            try
            {
                if (s != null) s.Send(cmd);
            }
            catch (Exception e)
            {
                ConsoleUtil.Log("發送ACK異常==" + e.Message);
                LinkLost(s);
            }
        }

        /// <summary>
        /// Called when socket s failed (null: when no socket could be opened). Only the current
        /// session counts, and not after closeSocket.
        /// </summary>
        private void LinkLost(Socket s)
        {
            CancellationToken token;
            lock (locker)
            {
                if (s != null && (s != socket || !conn)) return;
                StopSession();
                watchToken = new CancellationTokenSource();
                token = watchToken.Token;
            }
            if (onConnectStatusEvent != null)
                onConnectStatusEvent(false, new EventArgs());
            Task.Factory.StartNew(() => WatchLink(token), TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Tries the unit every RETRY_TIME ms until it accepts a connection or closeSocket/init
        /// cancels the token; the accepted socket becomes the current one.
        /// </summary>
        private void WatchLink(CancellationToken token)
        {
            while (!token.WaitHandle.WaitOne(RETRY_TIME))
            {
                Socket s = Open(ip);
                if (s == null) continue;
                lock (locker)
                {
                    if (token.IsCancellationRequested)
                    {
                        s.Close();
                        return;
                    }
                    socket = s;
                }
                if (onConnectStatusEvent != null)
                    onConnectStatusEvent(true, new EventArgs());
                return;
            }
        }

        private void StopSession()
        {
            conn = false;
            if (sessionToken != null) sessionToken.Cancel();
            if (watchToken != null) watchToken.Cancel();
            if (socket != null)
            {
                try
                {
                    socket.Shutdown(SocketShutdown.Both);
                }
                catch (Exception)
                {
                }
                socket.Close();
                socket = null;
            }
        }

        public override void closeSocket()
        {
            lock (locker)
            {
                StopSession();
            }
            ConsoleUtil.Log("正常關閉TcpSocket");
        }
    }
}
