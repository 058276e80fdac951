/*
 * Parses reply packets from connected devices into the shared Device model, reading each field at
 * a fixed byte offset, many of them starting at byte 11. Some packets carry two bytes at positions
 * 9 and 10, read as a big-endian value that picks channels 0-11 or 12-23. Most methods write into
 * the `device` field, which the constructor takes from the current main device and which
 * FreshDevice or convertDevPresetNameData can repoint. Other methods find their target through
 * DeviceManager by app id, device id and IP, or through the all-save preset lists while isSaveAll
 * is set. Discovery packets build Device objects into devMap, extendDevMap and listMainDev; ACK
 * and online-list packets then drive each device's Online and Status through counters, and the
 * detail methods label sub devices by their RdDevId.
 */
using LanleVio.Util;
using System;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace LanleVio.bean
{
    /// <summary>
    /// Shared through getInstance, so every caller works on one `device` target and one set of
    /// manager references; the public constructor can still make separate instances that each hold
    /// their own target.
    /// </summary>
    public class ReceiveConverter
    {
        /// <summary>
        /// Holds the instance that getInstance creates on its first call and returns on every later
        /// one.
        /// </summary>
        public static ReceiveConverter converter;

        /// <summary>
        /// These references come from the managers' getInstance calls in the constructor and are
        /// not reassigned, apart from `device`.
        /// </summary>
        ChannelManager chManager;

        LanleVio.Util.DeviceManager devManager;

        Util.Command command;

        /// <summary>
        /// The default target of every converter that takes only a byte array. Switching devices
        /// needs FreshDevice, or earlier packets' values land on the wrong Device.
        /// </summary>
        Device device;

        public string STR_A8             = "M-8080D";
        /// <summary>
        /// Minimum firmware versions compared in GetVersionLock; a device whose Version is below
        /// the constant for its app id gets VerLock set to true.
        /// </summary>
        public const int A8_VERSION      = 55;
        public const int RVA_VERSION     = 29;
        public const int RVC100_VERSION  = 57;
        public const int RPM_VERSION     = 51;
        /// <summary>
        /// Besides its role in GetVersionLock, RIO_VERSION (20) is the length of the name and zone
        /// slots in several parsers and the row count in FreshRecallSceneMatrix, so changing it
        /// shifts those packet layouts.
        /// </summary>
        public const int RIO_VERSION     = 20;
        /// <summary>
        /// Static, so it is shared by every instance; IdentyOnlineStatus stores ZERO or LESS here
        /// to remember which ACK branch ran last, and a change of branch resets
        /// devManager.ackCount.
        /// </summary>
        public static int constFlag      = 0;
        public int ZERO                  = 0;
        public int LESS                  = 1;

        /// <summary>
        /// Same values (0, 1, 2) as the selector byte that convertFbcStatsData tests with literals.
        /// </summary>
        public const int FBC_Filter_Status = 0;
        public const int FBC_Filter_Freq   = 1;
        public const int FBC_Filter_Gain   = 2;

        /// <summary>
        /// Prefix placed before a device name to build ConnDeviceName in every name parser here.
        /// </summary>
        public const string preDevTitle = "Name : ";

        /// <summary>
        /// A route channel name found in this table becomes its index (0-7) in
        /// converDanteRoutRecallData, and that index is the column set in the route matrix; the
        /// table order therefore fixes the column order.
        /// </summary>
        public string[] Net_Out_Tab = { "Dante-OUT01", "Dante-OUT02", "Dante-OUT03", "Dante-OUT04",
                "Dante-OUT05", "Dante-OUT06", "Dante-OUT07","Dante-OUT08" };


        /// <summary>
        /// 构造函数
        /// </summary>
        public ReceiveConverter()
        {
            // The managers must be fetched first, because the initial target device is read from
            // devManager at its current curDevPos.
            chManager = ChannelManager.getInstance();
            devManager = Util.DeviceManager.getInstance();
            this.command = Util.Command.getInstance();
            this.device = devManager.GetMainDev(devManager.curDevPos);
        }

        /// <summary>
        /// Repoints the default target so that later byte-array-only converters write into the
        /// given Device.
        /// </summary>
        public void FreshDevice(Device device)
        {
            this.device = device;
        }


        /// <summary>
        /// 获取ReceiveConverter实例
        /// </summary>
        /// <returns></returns>
        public static ReceiveConverter getInstance()
        {
            // Lazy creation: the first call constructs the instance, and the constructor snapshots
            // the main device at that moment.
            if (converter == null)
            {
                converter = new ReceiveConverter();
            }
            return converter;
        }



        /// <summary>
        /// 将返回的eq数据转换并保存
        /// </summary>
        /// <param name="datas"></param>
        public void convertEQData(byte[] datas)
        {
            int pos = 0;
            // Bytes 9-10 form a big-endian value; 69 selects channels 0-11 (datas[11]=1 gives
            // channel 0), and any other value adds 11, so datas[11]=1 gives channel 12.
            int start = datas[9] * 256 + datas[10];
            if (start == 69) pos = datas[11] - 1;
            else pos = datas[11] + 11;
            // The band byte is remapped by convertEQPos, e.g. 1 gives band 8, 2 gives band 9 and 3
            // gives band 0.
            int eqPos = convertEQPos(datas[12]);
            // Out-of-range channel or band indexes drop the packet before anything changes; the
            // packet itself must hold at least 20 bytes.
            if (pos < 0 || pos >= device.m_ChanelEdit.Length || eqPos < 0 || eqPos > 9) return;
            // Records the last band touched on the device, so callers can tell which band this
            // packet refreshed.
            device.feqPos = eqPos;
            FFT.EQParam paramTemp = this.device.m_ChanelEdit[pos].m_eqEdit[eqPos];
            if (eqPos < 8)
            {
                // Bands 0-7 store type minus one and read Q and gain; bands 8-9 read no Q or gain
                // and subtract three from the type, with 0 staying 0.
                paramTemp.TypeIndex = datas[13] - 1;
                paramTemp.QIndex = datas[16];
                paramTemp.GainIndex = datas[17];
            }
            else
                paramTemp.TypeIndex = datas[13] > 0 ? datas[13] - 3 : 0;
            // Frequency index is hundreds plus remainder: bytes 2 and 50 give 250.
            paramTemp.FreqIndex = datas[14] * 100 + datas[15] % 100;
            // On channels 0-11, bands 5-7 are always stored as bypassed whatever byte 18 says;
            // FreshRecallSceneDsp keeps the same rule.
            if (pos < 12 && (eqPos >= 5 && eqPos < 8)) paramTemp.ByPass = 1;
            else
                paramTemp.ByPass = datas[18];
            // Byte 19 is the whole-EQ bypass of the channel, stored on every EQ packet.
            device.m_ChanelEdit[pos].eqAll_bypas = datas[19];
        }


        /// <summary>
        /// 将返回的增益数据转换并保存
        /// </summary>
        /// <param name="datas"></param>
        public void convertGainData(byte[] datas)
        {
            int i = 11;
            // Value 120 in bytes 9-10 maps the 12 gain bytes onto channels 0-11; any other value
            // maps them onto 12-23.
            int start = datas[9] * 256 + datas[10];
            for (int j = 0; j < 12; j++)
            {
                int ch = start == 120 ? j : j + 12;
                // Reads bytes 11-22 in order, one gain byte per channel.
                device.m_ChanelEdit[ch].chGain = datas[i++];
            }
        }

        /// <summary>
        /// 将返回的电平表数据转换并保存
        /// </summary>
        /// <param name="datas"></param>
        public void convertMeterData(byte[] datas)
        {
            // Layout traced from the loops: bytes 11-34 are 24 signal meters, 35-46 compressor
            // meters 0-11, 47-58 gate meters 0-11 and 59-70 compressor meters 12-23, so the packet
            // needs at least 71 bytes.
            Meter meter = device.meter;
            for (int i = 11, j = 0; i < 35; i++, j++)
            {
                meter.sigMeter[j] = datas[i];
            }
            for (int i = 35, j = 0; i < 47; i++, j++)
            {
                // Compressor readings above 16 are clamped to 16; signal and gate readings are
                // stored as received.
                meter.compMeter[j] = datas[i] > 16 ? 16 : datas[i];
            }
            for (int i = 47, j = 0; i < 59; i++, j++)
            {
                meter.gateMeter[j] = datas[i];
            }
            for (int i = 59, j = 12; i < 71; i++, j++)
            {
                meter.compMeter[j] = datas[i] > 16 ? 16 : datas[i];
            }
        }

        /// <summary>
        /// 将返回的FBC状态数据转换并保存
        /// </summary>
        /// <param name="datas"></param>
        public void convertFbcStatsData(byte[] datas)
        {
            // Byte 11 selects which array of the 24 feedback filters follows: 0 for status bytes,
            // 1 for frequencies, 2 for gains; any other selector reads no array.
            Fbc fbc = device.fbc;
            int fbcCount = 24;
            int k = 11;
            int curValue = datas[k++];
            if (curValue == 0)
            {
                for (int i = 0; i < fbcCount; i++)
                {
                    fbc.filterStatus[i] = datas[k++];
                    ConsoleUtil.Log("filter status =====" + fbc.filterStatus[i]);
                }
            }
            else if (curValue == 1)
            {
                for (int i = 0; i < fbcCount; i++)
                {
                    // Two bytes per filter, low byte first because C# evaluates operands left to
                    // right: bytes 0x10, 0x02 give 16 + 512 = 528. FreshRecallFbcData reads the
                    // same fields high byte first.
                    fbc.m_eqEdit[i].Freq = datas[k++] + datas[k++] * 256;
                    ConsoleUtil.Log("filter Freq =====" + fbc.m_eqEdit[i].Freq);
                }
            }
            else if (curValue == 2)
            {
                for (int i = 0; i < fbcCount; i++)
                {
                    fbc.m_eqEdit[i].Gain = datas[k++] + datas[k++] * 256;
                    ConsoleUtil.Log("filter Gain =====" + fbc.m_eqEdit[i].Gain);
                }
            }
            // ledStep comes from the byte right after the selected block: byte 36 after statuses,
            // byte 60 after frequencies or gains, byte 12 for an unknown selector.
            fbc.ledStep = datas[k++];
        }

        /// <summary>
        /// 重置路由记录集
        /// </summary>
        public void ResetConfigIdRouting()
        {
            // Empties each main device's danteRoutDic so the next routing recall rebuilds every
            // route matrix from scratch.
            for (int i = 0; i < devManager.listMainDev.Count; i++)
            {
                Device dev = devManager.listMainDev[i];
                dev.danteRoutDic.Clear();
            }

        }

        /// <summary>
        /// 将返回的发现设备数据转换并保存
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="ip"></param>
        /// <param name="obj"></param>
        public void convertConfigIDData(DispatcherObject obj, string ip, byte[] datas)
        {
            // High and low id bytes are rendered as upper-case hex, with zero shown as "00", for
            // StrDevId below.
            string strHDevID = datas[11] == 0 ? "00" : Convert.ToString(datas[11], 16).ToUpper();
            string strDevID = datas[12] == 0 ? "00" : Convert.ToString(datas[12], 16).ToUpper();

            int hdevId = datas[11];
            int ldevId = datas[12];
            // DeviceId is the plain sum of the two id bytes, the same convention used by the
            // discovery and online-list parsers, so that lookups match.
            int DevID = datas[11] + datas[12];
            byte[] macs = new byte[6];
            string strMac = "";
            // MAC bytes 17-22 are concatenated as decimal text without separators (bytes 0, 16,
            // 255 give "016255"), the same form convertMatrixDev stores in StrMac, which is how
            // the main device is matched.
            for (int i = 17, j = 0; i < 23; i++, j++)
            {
                macs[j] = datas[i];
                strMac += datas[i];
            }

            Device dev = null;

            for (int i = 0; i < devManager.listMainDev.Count; i++)
            {
                dev = devManager.listMainDev[i];
                // Every main device with an equal StrMac is updated; the loop does not stop at the
                // first match.
                if (strMac.Equals(dev.StrMac))
                {
                    ConsoleUtil.Log("ip====" + ip + "====mac=====" + strMac);
                    dev.finish = true;
                    dev.HDevId = hdevId;
                    // The high byte's hex digits are read back as a decimal number, so 0x12 gives
                    // ConfigId 12; the byte is expected to show only digits 0-9 in hex, or
                    // Convert.ToInt32 throws FormatException.
                    dev.ConfigId = Convert.ToInt32(Convert.ToString(datas[11], 16));
                    dev.DeviceId = DevID;
                    dev.StrDevId = strHDevID + strDevID;
                    // Pads to four characters: high 0x1 and low 0 give "1" + "00" = "100", stored
                    // as "0100".
                    dev.StrDevId = dev.StrDevId.Length < 4 ? "0" + dev.StrDevId : dev.StrDevId;
                    // Sub devices in the same IP group take the new high id; each keeps its own
                    // low id.
                    if (devManager.devMap.ContainsKey(ip))
                    {
                        //更新子设备，子设备ID
                        ObservableCollection<Device> subDevs = devManager.devMap[ip];
                        for (int j = 0; j < subDevs.Count; j++)
                        {
                            Device subDev = subDevs[j];
                            if (subDev.AppId == LanleVio.Util.DeviceManager.A8_ID)
                            {
                                subDev = dev;
                                ConsoleUtil.Log("" + subDev.GetHashCode());
                            }
                            else
                            {
                                subDev.HDevId = hdevId;
                                strDevID = subDev.LDevId == 0 ? "00" : Convert.ToString(subDev.LDevId, 16).ToUpper();
                                subDev.StrDevId = strHDevID + strDevID;
                                subDev.StrDevId = subDev.StrDevId.Length < 4 ? "0" + subDev.StrDevId : subDev.StrDevId;
                                // Rebuilds each non-main sub device's ids from the new high byte:
                                // high 0x2 and LDevId 5 give StrDevId "0205" and DeviceId 2 + 5 =
                                // 7.
                                subDev.DeviceId = hdevId + subDev.LDevId;
                            }
                        }
                    }

                }
            }

            // After ids change, the current device is re-read from listMainDev and passed to
            // Command, so later commands use the updated ids; -1 means no device is selected.
            if(!(devManager.curDevPos == -1))
            {
                devManager.curDevice = devManager.listMainDev[devManager.curDevPos];
                this.command.FreshDevice(devManager.curDevice);
            }

            ConsoleUtil.Log("strMac =============" + strMac);

        }


        /// <summary>
        /// 将返回的矩阵数据转换并保存
        /// </summary>
        /// <param name="datas"></param>
        public void convertMatrixData(byte[] datas)
        {
            // The target row comes from byte 11 minus one and must be 0-21, or the packet is
            // ignored.
            Matrix matrix = device.matrix;
            Fbc fbc = device.fbc;
            int dstChIndex = datas[11] - 1;
            if (dstChIndex < 0 || dstChIndex >= 22) return;
            // Bytes 12-31 fill gain columns 0-19 of the row.
            for (int i = 12, j = 0; i < 32; i++, j++)
            {
                matrix.Gain[dstChIndex][j] = datas[i];
                // Row 21's first 12 gains also mirror into fbc.selections 0-11 as on/off flags
                // (any non-zero gain counts as selected).
                if (dstChIndex == 21)
                {
                    if (i < 24)
                        fbc.selections[i - 12] = datas[i] == 0 ? 0 : 1;
                }
            }

            // Rows 0-11 take column 21 from byte 33 and mirror it into fbc.selections 12-23,
            // matching the rule FreshRecallSceneMatrix uses for full recalls.
            if (dstChIndex < 12)
            {
                matrix.Gain[dstChIndex][21] = datas[33];
                fbc.selections[dstChIndex + 12] = datas[33] == 0 ? 0 : 1;
            }

            //通道路由
            for (int i = 34, j = 0; i < 54; i++, j++)
            {
                // Bytes 34-53 carry the row's 20 route status values.
                matrix.Status[dstChIndex][j] = datas[i];
            }
        }

        /// <summary>
        /// 转换电平表开关状态
        /// </summary>
        /// <param name="datas"></param>
        public void convertSwitchMeter(int appId, int devId, string ip, byte[] datas)
        {
            // Unlike most converters, the target is found by app id, device id and IP; a reply
            // from an unknown device is ignored.
            int meterFlag = datas[11];
            Device dev = devManager.GetMainDevFromID(appId, devId, ip);
            if (dev != null)
            {
                dev.MeterFlag = meterFlag;
            }
        }

        /// <summary>
        /// 转换面板锁状态
        /// </summary>
        /// <param name="datas"></param>
        public void convertLockData(byte[] datas)
        {
            // Bytes 11-14 are the four password characters and byte 15 the lock flag, written to
            // the current target device.
            byte[] pwds = new byte[4];
            //获取 4 位 密码
            for (int i = 11, j = 0; i < 15; i++, j++)
            {
                pwds[j] = datas[i];
            }
            //转成字符串
            device.password = CommonUtil.ConverASCIIByte2String(pwds);
            device.lockFlag = datas[15];
            ConsoleUtil.Log("lockflag===" + device.lockFlag);
        }

        /// <summary>
        /// 转换priority状态
        /// </summary>
        /// <param name="datas"></param>
        public void convertVolumePriority(byte[] datas)
        {
            int priority = datas[11];
            this.device.VolPriority = priority;
            
        }

        /// <summary>
        /// 转换场景名称
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="appID"></param>
        /// <param name="devID"></param>
        /// <param name="datas"></param>
        public void convertDevPresetNameData(DispatcherObject obj, int appID, int devID, byte[] datas)
        {
            // While isSaveAll is set, the shared `device` field is repointed to the all-save copy
            // and stays there afterwards, so later byte-array-only converters also write into that
            // copy until FreshDevice is called.
            if (LanleVio.Util.DeviceManager.getInstance().isSaveAll)
            {
                device = devManager.GetDevFromAllSave(appID, devID);
            }

            ConsoleUtil.Log("" + device.GetHashCode());
            Preset preset = device.preset;
            // Preset names start at byte 31 in 20-byte slots of which the first 16 bytes are used:
            // name 1 is read from bytes 51-66 and bytes 67-70 are skipped.
            int j = 31;
            for (int i = 0; i < 24; i++)
            {
                byte[] preBytes = new byte[16];
                for (int k = 0; k < 20; k++)
                {
                    if (k < 16)
                        preBytes[k] = datas[j++];
                    else j++;
                }

                // Each name is stored with its fixed prefix from PRE_FIX_TAB at the same index, so
                // the 24 entries keep their slot labels.
                preset.devPreNames[i] = preset.PRE_FIX_TAB[i] + CommonUtil.ConverASCIIByte2String(preBytes);
            }
        }


        /// <summary>
        /// 将返回的Dante发现名称转换并保存
        /// </summary>
        /// <param name="datas"></param>
        public void converDanteChannelNameData(byte[] datas)
        {
            // Reads 16 names of 16 bytes each from byte 11 through byte 266, turning zero bytes
            // into spaces before trimming, and passes each to the log.
            int j = 11;
            for (int i = 0; i < 16; i++)
            {
                byte[] names = new byte[16];
                for (int k = 0; k < 16; k++)
                {
                    byte name = datas[j++];
                    names[k] = name == 0 ? (byte)ASCII.SpaceChar : name;
                }
                ConsoleUtil.Log("name=========" + CommonUtil.ConverASCIIByte2String(names).Trim());
            }
        }

        /// <summary>
        /// 转换Dante路由情况和机器信息
        /// </summary>
        /// <param name="datas"></param>
        public void convertDanteRoutSingleData(int appId, int devId, string ip, byte[] datas)
        {
            // Only a reply whose app id, device id and IP resolve to a main device is used.
            Device dev = devManager.GetMainDevFromID(appId, devId, ip);
            if (dev != null)
            {
                string chName = "";  //通道名称
                string c_DevN = "";  //设备信息(设备名+设备ID)
                // Byte 11 is a one-based route index and byte 12 tells whether the route exists;
                // the index is used unchecked, so it must fit routConnDevInfo.
                int routPos = datas[11] - 1;  //通道索引
                int status = datas[12];       //是否有路由

                // Channel name is bytes 13-28 and the remote device name bytes 29-60; zero bytes
                // become spaces so that Trim removes the padding.
                int index = 13;
                byte[] names = new byte[16];
                byte[] devNames = new byte[32];

                //获取通道名称
                for (int i = 0; i < 16; i++)
                {
                    byte name = datas[index++];
                    names[i] = name == 0 ? (byte)ASCII.SpaceChar : name;
                }
                chName = CommonUtil.ConverASCIIByte2String(names).Trim();

                //获取设备
                for (int i = 0; i < 32; i++)
                {
                    byte name = datas[index++];
                    devNames[i] = name == 0 ? (byte)ASCII.SpaceChar : name;
                }

                // No route, or a device name that trims to empty, is shown as the dash
                // placeholder.
                if (status == 0)
                {
                    dev.routConnDevInfo[routPos] = "----------";
                }
                else
                {
                    c_DevN = CommonUtil.ConverASCIIByte2String(devNames).Trim();
                    // Device names are cut to RIO_VERSION (20) characters and trimmed again, as in
                    // converDanteRoutRecallData.
                    if (c_DevN.Length >= RIO_VERSION)
                    {
                        c_DevN = c_DevN.Substring(0, RIO_VERSION).Trim();
                    }

                    if (!string.IsNullOrEmpty(c_DevN))
                    {
                        // Stored as channel and device joined by "@@", e.g. "CH1@@ABC-1-0102".
                        dev.routConnDevInfo[routPos] = chName + "@@" + c_DevN;
                    }
                    else
                    {
                        dev.routConnDevInfo[routPos] = "----------";
                    }

                }

                ConsoleUtil.Log("routPos============" + routPos + "=====status======" + status);
            }
        }

        /// <summary>
        /// 将返回的Dante路由名称转换并保存
        /// </summary>
        /// <param name="datas"></param>
        public void converDanteRoutRecallData(byte[] datas)
        {
            // Layout traced from the reads: name at 11-42, out names 44-171, in names 172-299,
            // channel names 300-427, device names 428-683, so a matched packet needs at least 684
            // bytes.
            int index = 11;
            byte[] npnames = new byte[32];
            string navName = "";
            int navID = 0;
            Device navDev = null;

            #region NAV
            //获取NAV
            for (int i = 0; i < 32; i++)
            {
                byte name = datas[index++];
                npnames[i] = name == 0 ? (byte)ASCII.SpaceChar : name;
            }
            navName = CommonUtil.ConverASCIIByte2String(npnames).Trim();

            //获取NAVID
            navID = GetSplitDevID(navName);
            // The id is parsed from the third dash-separated part of the name by GetSplitDevID and
            // matched to a main device's StrDevId by GetDeviceFromID.
            ConsoleUtil.Log("navName=========" + navName + "====navID===" + navID);

            //获取NAVdev
            navDev = GetDeviceFromID(navID);
            // When no main device matches, the packet is only logged and no route data changes.
            if (navDev != null)
            {
                // Routes are cleared before being refilled, so a channel missing from this packet
                // does not keep an old route.
                navDev.ResetRout();

                ConsoleUtil.Log("navDev !=null============" + navDev.StrDevId);
                // Byte 43 is not read; the name blocks start at 44.
                index = 44;

                //获取8组out的名称
                for (int i = 0; i < 8; i++)
                {

                    // The eight out names and eight in names are read only to advance the index
                    // and be logged; nothing from them is stored.
                    byte[] names = new byte[16];
                    for (int j = 0; j < 16; j++)
                    {
                        byte name = datas[index++];
                        names[j] = name == 0 ? (byte)ASCII.SpaceChar : name;
                    }

                    ConsoleUtil.Log("outname=========" + CommonUtil.ConverASCIIByte2String(names).Trim());
                }

                //获取8组in的名称
                for (int i = 0; i < 8; i++)
                {

                    byte[] names = new byte[16];
                    for (int j = 0; j < 16; j++)
                    {
                        byte name = datas[index++];
                        names[j] = name == 0 ? (byte)ASCII.SpaceChar : name;
                    }

                    ConsoleUtil.Log("inname=========" + CommonUtil.ConverASCIIByte2String(names).Trim());
                }

                string[] chNames = new string[8];
                // mixOutIndexs holds, per route row, the Net_Out_Tab position of that row's
                // channel name, or -1 when the name is empty.
                int[] mixOutIndexs = new int[8];


                //获取通道的values名称
                for (int i = 0; i < 8; i++)
                {
                    // Raw bytes go to RoutChNameData and the trimmed text to both RoutChName and
                    // RoutTempChName, so the working and edit copies start equal.
                    chNames[i] = "";
                    byte[] names = new byte[16];
                    for (int j = 0; j < 16; j++)
                    {
                        byte name = datas[index++];
                        navDev.RoutChNameData[i][j] = name;
                        names[j] = name == 0 ? (byte)ASCII.SpaceChar : name;
                    }
                    chNames[i] = CommonUtil.ConverASCIIByte2String(names).Trim();
                    navDev.RoutChName[i] = chNames[i];
                    navDev.RoutTempChName[i] = chNames[i];
                    // A channel name equal to "Dante-OUT03" in Net_Out_Tab gives index 2; the loop
                    // stops at the first equal entry.
                    if (!string.IsNullOrEmpty(chNames[i]))
                    {
                        for (int k = 0; k < Net_Out_Tab.Length; k++)
                        {
                            if (chNames[i].Equals(Net_Out_Tab[k]))
                            {
                                mixOutIndexs[i] = k;
                                break;
                            }
                        }
                    }
                    else mixOutIndexs[i] = -1;

                    ConsoleUtil.Log("rxChNames[" + i + "]=========" + CommonUtil.ConverASCIIByte2String(names).Trim());
                }

                // outDevIDs keeps the numeric id parsed from each row's device name, 0 when the
                // name is empty.
                string[] devnames = new string[8];
                int[] outDevIDs = new int[8];
                //获取路由矩阵


                for (int i = 0; i < 8; i++)
                {
                    devnames[i] = "";
                    byte[] names = new byte[32];
                    for (int j = 0; j < 32; j++)
                    {
                        byte name = datas[index++];
                        navDev.RoutDevNameData[i][j] = name;

                        names[j] = name == 0 ? (byte)ASCII.SpaceChar : name;
                    }

                    devnames[i] = CommonUtil.ConverASCIIByte2String(names).Trim();
                    // Device names are cut to 20 characters (RIO_VERSION) before storing, matching
                    // convertDanteRoutSingleData.
                    if (devnames[i].Length >= RIO_VERSION)
                    {
                        devnames[i] = devnames[i].Substring(0, RIO_VERSION).Trim();
                    }

                    navDev.RoutDevName[i] = devnames[i];
                    navDev.RoutTempDevName[i] = devnames[i];

                    //判定 Dante 第三方
                    if (string.IsNullOrEmpty(devnames[i]))
                    {
                        outDevIDs[i] = 0;
                    }
                    else
                    {
                        // A name at least as long as devManager.danteName is checked for that
                        // prefix; a shorter name, or one with a different prefix, marks the row in
                        // thirdRoutFlag instead of mapping it to a known device.
                        if (devnames[i].Length > devManager.danteName.Length - 1)
                        {
                            string danteName = devnames[i].Substring(0, devManager.danteName.Length);
                            if (danteName.Equals(devManager.danteName))
                            {
                                // Only prefixed names whose id parses non-zero and resolves to a
                                // main device update danteRoutDic.
                                outDevIDs[i] = GetSplitDevID(devnames[i]);

                                if (outDevIDs[i] != 0)
                                {

                                    Device outDev = GetDeviceFromID(outDevIDs[i]);

                                    if (outDev != null)
                                    {

                                        // The route matrix is keyed by the remote device's
                                        // DeviceId; row i becomes one-hot at the channel's table
                                        // index, e.g. index 2 gives {0,0,1,0,0,0,0,0}, and index
                                        // -1 gives an all-zero row.
                                        if (navDev.danteRoutDic.ContainsKey(outDev.DeviceId))
                                        {
                                            int[][] routes = navDev.danteRoutDic[outDev.DeviceId];
                                            for (int j = 0; j < 8; j++)
                                            {
                                                routes[i][j] = mixOutIndexs[i] == j ? 1 : 0;
                                            }
                                        }
                                        else
                                        {
                                            // A device seen for the first time gets a fresh 8x8
                                            // zero matrix with only this row set, and only when
                                            // the index is valid.
                                            int[][] temps = new int[][] { new int[8], new int[8], new int[8], new int[8],
                                                new int[8], new int[8], new int[8],new int[8]};
                                            if (mixOutIndexs[i] >= 0) temps[i][mixOutIndexs[i]] = 1;
                                            navDev.danteRoutDic.Add(outDev.DeviceId, temps);
                                            ConsoleUtil.Log("not navDev.danteRoutDic.ContainsKey(outDev.DeviceId)");
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Rows marked here name a device that does not carry
                                // devManager.danteName as its prefix.
                                navDev.thirdRoutFlag[i] = true;
                            }
                        }
                        else
                        {
                            navDev.thirdRoutFlag[i] = true;
                        }
                    }

                    ConsoleUtil.Log("rxDevname=========" + CommonUtil.ConverASCIIByte2String(names).Trim());
                }


            }
            else
            {
                ConsoleUtil.Log("navDev===null==");
            }

            #endregion
        }

        public int GetSplitDevID(string devName)
        {


            // Takes the third part after splitting on '-' and keeps its first four characters
            // (trimmed) or, when shorter, its first three: "X-Y-0102abc" gives 102.
            string[] parts = devName.Split('-');
            int id = 0;
            // Names with fewer than two dashes return 0, which callers treat as no id.
            if (parts.Length > 2)
            {
                string idText = parts[2];
                try
                {
                    // A third part shorter than three characters makes Substring throw, and a
                    // non-numeric part makes Convert.ToInt32 throw; both are caught and logged,
                    // and 0 is returned.
                    if (idText.Length >= 4)
                    {
                        idText = idText.Substring(0, 4);
                        idText = idText.Trim();
                    }
                    else
                    {
                        idText = idText.Substring(0, 3);
                    }
                    id = Convert.ToInt32(idText);
                }
                catch (System.Exception e)
                {
                    ConsoleUtil.Log(e.StackTrace.ToString());
                }
            }
            return id;

        }

        public Device GetDeviceFromID(int id)
        {

            // Ids below 1000 get a leading "0" so they line up with four-character StrDevId
            // values: 102 becomes "0102", while 1234 stays "1234".
            string strDevId = "";
            if (id < 1000)
                strDevId = "0" + id;
            else strDevId = "" + id;
            // Returns the first main device whose StrDevId matches, or null when none does.
            for (int i = 0; i < devManager.listMainDev.Count(); i++)
            {
                Device dev = devManager.listMainDev[i];
                if (dev.StrDevId.Equals(strDevId))
                    return dev;
            }
            return null;
        }

        public Device GetRoutDeviceFromID(int id)
        {

            // Same padding and first-match rule as GetDeviceFromID, but searches
            // devManager.routDevList.
            string strDevId = "";
            if (id < 1000)
                strDevId = "0" + id;
            else strDevId = "" + id;
            for (int i = 0; i < devManager.routDevList.Count(); i++)
            {
                Device dev = devManager.routDevList[i];
                if (dev.StrDevId.Equals(strDevId))
                    return dev;
            }
            return null;
        }

        /// <summary>
        /// 将返回的通道名称转换并保存
        /// </summary>
        /// <param name="datas"></param>
        public void convertChannelNameData(byte[] datas)
        {
            // Byte 12 chooses the group: 0 maps byte 11 onto channels 0-11, anything else onto
            // 12-23, so bytes 3 and 1 give channel 14.
            int g_devID = datas[12];
            int channel;
            if (g_devID == 0)
                channel = datas[11] - 1;
            else channel = datas[11] - 1 + 12;
            // A zero channel byte would give -1 and is clamped to channel 0.
            if (channel < 0) channel = 0;
            byte[] names = new byte[16];
            // The loop stops before RVA_VERSION (29), so bytes 13-28 give exactly the 16 name
            // bytes; characters outside the ASCII range become spaces.
            for (int i = 13, j = 0; i < RVA_VERSION; i++, j++)
            {
                byte name = CommonUtil.IsNotInAscllRange(datas[i]) ? (byte)ASCII.SpaceChar : datas[i];
                names[j] = name;
            }
            // The same trimmed name is written both to the manager's shared table and to the
            // target device.
            devManager.strChNames[channel] = device.strChNames[channel] = CommonUtil.ConverASCIIByte2String(names).Trim();
        }

        /// <summary>
        /// 将返回的机器名称转换并保存
        /// </summary>
        /// <param name="datas"></param>
        public void convertDevNameData(byte[] datas)
        {
            // Bytes 11-26 hold the 16-byte name; zero bytes are passed on unchanged here and rely
            // on Trim and the string conversion.
            byte[] names = new byte[16];
            for (int i = 11, j = 0; i < 27; i++, j++)
            {
                names[j] = datas[i];
            }
            device.DeviceName = CommonUtil.ConverASCIIByte2String(names).Trim();
            device.TempDevName = device.DeviceName;
            // Also copies the name to devManager.curDevice, which must be set, or this line
            // throws.
            devManager.curDevice.DeviceName = device.DeviceName;

            devManager.curDevice.ConnDeviceName = preDevTitle + device.DeviceName;
        }


        /// <summary>
        /// 将返回的RVA-200和M-8080D的应用状态表数据转换并保存
        /// </summary>
        /// <param name="datas"></param>
        public void convertRMBasicData(DispatcherObject obj, int appID, int devID, byte[] datas)
        {
            // Picks the all-save copy while isSaveAll is set, otherwise the live device; an
            // unknown device leaves everything untouched.
            Device dev = null;
            //从文件中获取全局数组信息
            if (LanleVio.Util.DeviceManager.getInstance().isSaveAll)
            {
                dev = devManager.GetDevFromAllSave(appID, devID);
            }
            else
            {
                dev = devManager.GetDevFromAppID(appID, devID);
            }

            if (dev != null)
            {
                // Name bytes 11-30 (RIO_VERSION = 20 bytes) with zeros turned into spaces.
                byte[] dname = new byte[RIO_VERSION];
                for (int i = 11, j = 0; i < 31; i++, j++)
                {
                    if (datas[i] == 0)
                        dname[j] = (byte)ASCII.SpaceChar;
                    else
                        dname[j] = datas[i];

                }
                int k = 31;
                // Sixty-four zone names of 20 bytes each follow from byte 31, ending at byte 1310.
                byte[][] zones = new byte[64][];

                for (int i = 0; i < 64; i++)
                {
                    zones[i] = new byte[RIO_VERSION];
                    for (int j = 0; j < RIO_VERSION; j++)
                    {
                        byte zoneNames = datas[k++];
                        if (zoneNames == 0)
                            zones[i][j] = (byte)ASCII.SpaceChar;
                        else zones[i][j] = zoneNames;
                    }
                }

                // Bytes 1311-1315 become RmParams 0-4; the first three are stored as received and
                // the last two minus one, so byte 3 becomes 2.
                for (int i = 1311,j = 0; i < 1316; i++,j++)
                {
                    dev.RmParams[j] = j < 3 ? datas[i] : datas[i] - 1;
                    ConsoleUtil.Log("RM200---j==="+j+"===="+datas[i]);
                }
                
                // The packet needs at least 1324 bytes: the fixed fields run from 1316 through
                // 1323.
                dev.MaxZone = datas[1316];
                dev.ScreenSaver = datas[1317];
                dev.lockFlag = datas[1318];
                dev.tempLockFlag = dev.lockFlag;
                // Password zeros become ASCII.NumCharZero, so an unset byte still yields a
                // four-character string.
                byte[] pwsd = new byte[4];
                for (int i = 1319, j = 0; i < 1323; i++, j++)
                {

                    pwsd[j] = datas[i] == 0 ? (byte)ASCII.NumCharZero : datas[i];
                }
                // Byte 1323, after the password, fills RmParams[5].
                dev.RmParams[5] = datas[1323];

                ConsoleUtil.Log("RpmMode============"+dev.RmParams[5]);

                dev.password = CommonUtil.ConverASCIIByte2String(pwsd);

                // Temp copies of password, lock flag and name are set equal to the received
                // values, so edit fields start from the device state.
                dev.tempPassword = dev.password;
                ConsoleUtil.Log("lockflag==========="+ dev.lockFlag);
                dev.DeviceName = CommonUtil.ConverASCIIByte2String(dname).Trim();
                dev.TempDevName = dev.DeviceName;
                dev.ConnDeviceName = preDevTitle + dev.DeviceName;
                ConsoleUtil.Log("DeviceName========" + dev.DeviceName);

                // Zone names are converted only after every field has been read, from the padded
                // buffers built above.
                for (int i = 0; i < 64; i++)
                {
                    dev.RmZoneNames[i] = CommonUtil.ConverASCIIByte2String(zones[i]).Trim();
                }
            }
        }


        /// <summary>
        /// 将返回的RVA-200和M-8080D的zone数据转换并保存
        /// </summary>
        /// <param name="datas"></param>
        public void convertRMZoneData(int cmd, DispatcherObject obj, int appID, int devID, byte[] datas)
        {
            Device dev = null;
            if (LanleVio.Util.DeviceManager.getInstance().isSaveAll)
            {
                dev = devManager.GetDevFromAllSave(appID, devID);
            }
            else
            {
                dev = devManager.GetDevFromAppID(appID, devID);
            }

            if (dev != null)
            {
                // Zone data starts at byte 12: 32 rows of 32 bytes (16 big-endian values each),
                // 1024 bytes through byte 1035.
                int j = 12;
                // Command 151 fills Rm800Out rows 0-31; any other command fills rows 32-63.
                int offset = cmd == 151 ? 0 : 32;
                for (int i1 = 0; i1 < 32; i1++)
                {
                    int tempValue = 0, temPos = 0;
                    // Even positions load the high byte shifted left by 8; odd positions add the
                    // low byte and decode the finished 16-bit value into the next of the row's 16
                    // entries.
                    for (int i2 = 0; i2 < 32; i2++)
                    {
                        if (i2 % 2 == 0)
                        {
                            tempValue = GetHighZoneValue(datas[j++]);
                        }
                        else
                        {
                            tempValue += datas[j++];

                            // Bytes 0x08 then 0x01 give 0x0801, so that entry gets flags 0 and 11
                            // set and the rest cleared.
                            GetEachZoneStatus(dev.Rm800Out[i1 + offset][temPos++], tempValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 转换每一个zone的值
        /// </summary>
        /// <param name="status"></param>
        /// <param name="value"></param>
        public void GetEachZoneStatus(int[] status, int value)
        {
            // Expands the low 12 bits of value into 0/1 flags in place, bit 0 into status[0]; bits
            // 12-15 are ignored, and status needs at least 12 elements.
            status[0] = (value & 0x0001) == 0x0001 ? 1 : 0;
            status[1] = (value & 0x0002) == 0x0002 ? 1 : 0;
            status[2] = (value & 0x0004) == 0x0004 ? 1 : 0;
            status[3] = (value & 0x0008) == 0x0008 ? 1 : 0;

            status[4] = (value & 0x0010) == 0x0010 ? 1 : 0;
            status[5] = (value & 0x0020) == 0x0020 ? 1 : 0;
            status[6] = (value & 0x0040) == 0x0040 ? 1 : 0;
            status[7] = (value & 0x0080) == 0x0080 ? 1 : 0;

            status[8] = (value & 0x0100) == 0x0100 ? 1 : 0;
            status[9] = (value & 0x0200) == 0x0200 ? 1 : 0;
            status[10] = (value & 0x0400) == 0x0400 ? 1 : 0;
            status[11] = (value & 0x0800) == 0x0800 ? 1 : 0;
        }

        /// <summary>
        /// 获取每一个zone的高位值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public int GetHighZoneValue(int value)
        {
            // Moves a byte into the high half of a 16-bit value: 0x03 becomes 0x300.
            return value << 8;
        }



        /// <summary>
        /// 将返回的RVA-200的应用状态表数据转换并保存
        /// </summary>
        /// <param name="datas"></param>
        public void convertRcPageRecallData(DispatcherObject obj, int appID, int devID, byte[] datas)
        {
            //从文件中获取全局数组信息
            Device dev = null;
            if (LanleVio.Util.DeviceManager.getInstance().isSaveAll)
            {
                dev = devManager.GetDevFromAllSave(appID, devID);
            }
            else
            {
                dev = devManager.GetDevFromAppID(appID, devID);
            }

            if (dev != null)
            {
                // Bytes 11-46 become a new 36-entry status array, replacing the device's array
                // reference instead of editing the old one.
                int[] rva200Array = new int[36];
                for (int i = 11, j = 0; i < 47; i++, j++)
                {
                    rva200Array[j] = datas[i];
                }
                dev.Rva200_Status = rva200Array;
                // Name bytes 47-66 with zeros turned into spaces; byte 67 is not read.
                byte[] dname = new byte[RIO_VERSION];
                for (int i = 47, j = 0; i < 67; i++, j++)
                {
                    if (datas[i] == 0)
                        dname[j] = (byte)ASCII.SpaceChar;
                    else
                        dname[j] = datas[i];

                }

                dev.ConnDeviceName = preDevTitle + CommonUtil.ConverASCIIByte2String(dname).Trim();
                dev.DeviceName = CommonUtil.ConverASCIIByte2String(dname).Trim();
                dev.TempDevName = dev.DeviceName;

                // Screensaver is byte 68, the lock flag 69 and the password 70-73, so the packet
                // needs at least 74 bytes.
                dev.ScreenSaver = datas[68];
                dev.lockFlag = datas[69];
                dev.tempLockFlag = dev.lockFlag;
                byte[] pwsd = new byte[4];
                for (int i = 70, j = 0; i < 74; i++, j++)
                {

                    // Zero password bytes become ASCII.NumCharZero, as in convertRMBasicData.
                    pwsd[j] = datas[i] == 0 ? (byte)ASCII.NumCharZero : datas[i];
                }
                dev.password = CommonUtil.ConverASCIIByte2String(pwsd);
                dev.tempPassword = dev.password;
            }
        }

        /// <summary>
        /// 转换 在线状态
        /// </summary>
        public void IdentyOnlineStatus()
        {
            // Works on the current main device's IP group in devMap, using tempListDev, which
            // convertRecOnlineDevice rebuilds from each online-device list.
            Device dev = devManager.GetMainDev(devManager.curDevPos);
            if (dev != null)
            {
                // The main device answered, so its own ACK counter is cleared.
                dev.Ack = 0;
                ConsoleUtil.Log("maindev!=null");
                if (devManager.devMap.ContainsKey(dev.Ip))
                {
                    ObservableCollection<Device> subDevs = devManager.devMap[dev.Ip];
                    // An empty tempListDev means the latest list carried no other device; a
                    // non-empty one is compared with the group size, where position 0 of subDevs
                    // is skipped in every loop here.
                    int tempCount = devManager.tempListDev.Count;
                    ConsoleUtil.Log("tempcount======" + tempCount);
                    if (tempCount == 0)
                    {
                        //tempcount为0则1s内只接收到一个ACK
                        //说明主机没有连接 dante网络
                        //1:置零
                        if (constFlag != ZERO)
                        {
                            // Switching into the empty-list branch restarts the count, so only
                            // consecutive empty lists add up.
                            constFlag = ZERO;
                            devManager.ackCount = 0;
                        }

                        devManager.ackCount++;


                        // On the fourth consecutive empty list (ackCount 4) every sub device
                        // except position 0 is marked Offline and the count restarts; earlier
                        // calls return without changing status.
                        if (devManager.ackCount > 3)
                        {
                            for (int i = 0; i < subDevs.Count; i++)
                            {
                                Device dev1 = subDevs[i];
                                if (i == 0)
                                {
                                    continue;
                                }
                                else
                                {
                                    dev1.Online = 0;
                                    dev1.Status = "Offline";

                                }
                            }
                            devManager.ackCount = 0;
                        }
                        else return;
                    }
                    else
                    {
                        //一秒内接收多条ACK则主机连接Dante网络

                        if (constFlag == ZERO)
                        {
                            //说明主机已经连接dante网络
                            constFlag = LESS;
                            devManager.ackCount = 0;
                        }


                        // More reported devices than sub devices resets the count and changes no
                        // status.
                        if (tempCount > subDevs.Count - 1)
                        {
                            devManager.ackCount = 0;
                            return;
                        }
                        else if (tempCount == subDevs.Count - 1)
                        {

                            // A count equal to the number of sub devices marks all of them Online
                            // at once and resets the count.
                            for (int i = 0; i < subDevs.Count; i++)
                            {
                                Device dev1 = subDevs[i];
                                if (i == 0)
                                {
                                    continue;
                                }
                                else
                                {
                                    dev1.Online = 1;
                                    dev1.Status = "Online";
                                }
                            }
                            devManager.ackCount = 0;
                            return;
                        }
                        else
                        {


                            // Fewer reported devices than sub devices must repeat four times in a
                            // row before any status changes, like the empty-list branch.
                            devManager.ackCount++;


                            if (devManager.ackCount > 3)
                            {


                                ConsoleUtil.Log("enter tempcount queshao----");
                                for (int i = 0; i < subDevs.Count; i++)
                                {
                                    if (i == 0)
                                    {
                                        continue;
                                    }
                                    else
                                    {


                                        // Each sub device is Online if its DeviceId appears in
                                        // tempListDev and Offline otherwise: with four entries in
                                        // subDevs and two reported ids, the sub device missing
                                        // from the list goes Offline on the fourth call.
                                        Device dev1 = subDevs[i];
                                        //从1s内接收到的集合中遍历
                                        for (int k = 0; k < devManager.tempListDev.Count; k++)
                                        {


                                            Device tempDev = devManager.tempListDev[k];

                                            //相等则在线
                                            if (dev1.DeviceId == tempDev.DeviceId)
                                            {
                                                dev1.Online = 1;
                                                dev1.Status = "Online";
                                                break;
                                            }
                                            else
                                            {
                                                //不相等而且是最后一个则离线
                                                if (k == devManager.tempListDev.Count - 1)
                                                {
                                                    dev1.Online = 0;
                                                    dev1.Status = "Offline";
                                                    ConsoleUtil.Log("devID==offline=="+dev1.StrDevId);
                                                }
                                            }
                                        }

                                    }

                                }

                                devManager.ackCount = 0;
                            }

                        }
                    }
                }
            }

            ConsoleUtil.Log("devmagaer.ackCount==========" + devManager.ackCount);
        }

        /// <summary>
        /// 转换 更新ACK计数
        /// </summary>
        public void convertSendAckCountData()
        {
            // A negative curDevPos means no main device is selected, and nothing is counted.
            if (!(devManager.curDevPos < 0))
            {
                Device dev = devManager.listMainDev[devManager.curDevPos];
                if (dev != null)
                {
                    // The main device's IP must be a key in devMap, or the dictionary indexer
                    // throws.
                    ObservableCollection<Device> subDevs = devManager.devMap[dev.Ip];
                    if (subDevs != null && subDevs.Count > 0)
                    {
                        for (int i = 0; i < subDevs.Count; i++)
                        {
                            Device dev1 = subDevs[i];
                            // Every device in the group, position 0 included, counts one more
                            // unanswered round; it stays Online while Ack is below 4, so starting
                            // from 0 the fourth call without convertRecAckCountData turns it
                            // Offline.
                            dev1.Ack += 1;
                            if (dev1.Ack < 4)
                            {
                                dev1.Online = 1;
                                dev1.Status = "Online";
                            }
                            else
                            {
                                dev1.Online = 0;
                                dev1.Status = "Offline";
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Zeroes 24 signal and compressor meters and 12 gate meters; the device must exist, or the
        /// first write throws.
        /// </summary>
        public void convertMeterDefault(int appId, int devId, string ip)
        {
            Device dev = devManager.GetMainDevFromID(appId, devId, ip);
            for (int i = 0; i < 24; i++)
            {
                dev.meter.sigMeter[i] = 0;
                dev.meter.compMeter[i] = 0;
                if (i < 12)
                    dev.meter.gateMeter[i] = 0;
            }
        }

        public void convertRecOnlineDevice(byte[] datas)
        {
            // The list is rebuilt on every packet, so IdentyOnlineStatus always sees only the
            // latest report.
            devManager.tempListDev.Clear();
            // The count in bytes 14-15 is capped by how many 3-byte entries fit after byte 16: a
            // 25-byte packet holds (25-16)/3 = 3 entries, even if the count field says 5.
            int count = Math.Min(datas[14] * 256 + datas[15], (datas.Length - 16) / 3);
            ConsoleUtil.Log("Device count==========" + count);
            for (int i = 0; i < count; i++)
            {
                int pos = 16;
                int pos1 = 17;
                int pos2 = 18;
                pos += i * 3;
                pos1 += i * 3;
                pos2 += i * 3;
                Device tempDev = new Device();

                int appID = datas[pos];
                int head = datas[pos1];
                int tail = datas[pos2];
                tempDev.AppId = appID;
                // Each entry is app id, high and low byte; DeviceId is their sum, the same
                // convention discovery uses, so high 0x10 and low 0x01 give 17.
                tempDev.DeviceId = head + tail;
                string hDevID = head == 0 ? "00" : Convert.ToString(head, 16).ToUpper();
                string dDevID = tail == 0 ? "00" : Convert.ToString(tail, 16).ToUpper();
                devManager.tempListDev.Add(tempDev);

                ConsoleUtil.Log("ACK--Device ID ====" + hDevID + dDevID);
            }
        }

        public void convertRecAckCountData(string ip, int appID, int devID)
        {
            // Resets the ACK counter of the first device in the IP group with matching app and
            // device id, keeping it Online in convertSendAckCountData.
            if (devManager.devMap.ContainsKey(ip))
            {
                ObservableCollection<Device> subDevs = devManager.devMap[ip];
                if (subDevs != null && subDevs.Count > 0)
                {
                    for (int i = 0; i < subDevs.Count; i++)
                    {
                        Device dev1 = subDevs[i];
                        if (dev1.AppId == appID && dev1.DeviceId == devID)
                        {
                            dev1.Ack = 0;
                            break;
                        }
                    }
                }
            }
        }




        /// <summary>
        /// 将返回的RCT-100数据转换并保存
        /// </summary>
        /// <param name="datas"></param>
        public void convertRctPageRecallData(DispatcherObject obj, int appID, int devID, byte[] datas)
        {
            //从文件中获取全局数组信息
            Device dev = null;
            // Picks the all-save copy while isSaveAll is set, otherwise the live device; all reads
            // are skipped when none is found.
            if (LanleVio.Util.DeviceManager.getInstance().isSaveAll)
            {
                dev = devManager.GetDevFromAllSave(appID, devID);
            }
            else
            {
                dev = devManager.GetDevFromAppID(appID, devID);
            }

            if (dev != null)
            {
                //rct-100的value值
                dev.lockFlag = datas[13];
                // Lock flag is byte 13 and the password bytes 14-17, with zeros turned into
                // ASCII.NumCharZero.
                dev.tempLockFlag = dev.lockFlag;

                byte[] pwsd = new byte[4];
                for (int i = 14, j = 0; i < 18; i++, j++)
                {

                    pwsd[j] = datas[i] == 0 ? (byte)ASCII.NumCharZero : datas[i];
                }
                dev.password = CommonUtil.ConverASCIIByte2String(pwsd);
                dev.tempPassword = dev.password;

                //RCT100启用设置
                for (int i = 18, j = 0; i < 21; i++, j++)
                {
                    // Bytes 18-20 are the three page enable flags.
                    dev.RctPageEnable[j] = datas[i];
                }

                byte[] dname = new byte[RIO_VERSION];
                for (int i = 21, j = 0; i < 41; i++, j++)
                {
                    if (datas[i] == 0)
                        dname[j] = (byte)ASCII.SpaceChar;
                    else
                        dname[j] = datas[i];

                }

                //12-1~12-12
                for (int i = 41, j = 0; i < 53; i++, j++)
                {
                    int value = datas[i];
                    // Each of bytes 41-52 packs two flags, the high nibble for RctRoutIn and the
                    // low one for RctVolIn: 0x10 sets only routing, 0x11 both, 0x01 only volume,
                    // and any other value clears both.
                    if (value == 16)
                    {
                        dev.RctRoutIn[j] = 1;
                        dev.RctVolIn[j] = 0;
                    }
                    else if (value == 17)
                    {
                        dev.RctRoutIn[j] = 1;
                        dev.RctVolIn[j] = 1;
                    }
                    else if (value == 1)
                    {
                        dev.RctRoutIn[j] = 0;
                        dev.RctVolIn[j] = 1;
                    }
                    else
                    {
                        dev.RctRoutIn[j] = 0;
                        dev.RctVolIn[j] = 0;
                    }
                }

                //RCT-12-1~RCT-12-8
                for (int i = 53, j = 0; i < 61; i++, j++)
                {
                    // Bytes 53-60 fill RctNetIn 0-7.
                    dev.RctNetIn[j] = datas[i];
                }

                //MATRIX-1~MATRIX-12 and MATRIX-13~16
                for (int i = 61, j = 0; i < 81; i++, j++)
                {
                    // Of bytes 61-80, the first 12 go to RctVolOut 0-11 and the last 8 continue
                    // RctNetIn at 8-15.
                    if (j < 12) dev.RctVolOut[j] = datas[i];
                    else
                        dev.RctNetIn[j - 4] = datas[i];
                }

                //NET1~NET24
                int index = 81;
                // Twenty-four 20-byte channel names follow from byte 81 through 560, written into
                // the manager's shared table, not the device.
                for (int i = 0; i < 24; i++)
                {
                    byte[] chnames = new byte[RIO_VERSION];
                    for (int j = 0; j < RIO_VERSION; j++)
                    {
                        byte name = datas[index++];
                        if (CommonUtil.IsNotInAscllRange(name))
                            chnames[j] = (byte)ASCII.SpaceChar;
                        else chnames[j] = name;
                    }
                    devManager.strChNames[i] = CommonUtil.ConverASCIIByte2String(chnames).Trim();
                    ConsoleUtil.Log("chName===" + i + "-------------" + devManager.strChNames[i]);
                }


                // The screensaver byte sits at 562, so the packet needs at least 563 bytes; byte
                // 561 is not read.
                dev.ScreenSaver = datas[562];

                dev.ConnDeviceName = preDevTitle + CommonUtil.ConverASCIIByte2String(dname).Trim();
                dev.DeviceName = CommonUtil.ConverASCIIByte2String(dname).Trim();
                dev.TempDevName = dev.DeviceName;

                ConsoleUtil.Log("RCT--name===============" + dev.DeviceName);
            }
        }

        /// <summary>
        /// 将返回的子设备名称转换并保存
        /// </summary>
        /// <param name="datas"></param>
        public void convertSubDevNameData(DispatcherObject obj, int appId, int devId, byte[] datas)
        {
            // This local hides the `device` field, so the shared target is not changed here.
            Device device = null;
            if (LanleVio.Util.DeviceManager.getInstance().isSaveAll)
            {
                device = devManager.GetDevFromAllSave(appId, devId);
            }
            else
            {
                device = devManager.GetDevFromAppID(appId, devId);
            }
            // Name bytes 15-30 are copied before the action is built, so the closure holds this
            // packet's copy.
            byte[] names = new byte[16];
            for (int i = 15, j = 0; i < 31; i++, j++)
            {
                names[j] = datas[i];
            }
            // The name fields and the SaveDev2DevMap call run inside the action handed to
            // CommonUtil.Echo with obj; the target must be non-null by then.
            CommonUtil.Echo(obj, new Action(() =>
            {
                device.ConnDeviceName = preDevTitle + CommonUtil.ConverASCIIByte2String(names).Trim();
                device.DeviceName = CommonUtil.ConverASCIIByte2String(names).Trim();
                device.TempDevName = device.DeviceName;

                devManager.SaveDev2DevMap(appId, device);
            }));
        }

        public void convertRdDevNameData(DispatcherObject obj, int appId, int devId, byte[] datas)
        {
            Device device = null;
            // Looks up only the live device by app id, without the all-save branch, and reads the
            // name from bytes 11-26.
            device = devManager.GetDevFromAppID(appId, devId);
            byte[] names = new byte[16];
            for (int i = 11, j = 0; i < 27; i++, j++)
            {
                names[j] = datas[i];
            }
            CommonUtil.Echo(obj, new Action(() =>
            {
                device.ConnDeviceName = preDevTitle + CommonUtil.ConverASCIIByte2String(names).Trim();
                device.DeviceName = CommonUtil.ConverASCIIByte2String(names).Trim();
                device.TempDevName = device.DeviceName;
                devManager.SaveDev2DevMap(appId, device);
            }));
        }

        public void convertRcPageNameData(DispatcherObject obj, int appId, int devId)
        {
            // Restores DeviceName from TempDevName, undoing an unsaved edit of the name.
            Device device = devManager.GetDevFromAppID(appId, devId);
            CommonUtil.Echo(obj, new Action(() =>
            {
                device.DeviceName = device.TempDevName;
            }));
        }



        

        public void convertFbcSetData(byte[] datas)
        {
            Fbc fbc = device.fbc;
            // Bytes 11-14 are bypass, gain, mode and release, in that order.
            fbc.bypass = datas[11];
            fbc.gain = datas[12];
            fbc.mode = datas[13];
            fbc.release = datas[14];
        }

        public void convertFbcDynData(byte[] datas)
        {
            Fbc fbc = device.fbc;
            fbc.stFliter = datas[11];
            // When byte 11 is 0 the gain is forced to 53; otherwise the gain already held is kept.
            fbc.gain = fbc.stFliter == 0 ? 53 : fbc.gain;
        }

        public void convertExport2PcData(byte[] datas)
        {
            int pos = datas[11];
            // Each export chunk is 4113 bytes; short packets and chunks past the end of expBuffer
            // are dropped before any state changes.
            if (datas.Length < 4113 || (pos + 1) * 4113 > device.expBuffer.Length) return;
            device.expPos = pos;
            devManager.expStatus[pos] = true;
            List<byte> list = datas.ToList<byte>();
            ConsoleUtil.Log("receive expPos========" + pos);
            // The first 4113 bytes of the packet, header included, land at slot pos, e.g. pos 2
            // fills offsets 8226-12338.
            list.CopyTo(0, device.expBuffer, pos * 4113, 4113);
        }

        public void convertImport2DevData(byte[] datas)
        {
            int pos = datas[11];
            device.impPos = pos;
            // The manager's impPos is set one past the acknowledged chunk, so it names the next
            // chunk to send.
            devManager.impPos = pos + 1;
            devManager.impStatus[pos] = true;
            ConsoleUtil.Log("need to send next pos =========" + pos);
        }

        public void convertAllSavePreset(int devID)
        {
            for (int i = 0; i < devManager.allPreLists.Count; i++)
            {
                for (int j = 0; j < devManager.allPreLists[i].DevList.Count; j++)
                {
                    Device device = devManager.allPreLists[i].DevList[j];
                    // Marks every saved device with this DeviceId in every preset list; app id is
                    // not compared.
                    if (devID == device.DeviceId)
                    {
                        if (devManager.isSaveAll) device.IsRecall = true;
                        if (devManager.isLoadALL) device.IsLoad = true;
                    }
                }
            }
        }

        public Device GetAllSavePresetDevice(int appID, int devID)
        {
            Device dev = null;
            for (int i = 0; i < devManager.allPreLists.Count; i++)
            {
                for (int j = 0; j < devManager.allPreLists[i].DevList.Count; j++)
                {
                    Device iDevice = devManager.allPreLists[i].DevList[j];
                    // No break, so when several lists hold the same app and device id, the last
                    // match is returned; null means none.
                    if (appID == iDevice.AppId && devID == iDevice.DeviceId)
                    {
                        dev = iDevice;
                    }
                }
            }
            return dev;
        }

        /// <summary>
        /// 转换当前场景状态
        /// </summary>
        /// <param name="devID"></param>
        /// <param name="datas"></param>
        public void convertCurrentSceneData(int devID, byte[] datas)
        {
            // The first main device with this DeviceId receives the scene.
            Device dev = null;
            for (int i = 0; i < devManager.listMainDev.Count; i++)
            {
                Device iDevice = devManager.listMainDev[i];
                if (devID.Equals(iDevice.DeviceId))
                {
                    dev = iDevice;
                    break;
                }
            }
            if (dev != null)
            {
                // Each block starts at a fixed offset and each helper advances only its own copy
                // of the index, so the offsets here, not the helpers, fix the layout.
                int index = 11;
                FreshRecallScenePresetName(dev, datas, index);
                index = 31;
                // Channels 0-11 and 12-23 are parsed as two separate blocks from their own fixed
                // start offsets.
                FreshRecallSceneDsp(dev, datas, index, 0, 12);
                index = 1471;
                FreshRecallSceneDsp(dev, datas, index, 12, 24);
                index = 2911;
                // The matrix block is 22x22 gains plus 20 three-byte masks, 544 bytes, ending
                // where the FBC block at 3455 begins.
                FreshRecallSceneMatrix(dev, datas, index);
                index = 3455;
                FreshRecallFbcData(dev, datas, index);
                index = 3580;
                FreshRecallSceneAutoMix(dev, datas, index);
                index = 3610;
                FreshRecallSceneRelay(dev, datas, index);
                index = 3628;
                // Device info uses 29 bytes (3628-3656), so the ducker block follows directly at
                // 3657.
                FreshDevInfo(dev, datas, index);
                index = 3657;
                FreshRecallSceneDucker(dev, datas, index);
                index = 3777;
                // GPI data uses 24 bytes, so a full scene packet needs at least 3801 bytes.
                FreshRecallGPI(dev, datas, index);
            }
        }

        /// <summary>
        /// Reads 125 bytes: five settings, 24 statuses, then 24 frequencies and 24 gains of two
        /// bytes each.
        /// </summary>
        public void FreshRecallFbcData(Device device, byte[] datas, int index)
        {
            int fbcCount = 24;
            Fbc fbc = device.fbc;
            fbc.stFliter = datas[index++];
            fbc.bypass = datas[index++];
            fbc.gain = datas[index++];
            fbc.mode = datas[index++];
            fbc.release = datas[index++];

            for (int i = 0; i < fbcCount; i++)
            {
                fbc.filterStatus[i] = datas[index++];
            }

            for (int i = 0; i < fbcCount; i++)
            {
                // High byte first here: 0x02, 0x10 give 528, the reverse of the order in
                // convertFbcStatsData.
                fbc.m_eqEdit[i].Freq = datas[index++] * 256 + datas[index++];
            }

            for (int i = 0; i < fbcCount; i++)
            {
                fbc.m_eqEdit[i].Gain = datas[index++] * 256 + datas[index++];
            }
        }


        /// <summary>
        /// Name bytes, four skipped bytes, the version, three skipped bytes, four password bytes
        /// and the lock flag, 29 bytes in all.
        /// </summary>
        public void FreshDevInfo(Device device, byte[] datas, int index)
        {
            byte[] name = new byte[16];
            for (int i = 0; i < 16; i++)
            {
                name[i] = datas[index++];
            }
            device.DeviceName = CommonUtil.ConverASCIIByte2String(name).Trim();
            ConsoleUtil.Log("RECALL返回的机器名为=====" + device.DeviceName);
            index += 4;
            // The version byte's hex digits are read as decimal, so 0x21 becomes 21; the same form
            // the version constants are compared against.
            device.Version = Convert.ToInt32(Convert.ToString(datas[index++], 16));
            index += 3;
            byte[] pwd = new byte[4];
            for (int i = 0; i < 4; i++)
            {
                pwd[i] = datas[index++];
            }

            // Password bytes are used as received, with no zero substitution, and only lockFlag is
            // set, not tempLockFlag.
            device.password = CommonUtil.ConverASCIIByte2String(pwd);
            device.lockFlag = datas[index++];
            ConsoleUtil.Log("lockflag====" + device.lockFlag);
        }

        public void FreshRecallGPI(Device device, byte[] datas, int index)
        {
            // Two GPIs of 12 bytes each: control, input level, input gain, eight output gains and
            // priority.
            for (int i = 0; i < 2; i++)
            {
                Gpi[] gpi = device.Gpi;
                gpi[i].ctrl = datas[index++];
                gpi[i].inLevel = datas[index++];
                gpi[i].inGain = datas[index++];

                for (int j = 0; j < 8; j++)
                {
                    gpi[i].outGains[j] = datas[index++];
                    ConsoleUtil.Log("recall========gpi(i)==" + i + "========gain==" + j + "===" + gpi[i].outGains[j]);
                }
                gpi[i].priority = datas[index++];
            }
        }

        public void FreshRecallSceneDucker(Device device, byte[] datas, int index)
        {

            Ducker ducker = device.ducker;
            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < 10; j++)
                {
                    // Each of the 10 bytes per row holds two 4-bit levels, high nibble first: 0xA3
                    // gives 10 and 3.
                    ducker.arrLevel[i][2 * j] = (byte)(datas[index] >> 4);
                    ducker.arrLevel[i][2 * j + 1] = (byte)(datas[index] - (datas[index] >> 4) * 16);
                    index += 1;
                }
            }


            for (int i = 0; i < 8; i++)
            {
                ducker.thresValues[i] = datas[index++];
                ducker.depthValues[i] = datas[index++];
                // Activation time is hundreds plus remainder over two bytes: 1 and 50 give 150.
                ducker.actValues[i] = datas[index++] * 100 + datas[index++];
                ducker.bypassValues[i] = datas[index++];
            }
        }

        /// <summary>
        /// Two consecutive relay control bytes.
        /// </summary>
        public void FreshRecallSceneRelay(Device device, byte[] datas, int index)
        {
            device.relayCtrl_1 = datas[index++];
            device.relayCtrl_2 = datas[index++];
        }

        public void FreshRecallSceneAutoMix(Device device, byte[] datas, int index)
        {
            // Two bytes are skipped before the time, and one more before the power byte.
            index += 2;
            device.autoMix.autoMixTime = datas[index++] * 100 + datas[index++];
            index++;
            device.autoMix.autoMixPower = datas[index++];

            for (int i = 0; i < 24; i++)
            {
                // Of 24 flag bytes, the first 20 (RIO_VERSION) are stored and the remaining four
                // are only skipped.
                if (i < RIO_VERSION)
                {
                    device.autoMix.autoMix[i] = datas[index++];
                }
                else index += 1;
            }
        }

        public void FreshRecallSceneMatrix(Device device, byte[] datas, int index)
        {
            Fbc fbc = device.fbc;
            Matrix matrix = device.matrix;
            for (int i = 0; i < 22; i++)
            {
                for (int j = 0; j < 22; j++)
                {
                    matrix.Gain[i][j] = datas[index++];
                    // Row 21, columns 0-11, and column 21 of rows 0-11 mirror into fbc.selections
                    // as 0/1, the same mapping convertMatrixData uses.
                    if (i == 21)
                    {
                        if (j < 12)
                            fbc.selections[j] = matrix.Gain[i][j] == 0 ? 0 : 1;
                    }
                    if (i < 12)
                    {
                        if (j == 21)
                            fbc.selections[i + 12] = matrix.Gain[i][j] == 0 ? 0 : 1;
                    }

                }
            }
            // Each of 20 status rows is a 3-byte big-endian bit mask.
            for (int i = 0; i < RIO_VERSION; i++)
            {
                int data = 0;
                // Builds the mask high byte first: 0x00, 0x00, 0x05 give 5.
                for (int j = 2; j >= 0; j--)
                {
                    data += datas[index++] << (j * 8);
                }
                for (int k = 0; k < RIO_VERSION; k++)
                {
                    // Bit k becomes Status[i][k], so mask 5 sets columns 0 and 2.
                    matrix.Status[i][k] = (byte)((data & (1 << k)) >> k);
                }
            }
            ConsoleUtil.Log("index========="+index);
        }

        public void FreshRecallScenePresetName(Device device, byte[] datas, int index)
        {
            byte[] names = new byte[16];
            // The end is fixed at byte 27, so exactly 16 bytes are read only when index is 11, as
            // convertCurrentSceneData passes.
            for (int i = index, j = 0; i < 27; i++, j++)
            {
                names[j] = datas[i] == 0 ? (byte)ASCII.SpaceChar : datas[i];
            }
            device.CurPresetName = CommonUtil.ConverASCIIByte2String(names).Trim();
            ConsoleUtil.Log("curpresetName============="+device.CurPresetName);
        }

        /// <summary>
        /// Parses channels startCh to endCh-1 from one running index; channels 0-11 take 104 bytes
        /// each (with gate, sensitivity and 48V data) and channels 12-23 take 95.
        /// </summary>
        public void FreshRecallSceneDsp(Device device, byte[] datas, int index, int startCh, int endCh)
        {
            for (int i = startCh; i < endCh; i++)
            {
                CHEdit chEdit = device.m_ChanelEdit[i];
                // Only channels 0-11 carry the gate block: threshold, two-byte attack and release,
                // ratio and bypass.
                if (i < 12)
                {
                    chEdit.invert = datas[index++];
                    chEdit.chGain = datas[index++];
                    Lib.Controls.LimitEdit gateData = chEdit.gateExpData;
                    gateData.limit_threshold = datas[index++];
                    gateData.limit_attack = datas[index++] * 256 + datas[index++];
                    gateData.limit_release = datas[index++] * 256 + datas[index++];
                    gateData.limit_ratio = datas[index++];
                    gateData.limit_bypas = datas[index++];
                }
                else
                {
                    chEdit.invert = datas[index++];
                    chEdit.chGain = datas[index++];
                }
                chEdit.delayPower = datas[index++];
                chEdit.delayTime = datas[index++] * 256 + datas[index++];
                chEdit.eqAll_bypas = datas[index++];
                // Bands 8-9 come first in the stream: type, two skipped bytes, a two-byte
                // frequency and one skipped byte each.
                for (int e = 8; e < 10; e++)
                {
                    FFT.EQParam eQ = chEdit.m_eqEdit[e];
                    int typeIndex = datas[index++];
                    // Type codes 4 and above are shifted down by three; smaller codes are kept.
                    if (typeIndex >= 4) typeIndex -= 3;
                    eQ.TypeIndex = typeIndex;

                    index += 2;
                    eQ.FreqIndex = datas[index++] * 100 + datas[index++];
                    // Frequency indexes are capped at 300, so bytes 3 and 50 give 350, stored as
                    // 300.
                    if (eQ.FreqIndex > 300) eQ.FreqIndex = 300;
                    index++;
                }
                for (int m = 0; m < 8; m++)
                {
                    FFT.EQParam eq = chEdit.m_eqEdit[m];
                    int typeIndex = datas[index++];
                    // Bands 0-7 store type codes above zero minus one, matching convertEQData.
                    if (typeIndex > 0) typeIndex--;
                    eq.TypeIndex = typeIndex;
                    eq.GainIndex = datas[index++];
                    eq.QIndex = datas[index++];
                    eq.FreqIndex = datas[index++] * 100 + datas[index++];
                    if (eq.FreqIndex > 300) eq.FreqIndex = 300;
                    // On channels 0-11, bands 5-7 are stored as bypassed and their bypass byte is
                    // skipped, so the index still advances by six per band.
                    if (i < 12 && m > 4)
                    {
                        eq.ByPass = 1;
                        index++;
                    }
                    else eq.ByPass = datas[index++];
                }

                // Limiter block: threshold, two-byte attack, two-byte release, ratio, gain and
                // bypass, eight bytes.
                Lib.Controls.LimitEdit limit = chEdit.dynLimitData;
                limit.limit_threshold = datas[index++];
                limit.limit_attack = datas[index++] * 256 + datas[index++];
                limit.limit_release = datas[index++] * 256 + datas[index++];
                limit.limit_ratio = datas[index++];
                limit.limit_gain = datas[index++];
                limit.limit_bypas = datas[index++];

                chEdit.chMute = datas[index++];

                // Sensitivity and 48V bytes exist only for channels 0-11.
                if (i < 12)
                {
                    chEdit.sensitivityindex = datas[index++];
                    chEdit.DC48VFlag = datas[index++];
                }


                // A 20-byte name slot of which 16 bytes are kept; non-ASCII bytes become spaces
                // before the name reaches both name tables.
                byte[] names = new byte[16];
                for (int j = 0; j < 20; j++)
                {
                    // 只需要ascii码0-127, 不在范围内的字符替换为空格
                    if (j < 16)
                    {
                        names[j] = datas[index++];
                        names[j] = CommonUtil.IsNotInAscllRange(names[j]) ? (byte)ASCII.SpaceChar : names[j];
                    }
                    else
                    {
                        index += 1;
                    }
                }

                devManager.strChNames[i] = device.strChNames[i] = CommonUtil.ConverASCIIByte2String(names).Trim();
                ConsoleUtil.Log("i===="+ CommonUtil.ConverASCIIByte2String(names).Trim());

                
            }
        }

        public void convertSysRelayData(byte[] datas)
        {
            // Bytes 11 and 12 are the two relay states.
            device.relayCtrl_1 = datas[11];
            device.relayCtrl_2 = datas[12];
            ConsoleUtil.Log("SysRelay1==="+ datas[11] + "=====SysRelay2==="+ datas[12]);
        }

        public void convertEmergencyOutData(int appId , int devId , string ip , byte[] datas)
        {
            Device dev = devManager.GetMainDevFromID(appId,devId,ip);
            int index = 11;
            int gpiPos = datas[index++];
            // GPI 0 writes from expBuffer offset 102825 and any other GPI from 103017; the
            // 192-byte gap equals one 16x12 grid, so the two blocks sit back to back.
            int count = gpiPos == 0 ? 102825 : 103017;
            ConsoleUtil.Log("recall gpiPos========" + gpiPos);
            // Requires a known device, a valid GPI index and the full 192-byte grid after byte 12;
            // otherwise nothing changes.
            if (dev!=null && gpiPos < dev.Gpi.Length && datas.Length >= index + 16 * 12)
            {
                Gpi gpi = dev.Gpi[gpiPos];


                for (int j = 0; j < 16; j++)
                {
                    for (int k = 0; k < 12; k++)
                    {
                        int value = datas[index++];
                        // Each cell goes both into the GPI's grid and into the export buffer,
                        // keeping a later export in step with the live data.
                        gpi.emgOutSel[gpiPos][j,k] = value;
                        copyToBuffer(dev, gpiPos, ref count, value);
                    }
                }
            }
        }

        public void copyToBuffer(Device device, int gpiPos, ref int count, int value)
        {
            // Writes one byte and advances the caller's offset through the ref parameter.
            device.expBuffer[count++] = (byte)value;
        }


        public void convertGPIData(byte[] datas)
        {
            // Same 12-byte-per-GPI layout as FreshRecallGPI, read from byte 11 into the current
            // target.
            int j = 11;
            for (int i = 0; i < 2; i++)
            {
                Gpi gpi = device.Gpi[i];
                gpi.ctrl = datas[j++];
                gpi.inLevel = datas[j++];
                gpi.inGain = datas[j++];

                for (int k = 0; k < 8; k++)
                {
                    gpi.outGains[k] = datas[j++];
                }
                gpi.priority = datas[j++];
                ConsoleUtil.Log("priority========="+ gpi.priority);
            }
        }

        /// <summary>
        /// 进行数据比对
        /// </summary>
        /// <param name="receive"></param>
        /// <param name="temp"></param>
        /// <returns></returns>
        public bool isShouldFreshData(byte[] receive, byte[] temp)
        {
            // Returns false only when every byte of temp equals receive at the same index; extra
            // bytes in receive are ignored, so {1,2} against {1,2,9} gives false.
            for (int i = 0; i < temp.Length; i++)
            {
                if (temp[i] == receive[i])
                {
                    if (i == temp.Length - 1)
                    {
                        return false;
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    return true;
                }
            }
            // Reached only for an empty temp, which always counts as changed; receive must be at
            // least as long as temp.
            return true;
        }


        public void convertAutoMixerOtherData(byte[] datas)
        {
            // Power is byte 11 and time is the single byte 15; bytes 12-14 are not read.
            device.autoMix.autoMixPower = datas[11];
            device.autoMix.autoMixTime = datas[15];
        }

        public void convertAutoMixerData(byte[] datas)
        {
            int j = 11;
            int on = 0, flash = 0;
            int temp = 0;
            for (int i = 0; i < 6; i++)
            {
                int value = datas[j++];
                // Each of six bytes yields an on/flash pair for 12 entries: 0 gives (0,0), 1 gives
                // (1,0), 16 gives (0,1), and any other value, e.g. 17, gives (1,1).
                if(value == 0)
                {
                    on = 0;
                    flash = 0;
                }
                else if(value == 1)
                {
                    on = 1;
                    flash = 0;
                }
                else if (value == 16)
                {
                    on = 0;
                    flash = 1;
                }
                else
                {
                    on = 1;
                    flash = 1;
                }
                device.autoMix.autoMix[temp++] = on;
                device.autoMix.autoMix[temp++] = flash;
            }
        }
     
        public void convertGateData(byte[] datas)
        {
            // Byte 11 is a one-based channel index; out-of-range values drop the packet.
            int pos = datas[11] - 1;
            if (pos < 0 || pos >= this.device.m_ChanelEdit.Length) return;
            Lib.Controls.LimitEdit gateData = this.device.m_ChanelEdit[pos].gateExpData;
            gateData.limit_bypas = datas[12];
            gateData.limit_threshold = datas[13];
            gateData.limit_ratio = datas[14];
            // Two-byte times, high byte first; the % 256 leaves a byte unchanged, so 1 and 20 give
            // 276.
            gateData.limit_attack = datas[15] * 256 + datas[16] % 256;
            gateData.limit_release = datas[17] * 256 + datas[18] % 256;
        }

        public void convertCompData(byte[] datas)
        {
            int pos = 0;
            int start = datas[9] * 256 + datas[10];
            // Value 71 in bytes 9-10 selects channels 0-11, anything else adds 11 to the channel
            // byte.
            if (start == 71) pos = datas[11] - 1;
            else pos = datas[11] + 11;
            if (pos < 0 || pos >= this.device.m_ChanelEdit.Length) return;
            // Threshold, two-byte attack and release, ratio, gain and bypass from bytes 12-19.
            Lib.Controls.LimitEdit dynLimitData = this.device.m_ChanelEdit[pos].dynLimitData;
            dynLimitData.limit_threshold = datas[12];
            dynLimitData.limit_attack = datas[13] * 256 + datas[14] % 256;
            dynLimitData.limit_release = datas[15] * 256 + datas[16] % 256;
            dynLimitData.limit_ratio = datas[17];
            dynLimitData.limit_gain = datas[18];
            dynLimitData.limit_bypas = datas[19];
        }

        public void convertDelayData(byte[] datas)
        {
            int pos = 0;
            int start = datas[9] * 256 + datas[10];
            // Value 73 selects channels 0-11, anything else channels 12-23.
            if (start == 73) pos = datas[11] - 1;
            else pos = datas[11] + 11;
            if (pos < 0 || pos >= this.device.m_ChanelEdit.Length) return;
            // This local is a CHEdit and hides the ChannelManager field of the same name only
            // inside this method.
            CHEdit chManager = this.device.m_ChanelEdit[pos];
            chManager.delayPower = datas[12];
            chManager.delayTime = datas[13] * 256 + datas[14];
        }

        public void convert48VData(byte[] datas)
        {
            int j = 11;
            // Twelve flags from byte 11 for channels 0-11.
            for (int i = 0; i < 12; i++)
            {
                this.device.m_ChanelEdit[i].DC48VFlag = datas[j++];
            }
        }

        public void convertRefreshDevData(DispatcherObject obj, string ip, byte[] datas)
        {
            // Every step runs inside the action passed to CommonUtil.Echo with obj, including the
            // map updates.
            CommonUtil.Echo(obj, new Action(() =>
            {
                Device info;

                int dID = 0;
                int appID = datas[12];
                // A reply from the main app id updates the current main device object in place, so
                // existing references see the new values; other app ids get a new Device.
                if (appID == Util.DeviceManager.A8_ID)
                    info = devManager.GetMainDev(devManager.curDevPos);
                else info = new Device();


                string hDevID = datas[13] == 0 ? "00" : Convert.ToString(datas[13], 16).ToUpper();
                string dDevID = datas[14] == 0 ? "00" : Convert.ToString(datas[14], 16).ToUpper();
                // Ids follow the usual rule: the sum of high byte 13 and low byte 14 for DeviceId,
                // hex text padded to four characters for StrDevId, and the low byte's hex text as
                // RdDevId, which the detail methods match.
                dID = datas[13] + datas[14];
                string rddevID = datas[14] == 0 ? "00" : Convert.ToString(datas[14], 16).ToUpper();
                info.StrDevId = hDevID + dDevID;
                if (info.StrDevId.Length < 4)
                    info.StrDevId = info.StrDevId.Insert(0, "0");

                info.RdDevId = rddevID;
                info.HDevId = datas[13];
                info.LDevId = datas[14];
                // High byte's hex digits read as decimal, e.g. 0x12 gives 12.
                info.ConfigId = Convert.ToInt32(Convert.ToString(datas[13], 16));
                info.Ip = ip;
                info.AppId = appID;
                info.DeviceId = dID;
                info.Online = 1;
                info.Status = "Online";
                if (datas[14] == 0)
                    info.Detail = "Main Matrix System";
                byte[] name = new byte[16];
                for (int i = 15, j = 0; i < 31; i++, j++)
                {
                    name[j] = datas[i] == 0 ? (byte)ASCII.SpaceChar : datas[i];
                }
                info.ConnDeviceName = preDevTitle + CommonUtil.ConverASCIIByte2String(name).Trim();
                info.DeviceName = CommonUtil.ConverASCIIByte2String(name).Trim();
                info.TempDevName = info.DeviceName;
                ConsoleUtil.Log("devname========" + info.DeviceName);

                try
                {
                    // Version byte 31 in the same hex-as-decimal form; Insert(1, ".") turns 29
                    // into "v2.9". Parse errors are caught and logged, leaving Version, StrVersion
                    // and VerLock unset.
                    info.Version = Convert.ToInt32(Convert.ToString(datas[31], 16));

                    string tempVersion = info.Version + "";
                    info.StrVersion = "v" + tempVersion.Insert(1, ".");
                    GetVersionLock(ref info);
                    ConsoleUtil.Log("appid---" + appID + "----version----" + info.Version + "----" + info.StrVersion);
                }
                catch (Exception e)
                {
                    ConsoleUtil.Log("--deviceinfo version exception----" + e.StackTrace.ToString());
                }

                // App id 34 goes to extendDevMap, every other app id to devMap, keyed by IP.
                Dictionary<string, ObservableCollection<Device>> temp = appID == 34 ? devManager.extendDevMap : devManager.devMap;
                if (!temp.ContainsKey(ip))
                {
                    ObservableCollection<Device> infos = new ObservableCollection<Device>();
                    infos.Add(info);
                    temp.Add(ip, infos);
                }
                else
                {
                    ObservableCollection<Device> infos = temp[ip];
                    // A new IP gets a collection with the device added directly, while an existing
                    // IP goes through devManager.AddDev.
                    devManager.AddDev(ref infos, info);
                }
            }));
        }

        public void GetVersionLock(ref Device dev)
        {
            if (dev.AppId == Util.DeviceManager.A8_ID)
            {
                // VerLock is true below the minimum for the app id: main app with version 54 is
                // locked, 55 is not. App ids not listed leave VerLock unchanged.
                dev.VerLock = dev.Version < A8_VERSION ? true : false;
            }
            else if (dev.AppId == Util.DeviceManager.RVA_200_ID || dev.AppId == Util.DeviceManager.RVC1000_ID)
            {
                // Both RVA_200_ID and RVC1000_ID use RVA_VERSION.
                dev.VerLock = dev.Version < RVA_VERSION ? true : false;
            }
            else if (dev.AppId == Util.DeviceManager.RIO_200_ID)
            {
                dev.VerLock = dev.Version < RIO_VERSION ? true : false;
            }
            else if (dev.AppId == Util.DeviceManager.RPM200_ID)
            {
                dev.VerLock = dev.Version < RPM_VERSION ? true : false;
            }
            else if (dev.AppId == Util.DeviceManager.RVC100D_ID)
            {
                dev.VerLock = dev.Version < RVC100_VERSION ? true : false;
            }
        }

        /// <summary>
        /// 将返回的设备数据转换成设备Device
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="ip"></param>
        /// <param name="obj"></param>
        public void convertMatrixDev(DispatcherObject obj, string ip, byte[] datas)
        {
            // The try covers the Echo call itself; the parsing inside the action has its own try
            // only around the version.
            try
            {
                CommonUtil.Echo(obj, new Action(() =>
                {
                    int dID = 0;
                    int appID = datas[12];
                    string hDevID = datas[13] == 0 ? "00" : Convert.ToString(datas[13], 16).ToUpper();
                    string dDevID = datas[14] == 0 ? "00" : Convert.ToString(datas[14], 16).ToUpper();
                    dID = datas[13] + datas[14];
                    string rddevID = datas[14] == 0 ? "00" : Convert.ToString(datas[14], 16).ToUpper();
                    Device info = new Device();
                    info.StrDevId = hDevID + dDevID;
                    if (info.StrDevId.Length < 4)
                        info.StrDevId = info.StrDevId.Insert(0, "0");

                    info.RdDevId = rddevID;
                    info.HDevId = datas[13];
                    info.LDevId = datas[14];
                    info.ConfigId = Convert.ToInt32(Convert.ToString(datas[13], 16));
                    info.Ip = ip;
                    info.AppId = appID;
                    info.DeviceId = dID;
                    info.Online = 1;
                    info.Status = "Online";
                    if (datas[14] == 0)
                        info.Detail = "Main Matrix System";
                    byte[] name = new byte[16];
                    for (int i = 15, j = 0; i < 31; i++, j++)
                    {
                        name[j] = datas[i] == 0 ? (byte)ASCII.SpaceChar : datas[i];
                    }
                    info.ConnDeviceName = preDevTitle + CommonUtil.ConverASCIIByte2String(name).Trim();
                    info.DeviceName = CommonUtil.ConverASCIIByte2String(name).Trim();
                    string strMac = "";

                    try
                    {
                        info.Version = Convert.ToInt32(Convert.ToString(datas[31], 16));

                        string tempVersion = info.Version + "";
                        info.StrVersion = "v" + tempVersion.Insert(1, ".");
                        GetVersionLock(ref info);
                        ConsoleUtil.Log("appid---" + appID + "----version----" + info.Version + "----" + info.StrVersion);
                    }
                    catch (Exception e)
                    {
                        ConsoleUtil.Log("--deviceinfo version exception----" + e.StackTrace.ToString());
                    }


                    if (appID == LanleVio.Util.DeviceManager.A8_ID)
                    {
                        // For the main app id, bytes 33-38 are the MAC: raw into MacAddr, decimal
                        // text into StrMac, which convertConfigIDData and GetMapTcpDante match,
                        // and hex text into strMac for display.
                        for (int i = 33, j = 0; i < 39; i++, j++)
                        {
                            info.MacAddr[j] = datas[i];
                            ConsoleUtil.Log("MAC======" + datas[i]);
                            info.StrMac += datas[i];
                            if (i == 38)
                            {
                                // Display form joins bytes with "-" and no padding except for
                                // zero: 0, 16, 10 give "00-10-A".
                                if (datas[i] == 0)
                                    strMac += "00";
                                else strMac += String.Format("{0:X}", datas[i]);
                            }

                            else
                            {
                                if (datas[i] == 0)
                                    strMac += "00" + "-";
                                else strMac += String.Format("{0:X}", datas[i]) + "-";
                            }

                        }

                        info.StrMacIp = ip + " : " + strMac;
                        // LanMac comes from CommonUtil.GetRemoteMac for the IP and is shown in
                        // DefConfigMac next to DefConfigIp.
                        info.LanMac = CommonUtil.GetRemoteMac(ip);
                        info.DefConfigIp = "NATIVE IP : " + ip;
                        info.DefConfigMac = "MAC : " + info.LanMac;
                        ConsoleUtil.Log("LanMac====" + info.LanMac + "====StrMac========" + info.StrMac);
                        for (int i = 0; i < devManager.mapTcpDante.Count; i++)
                        {
                            info.DanteIp = devManager.GetMapTcpDante(info.StrMac);
                        }
                    }


                    // App id 34 goes to extendDevMap, others to devMap; both new and existing IP
                    // groups add the device through devManager.AddDev.
                    Dictionary<string, ObservableCollection<Device>> temp = appID == 34 ? devManager.extendDevMap : devManager.devMap;
                    if (!temp.ContainsKey(ip))
                    {
                        ObservableCollection<Device> infos = new ObservableCollection<Device>();
                        devManager.AddDev(ref infos, info);
                        temp.Add(ip, infos);
                    }
                    else
                    {
                        ObservableCollection<Device> infos = temp[ip];
                        devManager.AddDev(ref infos, info);
                    }

                    // Devices with the main app id are also added to listMainDev, the list that
                    // curDevPos indexes.
                    if (appID == LanleVio.Util.DeviceManager.A8_ID)
                    {
                        devManager.AddDev(ref devManager.listMainDev, info);
                    }
                }));
            }
            catch (Exception e)
            {
                ConsoleUtil.Log("--deviceinfo ex exception----" + e.StackTrace.ToString());
            }
        }

        public void FreshAllDevOnlineStatus(int flag)
        {
            // Sets Online to flag for every device of the current main device's IP group, position
            // 0 included; Status text is not touched.
            if (!(devManager.curDevPos < 0))
            {
                Device mainDev = devManager.listMainDev[devManager.curDevPos];
                string ip = mainDev.Ip;
                if (devManager.devMap.ContainsKey(ip))
                {
                    //maindev in devmap
                    ObservableCollection<Device> devs = devManager.devMap[ip];
                    for (int i = 0; i < devs.Count; i++)
                    {
                        Device dev = devs[i];

                        dev.Online = flag;
                    }
                }
            }


        }




        public void ConvertRefreshDeviceDetailInfo() {

            if(!(devManager.curDevPos < 0))
            {
                Device mainDev = devManager.listMainDev[devManager.curDevPos];
                string ip = mainDev.Ip;
                // With extension devices on this IP, sub devices are labelled by the extension's
                // RdDevId first, and only those still without a Detail fall back to the
                // main-system rules below.
                if (devManager.extendDevMap.ContainsKey(ip))
                {
                    ObservableCollection<Device> extendDevs = devManager.extendDevMap[ip];
                    ObservableCollection<Device> mixDevs = devManager.devMap[ip];
                    for (int i = 0; i < extendDevs.Count; i++)
                    {
                        Device eDev = extendDevs[i];
                        for (int j = 0; j < mixDevs.Count; j++)
                        {
                            Device mDev = mixDevs[j];
                            // Extension "F1" claims RdDevIds 90, A0, B0 and 50 as its ports 9/10;
                            // "F2" claims C0, D0, E0 and 60 as ports 11/12.
                            if (eDev.RdDevId.Equals("F1"))
                            {

                                // IsDetail marks a device as labelled, so a later extension device
                                // in the same pass cannot overwrite it.
                                if (!mDev.IsDetail)
                                {
                                    //主设备判断连接 0  9/10
                                    if (mDev.RdDevId.Equals("90") || mDev.RdDevId.Equals("A0") || mDev.RdDevId.Equals("B0") || mDev.RdDevId.Equals("50"))
                                    {
                                        mDev.Detail = "Connect to RD-9/10 port in Extension Module";
                                        mDev.IsDetail = true;
                                        continue;
                                    }

                                    // Otherwise the id is tested against the sub-port pattern with
                                    // extension wording, e.g. "A3" gives the "in Extension Module"
                                    // link text.
                                    string detail = checkConnectOther(mDev,true);
                                    if (!string.IsNullOrEmpty(detail))
                                    {
                                        mDev.Detail = detail;
                                        mDev.IsDetail = true;
                                        continue;
                                    }
                                }
                            }
                            else if (eDev.RdDevId.Equals("F2"))
                            {
                                if (!mDev.IsDetail)
                                {
                                    //主设备判断连接 0  11/12
                                    if (mDev.RdDevId.Equals("C0") || mDev.RdDevId.Equals("D0") || mDev.RdDevId.Equals("E0") || mDev.RdDevId.Equals("60"))
                                    {
                                        mDev.Detail = "Connect to RD-11/12 port in Extension Module";
                                        mDev.IsDetail = true;
                                        continue;
                                    }
                                    string detail = checkConnectOther(mDev, true);
                                    if (!string.IsNullOrEmpty(detail))
                                    {
                                        mDev.Detail = detail;
                                        mDev.IsDetail = true;
                                        continue;
                                    }
                                }
                            }
                        }

                    }
                    // Sub devices still without a Detail get main-system wording: 50 and 60 get
                    // their port texts, and the rest go through checkConnectOther with isExtend
                    // false.
                    for (int j = 0; j < mixDevs.Count; j++)
                    {
                        Device mDev = mixDevs[j];
                        if (string.IsNullOrEmpty(mDev.Detail))
                        {
                            if (mDev.RdDevId.Equals("50"))
                            {
                                mDev.Detail = "Connect to RD-9/10 port in Main System";
                            }
                            else if(mDev.RdDevId.Equals("60"))
                            {
                                mDev.Detail = "Connect to RD-11/12 port in Main System";
                            }
                            else
                            {
                                mDev.Detail = checkConnectOther(mDev, false);
                            }
                        }
                    }
                }
                else
                {
                    // Without extension devices, every sub device is relabelled on each call, with
                    // no IsDetail check.
                    ObservableCollection<Device> mixDevs = null;
                    if (devManager.devMap.ContainsKey(ip))
                    {
                        mixDevs = devManager.devMap[ip];
                    }

                    if (mixDevs != null)
                    {
                        for (int j = 0; j < mixDevs.Count; j++)
                        {
                            Device mDev = mixDevs[j];
                            if (mDev.RdDevId.Equals("50"))
                            {
                                mDev.Detail = "Connect to RD-9/10 port in Main System";
                            }
                            else if(mDev.RdDevId.Equals("60"))
                            {
                                mDev.Detail = "Connect to RD-11/12 port in Main System";
                            }
                            else
                            {
                                mDev.Detail = checkConnectOther(mDev, false);
                            }
                        }
                    }
                   
                }
            }
        }
        public string checkConnectOther(Device dev,bool isExtend)
        {
            string connerID = dev.RdDevId;
            // Matches two-character ids from A, B, C, D, E, 5, 6 or 9 followed by a digit 1-9; ids
            // ending in 0, such as "A0", never match here.
            for (int j = 1; j < 10; j++)
            {
                string tempID1 = "A" + j;
                string tempID2 = "B" + j;
                string tempID3 = "C" + j;
                string tempID4 = "D" + j;
                string tempID5 = "E" + j;
                string tempID6 = "5" + j;
                string tempID7 = "6" + j;
                string tempID8 = "9" + j;

                if (connerID.Equals(tempID1) || connerID.Equals(tempID2) || connerID.Equals(tempID3) ||
                    connerID.Equals(tempID4) || connerID.Equals(tempID5) || connerID.Equals(tempID6) || connerID.Equals(tempID7) || connerID.Equals(tempID8))
                {
                    return "Link Sub device port " + (isExtend ? "in Extension Module" : "in Main System");
                }
            }
            // An unmatched id gives "Main Matrix System" for the main app id and an empty string
            // for any other device; RdDevId must not be null.
            if (dev.AppId == Util.DeviceManager.A8_ID)
                return "Main Matrix System";
            return "";
        }
        /// <summary>
        /// 转换 get detail
        /// </summary>
        public void ConvertDeviceDetailInfo()
        {
            // Same labelling rules as ConvertRefreshDeviceDetailInfo, applied to every main
            // device's IP group instead of only the current one; the extension branch needs devMap
            // to hold the same IP.
            if (devManager.listMainDev.Count > 0)
            {
                for (int i = 0; i < devManager.listMainDev.Count; i++)
                {
                    Device mdev = devManager.listMainDev[i];
                    string ip = mdev.Ip;
                    // IP groups present in extendDevMap get extension-first labelling with the
                    // IsDetail guard, and the remaining devices fall back to main-system wording.
                    if (devManager.extendDevMap.ContainsKey(ip))
                    {
                        //maindev in extendDevMap
                        ObservableCollection<Device> extendDevs = devManager.extendDevMap[ip];
                        ObservableCollection<Device> mixDevs = devManager.devMap[ip];
                        ConsoleUtil.Log("extendList.Count="+ "====" + extendDevs.Count);
                        for (int j = 0; j < extendDevs.Count; j++)
                        {
                            Device eDev = extendDevs[j];
                            ConsoleUtil.Log("extendDev.rdDeviID====="+eDev.RdDevId);
                            for (int k = 0; k < mixDevs.Count; k++)
                            {


                                Device mDev = mixDevs[k];
                                if (eDev.RdDevId.Equals("F1"))
                                {

                                    if (!mDev.IsDetail)
                                    {
                                        //主设备判断连接 0  9/10
                                        if (mDev.RdDevId.Equals("90") || mDev.RdDevId.Equals("A0") || mDev.RdDevId.Equals("B0")|| mDev.RdDevId.Equals("50"))
                                        {
                                            mDev.Detail = "Connect to RD-9/10 port in Extension Module";
                                            mDev.IsDetail = true;
                                            continue;
                                        }

                                        //主设备判断连接 A-E  1-9
                                        string detail = checkConnectOther(mDev,true);
                                        if (!string.IsNullOrEmpty(detail))
                                        {
                                            mDev.Detail = detail;
                                            mDev.IsDetail = true;
                                            continue;
                                        }
                                    }
                                }
                                else if (eDev.RdDevId.Equals("F2"))
                                {
                                    if (!mDev.IsDetail)
                                    {
                                        //主设备判断连接 0  11/12
                                        if (mDev.RdDevId.Equals("C0") || mDev.RdDevId.Equals("D0") || mDev.RdDevId.Equals("E0")|| mDev.RdDevId.Equals("60"))
                                        {
                                            mDev.Detail = "Connect to RD-11/12 port in Extension Module";
                                            mDev.IsDetail = true;
                                            continue;
                                        }

                                        //主设备判断连接 A-E  1-9
                                        string detail = checkConnectOther(mDev,true);
                                        if (!string.IsNullOrEmpty(detail))
                                        {
                                            mDev.Detail = detail;
                                            mDev.IsDetail = true;
                                            continue;
                                        }
                                    }
                                }
                                ConsoleUtil.Log("subdevid======" + mDev.StrDevId + "===rddevid===" + mDev.RdDevId + "---subdevdetial==="+ mDev.Detail);

                            }

                        }
                        // Only devices no extension claimed, i.e. those with an empty Detail, get
                        // the main-system labels.
                        for (int j = 0; j < mixDevs.Count; j++)
                        {
                            Device mDev = mixDevs[j];
                            if (string.IsNullOrEmpty(mDev.Detail))
                            {
                                ConsoleUtil.Log("enter only one tuozhang subdev====" + mDev.StrDevId + "====rdid==" + mDev.RdDevId);
                                if (mDev.RdDevId.Equals("50"))
                                {
                                    mDev.Detail = "Connect to RD-9/10 port in Main System";
                                }
                                else if(mDev.RdDevId.Equals("60"))
                                {
                                    mDev.Detail = "Connect to RD-11/12 port in Main System";
                                }
                                else
                                {
                                    mDev.Detail = checkConnectOther(mDev, false);
                                }
                            }
                        }
                    }
                    else
                    {
                        // IP groups with no extension devices are relabelled in full on every
                        // call.
                        ConsoleUtil.Log("enter no extend device...");
                        ObservableCollection<Device> mixDevs = null;
                        if (devManager.devMap.ContainsKey(ip))
                        {
                            mixDevs = devManager.devMap[ip];
                        }

                        if (mixDevs != null)
                        {
                            for (int j = 0; j < mixDevs.Count; j++)
                            {
                                Device mDev = mixDevs[j];

                                if (mDev.RdDevId.Equals("50"))
                                {
                                    mDev.Detail = "Connect to RD-9/10 port in Main System";
                                }
                                else if(mDev.RdDevId.Equals("60"))
                                {
                                    mDev.Detail = "Connect to RD-11/12 port in Main System";
                                }
                                else
                                {
                                    mDev.Detail = checkConnectOther(mDev, false);
                                }
                            }
                        }
                    }




                }
            }
        }
        public BitmapImage GetDeviceImg(int appId)
        {

            // Each known app id maps to its own image stream.
            if (appId == DeviceManager.A8_ID)
                return CommonUtil.getImageFromStream(DeviceManager.A8_IMG);
            else if (appId == DeviceManager.RVA_200_ID)
                return CommonUtil.getImageFromStream(DeviceManager.RVA_200_IMG);
            else if (appId == DeviceManager.RPM200_ID)
                return CommonUtil.getImageFromStream(DeviceManager.RPM_200_IMG);
            else if (appId == DeviceManager.RVC1000_ID)
                return CommonUtil.getImageFromStream(DeviceManager.RVC1000_IMG);
            else if (appId == DeviceManager.RIO_200_ID)
                return CommonUtil.getImageFromStream(DeviceManager.RIO200_IMG);
            else if (appId == DeviceManager.RVC100D_ID)
                return CommonUtil.getImageFromStream(DeviceManager.RVC100D_IMG);

            // Any other app id falls back to the main device image.
            return CommonUtil.getImageFromStream(DeviceManager.A8_IMG);
        }


        public void convertSensitiveData(byte[] datas)
        {
            // Twelve sensitivity indexes from byte 11 for channels 0-11.
            int k = 11;
            for (int i = 0; i < 12; i++)
            {
                this.device.m_ChanelEdit[i].sensitivityindex = datas[k++];
            }
        }

        public void convertDuckerData(byte[] datas)
        {
            Ducker ducker = this.device.ducker;
            int pos = datas[11];
            // Channel index must be 0-7, or the packet is dropped.
            if (pos >= 8) return;
            this.device.duckPos = pos;
            ducker.thresValues[pos] = datas[12];
            ducker.depthValues[pos] = datas[13];
            // Activation time here is the single byte 15, and byte 14 is not read; full scene
            // recalls build it from two bytes instead.
            ducker.actValues[pos] = datas[15];
            ducker.bypassValues[pos] = datas[16];
        }

        public void convertDuckerPriorityData(byte[] datas)
        {
            string temp = "";
            Ducker ducker = this.device.ducker;

            int signalPos = datas[11];
            // Channel index must be 0-7; ten bytes from 12 then yield 20 levels.
            if (signalPos >= 8) return;
            int j = 12;
            this.device.duckPos = signalPos;
            for (int i = 0; i < 20; i++)
            {
                if (i % 2 == 0)
                {
                    // Each byte becomes two lower-case hex digits, so 0x3F gives "3f".
                    temp = datas[j++].ToString("x2");
                }
                else
                {
                    if (temp.Length == 2)
                    {
                        // The digits fill the pair just finished, high digit first: "3f" gives
                        // levels 3 and 15, the same split FreshRecallSceneDucker makes with
                        // shifts.
                        ducker.arrLevel[signalPos][i - 1] = GetSplitHexNum(temp.Substring(0, 1));
                        ducker.arrLevel[signalPos][i] = GetSplitHexNum(temp.Substring(1, 1));
                    }
                    else
                    {
                        ducker.arrLevel[signalPos][i] = GetSplitHexNum(temp);
                    }

                    temp = "";
                }
            }
        }

        public int GetSplitHexNum(string num)
        {
            // Converts one hex digit: A-F in either case give 10-15, and digits 0-9 go through
            // Convert.ToInt16; any other text throws FormatException.
            if (num.Equals("F", StringComparison.InvariantCultureIgnoreCase))
                return 15;
            else if (num.Equals("E", StringComparison.InvariantCultureIgnoreCase))
                return 14;
            else if (num.Equals("D", StringComparison.InvariantCultureIgnoreCase))
                return 13;
            else if (num.Equals("C", StringComparison.InvariantCultureIgnoreCase))
                return 12;
            else if (num.Equals("B", StringComparison.InvariantCultureIgnoreCase))
                return 11;
            else if (num.Equals("A", StringComparison.InvariantCultureIgnoreCase))
                return 10;
            else
                return Convert.ToInt16(num);
        }
        public void convertMuteData(byte[] datas)
        {
            int j = 11;
            for (int i = 0; i < 12; i++)
            {
                int value = datas[j++];
                // Each byte packs two mute flags, the high nibble for channel i and the low nibble
                // for channel i+12: 0x10 mutes only channel i, 0x01 only i+12, 0 neither, and any
                // other value both.
                if (value == 0)
                {
                    device.m_ChanelEdit[i].chMute = 0;
                    device.m_ChanelEdit[i + 12].chMute = 0;

                }
                else if (value == 1)
                {
                    device.m_ChanelEdit[i].chMute = 0;
                    device.m_ChanelEdit[i + 12].chMute = 1;

                }
                else if (value == 16)
                {
                    device.m_ChanelEdit[i].chMute = 1;
                    device.m_ChanelEdit[i + 12].chMute = 0;
                }
                else
                {
                    device.m_ChanelEdit[i].chMute = 1;
                    device.m_ChanelEdit[i + 12].chMute = 1;
                }

            }
        }




        public void convertInvertData(byte[] datas)
        {
            int pos = 0;
            int start = datas[9] * 256 + datas[10];
            int j = 11;
            for (int i = 0; i < 12; i++)
            {
                // Value 122 in bytes 9-10 maps the 12 bytes onto channels 0-11, anything else onto
                // 12-23.
                if (start == 122) pos = i;
                else pos = i + 12;
                this.device.m_ChanelEdit[pos].invert = datas[j++];
            }
        }

        public int convertEQPos(int eqPos)
        {
            // Band code 1 gives 8 and 2 gives 9; any other code n gives n-3, so 3-10 give 0-7,
            // while 0 gives -3 and 13 gives 10, which convertEQData then rejects.
            if (eqPos == 1)
                return 8;
            else if (eqPos == 2)
                return 9;
            else
                return eqPos - 3;
        }

        //系统恢复默认
        public void ResetDemoDefault(Device device)
        {
            // Name and password come from the manager's defaults, not from constants in this
            // class.
            device.DeviceName = devManager.devName;
            device.password = devManager.superPwd;
            for (int i = 0; i < device.m_ChanelEdit.Length; i++)
            {
                device.setUser_EQFlat(i);
                Lib.Controls.LimitEdit gateData = device.m_ChanelEdit[i].gateExpData;
                Lib.Controls.LimitEdit dynData = device.m_ChanelEdit[i].dynLimitData;
                // The specific attack, release and ratio values are assigned after clearData, so
                // they are what remains after the reset.
                gateData.clearData();
                gateData.limit_attack = 8;
                gateData.limit_release = 11;
                gateData.limit_ratio = 9;

                dynData.clearData();
                dynData.limit_attack = 8;
                dynData.limit_release = 11;

                // Each channel ends with 48V on, gain index 160, no delay, mute or invert, and its
                // default name.
                device.m_ChanelEdit[i].DC48VFlag = 1;
                device.m_ChanelEdit[i].invert = 0;
                device.m_ChanelEdit[i].sensitivityindex = 0;
                device.m_ChanelEdit[i].delayPower = 0;
                device.m_ChanelEdit[i].delayTime = 0;
                device.m_ChanelEdit[i].chMute = 0;
                device.m_ChanelEdit[i].chGain = 160;
                device.ResetChNames(i);
            }

            // Matrix, ducker, FBC, auto-mix and each GPI are reset through their own Reset
            // methods, and then both relays are cleared.
            device.matrix.Reset();

            device.ducker.Reset();

            device.fbc.Reset();

            device.autoMix.Reset();

            for (int i = 0; i < device.Gpi.Length; i++)
            {
                device.Gpi[i].Reset();
            }

            device.relayCtrl_1 = 0;
            device.relayCtrl_2 = 0;
        }

        public void SaveAllDemoDevice(ref List<Device> devList)
        {
            // Appends every device from every devMap group to devList in dictionary order, keeping
            // entries already in the list.
            foreach (KeyValuePair<string, ObservableCollection<Device>> item in devManager.devMap)
            {
                //子集合
                ObservableCollection<Device> devs = item.Value;
                for (int i = 0; i < devs.Count; i++)
                {
                    devList.Add(devs[i]);
                    ConsoleUtil.Log("保存的APPID=="+devs[i].AppId+"---deviceID==" + devs[i].DeviceId);
                }

            }

        }

        public void LoadAllDemoDevice(List<Device> devList)
        {
            for (int i = 0; i < devList.Count(); i++)
            {
                Device tdev = devList[i];
                if (tdev.AppId == Util.DeviceManager.A8_ID)
                {
                    // First pass: each main-app device whose IP is not yet in devMap becomes a
                    // main device with a new, empty group.
                    if(!devManager.devMap.ContainsKey(tdev.Ip))
                    {
                        devManager.listMainDev.Add(tdev);
                        devManager.ipLists.Add(tdev.Ip);

                        ObservableCollection<Device> list = new ObservableCollection<Device>();
                        devManager.devMap.Add(tdev.Ip, list);
                    }
                }
            }
            for (int i = 0; i < devList.Count; i++)
            {
                Device temp = devList[i];
                // Second pass: every device, main ones included, is added to its IP's group; each
                // IP must belong to a main device in the list or already be a key, or the indexer
                // throws.
                ObservableCollection<Device> list = devManager.devMap[temp.Ip];
                list.Add(temp);
            }

            // Logs each group's devices after loading; nothing here changes state.
            foreach (KeyValuePair<string, ObservableCollection<Device>> item in devManager.devMap)
            {

                System.Console.WriteLine(item.Key + item.Value);
                //子集合
                ObservableCollection<Device> devs = item.Value;
                for (int i = 0; i < devs.Count; i++)
                {
                    ConsoleUtil.Log("device appid===" + devs[i].AppId + "----" + devs[i].DeviceId);
                }
            }

        }



    }
}
