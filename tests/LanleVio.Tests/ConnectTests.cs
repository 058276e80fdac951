using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LanleVio.bean;
using LanleVio.Util;
using Xunit;

namespace LanleVio.Tests
{
    /// <summary>
    /// The X86 link (Connect) and the scan (ScannerUtil, FastTcpUtil) against a unit played on
    /// 127.0.0.1. The tests share the Connect singleton and FastTcpUtil.TCP_PORT, so they run one
    /// after another in this class.
    /// </summary>
    public class ConnectTests
    {
        // What the program posts to "MainWindow" (wph, wpl) during this test.
        private readonly BlockingCollection<int[]> mainMsgs = Posts.Listen("MainWindow");

        /// <summary>
        /// Takes posts until one matches; posts that don't match are discarded.
        /// </summary>
        private bool WaitMsg(int wph, int wpl, int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            // The remaining time shrinks on each pass, so the whole wait stays within ms. Math.Max
            // keeps it from going negative, since TryTake treats -1 as infinite and throws on
            // other negatives.
            while (mainMsgs.TryTake(out int[] m, Math.Max(0, (int)(end - DateTime.Now).TotalMilliseconds)))
            {
                if (m[0] == wph && m[1] == wpl) return true;
            }
            return false;
        }

        /// <summary>
        /// The unit: accepts the program's TCP connection on FastTcpUtil.TCP_PORT and collects the
        /// frames it receives, cut by the length in bytes 3-4.
        /// </summary>
        private sealed class Unit : IDisposable
        {
            /// <summary>
            /// Port 0 lets the OS pick a free port, and the constructor points FastTcpUtil.TCP_PORT
            /// at it.
            /// </summary>
            public readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            public readonly BlockingCollection<byte[]> frames = new BlockingCollection<byte[]>();
            private TcpClient client;
            private readonly ManualResetEventSlim accepted = new ManualResetEventSlim();
            private readonly int port = FastTcpUtil.TCP_PORT;

            public Unit()
            {
                listener.Start();
                FastTcpUtil.TCP_PORT = ((IPEndPoint)listener.LocalEndpoint).Port;
            }

            /// <summary>
            /// The connection accepted by the last Accept call, once it is there.
            /// </summary>
            public TcpClient Client
            {
                get
                {
                    // Fails the test after 5 s instead of returning null.
                    Assert.True(accepted.Wait(5000));
                    return client;
                }
            }

            public void Accept()
            {
                // Reset before the new thread starts, so Client waits for this accept and never
                // returns the previous connection.
                accepted.Reset();
                new Thread(() =>
                {
                    // Any exception, including the one raised when Dispose closes the socket or
                    // listener, ends the thread quietly.
                    try
                    {
                        // client is written before Set, so a caller released by the Wait in Client
                        // sees it.
                        client = listener.AcceptTcpClient();
                        accepted.Set();
                        NetworkStream stream = client.GetStream();
                        while (true)
                        {
                            byte[] head = Read(stream, 5);
                            // Bytes 3-4 give the whole frame length, high byte first, head
                            // included. For length 19, 14 more bytes are read.
                            byte[] rest = Read(stream, head[3] * 256 + head[4] - 5);
                            frames.Add(head.Concat(rest).ToArray());
                        }
                    }
                    catch (Exception)
                    {
                    }
                }) { IsBackground = true }.Start();
            }

            private static byte[] Read(NetworkStream stream, int n)
            {
                byte[] b = new byte[n];
                for (int got = 0; got < n;)
                {
                    // Read may return fewer bytes than asked, so it loops. A return of 0 means the
                    // peer closed.
                    int r = stream.Read(b, got, n - got);
                    if (r == 0) throw new EndOfStreamException();
                    got += r;
                }
                return b;
            }

            public byte[] Next(int ms)
            {
                // Gives null when no frame comes within ms; tests use that to assert that nothing
                // was sent.
                frames.TryTake(out byte[] f, ms);
                return f;
            }

            public void Dispose()
            {
                if (client != null) client.Close();
                listener.Stop();
                FastTcpUtil.TCP_PORT = port;
            }
        }

