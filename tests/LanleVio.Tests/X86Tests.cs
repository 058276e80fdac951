using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using LanleVio.bean;
using LanleVio.Util;
using Xunit;

namespace LanleVio.Tests
{
    /// <summary>
    /// The main window's jobs in X86 mode: the frames it hands to Connect, and the replies that
    /// MainWindow.ConvertData passes to ReceiveConverter, parsed into the Device the pages show.
    /// The unit is Matrix id 12 (AppId 6, HDevId 0x12, LDevId 0: DeviceId 18) at 127.0.0.1.
    /// </summary>
    public class X86Tests : IDisposable
    {
        private const string Ip = "127.0.0.1";
        private static readonly byte[] UnitAddress = { 0x00, 0x06, 0x12, 0x00 };

        private readonly DeviceManager devManager = DeviceManager.getInstance();
        private readonly Command command = Command.getInstance();
        private readonly ReceiveConverter converter = new ReceiveConverter();
        private readonly Device unit = new Device { AppId = DeviceManager.A8_ID, HDevId = 0x12, LDevId = 0, DeviceId = 18, Ip = Ip };
        private readonly int shownPos;

        public X86Tests()
        {
            // DeviceManager is a singleton shared by every test, so the shown position is saved
            // here and Dispose restores it.
            shownPos = devManager.curDevPos;
            devManager.listMainDev.Add(unit);
            devManager.devMap[Ip] = new ObservableCollection<Device> { unit };
        }

        public void Dispose()
        {
            // Undo every change to the shared singleton and the static flag, so the next test
            // starts from the same state.
            devManager.listMainDev.Remove(unit);
            devManager.devMap.Remove(Ip);
            devManager.curDevPos = shownPos;
            devManager.ackCount = 0;
            ReceiveConverter.constFlag = 0;
        }

        // MainWindow.ConvertData: the sender's device id is the sum of bytes 7 and 8.
        private static int Hid(byte[] f)
        {
            // With UnitAddress this is 0x12 + 0 = 18, the unit's DeviceId.
            return f[7] + f[8];
        }

        [Fact]
        public void LoadFromDeviceAsksForSceneAndEmergencyOutputsAndTheRepliesFillTheUnit()
        {
            // SendRecallLoading in X86 mode.
            byte[] recall = command.CMD_RECALL(unit);
            // 96 is 0x60, the command byte the scene reply below is built with.
            Frames.Check(recall, 19, UnitAddress, 96);
            // FF FF FF: the current scene (byte 14, also set to FF, is where the checksum goes).
            Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF }, recall.Skip(11).Take(3));
            // One emergency recall per GPI; byte 11 carries the GPI index, 0 or 1.
            for (int gpi = 0; gpi < 2; gpi++)
            {
                byte[] emg = command.CMD_EMG_RECALL(unit, gpi);
                Frames.Check(emg, 29, UnitAddress, 173);
                Assert.Equal(gpi, emg[11]);
            }

            byte[] scene = Frames.Build(0x60, 3808, UnitAddress);
            Encoding.ASCII.GetBytes("Lecture").CopyTo(scene, 11);
            scene[31 + 1] = 140;                 // IN01 gain
            // Crosspoint rows are 22 bytes apart, so row 2, column 3 lands in Gain[2][3].
            scene[2911 + 2 * 22 + 3] = 1;        // matrix crosspoint 3 -> 4
            Encoding.ASCII.GetBytes("Hall A").CopyTo(scene, 3628);
            scene[3648] = 0x56;                  // version 5.6, BCD
            scene[3656] = 1;                     // locked
            scene[3777] = 2;                     // GPI 1 control
            converter.convertCurrentSceneData(Hid(scene), scene);

            Assert.Equal("Lecture", unit.CurPresetName);
            Assert.Equal(140, unit.m_ChanelEdit[0].chGain);
            Assert.Equal(1, unit.matrix.Gain[2][3]);
            Assert.Equal("Hall A", unit.DeviceName);
            Assert.Equal(56, unit.Version);
            Assert.Equal(1, unit.lockFlag);
            Assert.Equal(2, unit.Gpi[0].ctrl);

