using System;
using System.Collections.ObjectModel;
using System.Linq;
using LanleVio.bean;
using LanleVio.Util;
using Xunit;

namespace LanleVio.Tests
{
    /// <summary>
    /// The jobs of the sub-device pages (RcPage, RctPage, M800RMPage, IO822Page). Shown by
    /// DeviceConfigPage (500/102), each page points Command at devManager.curSubDevice and builds its
    /// frames from that device's model: recall, save, default, lock/unlock and password all send the
    /// one settings frame, with tempLockFlag and tempPassword in it. The replies' parsers take a
    /// DispatcherObject, so they can't run here without WPF.
    /// </summary>
    public class SubDeviceJobTests : IDisposable
    {
        private readonly Command command = Command.getInstance();
        private readonly DeviceManager devManager = DeviceManager.getInstance();
        private readonly Device before;
        private readonly string[] names;

        public SubDeviceJobTests()
        {
            before = command.device;
            names = (string[])devManager.strChNames.Clone();
        }

        public void Dispose()
        {
            command.device = before;
            names.CopyTo(devManager.strChNames, 0);
        }

        /// <summary>
        /// The sub-device as the page has it, Command pointed at it as the page does when shown.
        /// </summary>
        private Device Shown(int appId)
        {
            Device dev = new Device { AppId = appId, HDevId = 0x12, LDevId = 0x34, TempDevName = "Lobby", tempLockFlag = 1, tempPassword = "ab12" };
            command.FreshDevice(dev);
            return dev;
        }

        private static byte[] Address(int appId)
        {
            return new byte[] { 0, (byte)appId, 0x12, 0x34 };
        }

        // RcPage.SendCmdToDevice (Save, Default, Lock, unlock 104, password 103, PC file).
        [Fact]
        public void RcSave_SendsFlagsNameLockPasswordAndTheChannelNames()
        {
            Device rc = Shown(DeviceManager.RVA_200_ID);
            rc.Rva200_Status[30] = 0;
            rc.ScreenSaver = 1;
            devManager.strChNames[23] = "Stage";

            byte[] frame = command.CMD_LOAD_RcPage(rc);

            Frames.Check(frame, 559, Address(DeviceManager.RVA_200_ID), 93);
            Assert.Equal(Enumerable.Repeat((byte)1, 36).Select((b, i) => i == 30 ? (byte)0 : b), frame.Skip(11).Take(36));
            Assert.Equal("Lobby" + new string('\0', 15), Frames.Ascii(frame, 47, 20));
            Assert.Equal(new byte[] { 1, 1 }, new[] { frame[68], frame[69] });
            Assert.Equal("ab12", Frames.Ascii(frame, 70, 4));
            Assert.Equal("Stage", Frames.Ascii(frame, 74 + 23 * 20, 5));
            // In Dante RcPage sends cut packets 0 and 1 of this frame.
            Assert.Equal(2, command.GetCutDataSum(frame));
        }

        // RctPage.SendCmdToDevice: inputs pack route << 4 | volume; Dante inputs 9-16 follow the outputs.
        [Fact]
        public void RctSave_PacksRouteAndVolumeAndSendsLockPasswordPagesAndNames()
        {
            Device rct = Shown(DeviceManager.RVC100D_ID);
            rct.RctVolIn[2] = 0;
            rct.RctRoutIn[3] = 0;
            rct.RctNetIn[9] = 0;
            rct.RctPageEnable[1] = 0;
            rct.ScreenSaver = 1;
            devManager.strChNames[0] = "Podium";

            byte[] frame = command.CMD_LOAD_RCTPage(rct);

            // No checksum pass: the slot stays as built (X86 sends it so; the Dante packets carry their own).
            Frames.Check(frame, 571, Address(DeviceManager.RVC100D_ID), 155, false);
            Assert.Equal(new byte[] { 0xFF, 1, 1 }, frame.Skip(11).Take(3));
            Assert.Equal("ab12", Frames.Ascii(frame, 14, 4));
            Assert.Equal(new byte[] { 1, 0, 1 }, frame.Skip(18).Take(3));
            Assert.Equal("Lobby", Frames.Ascii(frame, 21, 5));
            Assert.Equal(new byte[] { 0x11, 0x11, 0x10, 0x01, 0x11 }, frame.Skip(41).Take(5));
            Assert.Equal(new byte[] { 1, 0 }, new[] { frame[73], frame[74] });
            Assert.Equal("Podium", Frames.Ascii(frame, 81, 6));
            Assert.Equal(1, frame[562]);
            Assert.Equal(2, command.GetCutDataSum(frame));
        }

