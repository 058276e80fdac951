/*
 * Makes one short TCP exchange with a single address: init opens a blocking connection to port
 * 5000, and startTcpConn arms a five-second cancellation, starts a receive loop and sends the
 * detect command built by Command.DETECT_ALL_INFO after a 300 ms pause. Each chunk received is
 * copied and raised through onFastReceiveEvent with the peer's address. When the five seconds
 * pass, the token closes the socket, which ends the receive loop through an exception, and
 * onFastEndEvent fires with a counter that all instances share. init must run before startTcpConn,
 * since both tasks use the socket it creates.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace LanleVio.Util
{
    public class FastTcpUtil
    {
        public delegate void onFastReceive(String ip, byte[] datas, EventArgs e);
        public delegate void onFastEnd(int count, EventArgs e);

        /// <summary>
        /// Static, so it is shared by all instances and is never reset here; the first end event
        /// raised carries 1, the next carries 2, whichever instance raised it.
        /// </summary>
        public static int count;
        private CancellationTokenSource endConnToken;

        public static int TCP_PORT = 5000;
        public byte[] SCAN_CMD;
        private string ip;

        private Command command;
        private Socket socket;

        public event onFastReceive onFastReceiveEvent;
        public event onFastEnd onFastEndEvent;

        /// <summary>
        /// The detect command is built once here and reused by sendTcp.
        /// </summary>
        public FastTcpUtil(String ip)
        {
            command = Command.getInstance();
            SCAN_CMD = command.DETECT_ALL_INFO();
            this.ip = ip;
        }

        /// <summary>
        /// The token cancels after 5000 ms. On cancel the socket is
        /// closed, which ends the blocking Receive, and onFastEndEvent always fires, even if the
        /// close fails.
        /// </summary>
        public void initCancellationToken()
        {
            endConnToken =
                new CancellationTokenSource();
            endConnToken.CancelAfter(5000);
            endConnToken.Token.Register(() =>
            {
                try
                {
                    if (socket != null)
                    {
                        socket.Shutdown(SocketShutdown.Both);
                        socket.Close();
                    }
                }
                catch (Exception e)
                {
                    ConsoleUtil.Log("--------關閉Socket異常----" + e.StackTrace.ToString());
                }
                finally
                {
                    if (onFastEndEvent != null)
                    {
                        onFastEndEvent(count = count + 1, new EventArgs());
                    }
                }
            });
        }

        /// <summary>
        /// Connect blocks until it succeeds or fails; a failure is only logged, which leaves the
        /// socket unconnected so the later Receive and Send throw and are logged too.
        /// </summary>
        public void init()
        {
            try
            {
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);

                IPAddress ipAdress = IPAddress.Parse(ip);
                IPEndPoint ipEndPoint = new IPEndPoint(ipAdress, TCP_PORT);

                socket.Connect(ipEndPoint);
            }
            catch (Exception)
            {
                ConsoleUtil.Log("Fast連接TCP異常");
            }
        }

        public void startTcpConn()
        {
            initCancellationToken();
            // The token is armed first, so the five-second limit covers both tasks, and the end
            // event still fires even if the connection failed.
            Task.Factory.StartNew(ReceiveTcp);
            Task.Factory.StartNew(sendTcp);
        }

        public void ReceiveTcp()
        {
            try
            {
                while (true)
                {
                    // A new 8192-byte buffer on each pass, then a copy trimmed to the received
                    // length, so each handler gets its own array of exactly the bytes read.
                    byte[] bytes = new byte[8192];
                    int received = socket.Receive(bytes);
                    String address = ((IPEndPoint)socket.RemoteEndPoint).Address.ToString();
                    if (received > 0)
                    {
                        byte[] data = new byte[received];
                        Array.Copy(bytes, 0, data, 0, received);
                        if (onFastReceiveEvent != null)
                        {
                            onFastReceiveEvent(address,data, new EventArgs());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ConsoleUtil.Log("Receive-TCP異常==" + e.StackTrace.ToString());
            }
        }

        public void sendTcp()
        {
            try
            {
                // The pause gives the receive task time to begin its first Receive before the
                // command goes out.
                Thread.Sleep(300);
                CommonUtil.printAryByte("發送的命令===", SCAN_CMD);
                socket.Send(SCAN_CMD);
            }
            catch (Exception)
            {
                ConsoleUtil.Log("發送異常");
            }
        }
    }
}