            byte[] emgOut = Frames.Build(0xAC, 209, UnitAddress);
            emgOut[11] = 1;
            // Each row holds 12 outputs: 191 = 15 * 12 + 11, which is row 16, output 12 in 1-based
            // terms.
            emgOut[12 + 191] = 1;                // GPI 2, row 16, output 12
            // emgOut[5] * 256 + emgOut[6] = 0 * 256 + 6, the unit's AppId.
            converter.convertEmergencyOutData(emgOut[5] * 256 + emgOut[6], Hid(emgOut), Ip, emgOut);

            Assert.Equal(1, unit.Gpi[1].emgOutSel[1][15, 11]);
            Assert.Equal(1, unit.expBuffer[unit.expBuffer.Length - 1]);
        }

        [Fact]
        public void SyncMeterAndAccelerateSwitchTheMeters()
        {
            // The meter replies' parse is A8PageJobTests' Meter_FillsLevelsAndCapsCompressionAt16.
            for (int flag = 0; flag < 2; flag++)
            {
                byte[] meter = command.CMD_STOP_METER(flag);
                // The meter switch goes to every device, not only to this unit.
                Frames.Check(meter, 19, Frames.AllDevices, 169);
                Assert.Equal(flag, meter[11]);
            }
        }

        [Fact]
        public void AckRepliesKeepTheUnitOnlineAndMarkAMissingSubDeviceOfflineAfterFourAcks()
        {
            Device rc = new Device { AppId = DeviceManager.RVA_200_ID, HDevId = 0x12, LDevId = 1, DeviceId = 19, Ip = Ip };
            Device rm = new Device { AppId = DeviceManager.RPM200_ID, HDevId = 0x12, LDevId = 2, DeviceId = 20, Ip = Ip };
            devManager.devMap[Ip].Add(rc);
            devManager.devMap[Ip].Add(rm);
            devManager.curDevPos = devManager.listMainDev.IndexOf(unit);

            byte[] ack = command.CMD_ACK(unit);
            Frames.Check(ack, 19, UnitAddress, 82);
            Assert.Equal(unit.MeterFlag, ack[11]);

            // MainWindow.ConvertData, 0x52 from the Matrix: the sub-devices heard, (AppId, HDevId,
            // LDevId) from byte 16, their count in bytes 14-15.
            Func<Device[], byte[]> reply = heard =>
            {
                // 16 header bytes, 3 per heard device, then 5 more: two devices give 27 bytes.
                // Byte 14 stays 0 because the count fits in byte 15.
                byte[] f = Frames.Build(0x52, 16 + 3 * heard.Length + 5, UnitAddress);
                f[15] = (byte)heard.Length;
                for (int i = 0; i < heard.Length; i++)
                {
                    f[16 + 3 * i] = (byte)heard[i].AppId;
                    f[17 + 3 * i] = (byte)heard[i].HDevId;
                    f[18 + 3 * i] = (byte)heard[i].LDevId;
                }
                return f;
            };
            // A reply from the unit must reset a nonzero Ack count to 0.
            unit.Ack = 3;
            converter.convertRecOnlineDevice(reply(new[] { rc, rm }));
            converter.IdentyOnlineStatus();
            Assert.Equal(0, unit.Ack);
            Assert.True(rc.Online == 1 && rm.Online == 1);

            // rm is left out of four replies in a row. It stays online after the first three and
            // goes offline on the fourth, while rc stays online.
            for (int i = 1; i <= 4; i++)
            {
                converter.convertRecOnlineDevice(reply(new[] { rc }));
                converter.IdentyOnlineStatus();
                Assert.Equal(i < 4 ? 1 : 0, rm.Online);
            }
            Assert.Equal("Offline", rm.Status);
            Assert.Equal("Online", rc.Status);
        }
    }
}