        // M800RMPage.SendSaveToDevice / SendDanteSave (Save, Default, PC file) and SendBasicData (lock, password).
        [Fact]
        public void RpmSave_SendsBasicFrameAndBothZoneHalvesUnderThePagesCodes()
        {
            Device rpm = Shown(DeviceManager.RPM200_ID);
            rpm.RmZoneNames[63] = "Exit";
            rpm.RmParams = new[] { 10, 11, 12, 3, 40, 1 };
            rpm.MaxZone = 20;
            rpm.Rm800Out[0][0][9] = 1;
            rpm.Rm800Out[40][2][11] = 1;

            byte[] basic = command.CMD_RM_BASIC(rpm);
            byte[] zone1 = command.CMD_RM_ZONE(rpm, ConstString.CMD_WND_BTN_SAVE_M800PRE);
            byte[] zone2 = command.CMD_RM_ZONE(rpm, ConstString.CMD_WND_SELECT_GET_M800PRE);

            Frames.Check(basic, 1329, Address(DeviceManager.RPM200_ID), ConstString.CMD_WND_BTN_BASIC_M800PRE);
            Assert.Equal("Lobby", Frames.Ascii(basic, 11, 5));
            Assert.Equal("Exit", Frames.Ascii(basic, 31 + 63 * 20, 4));
            // Priority and chime time go out one up; the parse takes the one off again.
            Assert.Equal(new byte[] { 10, 11, 12, 4, 41, 20, 0, 1 }, basic.Skip(1311).Take(8));
            Assert.Equal("ab12", Frames.Ascii(basic, 1319, 4));
            Assert.Equal(1, basic[1323]);

            // Zones 1-32, then 33-64; per zone 16 matrices, outputs 9-12 in the high byte first.
            Frames.Check(zone1, 1041, Address(DeviceManager.RPM200_ID), 151);
            Frames.Check(zone2, 1041, Address(DeviceManager.RPM200_ID), 152);
            Assert.Equal(new byte[] { 32, 0x02, 0x01 }, zone1.Skip(11).Take(3));
            Assert.Equal(64, zone2[11]);
            Assert.Equal(new byte[] { 0x08, 0 }, zone2.Skip(12 + 8 * 32 + 2 * 2).Take(2));
            // M800RMPage cuts each of the three frames into 3 Dante packets.
            Assert.Equal(new[] { 3, 3 }, new[] { command.GetCutDataSum(basic), command.GetCutDataSum(zone1) });
        }

        // ReceiveConverter.convertSubDevNameData / convertRdDevNameData, past their Echo: the answering
        // RIO-200 is found by its id, renamed and saved back into the linked system's list.
        [Fact]
        public void TwoRioBoxesAnswer_EachKeepsItsOwnName()
        {
            Device main = new Device { AppId = DeviceManager.A8_ID, DeviceId = 1, Ip = "127.0.0.1" };
            Device curDevice = devManager.curDevice;
            devManager.devMap[main.Ip] = new ObservableCollection<Device> { main,
                new Device { AppId = DeviceManager.RIO_200_ID, DeviceId = 2 }, new Device { AppId = DeviceManager.RIO_200_ID, DeviceId = 3 } };
            devManager.curDevice = main;
            try
            {
                foreach (int devId in new[] { 2, 3 })
                {
                    Device box = devManager.GetDevFromAppID(DeviceManager.RIO_200_ID, devId);
                    box.DeviceName = "Box-" + devId;
                    devManager.SaveDev2DevMap(DeviceManager.RIO_200_ID, box);
                }
                Assert.Equal(new[] { "Box-2", "Box-3" }, devManager.devMap[main.Ip].Skip(1).Select(d => d.DeviceName));
            }
            finally
            {
                devManager.devMap.Remove(main.Ip);
                devManager.curDevice = curDevice;
            }
        }
    }
}
