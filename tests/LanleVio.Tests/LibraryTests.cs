using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using CommLibrary;
using CSFileIO;
using MultiNetworkInterfaceLib;
using Xunit;

namespace LanleVio.Tests
{
    public class LibraryTests
    {
        // The sending side as the program writes it (CVASData.sendMsgWithoutData / sendMsgWithData).
        private static bool Send(string name, int msg, int wph, int wpl, byte[] data = null)
        {
            IntPtr h = MessageHelper.FindWindow(name, null);
            if (h == IntPtr.Zero)
            {
                return false;
            }
            COPYDATASTRUCT cds = default(COPYDATASTRUCT);
            cds.preWph = wph;
            cds.preWpl = wpl;
            IntPtr p = IntPtr.Zero;
            if (data != null)
            {
                p = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, p, data.Length);
                cds.hData = p;
                cds.dLength = data.Length;
            }
            MessageHelper.SendMessage(h, msg, IntPtr.Zero, ref cds);
            if (p != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(p);
            }
            return true;
        }

        private static List<string> Listen(MessageReceiver r, string tag)
        {
            List<string> got = new List<string>();
            r.WndProc += (s, e) =>
            {
                COPYDATASTRUCT cds = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, typeof(COPYDATASTRUCT));
                got.Add(tag + ":" + e.Message + "/" + cds.preWph + "/" + cds.preWpl + "/" + BitConverter.ToString(cds.getBitAry()));
            };
            return got;
        }

        [Fact]
        public void MessageByName_ReachesOnlyTheNewestReceiverOfThatName()
        {
            List<string> old = Listen(new MessageReceiver("LT_Page"), "old");
            List<string> page = Listen(new MessageReceiver("LT_Page", null), "new");
            List<string> main = Listen(new MessageReceiver("LT_Main"), "main");

            Assert.True(Send("LT_Page", 500, 102, 7));
            Assert.True(Send("LT_Main", 0x801, 0x53, 0, new byte[] { 1, 2, 3 }));
            Assert.False(Send("LT_Nobody", 500, 1, 1));

            Assert.Empty(old);
            Assert.Equal(new[] { "new:500/102/7/" }, page);
            Assert.Equal(new[] { "main:2049/83/0/01-02-03" }, main);
        }

        // A thread that runs the work sent to its context, as a UI thread runs its dispatcher.
        private class LoopThread : SynchronizationContext
        {
            private readonly System.Collections.Concurrent.BlockingCollection<Action> work = new System.Collections.Concurrent.BlockingCollection<Action>();
            public readonly Thread Thread;

            public LoopThread()
            {
                Thread = new Thread(() =>
                {
                    SetSynchronizationContext(this);
                    foreach (Action a in work.GetConsumingEnumerable())
                    {
                        a();
                    }
                }) { IsBackground = true };
                Thread.Start();
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                using (ManualResetEventSlim done = new ManualResetEventSlim())
                {
                    work.Add(() => { d(state); done.Set(); });
                    done.Wait();
                }
            }
        }

        [Fact]
        public void Message_RunsOnTheReceiversThreadAndTheSenderWaitsForIt()
        {
            LoopThread ui = new LoopThread();
            MessageReceiver r = null;
            ui.Send(_ => r = new MessageReceiver("LT_Ui"), null);
            int handlerThread = 0;
            r.WndProc += (s, e) =>
            {
                Thread.Sleep(50);
                handlerThread = Environment.CurrentManagedThreadId;
            };

            Send("LT_Ui", 500, 1, 1);

            Assert.Equal(ui.Thread.ManagedThreadId, handlerThread);
        }

        [Serializable]
        public class Saved
        {
            public string Name;
            public List<int[,]> Grid = new List<int[,]>();
            public Dictionary<int, int[][]> Routes = new Dictionary<int, int[][]>();
            public Saved Child;
        }

        [Fact]
        public void ObjectGraph_RoundTripsThroughBinaryFile()
        {
            string path = Path.GetTempFileName();
            try
            {
                Saved a = new Saved { Name = "first" };
                FileIOUtility.WriteToBinaryFile(path, a, false);
                Saved b = new Saved { Name = "M-8080D", Child = new Saved { Name = "RVA200" } };
                b.Grid.Add(new int[,] { { 1, 2 }, { 3, 4 } });
                b.Routes[5] = new[] { new[] { 6, 7 } };
                FileIOUtility.WriteToBinaryFile(path, b);

                Saved r = FileIOUtility.ReadFromBinaryFile<Saved>(path);

                Assert.Equal("M-8080D", r.Name);
                Assert.Equal("RVA200", r.Child.Name);
                Assert.Equal(b.Grid[0], r.Grid[0]);
                Assert.Equal(new[] { 6, 7 }, r.Routes[5][0]);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void RawBytes_RoundTripWithTheirLength()
        {
            string path = Path.GetTempFileName();
            try
            {
                byte[] data = Enumerable.Range(0, 103209).Select(i => (byte)(i * 7)).ToArray();
                IOBinaryOperation.writeBinaryToFile(path, data);

                int len = (int)IOBinaryOperation.fileLength(path);
                byte[] back = IOBinaryOperation.readBinaryFile(path, len);

                Assert.Equal(103209, len);
                Assert.Equal(data, back);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void SearchNetwork_ReportsThisMachinesUpIPv4Interfaces()
        {
            List<string> expected = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Where(u => u.Address.AddressFamily == AddressFamily.InterNetwork)
                .Select(u => u.Address.ToString()).OrderBy(s => s).ToList();
            List<InterfaceModel> found = null;
            MultiNetwork net = new MultiNetwork();
            net.OnStopNetworkInterface += list => found = list;

            net.SearchNetwork();

            Assert.NotNull(found);
            Assert.Equal(expected, found.Select(m => m.Address).OrderBy(s => s));
            Assert.All(found, m => Assert.False(string.IsNullOrEmpty(m.Name)));
            Assert.DoesNotContain(found, m => IPAddress.IsLoopback(IPAddress.Parse(m.Address)));
        }
    }
}
