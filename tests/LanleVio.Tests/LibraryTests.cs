using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using CommLibrary;
using LanleVio.Util;
using MultiNetworkInterfaceLib;
using Xunit;

namespace LanleVio.Tests
{
    public class LibraryTests
    {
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
                // Late, so that a sender that did not wait would see 0.
                Thread.Sleep(50);
                handlerThread = Environment.CurrentManagedThreadId;
            };

            CommonUtil.sendMsgWithoutData("LT_Ui", 500, 1, 1);

            Assert.Equal(ui.Thread.ManagedThreadId, handlerThread);
        }

        [Fact]
        public void SearchNetwork_ReportsThisMachinesIPv4AddressesWithoutLoopback()
        {
            IEnumerable<string> expected = NetworkInterface.GetAllNetworkInterfaces()
                .Where(ni => ni.OperationalStatus == OperationalStatus.Up && ni.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(ni => ni.GetIPProperties().UnicastAddresses
                    .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork)
                    .Select(a => ni.Name + " " + a.Address));
            List<InterfaceModel> found = null;
            MultiNetwork net = new MultiNetwork();
            net.OnStopNetworkInterface += list => found = list;

            net.SearchNetwork();

            Assert.NotNull(found);
            Assert.Equal(expected, found.Select(m => m.Name + " " + m.Address));
        }
    }
}