        // A frame with a payload of its own, so that lost or reordered bytes show.
        private static byte[] Frame(int cmd, int length)
        {
            byte[] f = Frames.Build(cmd, length);
            // For length 19, bytes 11, 12 and 13 get the values 11, 12 and 13. The last five bytes
            // stay as Frames.Build made them.
            for (int i = 11; i < length - 5; i++) f[i] = (byte)i;
            return f;
        }

        private static Connect Open(Unit unit, ObservableCollection<Device> devList)
        {
            Connect connect = Connect.getInstance();
            // Unlocks the ACK in case an earlier test left it locked on the shared singleton.
            connect.FreshAckLock(false);
            // The accept thread starts before the link opens, so frames sent right after connect
            // are collected.
            unit.Accept();
            connect.init("127.0.0.1");
            connect.startTcpConn(devList);
            Assert.True(connect.conn);
            return connect;
        }

        [Fact]
        public void CommandsSentBackToBackArriveWholeAndInOrder()
        {
            using (Unit unit = new Unit())
            {
                Connect connect = Open(unit, new ObservableCollection<Device>());
                try
                {
                    byte[] recall = Frame(96, 19);
                    // A 4113-byte frame right behind a 19-byte one shows that the send thread
                    // neither cuts nor interleaves them.
                    byte[] import = Frame(105, 4113);
                    connect.NotifySendThread(recall);
                    connect.NotifySendThread(import);
                    Assert.Equal(recall, unit.Next(3000));
                    Assert.Equal(import, unit.Next(3000));
                }
                finally
                {
                    connect.closeSocket();
                }
            }
        }

        [Fact]
        public void FrameFromUnitReachesOnReceiveWithItsIp()
        {
            using (Unit unit = new Unit())
            {
                BlockingCollection<Tuple<string, byte[]>> got = new BlockingCollection<Tuple<string, byte[]>>();
                Connect.onReceive handler = (ip, datas, e) => got.Add(Tuple.Create(ip, datas));
                Connect connect = Open(unit, new ObservableCollection<Device>());
                connect.onReceiveEvent += handler;
                try
                {
                    byte[] scene = Frame(96, 40);
                    unit.Client.GetStream().Write(scene, 0, scene.Length);
                    byte[] all = new byte[0];
                    // The receive event may hand the frame over in several chunks. They are joined
                    // until the full length is there or 3 s pass with no chunk.
                    while (all.Length < scene.Length && got.TryTake(out Tuple<string, byte[]> chunk, 3000))
                    {
                        Assert.Equal("127.0.0.1", chunk.Item1);
                        all = all.Concat(chunk.Item2).ToArray();
                    }
                    Assert.Equal(scene, all);
                }
                finally
                {
                    connect.onReceiveEvent -= handler;
                    connect.closeSocket();
                }
            }
        }

        [Fact]
        public void AutoMixerChannelStatesReachTheUnitAndComeBackIntoTheModel()
        {
            Command command = Command.getInstance();
            // Command is a singleton, so its device is restored in finally for the tests that
            // follow.
            Device before = command.device;
            Device pc = new Device { AppId = DeviceManager.A8_ID, HDevId = 0x12, LDevId = 0x34 };
            Device echo = new Device { AppId = DeviceManager.A8_ID };
            pc.autoMix.autoMix[0] = pc.autoMix.autoMix[3] = pc.autoMix.autoMix[11] = 1;
            using (Unit unit = new Unit())
            {
                Connect connect = Open(unit, new ObservableCollection<Device>());
                try
                {
                    // What AutoMixerPageI sends for a tile, Clear All or Select All.
                    command.FreshDevice(pc);
                    connect.NotifySendThread(command.CMD_AutoMixer());
                    byte[] frame = unit.Next(3000);
                    Frames.Check(frame, 31, new byte[] { 0, 6, 0x12, 0x34 }, 134);
                    Assert.Equal(new byte[] { 0x01, 0x10, 0, 0, 0, 0x10 }, frame.Skip(11).Take(6));
                    ReceiveConverter converter = new ReceiveConverter();
                    converter.FreshDevice(echo);
                    converter.convertAutoMixerData(frame);
                    // Round trip: encoding pc's states and decoding them into echo must give back
                    // the first 12 channel states.
                    Assert.Equal(pc.autoMix.autoMix.Take(12), echo.autoMix.autoMix.Take(12));
                }
                finally
                {
                    command.device = before;
                    connect.closeSocket();
                }
            }
        }

