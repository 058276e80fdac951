using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using CommLibrary;
using LanleVio.bean;
using LanleVio.common.Messenger;
using LanleVio.Util;
using Lib.Controls;
using Xunit;

namespace LanleVio.Tests
{
    public class CoreTests
    {
        // Typed spinner text becomes an index into the page's table, never outside it.
        [Fact]
        public void TableSearchGivesAnIndexInsideTheTable()
        {
            int gains = Tables.EqGain.Length;
            Assert.Equal(36, CommonUtil.search(Tables.EqGain, gains, 0));
            Assert.Equal(37, CommonUtil.search(Tables.EqGain, gains, 0.3));
            Assert.Equal(0, CommonUtil.search(Tables.EqGain, gains, -100));
            Assert.Equal(gains - 1, CommonUtil.search(Tables.EqGain, gains, 100));

            int[] zones = Enumerable.Range(1, 64).ToArray();
            Assert.Equal(63, CommonUtil.search(zones, zones.Length, 200));
            Assert.Equal(0, CommonUtil.search(zones, zones.Length, 0));

            int sens = Tables.SensitivityInt.Length;
            Assert.Equal(2, CommonUtil.searchOpp(Tables.SensitivityInt, sens, -12));
            Assert.Equal(0, CommonUtil.searchOpp(Tables.SensitivityInt, sens, 6));
            Assert.Equal(sens - 1, CommonUtil.searchOpp(Tables.SensitivityInt, sens, -100));
        }

        // Device names are fixed, NUL-padded ASCII fields; the pages trim what they show.
        [Fact]
        public void AsciiFieldsConvertBothWays()
        {
            Assert.True(CommonUtil.IsNotInAscllRange(0));
            Assert.True(CommonUtil.IsNotInAscllRange(0x7F));
            Assert.True(CommonUtil.IsNotInAscllRange(0xC8));
            Assert.False(CommonUtil.IsNotInAscllRange(0x20));
            Assert.False(CommonUtil.IsNotInAscllRange(0x7E));

            Assert.True(CommonUtil.isInAscII("Zone 1~"));
            Assert.False(CommonUtil.isInAscII("Zoné"));
            Assert.False(CommonUtil.isInAscII("a\tb"));

            Assert.Equal("AB  ", CommonUtil.ConverASCIIByte2String(new byte[] { 0x41, 0x42, 0, 0 }));
            Assert.Equal(new byte[] { 0x41, 0x42, 0x31 }, CommonUtil.ConverStr2ByteArray("AB1"));
            Assert.Equal(new byte[] { 0x41, 0x20 }, CommonUtil.ConverStr2ByteArray("Aé"));
            Assert.Empty(CommonUtil.ConverStr2ByteArray(null));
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
            Dictionary<MessageReceiver, string> names = pages.Values.Distinct().ToDictionary(n => new MessageReceiver(n, null));
            EventHandler<MessageEventArgs> listen = (s, e) =>
            {
                COPYDATASTRUCT cds = Marshal.PtrToStructure<COPYDATASTRUCT>(e.lParam);
                got.Add(names[(MessageReceiver)s] + ":" + e.Message + "/" + cds.preWph + "/" + cds.preWpl);
            };
            // A page shown again registers anew: only the newest receiver of a name gets the message.
            MessageReceiver stale = names.First(n => n.Value == "RcPage").Key;
            names[stale] = "stale RcPage";
            names.Add(new MessageReceiver("RcPage", null), "RcPage");
            List<MessageReceiver> receivers = names.Keys.ToList();
            receivers.ForEach(r => r.WndProc += listen);
            try
            {
                foreach (int appId in pages.Keys.Append(DeviceManager.A8_ID))
                {
                    Device dev = new Device { AppId = appId };
                    CommonUtil.sendMsgWithoutData(CommonUtil.GetSubMsgPageAckStatus(dev), 500, 106, appId);
                }
            }
            finally
            {
                receivers.ForEach(r => r.WndProc -= listen);
            }
            Assert.Equal(pages.Select(p => p.Value + ":500/106/" + p.Key), got);
        }

        [Fact]
        public void MessengerReachesEveryHandlerOfTheKey()
        {
            List<string> got = new List<string>();
            Messenger_Comm.Register("CoreTests_Refresh", () => got.Add("page1"));
            Messenger_Comm.Register("CoreTests_Refresh", () => got.Add("page2"));
            Messenger_Comm.Register("CoreTests_Other", () => got.Add("other"));

            Messenger_Comm.Notify("CoreTests_Refresh");
            Messenger_Comm.Notify("CoreTests_Nobody");

            Assert.Equal(new[] { "page1", "page2" }, got);
        }
    }
}
