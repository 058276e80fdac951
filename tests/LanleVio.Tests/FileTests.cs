/*
 * Round-trips three kinds of file through CSFileIO in a temp folder made for each test. They are
 * the system file (a list of every device), the PC preset (one Device) and the memory image (a
 * device's export buffer written as raw bytes). Each test builds the state the saving code reads,
 * writes the file, reads it back, and checks the rebuilt model and the frame that model then
 * produces. DeviceManager and Command are singletons, so the constructor and Dispose clear the
 * device lists, reset curDevPos to -1 and restore Command's device, keeping one test's devices out
 * of another.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using CSFileIO;
using LanleVio.bean;
using LanleVio.Util;
using Xunit;

namespace LanleVio.Tests
{
    /// <summary>
    /// The program's files, written and read through CSFileIO as MainWindow and SaveLoadCopyPage
    /// do. The dialogs and the pages themselves are WPF and are not run here.
    /// </summary>
    public class FileTests : IDisposable
    {
        /// <summary>
        /// A new Guid for each test instance gives every test its own folder, and Dispose deletes
        /// it with its contents.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "LanleVioFiles" + Guid.NewGuid().ToString("N"));
        private readonly DeviceManager devManager = DeviceManager.getInstance();
        /// <summary>
        /// Kept so that Dispose can restore it after the preset test has called
        /// Command.FreshDevice.
        /// </summary>
        private readonly Device commandDevice = Command.getInstance().device;

        public FileTests()
        {
            Directory.CreateDirectory(dir);
            devManager.ClearAll();
            devManager.curDevPos = -1;
        }

        public void Dispose()
        {
            Command.getInstance().device = commandDevice;
            devManager.ClearAll();
            devManager.curDevPos = -1;
            Directory.Delete(dir, true);
        }

        private static Device NewDevice(int appId, int hId, int lId, string ip, string name)
        {
            Device d = new Device();
            d.AppId = appId;
            d.HDevId = hId;
            d.LDevId = lId;
            // DeviceId is set to HDevId + LDevId; for example, (2, 3) gives 5.
            d.DeviceId = hId + lId;
            d.Ip = ip;
            d.DeviceName = name;
            return d;
        }

        [Fact]
        public void SystemFile_DemoSaveAsThenOpen_RebuildsTheDeviceLists()
        {
            // A demo system as AddDeviceWindow leaves it: the matrix heads its own devMap list.
            Device a8 = NewDevice(DeviceManager.A8_ID, 1, 0, "127.0.0.1", "Matrix");
            a8.m_ChanelEdit[3].chGain = 150;
            Device rc = NewDevice(DeviceManager.RVA_200_ID, 2, 0, "127.0.0.1", "Wall RC");
            rc.Rva200_Status[5] = 0;
            Device rm = NewDevice(DeviceManager.RPM200_ID, 3, 0, "127.0.0.1", "Paging");
            rm.RmZoneNames[0] = "Lobby";
            devManager.listMainDev.Add(a8);
            devManager.ipLists.Add(a8.Ip);
            devManager.devMap.Add(a8.Ip, new ObservableCollection<Device> { a8, rc, rm });

            // Save As in demo mode (mSaveAs_Click, SaveAllDialog).
            string path = Path.Combine(dir, "sys.MSPF");
            // Saved over an older file, which it replaces.
            File.WriteAllBytes(path, new byte[100]);
            // SaveAllDemoDevice fills this list by ref from devManager's lists. It starts empty,
            // so only what it adds is written.
            List<Device> saveAllDevs = new List<Device>();
            ReceiveConverter.getInstance().SaveAllDemoDevice(ref saveAllDevs);
            FileIOUtility.WriteToBinaryFile<List<Device>>(path, saveAllDevs);

            // Open in demo mode (mOpen_Click: ResetLoadAllDemo clears the lists, then LoadAllDemoDevice).
            List<Device> devices = FileIOUtility.ReadFromBinaryFile<List<Device>>(path);
            // Cleared after the file is read, as the open does, so the asserts can only see
            // devices that LoadAllDemoDevice rebuilt.
            devManager.ClearAll();
            ReceiveConverter.getInstance().LoadAllDemoDevice(devices);

            Assert.Equal(new[] { "127.0.0.1" }, devManager.ipLists);
            Device main = Assert.Single(devManager.listMainDev);
            // Read back from the file, the matrix is a new object rather than the one saved.
            Assert.NotSame(a8, main);
            Assert.Equal("Matrix", main.DeviceName);
            Assert.Equal(150, main.m_ChanelEdit[3].chGain);
            ObservableCollection<Device> list = devManager.devMap["127.0.0.1"];
            // The rebuilt matrix is one object, found both at the head of its devMap list and in
            // listMainDev.
            Assert.Same(main, list[0]);
            Assert.Equal(new[] { DeviceManager.A8_ID, DeviceManager.RVA_200_ID, DeviceManager.RPM200_ID }, list.Select(d => d.AppId));
            Assert.Equal(new[] { "Matrix", "Wall RC", "Paging" }, list.Select(d => d.DeviceName));
            Assert.Equal(0, list[1].Rva200_Status[5]);
            Assert.Equal("Lobby", list[2].RmZoneNames[0]);

            // A file that names a type no system file holds is refused before it is built.
            FileIOUtility.WriteToBinaryFile(path, new List<Version> { new Version(1, 2) });
            // The file is well formed, written by the same writer, so the exception comes from the
            // type it names and not from a damaged stream.
            Assert.Throws<SerializationException>(() => FileIOUtility.ReadFromBinaryFile<List<Device>>(path));
        }

        [Fact]
        public void PcPreset_SavedAndLoaded_GivesTheDeviceTheSettingsAndThePresetFrameCarriesThem()
        {
            Device saved = NewDevice(DeviceManager.A8_ID, 1, 0, "127.0.0.1", "Matrix");
            saved.m_ChanelEdit[0].chGain = 77;
            saved.m_ChanelEdit[13].chMute = 1;
            saved.matrix.Gain[2][3] = 40;
            saved.relayCtrl_1 = 1;
            string path = Path.Combine(dir, "Hall.MCSP");
            // saveBtn_Click, radio PC.
            FileIOUtility.WriteToBinaryFile<Device>(path, saved, false);

            // loadBtn_Click, radio PC, into the current matrix.
            Device device = NewDevice(DeviceManager.A8_ID, 1, 4, "127.0.0.1", "Matrix");
            Device newDevice = FileIOUtility.ReadFromBinaryFile<Device>(path);
            // Set before the frame is built, because CMD_PC_PRESET_LOAD writes the preset name as
            // ASCII from byte 11.
            device.CurPresetName = "Hall";
            // ResetChannel copies the file's settings but keeps the target's address, so LDevId
            // stays 4 instead of the saved 0.
            device.ResetChannel(newDevice);

            Assert.Equal(77, device.m_ChanelEdit[0].chGain);
            Assert.Equal(1, device.m_ChanelEdit[13].chMute);
            Assert.Equal(40, device.matrix.Gain[2][3]);
            Assert.Equal(1, device.relayCtrl_1);
            Assert.Equal(4, device.LDevId);

            Command command = Command.getInstance();
            command.FreshDevice(device);
            byte[] frame = command.CMD_PC_PRESET_LOAD(device);
            Assert.Equal(3808, frame.Length);
            // Bytes 5-8 address the target: AppId high and low (0, 6 for the A8), then HDevId 1
            // and LDevId 4. Bytes 9-10 hold the command.
            Assert.Equal(new byte[] { 0, 6, 1, 4, 0, Command.F_PC_LOAD_PRESET }, frame.Skip(5).Take(6));
            Assert.Equal("Hall", System.Text.Encoding.ASCII.GetString(frame, 11, 4));
            // After the four name characters the field holds zeros.
            Assert.Equal(0, frame[15]);
            // Input 0 starts at 31 (invert, gain); outputs start at 1471, 95 bytes each, mute at 74.
            Assert.Equal(77, frame[32]);
            // The second output starts at 1471 + 95 = 1566, with its mute at 1566 + 74 = 1640. It
            // is filled from m_ChanelEdit[13], so output j comes from channel 12 + j.
            Assert.Equal(1, frame[1471 + 95 + 74]);
            // The matrix block starts at 2911 with 22 bytes per row, so Gain[2][3] sits at 2911 +
            // 44 + 3 = 2958.
            Assert.Equal(40, frame[2911 + 2 * 22 + 3]);
            Assert.Equal(1, frame[3610]);
            // CheckSum confirms the checksum byte was filled in after the payload was written.
            Assert.True(Command.CheckSum(frame.ToList()));
        }

        // 25 export frames (cmd 102, slot in byte 11) and the two emergency grids, received as the
        // export and the emergency recall deliver them.
        private Device ExportedDevice()
        {
            Device device = NewDevice(DeviceManager.A8_ID, 1, 0, "127.0.0.1", "Matrix");
            // Registered as a main device before any frame is converted, as the converters look it
            // up to store what they receive.
            devManager.listMainDev.Add(device);
            ReceiveConverter converter = ReceiveConverter.getInstance();
            converter.FreshDevice(device);
            // A fixed seed gives the same random frame contents on every run, so a failure
            // repeats.
            Random random = new Random(7);
            for (int k = 0; k < 25; k++)
            {
                // Only byte 11, the slot, is set; the rest of each 4113-byte frame is random
                // payload.
                byte[] frame = new byte[4113];
                random.NextBytes(frame);
                // Slots 0 to 24 fill expBuffer in 4113-byte steps, so slot k lands at k × 4113.
                frame[11] = (byte)k;
                converter.convertExport2PcData(frame);
            }
            for (int g = 0; g < 2; g++)
            {
                // 12 header bytes, a 16 × 12 grid and 5 trailing bytes make 209 bytes. Byte 11
                // picks which of the two grids it is.
                byte[] emg = new byte[12 + 16 * 12 + 5];
                random.NextBytes(emg);
                emg[11] = (byte)g;
                converter.convertEmergencyOutData(device.AppId, device.DeviceId, device.Ip, emg);
            }
            return device;
        }

        [Fact]
        public void MemoryFile_ExportedThenImported_IsByteEqualAndEachFrameGoesOutReaddressed()
        {
            Device device = ExportedDevice();
            // Cloned so that later changes to device.expBuffer cannot alter the expected bytes.
            byte[] exported = (byte[])device.expBuffer.Clone();
            // Offset 103208 lies past the 25 × 4113 = 102825 bytes of export frames, so the
            // emergency grid data is part of the buffer that gets written.
            Assert.Equal(device.Gpi[1].emgOutSel[1][15, 11], exported[103208]);
            string path = Path.Combine(dir, "mem.Memy");
            // ContinueSendExpMsg after slot 24.
            IOBinaryOperation.writeBinaryToFile(path, device.expBuffer);

            // Import_Memory_Btn_Click, into another unit.
            Device target = NewDevice(DeviceManager.A8_ID, 2, 3, "127.0.0.1", "Matrix");
            // The length is read first because readBinaryFile takes the number of bytes to read.
            int len = (int)IOBinaryOperation.fileLength(path);
            target.expBuffer = IOBinaryOperation.readBinaryFile(path, len);
            Assert.Equal(exported, target.expBuffer);

            // SendImport2Dev / ContinueSendImpMsg: frame k re-addressed to the target as cmd 105.
            byte[] temp = new byte[4113];
            // Slot 24 is the last frame and starts at 24 × 4113 = 98712.
            Array.Copy(target.expBuffer, 24 * 4113, temp, 0, temp.Length);
            byte[] sent = Command.getInstance().CMD_IMPORT_2_DEV(target, temp);
            byte[] expected = exported.Skip(24 * 4113).Take(4113).ToArray();
            // Only three bytes change: HDevId 2 and LDevId 3 go to bytes 7-8, and F_IMP_TO_DEV
            // goes to byte 10. Everything else, random bytes included, goes out as exported.
            expected[7] = 2;
            expected[8] = 3;
            expected[10] = Command.F_IMP_TO_DEV;
            Assert.Equal(expected, sent);
        }
    }
}