        [Fact]
        public void AckGoesOutOnItsOwnAndStopsWhileLocked()
        {
            using (Unit unit = new Unit())
            {
                Device main = new Device();
                main.MeterFlag = 1;
                Connect connect = Open(unit, new ObservableCollection<Device> { main });
                try
                {
                    byte[] ack = unit.Next(3000);
                    Assert.NotNull(ack);
                    // Bytes 9-10 hold the command number, high byte first; the ACK carries 82.
                    Assert.Equal(82, ack[9] * 256 + ack[10]);
                    Assert.Equal(1, ack[11]);
                    // 106 is posted 1.5 s after the ACK, from the ACK thread, which then sleeps
                    // 2 s before it looks at the lock again: locked now, no ACK goes out.
                    Assert.True(WaitMsg(106, 0, 3000));
                    connect.FreshAckLock(true);
                    // 4.5 s spans the 1.5 s before 106 plus the 2 s sleep, so an unlocked ACK
                    // would have shown up.
                    Assert.Null(unit.Next(4500));

                    connect.FreshAckLock(false);
                    // After unlocking, the next check of the lock sends again within one cycle.
                    Assert.NotNull(unit.Next(4500));
                }
                finally
                {
                    // Unlocked in finally too, so a failed assert doesn't leave the ACK locked for
                    // later tests.
                    connect.FreshAckLock(false);
                    connect.closeSocket();
                }
            }
        }

        [Fact]
        public void ResendRepeatsUntilRetriesRunOutThenReports592()
        {
            using (Unit unit = new Unit())
            {
                Connect connect = Open(unit, new ObservableCollection<Device>());
                try
                {
                    byte[] restore = Frame(95, 19);
                    connect.CheckResend(18, restore, 200);
                    // Three sends are expected, then 592 posted with id 18 as wpl, then silence.
                    for (int i = 0; i < 3; i++)
                    {
                        Assert.Equal(restore, unit.Next(2000));
                    }
                    Assert.True(WaitMsg(592, 18, 3000));
                    Assert.Null(unit.Next(500));
                }
                finally
                {
                    // Sets id 18 to false even when an assert fails, so later tests start without
                    // it.
                    connect.changeBool(18, false);
                    connect.closeSocket();
                }
            }
        }

        [Fact]
        public void LostLinkReportsFalseThenTrueWhenTheUnitAnswersAgain()
        {
            using (Unit unit = new Unit())
            {
                BlockingCollection<bool> status = new BlockingCollection<bool>();
                Connect.onConnectStatus handler = (s, e) => status.Add(s);
                Connect connect = Open(unit, new ObservableCollection<Device>());
                connect.onConnectStatusEvent += handler;
                try
                {
                    // Closing the unit's end is seen as a lost link: false is reported and conn
                    // drops.
                    unit.Client.Close();
                    Assert.True(status.TryTake(out bool down, 3000));
                    Assert.False(down);
                    Assert.False(connect.conn);

                    // The unit still listens: the next probe gets through, as MainWindow then
                    // restarts the session.
                    unit.Accept();
                    // The probe only comes after RETRY_TIME, so the wait allows that plus 3 s.
                    Assert.True(status.TryTake(out bool up, Connect.RETRY_TIME + 3000));
                    Assert.True(up);
                    // The true report alone doesn't reopen the session; startTcpConn is called
                    // again.
                    connect.startTcpConn(new ObservableCollection<Device>());
                    Assert.True(connect.conn);
                    byte[] recall = Frame(96, 19);
                    connect.NotifySendThread(recall);
                    Assert.Equal(recall, unit.Next(3000));
                }
                finally
                {
                    connect.onConnectStatusEvent -= handler;
                    connect.closeSocket();
                }
            }
        }

        [Fact]
        public void ModeSwitchClosesTheLinkForGood()
        {
            using (Unit unit = new Unit())
            {
                BlockingCollection<bool> status = new BlockingCollection<bool>();
                Connect.onConnectStatus handler = (s, e) => status.Add(s);
                Connect connect = Open(unit, new ObservableCollection<Device>());
                connect.onConnectStatusEvent += handler;
                try
                {
                    Assert.NotNull(unit.Client);
                    // As MainWindow does on 583 (CLOSE_TCP_FROM_ADDDEVICEWINDOW) from FirstWindow.
                    connect.closeSocket();
                    Assert.False(connect.conn);
                    // The unit still listens: no reconnect attempt, no status report.
                    Assert.False(status.TryTake(out bool any, Connect.RETRY_TIME + 1500));
                    // No connection attempt reached the listener either.
                    Assert.False(unit.listener.Pending());
                }
                finally
                {
                    connect.onConnectStatusEvent -= handler;
                }
            }
        }

