/*
 * Holds the shared working state for sub-zones, RVC100D scenes and RPM/RPM700 configuration data,
 * and turns that state into command frames for the devices. Most senders build a frame with
 * LCommand and put a one-byte XOR checksum five bytes from the end. They then hand the frame to
 * Connect when Conn.mode is 0 and connected, or to DanteConn when Conn.mode is 1. Payloads too
 * large for one frame are split by SendCutData into 470-byte parts, each wrapped by GetCutData
 * into a 500-byte frame and cached per command code, so index 0 must be requested before later
 * indexes. Incoming zone and scene replies are parsed back into the same arrays by
 * iRead_ZonePreset and read_RVC100_3060oex, and window messages reach a separate GUI through
 * sendMsgWithData and sendMsgWithoutData.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using CommLibrary;
using Lib.Controls;
using LanleVio.bean;
using LanleVio.common;
using LanleVio.Pws;
using LanleVio.Util;
using LanleVio.vo;
using VAS3000.Adapter;
using VAS3000.PagesLevelII;
using VAS3000.Tools.UART;
using VAS3000.common;

namespace LanleVio.AVSCLASS
{
	/// <summary>
	/// Callers mostly use the static mCVASData instance, and several methods read mCVASData's
	/// members directly rather than this, so on any other instance those reads still see the shared
	/// object.
	/// </summary>
	internal class CVASData
	{
		/// <summary>
		/// Gets both transport singletons and allocates 24 sub-zone rows of 50 column bytes and 24
		/// name buffers of 16 bytes. Field initializers have already run, so only fields still null
		/// here get new objects. The recall watcher's change event is wired to
		/// RpmConfiRecallWatcher_onUDPWahterEventChange, which drives the segment-by-segment RPM700
		/// configuration recall.
		/// </summary>
		public CVASData()
		{
			this.connect = Connect.getInstance();
			this.danteConn = DanteConn.getInstance();
			if (this.m_RVC100D == null)
			{
				this.m_RVC100D = new IORVC100D();
			}
			if (this.m_700RPMCover == null)
			{
				this.m_700RPMCover = new IORPM700();
			}
			if (this.rVC100D_data_3606oex == null)
			{
				this.rVC100D_data_3606oex = new RVC100D_data_3606oex();
			}
			for (int i = 0; i < 24; i++)
			{
				this.m_SubZonedata[i] = new byte[50];
			}
			for (int j = 0; j < 24; j++)
			{
				this.SubZoneName[j] = new byte[16];
			}
			if (this.m_RPMCover == null)
			{
				this.m_RPMCover = new IORFM();
			}
			if (this.rpm700ConfiRecallWatcher == null)
			{
				this.rpm700ConfiRecallWatcher = new CUDPWatcher1(24, 5);
			}
			this.rpm700ConfiRecallWatcher.onUDPWahterEventChange += this.RpmConfiRecallWatcher_onUDPWahterEventChange;
		}

		/// <summary>
		/// Returns the stored timer, or, if that field is null, a fresh DispatcherTimer that is not
		/// stored, so each such call would get a different timer.
		/// </summary>
		public DispatcherTimer DefaultSetLoopSendTimer
		{
			get
			{
				if (this._defaultSetLoopSendTimer == null)
				{
					return new DispatcherTimer();
				}
				return this._defaultSetLoopSendTimer;
			}
		}

		/// <summary>
		/// Shows an OK/Cancel warning on the UI thread and blocks the caller until it is answered,
		/// because Dispatcher.Invoke is synchronous. flag 0 picks the request-retry text and any
		/// other value the upload-retry text; kDo runs on the UI thread and only when OK is
		/// pressed.
		/// </summary>
		public void retryDoPrompt(int flag, Action kDo)
		{
			Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
			{
				string message = (flag == 0) ? LocalizationXamManager.GetString("Data_requestRetry") : LocalizationXamManager.GetString("Data_uploadRetry");
				if (MessageBox.Show(message, "Warning", MessageBoxButton.OKCancel, MessageBoxImage.Hand) == MessageBoxResult.OK)
				{
					kDo();
				}
			}));
		}

		/// <summary>
		/// Parses a scene reply into rVC100D_data_3606oex. Bytes 5-6, 7-8 and 11-12 are the
		/// big-endian AppID, DevID and connected device app ID, and the rest is laid out by that
		/// app ID; any ID other than A8_ID and A12_ID updates only those header fields. The
		/// destination arrays must be big enough: input flags and routing rows 20 entries, output
		/// flags 16, and for A12 at least 16 rows and 20 name slots, or Array.Copy throws.
		/// </summary>
		public void read_RVC100_3060oex(byte[] m_data)
		{
			int pos = 5;
			this.rVC100D_data_3606oex.AppID = (int)m_data[pos++] * 256 + (int)m_data[pos++];
			this.rVC100D_data_3606oex.DevID = (int)m_data[pos++] * 256 + (int)m_data[pos++];
			// Bytes 9 and 10 are skipped.
			pos += 2;
			this.rVC100D_data_3606oex.CDevice_appid = (int)m_data[pos++] * 256 + (int)m_data[pos++];
			if (this.rVC100D_data_3606oex.CDevice_appid == DeviceManager.A8_ID)
			{
				// A8 layout from byte 13: a 16-byte name, 14 input flag bytes, 14 output flag
				// bytes, 14 routing rows of 14 bytes and six 16-byte input names, ending at byte
				// 349.
				Array.Copy(m_data, pos, this.rVC100D_data_3606oex.m_DeviceName, 0, 16);
				pos += 16;
				// The 14 input flag bytes are split: the first 6 go to slots 0-5 and the next 8 to
				// slots 12-19, so slots 6-11 keep whatever they held before this call.
				Array.Copy(m_data, pos, this.rVC100D_data_3606oex.Input_channel_flag, 0, 6);
				Array.Copy(m_data, pos + 6, this.rVC100D_data_3606oex.Input_channel_flag, 12, 8);
				pos += 14;
				// The result of Common.Reverse01 replaces the array, and
				// send_CMD_Save_RVC100DSence applies Reverse01 again before sending.
				this.rVC100D_data_3606oex.Input_channel_flag = Common.Reverse01(this.rVC100D_data_3606oex.Input_channel_flag);
				// Output flags use a different gap: 6 bytes to slots 0-5 and 8 bytes to slots
				// 8-15, so slots 6-7 keep their earlier values.
				Array.Copy(m_data, pos, this.rVC100D_data_3606oex.Output_channel_flag, 0, 6);
				Array.Copy(m_data, pos + 6, this.rVC100D_data_3606oex.Output_channel_flag, 8, 8);
				pos += 14;
				this.rVC100D_data_3606oex.Output_channel_flag = Common.Reverse01(this.rVC100D_data_3606oex.Output_channel_flag);
				for (int i = 0; i < 14; i++)
				{
					// Each routing row uses the same 6 + 8 split into slots 0-5 and 12-19 as the
					// input flags.
					Array.Copy(m_data, pos, this.rVC100D_data_3606oex.Routting_control_flag[i], 0, 6);
					Array.Copy(m_data, pos + 6, this.rVC100D_data_3606oex.Routting_control_flag[i], 12, 8);
					this.rVC100D_data_3606oex.Routting_control_flag[i] = Common.Reverse01(this.rVC100D_data_3606oex.Routting_control_flag[i]);
					pos += 14;
				}
				for (int j = 0; j < 6; j++)
				{
					byte[] nameBytes = new byte[16];
					Array.Copy(m_data, pos, nameBytes, 0, 16);
					this.rVC100D_data_3606oex.Input_channel_name[j] = UtilCover.bytesToString(nameBytes, 16).Trim();
					pos += 16;
				}
				// The screensaver flag is read from the sixth byte from the end of the frame, not
				// from the running offset, so it does not depend on the layout above; only a value
				// of exactly 1 means active.
				this.rVC100D_data_3606oex.Screensaver_ACT = (m_data[m_data.Length - 6] == 1);
				return;
			}
			if (this.rVC100D_data_3606oex.CDevice_appid == DeviceManager.A12_ID)
			{
				// A12 layout from byte 13: a 16-byte name, 20 input flag bytes, 16 output flag
				// bytes, 16 routing rows of 20 bytes and twenty 16-byte input names, ending at
				// byte 705. There are no gaps in these flag arrays.
				Array.Copy(m_data, pos, this.rVC100D_data_3606oex.m_DeviceName, 0, 16);
				pos += 16;
				Array.Copy(m_data, pos, this.rVC100D_data_3606oex.Input_channel_flag, 0, 20);
				pos += 20;
				this.rVC100D_data_3606oex.Input_channel_flag = Common.Reverse01(this.rVC100D_data_3606oex.Input_channel_flag);
				Array.Copy(m_data, pos, this.rVC100D_data_3606oex.Output_channel_flag, 0, 16);
				pos += 16;
				this.rVC100D_data_3606oex.Output_channel_flag = Common.Reverse01(this.rVC100D_data_3606oex.Output_channel_flag);
				for (int k = 0; k < 16; k++)
				{
					Array.Copy(m_data, pos, this.rVC100D_data_3606oex.Routting_control_flag[k], 0, 20);
					this.rVC100D_data_3606oex.Routting_control_flag[k] = Common.Reverse01(this.rVC100D_data_3606oex.Routting_control_flag[k]);
					pos += 20;
				}
				for (int l = 0; l < 20; l++)
				{
					byte[] nameBytes = new byte[16];
					Array.Copy(m_data, pos, nameBytes, 0, 16);
					this.rVC100D_data_3606oex.Input_channel_name[l] = UtilCover.bytesToString(nameBytes, 16).Trim();
					pos += 16;
				}
				this.rVC100D_data_3606oex.Screensaver_ACT = (m_data[m_data.Length - 6] == 1);
			}
		}

		/// <summary>
		/// Handles each watcher tick of the segmented RPM700 configuration recall. An error flag is
		/// cleared and stops the watcher, and a nonzero indexOfPanelFlag on the shared instance
		/// skips the tick. Otherwise the next segment from gNeedProcesindex is re-requested and
		/// passed to doUDPStatusAck. If isUDPCommnError reports a failure for that segment, the
		/// watcher stops and the user is asked whether to restart from segment 0.
		/// </summary>
		private void RpmConfiRecallWatcher_onUDPWahterEventChange(int appid, int devid)
		{
			if (this.rpm700ConfiRecallWatcher.isError)
			{
				this.rpm700ConfiRecallWatcher.isError = false;
				this.rpm700ConfiRecallWatcher.stopWatcher();
				return;
			}
			if (mCVASData.m_700RPMCover.indexOfPanelFlag != 0)
			{
				return;
			}
			// An index outside 0..segNum-1, for example -1, falls through to stopWatcher at the
			// end.
			int segIndex = this.rpm700ConfiRecallWatcher.gNeedProcesindex();
			if (segIndex >= 0 && segIndex < this.rpm700ConfiRecallWatcher.segNum)
			{
				if (this.rpm700ConfiRecallWatcher.isUDPCommnError(segIndex))
				{
					this.rpm700ConfiRecallWatcher.stopWatcher();
					// The retry runs on the UI thread, including its 100 ms sleep. It checks
					// indexOfPanelFlag again because the flag may have changed while the prompt
					// was open, then sends broadcast control with flag 0, re-requests segment 0
					// and restarts the watcher.
					this.retryDoPrompt(0, delegate()
					{
						if (mCVASData.m_700RPMCover.indexOfPanelFlag == 0)
						{
							mCVASData.sendCMD_BroadCastControl(0, devid);
							Thread.Sleep(100);
							mCVASData.sendCMD_recallRPM700_Data(appid, devid, 0);
							mCVASData.rpm700ConfiRecallWatcher.runWahter();
						}
					});
					return;
				}
				mCVASData.sendCMD_recallRPM700_Data(appid, devid, segIndex);
				this.rpm700ConfiRecallWatcher.doUDPStatusAck(segIndex);
				return;
			}
			this.rpm700ConfiRecallWatcher.stopWatcher();
		}

		/// <summary>
		/// Number of 470-byte parts needed for pCount bytes, rounded up: 470 gives 1, 471 gives 2
		/// and 593 gives 2. Integer division truncates toward zero, so 0 gives (-1)/470 + 1 = 1.
		/// </summary>
		public static int gPKCount(int pCount)
		{
			return (pCount - 1) / 470 + 1;
		}

		/// <summary>
		/// Sends command 234 to machine 60, device 256 with no payload, and returns the frame
		/// whether or not it was sent.
		/// </summary>
		public byte[] sendCMD_BrocadCastOpen()
		{
			int totalLen = 18;
			LCommand lcommand = new LCommand(totalLen, 234);
			lcommand.ID_Machine = 60;
			lcommand.Device_ID = 256;
			byte[] data = lcommand.getPackage_withoutDataArray();
			// The checksum starts at the slot's own value and the loop XORs that slot again, so
			// the two cancel. The stored byte is therefore the XOR of every other byte, whatever
			// the builder left in the slot, and the senders below use the same pattern.
			byte checksum = data[totalLen - 5];
			for (int i = 0; i < totalLen; i++)
			{
				checksum ^= data[i];
			}
			data[totalLen - 5] = checksum;
			IPProces.printAryByte("send dyn command ---", data);
			// This transport choice repeats in the senders: mode 0 goes through Connect only while
			// it reports a connection, mode 1 always goes through DanteConn, and any other mode
			// sends nothing. The singleton is fetched again right before each send.
			if (Conn.mode == 0)
			{
				if (this.connect.conn)
				{
					this.connect = Connect.getInstance();
					this.connect.NotifySendThread(data);
				}
			}
			else if (Conn.mode == 1)
			{
				this.danteConn = DanteConn.getInstance();
				this.danteConn.NotifySendThread(data);
			}
			return data;
		}

		/// <summary>
		/// Zeroes all 50 column bytes of one sub-zone; indexes outside 0..23 are ignored.
		/// </summary>
		public void clearCurrentSubZone(int zindex)
		{
			if (zindex < 0 || zindex >= 24)
			{
				return;
			}
			Array.Clear(this.m_SubZonedata[zindex], 0, 50);
		}

		/// <summary>
		/// Sets all 50 columns of one sub-zone to 63, which has the low six bits set, matching the
		/// six bits per column that Send_A6_Input_Ctrl_Zones_Data sends. The row is replaced by a
		/// new array rather than filled in place.
		/// </summary>
		public void selectAllSubZones(int zindex)
		{
			if (zindex < 0 || zindex >= 24)
			{
				return;
			}
			this.m_SubZonedata[zindex] = Enumerable.Repeat<byte>(63, 50).ToArray<byte>();
		}

		/// <summary>
		/// Returns 24 labels, plus a localized no-zone entry at index 24 when isAddLast is true, so
		/// callers get 25 entries by default.
		/// </summary>
		public List<string> nameofSubZones(bool isAddLast = true)
		{
			List<string> list = new List<string>();
			for (int i = 0; i < 24; i++)
			{
				list.Add(this.nameofSubZone(i));
			}
			if (isAddLast)
			{
				list.Add(LocalizationXamManager.GetString("No_Zone_select"));
			}
			return list;
		}

		/// <summary>
		/// Builds a 1-based label, for example index 0 with the name Lobby gives 1.Lobby. index is
		/// not range checked, so values outside 0..23 throw.
		/// </summary>
		public string nameofSubZone(int index)
		{
			string name = UtilCover.bytesToString(this.SubZoneName[index], 16).Trim();
			name = string.Format("{0}.{1}", index + 1, name);
			return UtilCover.StringRemoveLine(name);
		}

		/// <summary>
		/// Builds command 164 without sending it, with the preset index in byte 11 and the checksum
		/// slot zeroed before the XOR pass. Index values above 255 are truncated by the byte cast.
		/// </summary>
		public byte[] sendCMD_recall_ZonePreset(int appID, int deviceID, int index)
		{
			int totalLen = 18;
			LCommand lcommand = new LCommand(totalLen, 164);
			lcommand.ID_Machine = appID;
			lcommand.Device_ID = deviceID;
			byte[] data = lcommand.getPackage_withoutDataArray_A6_Zone();
			data[11] = (byte)index;
			data[totalLen - 5] = 0;
			byte checksum = data[totalLen - 5];
			for (int i = 0; i < totalLen; i++)
			{
				checksum ^= data[i];
			}
			data[totalLen - 5] = checksum;
			return data;
		}

		/// <summary>
		/// Queues every part of the zone-preset load on DanteConn, whatever Conn.mode is. With 593
		/// bytes gPKCount gives 2: part 0 cuts and caches the frame, and part 1 is taken from that
		/// cache after the 500 ms wait in SendCutData.
		/// </summary>
		public void Set_ZonePreset_Datas(int appID, int deviceID)
		{
			int dataLen = 576;
			int totalLen = dataLen + 17;
			int packageCount = CVASData.gPKCount(totalLen);
			for (int i = 0; i < packageCount; i++)
			{
				this.danteConn.AddCmd(this.sendCMD_Load_ZonePreset_Get_Bytes(appID, deviceID, i));
			}
		}

		/// <summary>
		/// Builds command 163 for one sub-zone without sending it. index is 1-based, so index 1
		/// reads m_SubZonedata[0], while 0 or anything above 24 throws. Byte 11 holds the index,
		/// then each of the 50 columns becomes six bytes of 0 or 1, lowest bit first, filling bytes
		/// 12-311; the checksum goes in byte 312 of the 317.
		/// </summary>
		public byte[] Send_A6_Input_Ctrl_Zones_Data(int appID, int deviceID, int index)
		{
			int totalLen = 317;
			LCommand lcommand = new LCommand(totalLen, 163);
			lcommand.ID_Machine = appID;
			lcommand.Device_ID = deviceID;
			byte[] data = lcommand.getPackage_withoutDataArray_A6_Zone();
			int pos = 11;
			data[pos++] = (byte)index;
			for (int i = 0; i < 50; i++)
			{
				for (int j = 0; j < 6; j++)
				{
					// Example: a column value of 5 (binary 000101) becomes the bytes 1, 0, 1, 0,
					// 0, 0; bits above the sixth are dropped.
					data[pos++] = (byte)(this.m_SubZonedata[index - 1][i] >> j & 1);
				}
			}
			data[totalLen - 5] = 0;
			byte checksum = data[totalLen - 5];
			for (int k = 0; k < totalLen; k++)
			{
				checksum ^= data[k];
			}
			data[totalLen - 5] = checksum;
			return data;
		}

		/// <summary>
		/// Builds the full zone-preset load (command 163) and returns the 500-byte part at index.
		/// Only index 0 cuts and caches the parts. Other indexes are served from the cache filled
		/// by the latest index-0 call, or return null if that index was never cut.
		/// </summary>
		public byte[] sendCMD_Load_ZonePreset_Get_Bytes(int appID, int deviceID, int index)
		{
			int columnCount = 7;
			int dataLen = 576;
			int totalLen = dataLen + 17;
			byte[] payload = new byte[dataLen];
			// Payload layout: a count byte of 24, then for each zone its first 7 column bytes, 16
			// name bytes and one byte left zero. 1 + 24 × 24 = 577, so the last zone's name ends
			// exactly at byte 576, and its trailing zero byte falls past the 576-byte array
			// without being written.
			int pos = 0;
			payload[pos++] = 24;
			for (int i = 0; i < 24; i++)
			{
				Array.Copy(this.m_SubZonedata[i], 0, payload, pos, columnCount);
				pos += columnCount;
				Array.Copy(this.SubZoneName[i], 0, payload, pos, 16);
				pos += 16;
				pos++;
			}
			LCommand lcommand = new LCommand(totalLen, 163);
			DeviceProvision deviceProvision = new DeviceProvision
			{
				pMachineID = (ushort)appID,
				pDeviceID = (ushort)deviceID
			};
			lcommand.ID_Machine = deviceProvision.pMachineID;
			lcommand.Device_ID = deviceProvision.pDeviceID;
			byte[] data = lcommand.getPackage_withDataArray(payload, true);
			// Inside SendCutData each part gets a package count computed from the built frame's
			// actual length.
			CVASData.CutInfo cutInfo = new CVASData.CutInfo
			{
				_DeviceProvision = deviceProvision,
				TotalLength = totalLen,
				PackageCount = CVASData.gPKCount(totalLen),
				CMD = 163
			};
			IPProces.printAryByte(string.Concat(new object[]
			{
				"Load to Vas3606 ZonePreset index is  ",
				index,
				" total count is ",
				cutInfo.PackageCount
			}), data);
			byte[] part;
			if (index == 0)
			{
				part = this.SendCutData(data, index, cutInfo);
			}
			else
			{
				part = this.SendCutData(null, index, cutInfo);
			}
			return part;
		}

		/// <summary>
		/// Cuts a frame into 470-byte parts, wraps each with GetCutData, caches them under
		/// cutInfo.CMD and returns the part at index, or null if fewer parts exist. The device IP
		/// comes from scanning every main device's devMap list for the device ID. The break leaves
		/// only the inner loop, so the last matching main device wins. If none matches, the empty
		/// string cannot be parsed as four numbers and Convert throws.
		/// </summary>
		private byte[] SendCutData(byte[] data, int index, CVASData.CutInfo cutInfo)
		{
			DeviceManager instance = DeviceManager.getInstance();
			string ip = "";
			for (int i = 0; i < instance.listMainDev.Count; i++)
			{
				for (int j = 0; j < instance.devMap[instance.listMainDev[i].Ip].Count; j++)
				{
					if (cutInfo._DeviceProvision.pDeviceID == instance.devMap[instance.listMainDev[i].Ip][j].DeviceId)
					{
						ip = instance.listMainDev[i].Ip;
						break;
					}
				}
			}
			string[] ipParts = ip.Split(new char[]
			{
				'.'
			});
			for (int k = 0; k < 4; k++)
			{
				cutInfo._DeviceProvision.pIP[k] = (byte)Convert.ToInt32(ipParts[k]);
			}
			// The cache is keyed only by command code, so a later index-0 call with the same code,
			// for any device, replaces the earlier parts.
			List<List<byte>> existing;
			if (!this.CutDataPairs.TryGetValue(cutInfo.CMD, out existing))
			{
				this.CutDataPairs.Add(cutInfo.CMD, new List<List<byte>>());
			}
			List<List<byte>> parts = this.CutDataPairs[cutInfo.CMD];
			// Any index other than 0 waits 500 ms with isLoadNow set, and isLoadNow is cleared
			// again before anything else happens.
			if (index != 0)
			{
				this.isLoadNow = true;
				Thread.Sleep(500);
			}
			this.isLoadNow = false;
			if (data != null)
			{
				int pos = 0;
				int partIndex = 0;
				int partLength = 0;
				List<byte> partData = new List<byte>();
				// Example: a 593-byte frame gives 592/470 + 1 = 2 parts, the first carrying 470
				// bytes and the second 123, with PartIndex 0 and 1.
				int packageCount = (data.Length - 1) / 470 + 1;
				if (index == 0)
				{
					// A non-null frame with an index other than 0 is ignored; only index 0 clears
					// and refills the cache.
					parts.Clear();
					while (pos < data.Length)
					{
						partData.Add(data[pos++]);
						partLength++;
						if (partData.Count == 470 || pos == data.Length)
						{
							cutInfo.curValidPackageLength = partLength;
							cutInfo.PackageCount = packageCount;
							cutInfo.PartIndex = partIndex++;
							cutInfo.Data = partData.ToArray();
							parts.Add(new List<byte>(CVASData.GetCutData(cutInfo)));
							partLength = 0;
							partData.Clear();
						}
					}
				}
			}
			if (index >= parts.Count)
			{
				return null;
			}
			return parts[index].ToArray();
		}

		/// <summary>
		/// Sends command 180 after overwriting header bytes 5 and 6 with 10 and 244; the checksum
		/// pass runs after that overwrite, so it covers them.
		/// </summary>
		public byte[] Set_Dev_Default(int appid, int devid)
		{
			int totalLen = 18;
			LCommand lcommand = new LCommand(totalLen, 180);
			lcommand.ID_Machine = appid;
			lcommand.Device_ID = devid;
			byte[] data = lcommand.getPackage_withoutDataArray();
			data[5] = 10;
			data[6] = 244;
			byte checksum = data[totalLen - 5];
			for (int i = 0; i < totalLen; i++)
			{
				checksum ^= data[i];
			}
			data[totalLen - 5] = checksum;
			if (Conn.mode == 0)
			{
				if (this.connect.conn)
				{
					this.connect = Connect.getInstance();
					this.connect.NotifySendThread(data);
				}
			}
			else if (Conn.mode == 1)
			{
				this.danteConn = DanteConn.getInstance();
				this.danteConn.NotifySendThread(data);
			}
			return data;
		}

		public byte[] sendCMD_RecallCurrentScene(int appid, int devid)
		{
			int totalLen = 18;
			LCommand lcommand = new LCommand(totalLen, 213);
			lcommand.ID_Machine = appid;
			lcommand.Device_ID = devid;
			byte[] data = lcommand.getPackage_withoutDataArray();
			byte checksum = data[totalLen - 5];
			// Byte totalLen-2 is set to 170 before the XOR loop runs, so the checksum includes it
			// even though checksum was seeded from the slot earlier.
			data[totalLen - 2] = 170;
			for (int i = 0; i < totalLen; i++)
			{
				checksum ^= data[i];
			}
			data[totalLen - 5] = checksum;
			if (Conn.mode == 0)
			{
				if (this.connect.conn)
				{
					this.connect = Connect.getInstance();
					this.connect.NotifySendThread(data);
				}
			}
			else if (Conn.mode == 1)
			{
				this.danteConn = DanteConn.getInstance();
				this.danteConn.NotifySendThread(data);
			}
			return data;
		}

		/// <summary>
		/// Packs RVC100D_Send_data, which must be assigned before this call, and sends it as a
		/// scene. A8_ID and A12_ID use the 3606oex layouts that mirror read_RVC100_3060oex, without
		/// the input names. App IDs 60 and 61 that match neither send nothing, and every other ID
		/// sends the package from m_RVC100D.
		/// </summary>
		public void send_CMD_Save_RVC100DSence(int appid, int devid)
		{
			if (this.RVC100D_cdev_appid == 60 || this.RVC100D_cdev_appid == 61 || this.RVC100D_cdev_appid == DeviceManager.A8_ID || this.RVC100D_cdev_appid == DeviceManager.A12_ID)
			{
				if (this.RVC100D_cdev_appid == DeviceManager.A8_ID)
				{
					// A8 payload: 16 + 14 + 14 + 14 × 14 + 1 = 241 bytes are written and the rest
					// of the 341-byte array stays zero. Flags pass through Reverse01 again and are
					// taken from slots 0-5 and 12-19 (8-15 for outputs), the reverse of the read.
					byte[] payload = new byte[341];
					int pos = 0;
					Array.Copy(this.RVC100D_Send_data.m_DeviceName, 0, payload, pos, 16);
					pos += 16;
					byte[] flags = Common.Reverse01(this.RVC100D_Send_data.Input_channel_flag);
					Array.Copy(flags, 0, payload, pos, 6);
					Array.Copy(flags, 12, payload, pos + 6, 8);
					pos += 14;
					flags = Common.Reverse01(this.RVC100D_Send_data.Output_channel_flag);
					Array.Copy(flags, 0, payload, pos, 6);
					Array.Copy(flags, 8, payload, pos + 6, 8);
					pos += 14;
					for (int i = 0; i < 14; i++)
					{
						flags = Common.Reverse01(this.RVC100D_Send_data.Routting_control_flag[i]);
						Array.Copy(flags, 0, payload, pos, 6);
						Array.Copy(flags, 12, payload, pos + 6, 8);
						pos += 14;
					}
					payload[pos++] = (byte)(this.RVC100D_Send_data.Screensaver_ACT ? 1 : 0);
					this.sendCMD_RVC100DSence_3606oex(payload, appid, devid);
					return;
				}
				if (this.RVC100D_cdev_appid == DeviceManager.A12_ID)
				{
					// A12 payload: 16 + 20 + 16 + 16 × 20 + 1 = 373 bytes, filling the array
					// exactly.
					byte[] payload = new byte[373];
					int pos = 0;
					Array.Copy(this.RVC100D_Send_data.m_DeviceName, 0, payload, pos, 16);
					pos += 16;
					byte[] flags = Common.Reverse01(this.RVC100D_Send_data.Input_channel_flag);
					Array.Copy(flags, 0, payload, pos, 20);
					pos += 20;
					flags = Common.Reverse01(this.RVC100D_Send_data.Output_channel_flag);
					Array.Copy(flags, 0, payload, pos, 16);
					pos += 16;
					for (int j = 0; j < 16; j++)
					{
						flags = Common.Reverse01(this.RVC100D_Send_data.Routting_control_flag[j]);
						Array.Copy(flags, 0, payload, pos, 20);
						pos += 20;
					}
					payload[pos++] = (byte)(this.RVC100D_Send_data.Screensaver_ACT ? 1 : 0);
					this.sendCMD_RVC100DSence_3606oex(payload, appid, devid);
					return;
				}
			}
			else
			{
				this.sendCMD_RVC100DSence(this.m_RVC100D.getPacakgeOfData(), appid, devid);
			}
		}

		/// <summary>
		/// The frame is the payload plus 16 bytes: 357 for the 341-byte A8 payload and 389 for the
		/// 373-byte A12 payload. The length is chosen from RVC100D_cdev_appid, not from
		/// mData.Length. The payload is copied again at byte 11 after the builder returns, and the
		/// checksum slot is zeroed before the pass.
		/// </summary>
		public void sendCMD_RVC100DSence_3606oex(byte[] mData, int appid, int devid)
		{
			int totalLen = (this.RVC100D_cdev_appid == DeviceManager.A8_ID) ? 357 : 389;
			LCommand lcommand = new LCommand(totalLen, 212);
			lcommand.ID_Machine = appid;
			lcommand.Device_ID = devid;
			byte[] data = lcommand.getPackage_withDataArray(mData, false);
			Array.Copy(mData, 0, data, 11, mData.Length);
			data[totalLen - 5] = 0;
			byte checksum = data[totalLen - 5];
			data[totalLen - 2] = 170;
			for (int i = 0; i < totalLen; i++)
			{
				checksum ^= data[i];
			}
			data[totalLen - 5] = checksum;
			if (Conn.mode == 0)
			{
				if (this.connect.conn)
				{
					this.connect = Connect.getInstance();
					this.connect.NotifySendThread(data);
				}
			}
			else if (Conn.mode == 1)
			{
				this.danteConn = DanteConn.getInstance();
				this.danteConn.NotifySendThread(data);
			}
		}

		/// <summary>
		/// Older scene layout: the payload starts at byte 13, after the connected device ID in
		/// big-endian bytes 11-12. Length and device ID come from the shared mCVASData.m_RVC100D.
		/// mData must be no longer than len_sence, which places its last byte just before the
		/// checksum slot at totalLen-5.
		/// </summary>
		public void sendCMD_RVC100DSence(byte[] mData, int appid, int devid)
		{
			int totalLen = mCVASData.m_RVC100D.len_sence + 18;
			LCommand lcommand = new LCommand(totalLen, 212);
			lcommand.ID_Machine = appid;
			lcommand.Device_ID = devid;
			byte[] data = lcommand.getPackage_withDataArray(mData, false);
			Array.Copy(mData, 0, data, 13, mData.Length);
			data[11] = (byte)(mCVASData.m_RVC100D.ConnectDevice / 256);
			data[12] = (byte)(mCVASData.m_RVC100D.ConnectDevice % 256);
			byte checksum = data[totalLen - 5];
			data[totalLen - 2] = 170;
			for (int i = 0; i < totalLen; i++)
			{
				checksum ^= data[i];
			}
			data[totalLen - 5] = checksum;
			if (Conn.mode == 0)
			{
				if (this.connect.conn)
				{
					this.connect = Connect.getInstance();
					this.connect.NotifySendThread(data);
					return;
				}
			}
			else if (Conn.mode == 1)
			{
				this.danteConn = DanteConn.getInstance();
				this.danteConn.NotifySendThread(data);
			}
		}

		/// <summary>
		/// Wraps one part in a fixed 500-byte frame. Bytes 0-4 are fixed, 5-8 hold the machine and
		/// device IDs, 9-10 the command, 11-12 the whole-frame length, 13-14 this part's valid
		/// length, 15 the part count, 16 the part index and 17-20 the target IP. The payload starts
		/// at byte 25 and ends by byte 494; byte 495 is the checksum, 496-497 the device ID, then
		/// two fixed closing bytes.
		/// </summary>
		public static byte[] GetCutData(CVASData.CutInfo cutInfo)
		{
			byte[] data = new byte[500];
			data[0] = 1;
			data[1] = 32;
			data[2] = 3;
			data[3] = 1;
			data[4] = 244;
			data[5] = (byte)(cutInfo._DeviceProvision.pMachineID / 256);
			data[6] = (byte)(cutInfo._DeviceProvision.pMachineID % 256);
			data[7] = (byte)(cutInfo._DeviceProvision.pDeviceID / 256);
			data[8] = (byte)(cutInfo._DeviceProvision.pDeviceID % 256);
			data[9] = (byte)(cutInfo.CMD / 256);
			data[10] = (byte)(cutInfo.CMD % 256);
			data[11] = (byte)(cutInfo.TotalLength / 256);
			data[12] = (byte)(cutInfo.TotalLength % 256);
			data[13] = (byte)(cutInfo.curValidPackageLength / 256);
			data[14] = (byte)(cutInfo.curValidPackageLength % 256);
			// Count and index are cast to byte, so values above 255 wrap.
			data[15] = (byte)cutInfo.PackageCount;
			data[16] = (byte)cutInfo.PartIndex;
			data[17] = cutInfo._DeviceProvision.pIP[0];
			data[18] = cutInfo._DeviceProvision.pIP[1];
			data[19] = cutInfo._DeviceProvision.pIP[2];
			data[20] = cutInfo._DeviceProvision.pIP[3];
			Array.Copy(cutInfo.Data, 0, data, 25, cutInfo.Data.Length);
			data[496] = (byte)(cutInfo._DeviceProvision.pDeviceID / 256);
			data[497] = (byte)(cutInfo._DeviceProvision.pDeviceID % 256);
			data[498] = 85;
			data[499] = 64;
			// The slot is zeroed first so the XOR over all 500 bytes reflects only the other
			// fields; bytes 21-24 and payload bytes past Data's length stay zero.
			data[495] = 0;
			byte checksum = 0;
			for (int i = 0; i < 500; i++)
			{
				checksum ^= data[i];
			}
			data[495] = checksum;
			return data;
		}

		/// <summary>
		/// Reverse of Send_A6_Input_Ctrl_Zones_Data: byte 11 is the 1-based zone number, followed
		/// by 300 bytes of single bits. Frames shorter than 312 bytes, zone 0 and zones above 24
		/// are ignored.
		/// </summary>
		public void iRead_ZonePreset(byte[] data, bool isload)
		{
			int pos = 11;
			if (data == null || data.Length < pos + 1 + 50 * 6)
			{
				return;
			}
			int zoneIndex = (int)data[pos++] - 1;
			if (zoneIndex < 0 || zoneIndex >= this.m_SubZonedata.Length || this.m_SubZonedata[zoneIndex] == null)
			{
				return;
			}
			for (int i = 0; i < 50; i++)
			{
				byte bits = 0;
				for (int j = 0; j < 6; j++)
				{
					// Rebuilds each column, for example bytes 1, 0, 1, 0, 0, 0 give 1 + 4 = 5. A
					// byte larger than 1 adds into higher bits, and the byte sum wraps past 255.
					bits += (byte)(data[pos++] << j);
				}
				this.m_SubZonedata[zoneIndex][i] = bits;
			}
		}

		/// <summary>
		/// Sends command 233 to machine 60, device 256 with no payload; several senders call this
		/// and wait 100 ms before their own command.
		/// </summary>
		public void sendCMD_BroadCastControl_close()
		{
			int totalLen = 18;
			LCommand lcommand = new LCommand(totalLen, 233);
			lcommand.ID_Machine = 60;
			lcommand.Device_ID = 256;
			byte[] data = lcommand.getPackage_withoutDataArray();
			byte checksum = data[totalLen - 5];
			for (int i = 0; i < totalLen; i++)
			{
				checksum ^= data[i];
			}
			data[totalLen - 5] = checksum;
			if (Conn.mode == 0)
			{
				if (this.connect.conn)
				{
					this.connect = Connect.getInstance();
					this.connect.NotifySendThread(data);
				}
			}
			else if (Conn.mode == 1)
			{
				this.danteConn = DanteConn.getInstance();
				this.danteConn.NotifySendThread(data);
			}
		}

		/// <summary>
		/// flag 0 sends the plain close first and waits 100 ms, then sends command 233 again with
		/// rpmDevid as a two-byte big-endian payload. Any other flag sends command 234 with that
		/// same payload.
		/// </summary>
		public byte[] sendCMD_BroadCastControl(int flag, int rpmDevid)
		{
			if (flag == 0)
			{
				this.sendCMD_BroadCastControl_close();
				Thread.Sleep(100);
			}
			int totalLen = 18;
			LCommand lcommand;
			if (flag == 0)
			{
				lcommand = new LCommand(totalLen, 233);
			}
			else
			{
				lcommand = new LCommand(totalLen, 234);
			}
			lcommand.ID_Machine = 60;
			lcommand.Device_ID = 256;
			byte[] mData = new byte[]
			{
				(byte)(rpmDevid / 256),
				(byte)(rpmDevid % 256)
			};
			byte[] data = lcommand.getPackage_withDataArray(mData, false);
			byte checksum = data[totalLen - 5];
			for (int i = 0; i < totalLen; i++)
			{
				checksum ^= data[i];
			}
			data[totalLen - 5] = checksum;
			if (Conn.mode == 0)
			{
				if (this.connect.conn)
				{
					this.connect = Connect.getInstance();
					this.connect.NotifySendThread(data);
				}
			}
			else if (Conn.mode == 1)
			{
				this.danteConn = DanteConn.getInstance();
				this.danteConn.NotifySendThread(data);
			}
			return data;
		}

		/// <summary>
		/// Sends command 204 without payload. No XOR pass is applied here, so the frame goes out as
		/// getPackage_withoutDataArray produced it.
		/// </summary>
		public byte[] sendCMD_DefaultSetRPFM_series(int appID, int devID)
		{
			int totalLen = 18;
			LCommand lcommand = new LCommand(totalLen, 204);
			lcommand.ID_Machine = appID;
			lcommand.Device_ID = devID;
			byte[] data = lcommand.getPackage_withoutDataArray();
			if (Conn.mode == 0)
			{
				if (this.connect.conn)
				{
					this.connect = Connect.getInstance();
					this.connect.NotifySendThread(data);
				}
			}
			else if (Conn.mode == 1)
			{
				this.danteConn = DanteConn.getInstance();
				this.danteConn.NotifySendThread(data);
			}
			return data;
		}

		/// <summary>
		/// Requests one segment (command 201) of the RPM700 configuration, always after a broadcast
		/// close and a 100 ms wait; partindex is passed to the package builder.
		/// </summary>
		public byte[] sendCMD_recallRPM700_Data(int appid, int devid, int partindex)
		{
			this.sendCMD_BroadCastControl_close();
			Thread.Sleep(100);
			int totalLen = 18;
			LCommand lcommand = new LCommand(totalLen, 201);
			lcommand.ID_Machine = appid;
			lcommand.Device_ID = devid;
			byte[] data = lcommand.getPackage_withoutDataArray(partindex);
			byte checksum = data[totalLen - 5];
			for (int i = 0; i < totalLen; i++)
			{
				checksum ^= data[i];
			}
			data[totalLen - 5] = checksum;
			if (Conn.mode == 0)
			{
				if (this.connect.conn)
				{
					this.connect = Connect.getInstance();
					this.connect.NotifySendThread(data);
				}
			}
			else if (Conn.mode == 1)
			{
				this.danteConn = DanteConn.getInstance();
				this.danteConn.NotifySendThread(data);
			}
			return data;
		}

		/// <summary>
		/// Copies 96 key-function bytes and 96 message-select bytes from m_RPMCover into the
		/// temporary arrays. Edits made there reach m_RPMCover only when saveKeyFunc_Msgsel copies
		/// them back, and both source arrays need at least 96 bytes.
		/// </summary>
		public void loadKeyFunc_MsgSel_toTempSave()
		{
			Array.Clear(this.m_tempRPMKeyFun, 0, 96);
			Array.Clear(this.m_tempMsgSelindex, 0, 96);
			UtilCover.printbytes("rload key funcion temp : ", this.m_tempRPMKeyFun);
			UtilCover.printbytes("rload key funcion rule..: ", this.m_RPMCover.keyFunction);
			Array.Copy(this.m_RPMCover.keyFunction, this.m_tempRPMKeyFun, 96);
			Array.Copy(this.m_RPMCover.messageSelectIndex, this.m_tempMsgSelindex, 96);
			UtilCover.printbytes("load key funcion temp : ", this.m_tempRPMKeyFun);
			UtilCover.printbytes("load key funcion rule..: ", this.m_RPMCover.keyFunction);
		}

		/// <summary>
		/// Sends part index of the RPM700 data in mCVASData.m_700RPMCover_Send_Data, which must be
		/// set first. The whole frame is rebuilt on each call, but only index 0 cuts it; later
		/// indexes reuse the parts cached under command 200. With more than two watcher segments,
		/// every part except the last follows a broadcast close and a 100 ms wait.
		/// </summary>
		public void send_RPM700_Data_toDevice(int AppID, int deviceID, int index)
		{
			byte[] packacgeOfData = mCVASData.m_700RPMCover_Send_Data.getPacakgeOfData();
			if (this.m_rpm700LoaderWahter.segNum > 2 && index >= 0 && index < this.m_rpm700LoaderWahter.segNum - 1)
			{
				this.sendCMD_BroadCastControl_close();
				Thread.Sleep(100);
			}
			// The frame is 11 header bytes, the payload and 5 closing bytes. Its checksum slot at
			// totalLen-5 stays zero, the device ID fills the next two bytes and two fixed bytes
			// end it. Each cut part gets its own checksum in GetCutData.
			int totalLen = packacgeOfData.Length + 15 + 1;
			byte[] data = new byte[totalLen];
			data[0] = 1;
			data[1] = 32;
			data[2] = 3;
			data[3] = (byte)(totalLen / 256);
			data[4] = (byte)(totalLen % 256);
			data[5] = (byte)(AppID / 256);
			data[6] = (byte)(AppID % 256);
			data[7] = 10;
			data[8] = 244;
			data[9] = 0;
			data[10] = 200;
			Array.Copy(packacgeOfData, 0, data, 11, packacgeOfData.Length);
			data[totalLen - 4] = (byte)(deviceID / 256);
			data[totalLen - 3] = (byte)(deviceID % 256);
			data[totalLen - 2] = 85;
			data[totalLen - 1] = 64;
			CVASData.CutInfo cutInfo = new CVASData.CutInfo
			{
				_DeviceProvision = new DeviceProvision
				{
					pMachineID = (ushort)AppID,
					pDeviceID = (ushort)deviceID
				},
				TotalLength = totalLen,
				PackageCount = CDefine.gPKCount(totalLen),
				CMD = (int)data[10]
			};
			Debug.WriteLine("will send rpm data count is {0}  index {1} of total package {2}", new object[]
			{
				totalLen,
				index,
				cutInfo.PackageCount
			});
			// Indexes past the last part send nothing. Index 0 records the target IDs on the
			// loader watcher and sets its segment count before the first part goes out.
			if (index >= cutInfo.PackageCount)
			{
				return;
			}
			if (index == 0)
			{
				this.m_rpm700LoaderWahter.devID = deviceID;
				this.m_rpm700LoaderWahter.appID = AppID;
				if (Conn.mode == 0)
				{
					if (this.connect.conn)
					{
						this.connect = Connect.getInstance();
						this.m_rpm700LoaderWahter.setWatchSegNum(cutInfo.PackageCount);
						this.connect.NotifySendThread(this.SendCutData(data, index, cutInfo));
						return;
					}
				}
				else if (Conn.mode == 1)
				{
					this.danteConn = DanteConn.getInstance();
					this.m_rpm700LoaderWahter.setWatchSegNum(cutInfo.PackageCount);
					this.danteConn.NotifySendThread(this.SendCutData(data, index, cutInfo));
					return;
				}
			}
			else if (this.connect.conn)
			{
				this.connect = Connect.getInstance();
				this.connect.NotifySendThread(this.SendCutData(null, index, cutInfo));
				return;
			}
			else if (Conn.mode == 1)
			{
				this.danteConn = DanteConn.getInstance();
				this.danteConn.NotifySendThread(this.SendCutData(null, index, cutInfo));
			}
		}

		/// <summary>
		/// Sends the RPM700 message data from the shared mCVASData.m_700RPMCover as one uncut frame
		/// with command 230. It uses the same header as send_RPM700_Data_toDevice, but the closing
		/// bytes are 170 and 64 and the checksum is computed.
		/// </summary>
		public void send_RPM700Msg_Data_toDevice(int AppID, int deviceID)
		{
			byte[] rpm700MsgData = mCVASData.m_700RPMCover.getRPM700MsgData();
			byte indexOfPanelFlag = this.m_700RPMCover.indexOfPanelFlag;
			int totalLen = rpm700MsgData.Length + 15 + 1;
			byte[] data = new byte[totalLen];
			data[0] = 1;
			data[1] = 32;
			data[2] = 3;
			data[3] = (byte)(totalLen / 256);
			data[4] = (byte)(totalLen % 256);
			data[5] = (byte)(AppID / 256);
			data[6] = (byte)(AppID % 256);
			data[7] = 10;
			data[8] = 244;
			data[9] = 0;
			data[10] = 230;
			Array.Copy(rpm700MsgData, 0, data, 11, rpm700MsgData.Length);
			data[totalLen - 4] = (byte)(deviceID / 256);
			data[totalLen - 3] = (byte)(deviceID % 256);
			data[totalLen - 2] = 170;
			data[totalLen - 1] = 64;
			byte checksum = data[totalLen - 5];
			for (int i = 0; i < totalLen; i++)
			{
				checksum ^= data[i];
			}
			data[totalLen - 5] = checksum;
			if (Conn.mode == 0)
			{
				if (this.connect.conn)
				{
					this.connect = Connect.getInstance();
					this.connect.NotifySendThread(data);
					return;
				}
			}
			else if (Conn.mode == 1)
			{
				this.danteConn = DanteConn.getInstance();
				this.danteConn.NotifySendThread(data);
			}
		}

		/// <summary>
		/// Requests the RPM700 message data with command 231.
		/// </summary>
		public void sendCMD_RecallRPM700_MsgData(int appid, int devid)
		{
			int totalLen = 18;
			LCommand lcommand = new LCommand(totalLen, 231);
			lcommand.ID_Machine = appid;
			lcommand.Device_ID = devid;
			byte[] data = lcommand.getPackage_withoutDataArray();
			byte checksum = data[totalLen - 5];
			for (int i = 0; i < totalLen; i++)
			{
				checksum ^= data[i];
			}
			data[totalLen - 5] = checksum;
			if (Conn.mode == 0)
			{
				if (this.connect.conn)
				{
					this.connect = Connect.getInstance();
					this.connect.NotifySendThread(data);
				}
			}
			else if (Conn.mode == 1)
			{
				this.danteConn = DanteConn.getInstance();
				this.danteConn.NotifySendThread(data);
			}
		}

		/// <summary>
		/// Sends one segment of the RPM700 default configuration as command 204 with index. Every
		/// segment except the last of rpm700InitialWatcher's count follows a broadcast close. As in
		/// sendCMD_DefaultSetRPFM_series, no XOR pass is applied.
		/// </summary>
		public void sendCMD_DefaultSetRPFM700_config(int appID, int devID, int index)
		{
			if (index >= 0 && index < this.rpm700InitialWatcher.segNum - 1)
			{
				this.sendCMD_BroadCastControl_close();
				Thread.Sleep(100);
			}
			int totalLen = 18;
			LCommand lcommand = new LCommand(totalLen, 204);
			lcommand.ID_Machine = appID;
			lcommand.Device_ID = devID;
			byte[] data = lcommand.getPackage_withoutDataArray(index);
			if (Conn.mode == 0)
			{
				if (this.connect.conn)
				{
					this.connect = Connect.getInstance();
					this.connect.NotifySendThread(data);
					return;
				}
			}
			else if (Conn.mode == 1)
			{
				this.danteConn = DanteConn.getInstance();
				this.danteConn.NotifySendThread(data);
			}
		}

		/// <summary>
		/// Sends command 232 with no payload and no XOR pass.
		/// </summary>
		public void sendCMD_DefaultSetRPFM700_message(int appID, int devID)
		{
			int totalLen = 18;
			LCommand lcommand = new LCommand(totalLen, 232);
			lcommand.ID_Machine = appID;
			lcommand.Device_ID = devID;
			byte[] data = lcommand.getPackage_withoutDataArray();
			if (Conn.mode == 0)
			{
				if (this.connect.conn)
				{
					this.connect = Connect.getInstance();
					this.connect.NotifySendThread(data);
				}
			}
			else if (Conn.mode == 1)
			{
				this.danteConn = DanteConn.getInstance();
				this.danteConn.NotifySendThread(data);
			}
		}

		/// <summary>
		/// Loads RPMCover, a field separate from m_RPMCover that must be assigned before calling.
		/// With m_maxZoneSetting below 7, or in mode 0, every call sends the whole payload in one
		/// frame via sendLoadRPMDataToDevice_normal, whatever index is. Otherwise the payload is
		/// cut like the RPM700 data, except that bytes 7-8 carry the device ID.
		/// </summary>
		public void send_RPM_Data_toDevice(int AppID, int deviceID, int index)
		{
			int maxZoneSetting = this.RPMCover.m_maxZoneSetting;
			byte[] packacgeOfData = this.RPMCover.getPacakgeOfData();
			Debug.WriteLine(string.Concat(new object[]
			{
				"will send rpm data length is ",
				packacgeOfData.Length,
				"  maxzone setting is ",
				maxZoneSetting
			}));
			if (maxZoneSetting < 7 || Conn.mode == 0)
			{
				this.sendLoadRPMDataToDevice_normal(packacgeOfData, new DeviceProvision
				{
					pMachineID = (ushort)AppID,
					pDeviceID = (ushort)deviceID
				});
				return;
			}
			int totalLen = packacgeOfData.Length + 15 + 1;
			byte[] data = new byte[totalLen];
			data[0] = 1;
			data[1] = 32;
			data[2] = 3;
			data[3] = (byte)(totalLen / 256);
			data[4] = (byte)(totalLen % 256);
			data[5] = (byte)(AppID / 256);
			data[6] = (byte)(AppID % 256);
			data[7] = (byte)(deviceID / 256);
			data[8] = (byte)(deviceID % 256);
			data[9] = 0;
			data[10] = 200;
			Array.Copy(packacgeOfData, 0, data, 11, packacgeOfData.Length);
			data[totalLen - 4] = (byte)(deviceID / 256);
			data[totalLen - 3] = (byte)(deviceID % 256);
			data[totalLen - 2] = 85;
			data[totalLen - 1] = 64;
			CVASData.CutInfo cutInfo = new CVASData.CutInfo
			{
				_DeviceProvision = new DeviceProvision
				{
					pMachineID = (ushort)AppID,
					pDeviceID = (ushort)deviceID
				},
				TotalLength = totalLen,
				PackageCount = CDefine.gPKCount(totalLen),
				CMD = 200
			};
			Debug.WriteLine("will send rpm data count is {0}  index {1} of total package {2}", new object[]
			{
				totalLen,
				index,
				cutInfo.PackageCount
			});
			// Indexes past the last part are ignored. Index 0 records the target on
			// m_rpmLoaderWahter and sets its segment count before sending.
			if (index >= cutInfo.PackageCount)
			{
				return;
			}
			if (index == 0)
			{
				this.m_rpmLoaderWahter.devID = deviceID;
				this.m_rpmLoaderWahter.appID = AppID;
				this.m_rpmLoaderWahter.setWatchSegNum(cutInfo.PackageCount);
				if (this.connect.conn)
				{
					this.connect = Connect.getInstance();
					this.connect.NotifySendThread(this.SendCutData(data, index, cutInfo));
					return;
				}
				if (Conn.mode == 1)
				{
					this.danteConn = DanteConn.getInstance();
					this.danteConn.NotifySendThread(this.SendCutData(data, index, cutInfo));
					return;
				}
			}
			else
			{
				if (this.connect.conn)
				{
					this.connect = Connect.getInstance();
					this.connect.NotifySendThread(this.SendCutData(null, index, cutInfo));
					return;
				}
				// Unlike the index-0 branch, this one does not fetch the DanteConn singleton
				// again.
				if (Conn.mode == 1)
				{
					this.danteConn.NotifySendThread(this.SendCutData(null, index, cutInfo));
				}
			}
		}

		/// <summary>
		/// Fills one zone of m_RPMCover.m_rpmData with 50 bytes of 63, all six low bits set;
		/// zoneIndex is not range checked.
		/// </summary>
		public void SetAllZonedataWithIndex(int zoneIndex)
		{
			this.m_RPMCover.m_rpmData[zoneIndex] = Enumerable.Repeat<byte>(63, 50).ToArray<byte>();
		}

		public void ClearZonedataWithIndex(int zoneIndex)
		{
			this.m_RPMCover.clearRPMData_withZonindex(zoneIndex);
		}

		/// <summary>
		/// Single-frame load with command 200: the frame is the payload plus 18 bytes, with the XOR
		/// checksum at totalLen-5.
		/// </summary>
		public void sendLoadRPMDataToDevice_normal(byte[] data, DeviceProvision devp)
		{
			int totalLen = data.Length + 15 + 3;
			LCommand lcommand = new LCommand(totalLen, 200);
			lcommand.ID_Machine = devp.pMachineID;
			lcommand.Device_ID = devp.pDeviceID;
			byte[] frame = lcommand.getPackage_withDataArray(data, false);
			byte checksum = frame[totalLen - 5];
			for (int i = 0; i < totalLen; i++)
			{
				checksum ^= frame[i];
			}
			frame[totalLen - 5] = checksum;
			if (Conn.mode == 0)
			{
				if (this.connect.conn)
				{
					this.connect = Connect.getInstance();
					this.connect.NotifySendThread(frame);
					return;
				}
			}
			else if (Conn.mode == 1)
			{
				this.danteConn = DanteConn.getInstance();
				this.danteConn.NotifySendThread(frame);
			}
		}

		/// <summary>
		/// Stores the IDs on m_RPMCover, then sends command 201 for that device.
		/// </summary>
		public void sendCMD_recallRPM_Data(int appID, int deviceID)
		{
			this.m_RPMCover.AppID = appID;
			this.m_RPMCover.DevID = deviceID;
			this.sendCMD_RecallRPM_Data(new DeviceProvision
			{
				pMachineID = (ushort)appID,
				pDeviceID = (ushort)deviceID
			});
		}

		public void sendCMD_RecallRPM_Data(DeviceProvision devp)
		{
			int totalLen = 18;
			LCommand lcommand = new LCommand(totalLen, 201);
			lcommand.ID_Machine = devp.pMachineID;
			lcommand.Device_ID = devp.pDeviceID;
			byte[] data = lcommand.getPackage_withoutDataArray();
			byte checksum = data[totalLen - 5];
			for (int i = 0; i < totalLen; i++)
			{
				checksum ^= data[i];
			}
			data[totalLen - 5] = checksum;
			// In mode 0 the frame is logged as decimal bytes and FreshAckLock(true) is called on
			// Connect before the send.
			if (Conn.mode == 0)
			{
				if (this.connect.conn)
				{
					string str = "";
					for (int j = 0; j < data.Length; j++)
					{
						str = str + data[j].ToString() + " ";
					}
					Console.WriteLine("RPM讀取{0}", str);
					this.connect = Connect.getInstance();
					this.connect.FreshAckLock(true);
					this.connect.NotifySendThread(data);
					return;
				}
			}
			else if (Conn.mode == 1)
			{
				this.danteConn = DanteConn.getInstance();
				this.danteConn.NotifySendThread(data);
			}
		}

		/// <summary>
		/// Closes broadcast for non-final segments and then calls sendCMD_DefaultSetRPFM700_config,
		/// which makes the same check, so those segments get two closes and 200 ms of waiting.
		/// </summary>
		public void sendCMD_DefaultSetRPM700Config(int appID, int devID, int index)
		{
			if (index >= 0 && index < this.rpm700InitialWatcher.segNum - 1)
			{
				this.sendCMD_BroadCastControl_close();
				Thread.Sleep(100);
			}
			this.sendCMD_DefaultSetRPFM700_config(appID, devID, index);
		}

		/// <summary>
		/// Sends tdata to the window of class CDefine.VRPM700GUIClass with message number 2049,
		/// hCMD in the high command field and 0 in the low one.
		/// </summary>
		public static void sendMSG_WithData_toRPM700(byte[] tdata, int hCMD)
		{
			CVASData.sendMsgWithData(CDefine.VRPM700GUIClass, 2049, tdata, hCMD, 0);
		}

		/// <summary>
		/// Sends tdata to the window found by class strClass through a COPYDATASTRUCT. The bytes
		/// are copied into unmanaged memory that is freed right after SendMessage returns, so the
		/// receiver must copy what it needs while handling the message. A null array or a missing
		/// window only writes a debug line.
		/// </summary>
		public static void sendMsgWithData(string strClass, int MSG, byte[] tdata, int hCMD, int lCMD = 0)
		{
			if (tdata == null)
			{
				Debug.WriteLine("data is null array ,so return");
				return;
			}
			IntPtr hWnd = MessageHelper.FindWindow(strClass, null);
			if (hWnd == IntPtr.Zero)
			{
				Debug.WriteLine("No find the window,or the handle is null");
				return;
			}
			COPYDATASTRUCT copydatastruct = default(COPYDATASTRUCT);
			copydatastruct.dLength = tdata.Length;
			copydatastruct.preWph = hCMD;
			copydatastruct.preWpl = lCMD;
			IntPtr buffer = Marshal.AllocHGlobal(tdata.Length);
			copydatastruct.hData = buffer;
			Marshal.Copy(tdata, 0, copydatastruct.hData, tdata.Length);
			MessageHelper.SendMessage(hWnd, MSG, IntPtr.Zero, ref copydatastruct);
			Marshal.FreeHGlobal(buffer);
		}

		/// <summary>
		/// Sends command 204 with no payload and no XOR pass, the same frame as
		/// sendCMD_DefaultSetRPFM_series but without a return value.
		/// </summary>
		public void sendCMD_DefaultSetRPM(int appID, int devID)
		{
			int totalLen = 18;
			LCommand lcommand = new LCommand(totalLen, 204);
			lcommand.ID_Machine = appID;
			lcommand.Device_ID = devID;
			byte[] data = lcommand.getPackage_withoutDataArray();
			if (Conn.mode == 0)
			{
				if (this.connect.conn)
				{
					this.connect = Connect.getInstance();
					this.connect.NotifySendThread(data);
					return;
				}
			}
			else if (Conn.mode == 1)
			{
				this.danteConn = DanteConn.getInstance();
				this.danteConn.NotifySendThread(data);
			}
		}

		/// <summary>
		/// Copies the 96-byte temporary key-function and message-select arrays back into
		/// m_RPMCover, the counterpart of loadKeyFunc_MsgSel_toTempSave.
		/// </summary>
		public void saveKeyFunc_Msgsel()
		{
			Array.Copy(this.m_tempRPMKeyFun, this.m_RPMCover.keyFunction, 96);
			UtilCover.printbytes("saveke key funcion temp : ", this.m_tempRPMKeyFun);
			UtilCover.printbytes("saveke key funcion rule..: ", this.m_RPMCover.keyFunction);
			Array.Copy(this.m_tempMsgSelindex, this.m_RPMCover.messageSelectIndex, 96);
		}

		public static void sendMSG_WithoutData_toRPM700(int hCMD, int lCMD)
		{
			CVASData.sendMsgWithoutData(CDefine.VRPM700GUIClass, 2049, hCMD, lCMD);
		}

		/// <summary>
		/// Sends a command-only message: both command values go in the structure, hData is zero,
		/// and dLength keeps its default of 0.
		/// </summary>
		public static void sendMsgWithoutData(string strClass, int MSG, int hCMD, int lCMD)
		{
			IntPtr hWnd = MessageHelper.FindWindow(strClass, null);
			if (hWnd == IntPtr.Zero)
			{
				Debug.WriteLine("No find the window, " + strClass + "   the handle is null");
				return;
			}
			COPYDATASTRUCT copydatastruct = default(COPYDATASTRUCT);
			copydatastruct.preWph = hCMD;
			copydatastruct.preWpl = lCMD;
			copydatastruct.hData = IntPtr.Zero;
			MessageHelper.SendMessage(hWnd, MSG, IntPtr.Zero, ref copydatastruct);
		}

		/// <summary>
		/// Sends the password three times from a background task, 500 ms apart. Each attempt
		/// rereads password, converts it to 4 bytes and adds the lock flag as byte 4 (1 or 0). If
		/// stringToBytes returns null, that attempt sends nothing but still waits.
		/// </summary>
		public void writePassword(int appid, int devid)
		{
			Task.Factory.StartNew(delegate()
			{
				for (int k = 0; k < 3; k++)
				{
					byte[] mdata = new byte[5];
					Debug.WriteLine("begin write password now");
					Array.Clear(mdata, 0, 5);
					byte[] passwordBytes = UtilCover.stringToBytes(this.password, 4);
					if (passwordBytes != null)
					{
						Array.Copy(passwordBytes, mdata, passwordBytes.Length);
						mdata[4] = (byte)(this.loackFlag ? 1 : 0);
						this.SendWritePassword(appid, devid, mdata);
						Debug.WriteLine("password is write");
					}
					Thread.Sleep(500);
				}
			});
		}

		/// <summary>
		/// Command 138 carries the 5-byte password payload. Header bytes 5-6 become 255 and 254,
		/// and byte totalLen-2 becomes 170, before the checksum pass. In mode 1 the frame goes
		/// through NotifySendMulThread rather than NotifySendThread.
		/// </summary>
		public void SendWritePassword(int appid, int devid, byte[] mdata)
		{
			int totalLen = 21;
			LCommand lcommand = new LCommand(totalLen, 138);
			lcommand.ID_Machine = appid;
			lcommand.Device_ID = devid;
			byte[] data = lcommand.getPackage_withDataArray(mdata, false);
			data[5] = byte.MaxValue;
			data[6] = 254;
			data[totalLen - 2] = 170;
			byte checksum = data[totalLen - 5];
			for (int i = 0; i < totalLen; i++)
			{
				checksum ^= data[i];
			}
			data[totalLen - 5] = checksum;
			if (Conn.mode == 0)
			{
				if (this.connect.conn)
				{
					this.connect = Connect.getInstance();
					this.connect.NotifySendThread(data);
					return;
				}
			}
			else if (Conn.mode == 1)
			{
				this.danteConn = DanteConn.getInstance();
				this.danteConn.NotifySendMulThread(data);
			}
		}

		/// <summary>
		/// Requests the password with command 137, using the same header overwrites and send paths
		/// as SendWritePassword but a 17-byte frame with no payload.
		/// </summary>
		public void readPassword(int appid, int devid)
		{
			int totalLen = 17;
			LCommand lcommand = new LCommand(totalLen, 137);
			lcommand.ID_Machine = appid;
			lcommand.Device_ID = devid;
			byte[] data = lcommand.getPackage_withoutDataArray();
			data[5] = byte.MaxValue;
			data[6] = 254;
			data[totalLen - 2] = 170;
			byte checksum = data[totalLen - 5];
			for (int i = 0; i < totalLen; i++)
			{
				checksum ^= data[i];
			}
			data[totalLen - 5] = checksum;
			if (Conn.mode == 0)
			{
				if (this.connect.conn)
				{
					this.connect = Connect.getInstance();
					this.connect.NotifySendThread(data);
					return;
				}
			}
			else if (Conn.mode == 1)
			{
				this.danteConn = DanteConn.getInstance();
				this.danteConn.NotifySendMulThread(data);
			}
		}

		public IORVC100D m_RVC100D;

		public RVC100D_data_3606oex rVC100D_data_3606oex;

		public byte[] m_DeviceName = new byte[16];

		/// <summary>
		/// 24 sub-zones × 50 column bytes. Only the low six bits of each byte are sent or read, and
		/// only the first 7 columns go into the zone-preset load.
		/// </summary>
		public byte[][] m_SubZonedata = new byte[24][];

		/// <summary>
		/// 24 fixed 16-byte name buffers, read by nameofSubZone and packed into the zone-preset
		/// load.
		/// </summary>
		public byte[][] SubZoneName = new byte[24][];

		/// <summary>
		/// Four characters sent by writePassword through stringToBytes(password, 4).
		/// </summary>
		public string password = "VA06";

		/// <summary>
		/// Static instance created on first use of the type; several methods read its members
		/// directly.
		/// </summary>
		public static CVASData mCVASData = new CVASData();

		public IORFM m_RPMCover;

		private Connect connect;

		private DanteConn danteConn;

		public IORPM700 m_700RPMCover;

		public IORPM700 m_700RPMCover_Send_Data;

		/// <summary>
		/// Source for send_CMD_Save_RVC100DSence; the constructor does not create it.
		/// </summary>
		public RVC100D_data_3606oex RVC100D_Send_data;

		/// <summary>
		/// Separate from m_RPMCover; send_RPM_Data_toDevice reads this one, and the constructor
		/// does not create it.
		/// </summary>
		public IORFM RPMCover;

		/// <summary>
		/// Created by this initializer before the constructor body runs; the constructor then
		/// subscribes to its change event.
		/// </summary>
		public CUDPWatcher1 rpm700ConfiRecallWatcher = new CUDPWatcher1(10, 6);

		/// <summary>
		/// Its segNum decides which default-configuration segments follow a broadcast close.
		/// </summary>
		public CUDPWatcher1 rpm700InitialWatcher = new CUDPWatcher1(10, 6);

		/// <summary>
		/// Tracks the segmented RPM700 load; send_RPM700_Data_toDevice sets its target IDs and
		/// segment count on index 0.
		/// </summary>
		public CUDPWatcher1 m_rpm700LoaderWahter = new CUDPWatcher1(10, 10);

		private DispatcherTimer _defaultSetLoopSendTimer = new DispatcherTimer();

		public byte[] m_tempRPMKeyFun = new byte[96];

		public byte[] m_tempMsgSelindex = new byte[96];

		/// <summary>
		/// Selects the scene layout and frame length in send_CMD_Save_RVC100DSence and
		/// sendCMD_RVC100DSence_3606oex.
		/// </summary>
		public int RVC100D_cdev_appid = DeviceManager.A8_ID;

		/// <summary>
		/// Cut parts cached per command code by SendCutData, each entry a list of 500-byte frames.
		/// </summary>
		private Dictionary<int, List<List<byte>>> CutDataPairs = new Dictionary<int, List<List<byte>>>();

		/// <summary>
		/// Set only during SendCutData's 500 ms wait for nonzero indexes.
		/// </summary>
		private bool isLoadNow = false;

		public const int Max_SubZoneNum = 24;

		public const int Max_VasZoneColumnNum = 50;

		public const int LEN_DeviceName = 16;

		public const int F_LoadtoVASZonePreset = 163;

		/// <summary>
		/// Payload bytes per cut part, the divisor in gPKCount and SendCutData.
		/// </summary>
		public const int Max_UDPData = 470;

		/// <summary>
		/// Size of each frame produced by GetCutData.
		/// </summary>
		public const int Max_UDPK = 500;

		/// <summary>
		/// Length of the payload-less command frames built here.
		/// </summary>
		public const int MIN_LEN_PACK = 18;

		public const int F_RecallVASZonePreset = 164;

		/// <summary>
		/// Column bytes per zone copied into the zone-preset load.
		/// </summary>
		public const int VasZoneColumnNum = 7;

		/// <summary>
		/// Tracks the segmented load in send_RPM_Data_toDevice.
		/// </summary>
		public CUDPWatcher1 m_rpmLoaderWahter = new CUDPWatcher1(6, 6);

		/// <summary>
		/// Sent as byte 4 of the password payload, 1 when true.
		/// </summary>
		public bool loackFlag = false;

		/// <summary>
		/// Parameters for one cut part, passed by value to SendCutData and GetCutData; SendCutData
		/// sets Data, the valid length, the count and the index for each part.
		/// </summary>
		public struct CutInfo
		{
			public byte[] Data;

			public DeviceProvision _DeviceProvision;

			public int TotalLength;

			/// <summary>
			/// Number of real payload bytes in Data: 470 except for the last part.
			/// </summary>
			public int curValidPackageLength;

			public int PackageCount;

			public int PartIndex;

			/// <summary>
			/// Command code written to bytes 9-10 of each part and used as the cache key.
			/// </summary>
			public int CMD;
		}
	}
}
