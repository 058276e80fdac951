/*
 * Checks the Dante send path without sockets. Command cuts the PC preset frame into fixed-size
 * packets, and DanteConn queues them and plays them from its timer. The first test rebuilds the
 * preset from the packets' payloads and checks each packet's header. The second queues all nine
 * packets, starts the timer and waits for the 591 report posted to the name MainWindow. Dispose
 * clears the queue because DanteConn is a singleton that outlives each test.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using LanleVio.bean;
using LanleVio.Util;
using Xunit;

namespace LanleVio.Tests
{
    /// <summary>
    /// The A8 (Dante) send side without a socket: a large command cut into 500-byte packets and
    /// played from DanteConn's timer. No test calls DanteConn.init, so nothing is multicast. The
    /// receive side (DanteReceiveConverter.ConvertBytes, convertRefreshDevData) takes a WPF
    /// DispatcherObject, so it can't be called here.
    /// </summary>
    public class DanteTests : IDisposable
    {
        private readonly DanteConn danteConn = DanteConn.getInstance();
        private readonly Command command = Command.getInstance();
        /// <summary>
        /// Each packet carries the unit's IP at bytes 17-20, so distinct octets show that their
        /// order is kept.
        /// </summary>
        private readonly Device unit = new Device { AppId = DeviceManager.A8_ID, HDevId = 2, LDevId = 0, DeviceId = 2, Ip = "127.1.2.3" };

        public void Dispose()
        {
            danteConn.ClearAll();
        }

        [Fact]
        public void PresetIsCutIntoPacketsThatPutBackTogetherGiveItAgain()
        {
            byte[] preset = command.CMD_PC_PRESET_LOAD(unit);
            int count = command.GetCutDataSum(preset);
            // Each packet holds at most 470 payload bytes. Eight full packets carry 3760 bytes,
            // and the ninth carries the remaining preset.Length - 3760.
            Assert.Equal(9, count);

            byte[] joined = new byte[0];
            for (int i = 0; i < count; i++)
            {
                byte[] packet = command.GetCutSendData(unit, BaseConn.A8F_SAVE_PRE_SCEN, preset, i);
                int chunk = packet[13] * 256 + packet[14];
                Assert.Equal(500, packet.Length);
                Assert.Equal(500, packet[3] * 256 + packet[4]);
                Assert.Equal(BaseConn.A8F_SAVE_PRE_SCEN, packet[9] * 256 + packet[10]);
                Assert.Equal(preset.Length, packet[11] * 256 + packet[12]);
                Assert.Equal(i < count - 1 ? 470 : preset.Length - 470 * 8, chunk);
                Assert.Equal(count, packet[15]);
                Assert.Equal(i, packet[16]);
                Assert.Equal(new byte[] { 127, 1, 2, 3 }, packet.Skip(17).Take(4));
                // Every packet has its own checksum, so the XOR over all 500 of its bytes comes to
                // 0.
                Assert.Equal(0, packet.Aggregate(0, (x, b) => x ^ b));
                // The payload starts at byte 25, after the header fields checked above. Only chunk
                // bytes are taken, so the short last packet adds no padding.
                joined = joined.Concat(packet.Skip(25).Take(chunk)).ToArray();
            }
            Assert.Equal(preset, joined);
        }

        [Fact]
        public void TimerPlaysTheFirstPacketAndReports591WhenTheUnitNeverAsksForTheNext()
        {
            // Registered before the timer starts, so this is the newest receiver of the name and
            // the report lands in msgs.
            BlockingCollection<int[]> msgs = Posts.Listen("MainWindow");
            byte[] preset = command.CMD_PC_PRESET_LOAD(unit);
            for (int i = 0; i < 9; i++)
            {
                danteConn.AddCmd(command.GetCutSendData(unit, BaseConn.A8F_SAVE_PRE_SCEN, preset, i));
            }

            danteConn.executeMulTimer(BaseConn.A8F_SAVE_PRE_SCEN);

            // Waits up to 8 seconds, because the report comes only after the timer has stopped
            // waiting for the unit's request.
            Assert.True(msgs.TryTake(out int[] msg, 8000));
            Assert.Equal(new[] { 591, BaseConn.A8F_SAVE_PRE_SCEN }, msg);
            // No reply advanced the queue, so the packet in flight is still the first one queued.
            Assert.Same(danteConn.cmdList[0], danteConn.dymCMD);
        }
    }
}