        [Fact]
        public void ScanFindsUnitAndAsksItForItsInfo()
        {
            // Static and singleton settings are saved here and restored in finally.
            IPAddress broadcast = ScannerUtil.broadcastAddress;
            string localIp = DeviceManager.getInstance().localIp;
            ScannerUtil.broadcastAddress = IPAddress.Loopback;
            DeviceManager.getInstance().localIp = "127.0.0.1";
            using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 8000)))
            using (UdpClient second = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            using (Unit unit = new Unit())
            {
                BlockingCollection<string> found = new BlockingCollection<string>();
                ScannerUtil scanner = ScannerUtil.getInstance();
                ScannerUtil.onDeviceScan onFound = (ip, e) => found.Add(ip);
                scanner.onUDPScanEvent += onFound;
                try
                {
                    // Receive throws after 5 s instead of hanging if no probe arrives.
                    udp.Client.ReceiveTimeout = 5000;
                    scanner.initSocket();
                    scanner.start();
                    // The scan's sockets are bound; the address the filter drops as the PC's own is
                    // put elsewhere, so the unit played on this machine is kept.
                    DeviceManager.getInstance().localIp = "127.0.0.2";
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] probe = udp.Receive(ref from);
                    Assert.Equal(new byte[] { 0x01, 0x02, 0x00, 0x0C, 0x00, 0x00, 0x00, 0x00, 0x00, 0x01, 0xFF, 0xFF }, probe);
                    // A one-byte answer is enough for the address to be reported.
                    udp.Send(new byte[] { 0x01 }, 1, from);
                    // A unit answering from another port must not draw the second probe away
                    // from the broadcast address.
                    second.Send(new byte[] { 0x01 }, 1, from);
                    Assert.Equal(probe, udp.Receive(ref from));
                    string hit = null;
                    while (hit == null && found.TryTake(out string s, 3000))
                    {
                        // Other reports, such as one for the second socket's port, are skipped.
                        if (s == "127.0.0.1:8000") hit = s;
                    }
                    Assert.NotNull(hit);
                    DeviceManager.getInstance().AddIpAddress(hit);   // MainWindow.OnUdpScanDevice
                    // Only the address is stored, without ":8000".
                    Assert.Equal(new[] { "127.0.0.1" }, DeviceManager.getInstance().ipLists);

                    // As MainWindow.OnEndUdpScanDevice does with each address found.
                    string devIp = hit.Split(':')[0];
                    FastTcpUtil fast = new FastTcpUtil(devIp);
                    BlockingCollection<Tuple<string, byte[]>> info = new BlockingCollection<Tuple<string, byte[]>>();
                    fast.onFastReceiveEvent += (ip, datas, e) => info.Add(Tuple.Create(ip, datas));
                    unit.Accept();
                    fast.init();
                    fast.startTcpConn();
                    byte[] ask = unit.Next(3000);
                    Assert.NotNull(ask);
                    // FastTcpUtil asks with command 3, and the 45-byte reply comes back whole to
                    // onFastReceiveEvent.
                    Assert.Equal(3, ask[9] * 256 + ask[10]);
                    byte[] reply = Frame(3, 45);
                    unit.Client.GetStream().Write(reply, 0, reply.Length);
                    Assert.True(info.TryTake(out Tuple<string, byte[]> r, 3000));
                    Assert.Equal("127.0.0.1", r.Item1);
                    Assert.Equal(reply, r.Item2);
                }
                finally
                {
                    scanner.onUDPScanEvent -= onFound;
                    // DeviceManager is a singleton, so the addresses found are cleared for later
                    // tests.
                    DeviceManager.getInstance().ipLists.Clear();
                    DeviceManager.getInstance().localIp = localIp;
                    ScannerUtil.broadcastAddress = broadcast;
                }
            }
        }
    }
}
