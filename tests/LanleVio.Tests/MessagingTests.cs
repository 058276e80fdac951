/*
 * Checks how named messages reach their receivers. LoopThread stands in for a UI thread: it
 * installs itself as the synchronization context of a background thread and runs queued work
 * there. The tests check three things. sendMsgWithoutData returns only after the handler has run
 * on the receiver's thread. A page message reaches only the newest receiver registered under a
 * name, with wph and wpl intact. Messenger_Comm.Notify calls every handler of a key in order and
 * ignores keys that have none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using CommLibrary;
using LanleVio.bean;
using LanleVio.common.Messenger;
using LanleVio.Util;
using Xunit;

namespace LanleVio.Tests
{
    /// <summary>
    /// Messages between windows and pages: named messages (CommLibrary, sent by CommonUtil) and
    /// Messenger_Comm's notifications.
    /// </summary>
    public class MessagingTests
    {
        // A thread that runs the work sent to its context, as a UI thread runs its dispatcher.
        private class LoopThread : SynchronizationContext
        {
            /// <summary>
            /// The loop thread blocks on GetConsumingEnumerable until work arrives. The collection
            /// is never completed, so the background thread lives until the process ends.
            /// </summary>
            private readonly System.Collections.Concurrent.BlockingCollection<Action> work = new System.Collections.Concurrent.BlockingCollection<Action>();
            public readonly Thread Thread;

            public LoopThread()
            {
                Thread = new Thread(() =>
                {
                    // Installed on the loop thread itself, so code run there sees this context as
                    // current.
                    SetSynchronizationContext(this);
                    foreach (Action a in work.GetConsumingEnumerable())
                    {
                        a();
                    }
                }) { IsBackground = true };
                Thread.Start();
            }

            /// <summary>
            /// Send blocks the caller until the work has run on the loop thread. Post is not
            /// overridden, so it keeps the base class behaviour.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state)
            {
                using (ManualResetEventSlim done = new ManualResetEventSlim())
                {
                    work.Add(() => { d(state); done.Set(); });
                    // Waiting here is what makes r assigned by the time Send returns in the test.
                    done.Wait();
                }
            }
        }

        [Fact]
        public void Message_RunsOnTheReceiversThreadAndTheSenderWaitsForIt()
        {
            LoopThread ui = new LoopThread();
            MessageReceiver r = null;
            // The receiver is created on the loop thread, which the assert later expects the
            // handler to run on.
            ui.Send(_ => r = new MessageReceiver("MessagingTests_Ui"), null);
            int handlerThread = 0;
            r.WndProc += (s, e) =>
            {
                // Late, so that a sender that did not wait would see 0.
                Thread.Sleep(50);
                handlerThread = Environment.CurrentManagedThreadId;
            };

            // Sent from the test thread. The assert after it passes only if this call returns
            // after the handler, including its Sleep, has finished.
            CommonUtil.sendMsgWithoutData("MessagingTests_Ui", 500, 1, 1);

            Assert.Equal(ui.Thread.ManagedThreadId, handlerThread);
        }

        // MainWindow forwards the online status (106) to the page of the current sub-device.
        [Fact]
        public void PageMessageReachesTheSubDevicesPageWithItsWords()
        {
            var pages = new Dictionary<int, string>
            {
                { DeviceManager.RIO_200_ID, "IO822Page" },
                { DeviceManager.RVA_200_ID, "RcPage" },
                { DeviceManager.RVC1000_ID, "RcPage" },
                { DeviceManager.RVC100D_ID, "RctPage" },
                { DeviceManager.RPM200_ID, "M800RMPage" },
            };
            List<string> got = new List<string>();
            // One receiver is made for each distinct page name. Mapping each receiver back to its
            // name lets the handler label what it gets.
            Dictionary<MessageReceiver, string> names = pages.Values.Distinct().ToDictionary(n => new MessageReceiver(n, null));
            EventHandler<MessageEventArgs> listen = (s, e) =>
            {
                COPYDATASTRUCT cds = Marshal.PtrToStructure<COPYDATASTRUCT>(e.lParam);
                // lParam points at a COPYDATASTRUCT whose preWph and preWpl carry the two numbers
                // the sender passed.
                got.Add(names[(MessageReceiver)s] + ":" + e.Message + "/" + cds.preWph + "/" + cds.preWpl);
            };
            // A page shown again registers anew: only the newest receiver of a name gets the message.
            MessageReceiver stale = names.First(n => n.Value == "RcPage").Key;
            names[stale] = "stale RcPage";
            // Registered later, this RcPage receiver is the one expected to get the RVA-200 and
            // RVC1000 messages. Any message to the older one would add a "stale RcPage" entry and
            // fail the comparison.
            names.Add(new MessageReceiver("RcPage", null), "RcPage");
            List<MessageReceiver> receivers = names.Keys.ToList();
            receivers.ForEach(r => r.WndProc += listen);
            try
            {
                // A8_ID is appended last; it maps to none of these pages, so it must add nothing
                // to got.
                foreach (int appId in pages.Keys.Append(DeviceManager.A8_ID))
                {
                    Device dev = new Device { AppId = appId };
                    CommonUtil.sendMsgWithoutData(CommonUtil.GetSubMsgPageAckStatus(dev), 500, 106, appId);
                }
            }
            finally
            {
                // Removed in finally, so a failed send leaves no handler still writing into this
                // test's list.
                receivers.ForEach(r => r.WndProc -= listen);
            }
            // Expects one message per sub-device type, in the order of pages, each carrying 500,
            // 106 and its AppId.
            Assert.Equal(pages.Select(p => p.Value + ":500/106/" + p.Key), got);
        }

        [Fact]
        public void MessengerReachesEveryHandlerOfTheKey()
        {
            List<string> got = new List<string>();
            // These keys are used only by this test, because Messenger_Comm is a static registry
            // shared across tests.
            Messenger_Comm.Register("MessagingTests_Refresh", () => got.Add("page1"));
            Messenger_Comm.Register("MessagingTests_Refresh", () => got.Add("page2"));
            Messenger_Comm.Register("MessagingTests_Other", () => got.Add("other"));

            Messenger_Comm.Notify("MessagingTests_Refresh");
            // Notifying a key with no handlers must neither throw nor call any handler.
            Messenger_Comm.Notify("MessagingTests_Nobody");

            Assert.Equal(new[] { "page1", "page2" }, got);
        }
    }
}
