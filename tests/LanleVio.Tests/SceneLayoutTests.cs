using System;
using System.Text;
using LanleVio.bean;
using LanleVio.Util;
using Xunit;

namespace LanleVio.Tests
{
    /// <summary>
    /// The A8 scene layout shared by the current-scene reply (0x60) and the PC preset load frame:
    /// input channel i starts at 31 + 104 * i with its 20-byte name at +84, output channel j at
    /// 1471 + 95 * j with its name at +75.
    /// </summary>
    public class SceneLayoutTests : IDisposable
    {
        private const int In1Name = 31 + 84;
        private const int Out2Name = 1471 + 95 + 75;

        private readonly DeviceManager devManager = DeviceManager.getInstance();
        private readonly ReceiveConverter converter = new ReceiveConverter();
        private readonly string[] shownNames;

        public SceneLayoutTests()
        {
            shownNames = (string[])devManager.strChNames.Clone();
        }

        public void Dispose()
        {
            shownNames.CopyTo(devManager.strChNames, 0);
        }

        private Device Recall(int devId, byte[] scene)
        {
            Device unit = new Device { AppId = DeviceManager.A8_ID, DeviceId = devId };
            devManager.listMainDev.Add(unit);
            try
            {
                converter.convertCurrentSceneData(devId, scene);
            }
            finally
            {
                devManager.listMainDev.Remove(unit);
            }
            return unit;
        }

        [Fact]
        public void PcPresetSendsTheChannelNamesTheUnitReported()
        {
            byte[] scene = new byte[3808];
            Encoding.ASCII.GetBytes("Lectern").CopyTo(scene, In1Name);
            Device unit = Recall(201, scene);
            // Rename acknowledgement: byte 11 the 1-based channel, byte 12 non-zero for outputs.
            byte[] renamed = new byte[34];
            renamed[11] = 2;
            renamed[12] = 1;
            Encoding.ASCII.GetBytes("Hall").CopyTo(renamed, 13);
            converter.FreshDevice(unit);
            converter.convertChannelNameData(renamed);

            byte[] preset = Command.getInstance().CMD_PC_PRESET_LOAD(unit);

            Assert.Equal("Lectern", Encoding.ASCII.GetString(preset, In1Name, 20).Trim());
            Assert.Equal("Hall", Encoding.ASCII.GetString(preset, Out2Name, 20).Trim());
        }

        [Fact]
        public void AutoMixTimeComesBackFromTheSceneAsSent()
        {
            Device pc = new Device();
            pc.autoMix.autoMixTime = 150;

            Device unit = Recall(202, Command.getInstance().CMD_PC_PRESET_LOAD(pc));

            Assert.Equal(150, unit.autoMix.autoMixTime);
        }
    }
}
