/*
 * Sends command frames to devices over UDP multicast and raises an event for each datagram that
 * comes from another host. init joins the group and starts an asynchronous receive chain, and
 * StartConnect then starts background loops: SendDante waits on lockEvent and sends dymCMD
 * sendCount times, and SendTimerMeter sends a meter command every six seconds. Callers queue
 * frames with AddCmd and start one of the timer methods, whose executeCmd ticks re-send
 * cmdList[curSendPos] until repeatCount passes countMax and then post a window message carrying
 * cmdType. dymCMD, sendCount, repeatCount and timer are read and written by timer callbacks, tasks
 * and callers alike, and init must run before StartConnect.
 */
using LanleVio.bean;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace LanleVio.Util
{
    /// <summary>
    /// One shared connection is reached through getInstance; conn and devList are not declared here
    /// and come from BaseConn.
    /// </summary>
    public class DanteConn : BaseConn
    {
        //isLoadAll 是否是公共載入時的返回
        public static string mulcaticastIP = "239.254.50.123";
        /// <summary>
        /// The same port is the local bind port and the destination port in groupEP, so frames go
        /// out to, and are heard on, port 9000.
        /// </summary>
        public static int mulcaticasPort = 9000;
        public UdpClient client;
        IPEndPoint groupEP;
        /// <summary>
        /// Receives the sender's IP as text and the raw datagram bytes.
        /// </summary>
        public delegate void onReceive(string ip, byte[] datas, EventArgs e);
        public event onReceive onReceiveEvent;
        /// <summary>
        /// Passed to CMD_STOP_METER on every six-second meter send; setReleaseTimer changes it.
        /// </summary>
        public int timerFlag;
        /// <summary>
        /// Each Set lets SendDante run one burst; several Sets before it waits again collapse into
        /// one burst because the event is auto-reset.
        /// </summary>
        AutoResetEvent lockEvent;
        AutoResetEvent timerEvent;
        /// <summary>
        /// The frame that the next SendDante burst sends; the Notify methods and executeCmd
        /// overwrite it.
        /// </summary>
        public byte[] dymCMD;
        public byte[] timerCmd;
        CancellationTokenSource tokenSource;
        CancellationToken token;
        /// <summary>
        /// Sends per burst, each preceded by a 95 ms sleep, so a count of 5 takes about 475 ms.
        /// </summary>
        public int sendCount = 0;
        public const  int RESEND_BUF_MAX = 10;

        public void ResetDevList(ObservableCollection<Device> devList)
        {
            this.devList = devList;
        }

        public string pcAddress = "";
        /// <summary>
        /// curSendPos indexes the frame being retried; executeCmd never advances it.
        /// </summary>
        public List<byte[]> cmdList;

        public int curSendPos = 0;
        public int nextSendPos = 0;
        public int cmdType;
        public int countMax = 6;


        /// <summary>
        /// Counts timer ticks; only ClearAll and the ReStart methods reset it, so starting a timer
        /// alone keeps the old count.
        /// </summary>
        public int repeatCount = 0;
        public System.Threading.Timer timer;

        /// <summary>
        /// Chooses which window executeCmd notifies once retries run out, and stays set until
        /// ClearAll.
        /// </summary>
        public bool isLoadAll = false;

        public byte[] resendCmd;

        public DanteConn()
        {
            cmdList = new List<byte[]>();
        }

        /// <summary>
        /// First tick at 500 ms, then every 500 ms; with countMax 10 the eleventh tick, at about
        /// 5.5 s, posts the give-up message.
        /// </summary>
        public void executeMulTimer(int cmdType)
        {
            this.cmdType = cmdType;
            sendCount = 1;
            countMax = 10;
            timer = new System.Threading.Timer(executeCmd, null, 500, 500);
        }

        //是否为Load Back 是否為公共載入完成
        public void executeMulTimer(int cmdType, bool isLoadAll)
        {
            this.isLoadAll = isLoadAll;
            this.cmdType = cmdType;
            sendCount = 1;
            countMax = 10;
            timer = new System.Threading.Timer(executeCmd, null, 500, 500);
        }

        public void FreshResendCmd(byte[] datas)
        {
            resendCmd = datas;
        }


        /// <summary>
        /// Ticks every 8000 ms with countMax 5, so the sixth tick, at 500 + 5 × 8000 = 40,500 ms,
        /// posts the give-up message.
        /// </summary>
        public void executeMulLongTimer(int cmdType)
        {
            this.cmdType = cmdType;
            sendCount = 1;
            countMax = 5;
            timer = new System.Threading.Timer(executeCmd, null, 500, 8000);
        }

        /// <summary>
        /// Same as the long timer but the period in milliseconds comes from the caller.
        /// </summary>
        public void executeMulLongTimer(int cmdType, long time)
        {
            this.cmdType = cmdType;
            sendCount = 1;
            countMax = 5;
            timer = new System.Threading.Timer(executeCmd, null, 500, time);
        }

        /// <summary>
        /// 500 ms period with countMax 8, so the ninth tick, at 4.5 s, posts the give-up message.
        /// </summary>
        public void executeImportTimer(int cmdType)
        {
            this.cmdType = cmdType;
            sendCount = 1;
            countMax = 8;
            timer = new System.Threading.Timer(executeCmd, null, 500, 500);
        }

        public void ResetCmdType(int cmdType)
        {
            this.cmdType = cmdType;
        }

        /// <summary>
        /// Timer callback: with an empty cmdList a tick does nothing and does not count. Otherwise
        /// it counts the tick, and while the count is within countMax it loads the current frame
        /// into dymCMD and wakes SendDante. Past countMax it posts MY_WM_COPY with cmdType instead,
        /// and does so again on every later tick until the timer is disposed.
        /// </summary>
        public void executeCmd(object obj)
        {
            if (cmdList != null && cmdList.Count() > 0)
            {
                repeatCount++;
                if (repeatCount > countMax)
                {
                    if (isLoadAll)
                    {
                        // The load-all path sends code 595 to AllSaveWindow instead of the
                        // MainWindow code.
                        CommonUtil.sendMsgWithoutData("AllSaveWindow", Common.MY_WM_COPY, 595, cmdType);
                    }
                    else
                    {
                        CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.EXECUTE_SUCCESS_CUT, cmdType);
                    }
                }
                else
                {
                    if (cmdList != null && cmdList.Count > 0)
                    {
                        dymCMD = cmdList[curSendPos];
                        if (lockEvent != null) lockEvent.Set();
                    }
                }
            }
        }

        /// <summary>
        /// Throws NullReferenceException if no timer was ever started; the ReStart methods catch
        /// and log that.
        /// </summary>
        public void DestroyTimer()
        {
            timer.Dispose();
        }

        static DanteConn connect;
        /// <summary>
        /// Creates the instance on the first call and returns that same instance afterwards.
        /// </summary>
        public static DanteConn getInstance()
        {
            if (connect == null)
            {
                connect = new DanteConn();
            }
            return connect;
        }

        /// <summary>
        /// An empty localIp shows a message box but continues; IPAddress.Parse then throws, and the
        /// catch calls closeSocket, which sets conn false so the send loops exit.
        /// </summary>
        public void init(string localIp)
        {
            tokenSource = new CancellationTokenSource();
            token = tokenSource.Token;
            conn = true;
            this.pcAddress = localIp;
            lockEvent = new AutoResetEvent(false);
            if (string.IsNullOrEmpty(pcAddress))
            {
                MessageBox.Show("Pc Address is null");
            }
            try
            {
                groupEP = new IPEndPoint(IPAddress.Parse(mulcaticastIP), mulcaticasPort);
                client = new UdpClient(mulcaticasPort);
                // Passing the local address picks the network interface on which the group is
                // joined.
                client.JoinMulticastGroup(IPAddress.Parse(mulcaticastIP), IPAddress.Parse(localIp));
                client.BeginReceive(new AsyncCallback(ReceiveCallback), client);
            }
            catch (Exception e)
            {
                ConsoleUtil.Log("---进入异常---" + e.StackTrace.ToString());
                closeSocket();
            }
        }

        /// <summary>
        /// SendDante waits on lockEvent, which only init creates, so calling this first ends that
        /// loop through its catch and closes the socket.
        /// </summary>
        public void StartConnect(bool isAck)
        {
            Task.Factory.StartNew(SendDante);
            Task.Factory.StartNew(SendTimerMeter);
            if (isAck) 
                Task.Factory.StartNew(SendACK);
        }

        /// <summary>
        /// Arms one more asynchronous receive on top of any already pending.
        /// </summary>
        public void ReceiveDante()
        {
            client.BeginReceive(new AsyncCallback(ReceiveCallback), client);
        }

        /// <summary>
        /// Blocking alternative to the callback chain: it loops until conn is false and drops
        /// datagrams whose source equals pcAddress, including this host's own sends.
        /// </summary>
        public void ReceiveSynDante()
        {
            try
            {
                while (conn)
                {
                    IPEndPoint remoteEP = new IPEndPoint(IPAddress.Any, 0);
                    byte[] res = client.Receive(ref remoteEP);
                    string ip = remoteEP.Address.ToString();
                    if (ip != pcAddress)
                    {
                        if (onReceiveEvent != null)
                        {
                            onReceiveEvent(ip, res, new EventArgs());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ConsoleUtil.Log("進入接收異常====" + e.StackTrace);
                closeSocket();
            }
        }

        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                  
                UdpClient u = (UdpClient)ar.AsyncState;
                // The local endpoint only seeds the variable; EndReceive replaces it with the
                // sender's endpoint.
                IPEndPoint e = (IPEndPoint)u.Client.LocalEndPoint;
                byte[] receiveBytes = u.EndReceive(ar, ref e);
                string ip = e.Address.ToString();
                if (ip != pcAddress)
                {
                    if (onReceiveEvent != null)
                    {
                        onReceiveEvent(ip, receiveBytes, new EventArgs());
                    }
                }
                // Re-arming after each datagram keeps the chain alive; any exception, including
                // one from a closed socket, ends it through closeSocket.
                IAsyncResult result = u.BeginReceive(new AsyncCallback(ReceiveCallback), u);
            }catch(Exception ex)
            {
                ConsoleUtil.Log("進入接收異常====" + ex.StackTrace);
                closeSocket();
            }
        }

        /// <summary>
        /// dymCMD is read on every pass, so a frame replaced mid-burst is sent for the remaining
        /// passes; any send error closes the socket.
        /// </summary>
        public void SendDante()
        {
            try
            {
                while (conn)
                {
                    lockEvent.WaitOne();
                    for (int i = 0; i < sendCount; i++)
                    {
                        Thread.Sleep(95);
                        CommonUtil.printAryByte("發送的命令===", dymCMD);
                        if(client != null)
                            client.Send(dymCMD, dymCMD.Length, groupEP);
                    }
                }
            }
            catch (Exception e)
            {
                closeSocket();
                ConsoleUtil.Log(e.StackTrace.ToString());
            }
        }

        public void SendTimerMeter()
        {
            try
            {
                while (conn)
                {
                    Command cmd = Command.getInstance();
                    if (client != null)
                        client.Send(cmd.CMD_STOP_METER(timerFlag), 19,groupEP);
                    CommonUtil.printAryByte("發送的timer命令===", cmd.CMD_STOP_METER(timerFlag));
                    Thread.Sleep(6000);
                }
            }
            catch (Exception e)
            {
                closeSocket();
                ConsoleUtil.Log(e.StackTrace.ToString());
            }
        }

        /// <summary>
        /// Also stamps the flag on the given device so its meter state matches the next meter send.
        /// </summary>
        public void setReleaseTimer(int flag, ref Device device)
        {
            this.timerFlag = flag;
            if (device != null)
                device.MeterFlag = flag;
        }

        /// <summary>
        /// A single send of the given frame on SendDante's next burst.
        /// </summary>
        public override void NotifySendThread(byte[] cmd)
        {
            sendCount = 1;
            this.dymCMD = cmd;
            if (lockEvent != null)
                lockEvent.Set();
        }

        /// <summary>
        /// Five sends of the frame in one burst.
        /// </summary>
        public void NotifySendMulThread(byte[] cmd)
        {
            sendCount = 5;
            this.dymCMD = cmd;
            if (lockEvent != null)
                lockEvent.Set();
        }

        public void NotifySendMulThread(byte[] cmd,int count)
        {
            sendCount = count;
            this.dymCMD = cmd;
            if (lockEvent != null)
                lockEvent.Set();
        }

        /// <summary>
        /// Sends straight away on the caller's thread, skipping the lockEvent queue.
        /// </summary>
        protected override void SendFrame(byte[] cmd)
        {
            client.Send(cmd, cmd.Length, groupEP);
        }

        /// <summary>
        /// A failure to leave the group is logged and closing goes on. The DANTE_RELEASE message is
        /// posted only when a client exists, and conn is cleared on every path so the loops stop.
        /// </summary>
        public override void closeSocket()
        {
            try
            {
                if (client != null)
                {
                    try
                    {
                        client.DropMulticastGroup(IPAddress.Parse(mulcaticastIP));
                    }
                    catch (SocketException ex)
                    {
                        ConsoleUtil.Log("離開組播異常----" + ex.StackTrace.ToString());
                    }
                    client.Client.Shutdown(SocketShutdown.Both);
                    client.Client.Close();
                    client.Client.Dispose();
                    conn = false;
                    ConsoleUtil.Log("正常關閉UdpSocket");
                    CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.DANTE_RELEASE, 0);
                }
                else
                {
                    conn = false;
                }
            }
            catch (Exception e)
            {
                ConsoleUtil.Log("關閉異常----" + e.StackTrace.ToString());
                conn = false;
            }
        }

        public void AddCmd(byte[] cmd)
        {
            cmdList.Add(cmd);
        }

        /// <summary>
        /// Returns the retry state to its start and stops the timer; the timer field still refers
        /// to the disposed timer.
        /// </summary>
        public void ClearAll()
        {
            isLoadAll = false;
            repeatCount = 0;
            curSendPos = 0;
            nextSendPos = 0;
            cmdList.Clear();
            if (timer != null)
                timer.Dispose();
        }

        /// <summary>
        /// On a background task it resets the count, stops the current timer, waits the given
        /// milliseconds, sends the current frame once and starts a fresh 500 ms timer with the
        /// stored cmdType; an empty list does nothing.
        /// </summary>
        public void ReStartCMD(int time)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    if (cmdList !=null && cmdList.Count > 0)
                    {
                        repeatCount = 0;
                        DestroyTimer();
                        Thread.Sleep(time);
                        NotifySendThread(cmdList[curSendPos]);
                        executeMulTimer(cmdType);
                    }
                }
                catch (Exception e)
                {
                    ConsoleUtil.Log("RestartCMD Exception!~" + e.StackTrace.ToString());
                }
            });
        }

        //是否為Load Back
        public void ReStartCMD(int time,bool isLoadAll)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    if (cmdList != null && cmdList.Count > 0)
                    {
                        repeatCount = 0;
                        DestroyTimer();
                        Thread.Sleep(time);
                        NotifySendThread(cmdList[curSendPos]);
                        executeMulTimer(cmdType,isLoadAll);
                    }
                }
                catch (Exception e)
                {
                    ConsoleUtil.Log("RestartCMD Exception!~" + e.StackTrace.ToString());
                }
            });
        }

        /// <summary>
        /// Checks the list before starting the task, then restarts with executeImportTimer's 500 ms
        /// period and countMax 8 and logs the position it resends.
        /// </summary>
        public void ReStartLongCMD(int time)
        {
            if(cmdList.Count()>0)
            { 
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        if (cmdList != null && cmdList.Count > 0)
                        {
                            repeatCount = 0;
                            DestroyTimer();
                            Thread.Sleep(time);
                            ConsoleUtil.Log("send cursendpos======" + curSendPos);
                            NotifySendThread(cmdList[curSendPos]);
                            executeImportTimer(cmdType);
                        }
                    }
                    catch (Exception e)
                    {
                        ConsoleUtil.Log("RestartCMD Exception!~" + e.StackTrace.ToString());
                    }
                });
            }
        }
    }
}
