/*
 * Parses raw byte packets received from networked audio devices and routes their contents to data
 * converters and to UI windows through named window messages. ConvertBytes is the main entry
 * point. It reads a header with system ID, command, application ID and device ID, and collects
 * multi-packet payloads into per-device byte buffers held in dicBuffer. When the last segment
 * arrives it hands the full buffer to ReceiveConverter and notifies pages, while single-packet
 * replies are dispatched by command, split between matrix-series devices and other sub-devices.
 * Discovery replies (command 3) build or update Device records through convertRefreshDevData,
 * ConvertTcpBytes maps A8 MAC strings to IPs for TCP replies, and pending-operation flags kept in
 * DanteConn are checked and cleared here so each follow-up step runs only while its flag is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CommunicationLib.Network;
using CommLibrary.Bean;
using System.Windows.Threading;
using LanleVio.Util;
using LanleVio.bean;
using LanleVio.Data;
using System.Windows.Media.Imaging;

namespace LanleVio.bean
{
    /**
     * 对接收到的字节数组进行解析类
     */
    public class DanteReceiveConverter
    {
        /// <summary>
        /// Sizes of the reassembly buffers allocated in ConvertBytes. Each must hold every segment
        /// a device sends, because CopyPacketSegment drops any segment whose offset plus length
        /// passes the end of its buffer.
        /// </summary>
        public const int DANTE_ROUT_LENGTH = 689;
        public const int RM_BASIC_LENGTH = 1329;
        public const int RM_ZONE_LENGTH = 1041;
        public const int RC_LENGTH = 462;
        public const int A8_SCENE_LENGTH = 3808;
        public const int NAME_PRESET_LENGTH = 516;
        public const int EXP_LENGHT = 4113;
        public const int RCT_LENGTH = 571;

        /// <summary>
        /// Offset added to A8 scene buffer keys: that key is devId + FIX_SCENE +
        /// A8F_CUS_SAVED_SCENE_REC, so for a given devId it differs from the key devId plus the
        /// command code alone would give. RCT_SCENE and DEV_PREST_NAME are fixed dictionary keys
        /// for buffers shared by all devices, created in initDictionary.
        /// </summary>
        public const int FIX_SCENE = 300;
        public const int FIX_RCT_SCENE = 400;
        public const int A8_SCENE = 0;
        public const int RCT_SCENE = 1;
        public const int DEV_PREST_NAME = 2;

        /// <summary>
        /// Minimum firmware numbers per device family, used by GetVersionLock; a device whose
        /// parsed Version is below its family's value gets VerLock set. Version is the reported
        /// byte's hex digits read as decimal, so 55 matches a byte of 0x55, shown as v5.5.
        /// </summary>
        public const int A8_VERSION = 55;
        public const int RVA_VERSION = 29;
        public const int RVC100_VERSION = 57;
        public const int RPM_VERSION = 51;
        public const int RIO_VERSION = 20;

        /// <summary>
        /// Prefix put before the trimmed device name to form ConnDeviceName in
        /// convertRefreshDevData.
        /// </summary>
        public const string preDevTitle = "Name : ";
        public int[] DATA_TAB = new int[157];
        /// <summary>
        /// Single shared instance, created lazily by getInstance; ConvertTcpBytes and ConvertBytes
        /// call their helpers through this field.
        /// </summary>
        public static DanteReceiveConverter converter;

        public byte[] bufferRecall = new byte[3806];
        /// <summary>
        /// Reassembly buffers for segmented replies. They are keyed either by devId plus a command
        /// code, created on the first segment seen, or by the fixed keys RCT_SCENE and
        /// DEV_PREST_NAME. Buffers are kept and reused, so a new reply overwrites the old bytes
        /// segment by segment rather than starting from a fresh array.
        /// </summary>
        public Dictionary<int, byte[]> dicBuffer;
        /// <summary>
        /// Shared singletons fetched once in the constructor: ReceiveConverter parses payloads,
        /// DeviceManager holds device lists and mode flags, DanteConn holds pending-operation flags
        /// and the send position, and TaskExecute runs delayed actions.
        /// </summary>
        ChannelManager chManager;
        DeviceManager devManager;
        ReceiveConverter dataConvert;
        DanteConn danteConn;
        TaskExecute execute;

        /// <summary>
        /// Private constructor, so instances come only from getInstance. It pre-creates the
        /// fixed-key buffers, which the RVC100D and preset-name branches index directly without
        /// checking for the key.
        /// </summary>
        DanteReceiveConverter()
        {
            dicBuffer = new Dictionary<int, byte[]>();
            dataConvert = ReceiveConverter.getInstance();
            chManager = ChannelManager.getInstance();
            devManager = DeviceManager.getInstance();
            danteConn = DanteConn.getInstance();
            execute = TaskExecute.getInstance();
            initDictionary();
        }
        /// <summary>
        /// Creates the two fixed-key buffers. Calling it again replaces them with zeroed arrays,
        /// discarding any partly assembled data.
        /// </summary>
        public void initDictionary(){
            dicBuffer[RCT_SCENE] = new byte[RCT_LENGTH];
            dicBuffer[DEV_PREST_NAME] = new byte[NAME_PRESET_LENGTH];
        }
        /**
         * 获取类实例
         */
        public static DanteReceiveConverter getInstance()
        {
            // Lazy creation without locking: the first call builds the instance and every later
            // call returns the same object.
            if (converter == null)
            {
                converter = new DanteReceiveConverter();
            }

            return converter;
        }

        //转换接收到的数据
        public void ConvertTcpBytes(DispatcherObject obj,string ip, byte[] datas)
        {
            // Handles replies arriving over TCP. Only the big-endian value at bytes 9–10 decides
            // anything: when it equals 3 (bytes 0x00,0x03) the packet goes to
            // convertRefreshTcpDevData, and any other value is ignored.
            int appId = 0;
            int devId = 0;
            //消息系统ID
            int sysId = datas[3] * 256 + datas[4];
            //字节长度
            int datalen = datas[9] * 256 + datas[10];
            //指令
            if (datalen == 3)
            {
                appId = datas[11] * 256 + datas[12];
                devId = datas[13] + datas[14];
                converter.convertRefreshTcpDevData(ip, datas);
            }
        }
        /// <summary>
        /// Takes the application ID from byte 12 alone. For A8 devices it records a
        /// MAC-string-to-sender-IP mapping in DeviceManager. The MAC string is bytes 33–38 written
        /// as decimal numbers with no separator, the same form convertRefreshDevData stores in
        /// StrMac. For example, bytes 0,29,193,1,2,3 give "029193123".
        /// </summary>
        public void convertRefreshTcpDevData(string ip, byte[] datas)
        {
            int appId = datas[12];
            if (appId == DeviceManager.A8_ID)
            {
                string mac = "";
                for (int index = 33, j = 0; index < 39; index++, j++)
                {
                    mac += datas[index];
                }
                devManager.AddMapTcpDante(mac, ip);
                ConsoleUtil.Log("enter convertRefreshTcpDevData======mac=" + mac + "===ip==" + ip);
            }
        }
        //转换接收到的数据
        public void ConvertBytes(DispatcherObject obj,string ip, byte[] datas)
        {
            // Tells MainWindow a UDP packet arrived before any parsing, so it is sent even for
            // packets dropped just below.
            CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.UDP_RECV_END, 0);
            int appId = 0;
            int devId = 0;
            //消息系统ID
            int sysId = 0;
            //字节长度
            int datalen = 0;
            int addrByte = 0;
            int segmentLen = 0;
            int dataStart = 0;
            int cmd = 0;
            // Header fields are big-endian 16-bit values: bytes 3–4 give the system ID and bytes
            // 9–10 the command, e.g. 0x02,0x0A gives 522.
            sysId = datas[3] * 256 + datas[4];
            cmd = datas[9] * 256 + datas[10];

            // Packets with system ID below 500 carry no segment header, so appId, devId, dataStart
            // and addrByte stay 0 here. With addrByte 0, every later dataStart == addrByte - 1
            // test compares 0 with -1, so none of those completion blocks runs for these packets.
            if (sysId < 500)
            {
                if (cmd == 163 || cmd == 161) return;
            }
            else
            {
                // System IDs of 500 and above carry a segment header. Bytes 11–12 hold the total
                // length, 13–14 this segment's payload length, byte 15 the segment count (the last
                // index is addrByte - 1, as the completion tests show) and byte 16 this segment's
                // index from 0. The payload starts at byte 25, where CopyPacketSegment reads it.
                appId = datas[5] * 256 + datas[6];
                devId = datas[7] + datas[8];
                datalen = datas[11] * 256 + datas[12];
                segmentLen = datas[13] * 256 + datas[14];
                addrByte = datas[15];
                dataStart = datas[16];
                byte[] tempBuffer = null;
                //recall     
                
                if (appId == DeviceManager.A8_ID && cmd == BaseConn.A8F_CUS_SAVED_SCENE_REC)
                {
                    if (dicBuffer.ContainsKey(devId + FIX_SCENE + BaseConn.A8F_CUS_SAVED_SCENE_REC))
                    {
                        tempBuffer = dicBuffer[devId + FIX_SCENE + BaseConn.A8F_CUS_SAVED_SCENE_REC];
                    }else{
                        // First segment for this device's scene: allocate a zeroed buffer of
                        // A8_SCENE_LENGTH. Later segments and the completion handler find it under
                        // the same FIX_SCENE key.
                        dicBuffer[devId+FIX_SCENE + BaseConn.A8F_CUS_SAVED_SCENE_REC] = new byte[A8_SCENE_LENGTH];
                        tempBuffer = dicBuffer[devId + FIX_SCENE + BaseConn.A8F_CUS_SAVED_SCENE_REC];
                    }
                    // For example, segment index 2 with 470 bytes lands at offset 940 in the scene
                    // buffer.
                    CopyPacketSegment(datas, tempBuffer, dataStart, segmentLen);
                }
                else if (appId == DeviceManager.A8_ID && cmd == BaseConn.A8_NAME_PRESET_REC)
                {
                    // A8 preset names for all devices share the single fixed buffer created in
                    // initDictionary, so it is indexed without a ContainsKey check.
                    tempBuffer = dicBuffer[DEV_PREST_NAME];
                    CopyPacketSegment(datas, tempBuffer, dataStart, segmentLen);
                }
                else if (appId == DeviceManager.A8_ID && cmd == BaseConn.F_Dante_Rout_Rec_Recall)
                {
                    // Dante routing recall buffer, keyed by devId plus the command code and sized
                    // DANTE_ROUT_LENGTH; the routing completion handler below reads this same key.
                    if (dicBuffer.ContainsKey(devId + BaseConn.F_Dante_Rout_Rec_Recall))
                    {
                        tempBuffer = dicBuffer[devId + BaseConn.F_Dante_Rout_Rec_Recall]; 
                    }else{
                        dicBuffer[devId + BaseConn.F_Dante_Rout_Rec_Recall] = new byte[DANTE_ROUT_LENGTH];
                        tempBuffer = dicBuffer[devId + BaseConn.F_Dante_Rout_Rec_Recall];
                    }
                    CopyPacketSegment(datas, tempBuffer, dataStart, segmentLen);
                }
                else if (appId == DeviceManager.A8_ID && cmd == BaseConn.F_EXP_TO_PC)
                {
                    // Export data bound for the PC; completed in the F_EXP_TO_PC case of the
                    // matrix switch, which reads this key.
                    if (dicBuffer.ContainsKey(devId + BaseConn.F_EXP_TO_PC))
                    {
                        tempBuffer = dicBuffer[devId + BaseConn.F_EXP_TO_PC];
                    }else{
                        dicBuffer[devId + BaseConn.F_EXP_TO_PC] = new byte[EXP_LENGHT];
                        tempBuffer = dicBuffer[devId + BaseConn.F_EXP_TO_PC];
                    }
                   
                    CopyPacketSegment(datas, tempBuffer, dataStart, segmentLen);
                }
              
                //m800rm recall
                else if (appId == DeviceManager.RPM200_ID && cmd == BaseConn.F_RM800_BASIC)
                {
                    // RPM200 replies use three separate buffers, one basic and one per zone, each
                    // completed by its own handler below.
                    if (dicBuffer.ContainsKey(devId + BaseConn.F_RM800_BASIC))
                    {
                        tempBuffer = dicBuffer[devId + BaseConn.F_RM800_BASIC];
                    }else{
                        dicBuffer[devId + BaseConn.F_RM800_BASIC] = new byte[RM_BASIC_LENGTH];
                        tempBuffer = dicBuffer[devId + BaseConn.F_RM800_BASIC];
                    }
                    
                    CopyPacketSegment(datas, tempBuffer, dataStart, segmentLen);
                }
                else if (appId == DeviceManager.RPM200_ID && cmd == BaseConn.F_RM800_ZONE_1)
                {
                    if (dicBuffer.ContainsKey(devId + BaseConn.F_RM800_ZONE_1))
                    {
                        tempBuffer = dicBuffer[devId + BaseConn.F_RM800_ZONE_1];
                    }else{
                        dicBuffer[devId + BaseConn.F_RM800_ZONE_1] = new byte[RM_ZONE_LENGTH];
                        tempBuffer = dicBuffer[devId + BaseConn.F_RM800_ZONE_1];
                    }
                  
                    CopyPacketSegment(datas, tempBuffer, dataStart, segmentLen);

                }
                else if (appId == DeviceManager.RPM200_ID && cmd == BaseConn.F_RM800_ZONE_2)
                {
                    if (dicBuffer.ContainsKey(devId + BaseConn.F_RM800_ZONE_2))
                    {
                        tempBuffer = dicBuffer[devId + BaseConn.F_RM800_ZONE_2];
                    }else{
                        dicBuffer[devId + BaseConn.F_RM800_ZONE_2] = new byte[RM_ZONE_LENGTH];
                        tempBuffer = dicBuffer[devId + BaseConn.F_RM800_ZONE_2];
                    }
                  
                    CopyPacketSegment(datas, tempBuffer, dataStart, segmentLen);

                }
                //m800RC Based On Recall
                else if (appId == DeviceManager.RVC100D_ID && cmd == BaseConn.A8F_CUS_SAVED_SCENE_REC)
                {
                    // RVC100D scene data goes into the shared RCT_SCENE buffer, which the RVC100D
                    // completion handler reads back whole.
                    tempBuffer = dicBuffer[RCT_SCENE];
                    CopyPacketSegment(datas, tempBuffer, dataStart, segmentLen);

                }
            }
            // Commands 161 and 163 stop here for every system ID. For system IDs of 500 or more
            // their segments have already been copied into buffers above, but no handler runs for
            // them.
            if (cmd == 163 || cmd == 161)
                return;
            // Logging only: packets with command 82 are not printed a second time, and commands
            // 164 and 165 get an extra segmented-data line.
            CommonUtil.printAryByte("ip==="+ip+"======接收到完整===", datas);
            if (cmd !=82)
            {
                CommonUtil.printAryByte("ip===" + ip + "======接收到完整===", datas);
            }
            if(cmd == 164||cmd == 165)
            {
                CommonUtil.printAryByte("ip===" + ip + "======接收到完整分包数据===", datas);
            }
            
            // For every command except 3, the application and device IDs come from bytes 5–6 and
            // 7–8. Command 3 is a discovery reply with its IDs at bytes 11–14, handed to
            // convertRefreshDevData only when the packet is longer than 18 bytes. Otherwise appId
            // and devId keep what the header step read.
            if (cmd != 3)
            {
                appId = datas[5] * 256 + datas[6];
                devId = datas[7] + datas[8];
            }
            else
            {
                if (datas.Length > 18)
                {
                    appId = datas[11] * 256 + datas[12];
                    devId = datas[13] + datas[14];

                    converter.convertRefreshDevData(obj, ip, datas);
                }
            }
            // Dante routing recall completes only on the last segment (index addrByte - 1). The
            // buffer is read with the indexer, so it must already exist, and the segment step
            // creates it only for A8 replies with a system ID of 500 or more.
            if (cmd == BaseConn.F_Dante_Rout_Rec_Recall)
            {
                if (dataStart == addrByte - 1)
                {
                    byte[] tempBuffer2 = dicBuffer[devId + BaseConn.F_Dante_Rout_Rec_Recall];
                    CommonUtil.printAryByte("接收到F_Dante_Rout_Rec_Recall返回===", tempBuffer2);
                    dataConvert.converDanteRoutRecallData(tempBuffer2);
                    CommonUtil.sendMsgWithoutData("DanteRoutPage",Common.MY_WM_COPY, BaseConn.F_Dante_Rout_Rec_Recall, 0);
                    // A pending routing recall has its flag cleared before MainWindow is told to
                    // resume resends and delay, so a repeated final segment does not repeat the
                    // follow-up.
                    if (danteConn.getResendFlag(BaseConn.MSG_DANTE_ROUT_RECALL))
                    {
                        danteConn.changeBool(BaseConn.MSG_DANTE_ROUT_RECALL, false);
                        CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY,BaseConn.A8F_DeviceConn_Resend_000, 0);
                        CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, BaseConn.MSG_DELAY_TIME,1);
                    }
                }
            }
            // Factory recall replies are not gated on appId or segments. Every such packet updates
            // config ID data, resets config ID routing, refreshes the info, config and routing
            // pages, and asks MainWindow for the config IP.
            if (cmd == BaseConn.F_GET_FACTORY_RECALL)
            {
                CommonUtil.printAryByte("接收到Config ID返回===" + Convert.ToString(devId, 16) + "===========", datas);
                dataConvert.convertConfigIDData(obj, ip, datas);
                dataConvert.ResetConfigIdRouting();
                CommonUtil.sendMsgWithoutData("DeviceInfoPage", Common.MY_WM_COPY, BaseConn.F_GET_FACTORY_RECALL, 0);
                CommonUtil.sendMsgWithoutData("DeviceConfigPage", Common.MY_WM_COPY, BaseConn.F_GET_FACTORY_RECALL, 0);
                CommonUtil.sendMsgWithoutData("DanteRoutPage", Common.MY_WM_COPY, BaseConn.F_GET_FACTORY_RECALL, 0);
                CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, BaseConn.F_GET_ConfigIP, 0);
            }
            
            // Completion of an A8 scene recall. The assembled scene buffer is converted for the
            // device and every A8 page is told through SendMsg2AllPageForRecall. Each pending
            // load/save flag that is set is then cleared and its follow-up message sent, some
            // after a delay through InvokeDelayTask.
            if (cmd == BaseConn.A8F_CUS_SAVED_SCENE_REC && appId == DeviceManager.A8_ID)
            {
                if (dataStart == addrByte - 1)
                {
                    CommonUtil.printAryByte("接收到完整recall返回===", datas);
                    dataConvert.convertAllSavePreset(devId);
                    // The scene buffer is read under the same devId + FIX_SCENE + command key that
                    // the segment step used.
                    dataConvert.convertCurrentSceneData(devId, dicBuffer[devId + FIX_SCENE + BaseConn.A8F_CUS_SAVED_SCENE_REC]);
                    SendMsg2AllPageForRecall();

                    // During save-all or load-all, AllSaveWindow is notified now and again after a
                    // 5000 delay to refresh its device list.
                    if (devManager.isSaveAll || devManager.isLoadALL)
                    {
                        CommonUtil.sendMsgWithoutData("AllSaveWindow", Common.MY_WM_COPY, BaseConn.A8F_CUS_SAVED_SCENE_REC, 0);
                        CommonUtil.InvokeDelayTask(()=> {
                            CommonUtil.sendMsgWithoutData("AllSaveWindow", Common.MY_WM_COPY, BaseConn.FRESH_ALL_SAVE_DEV_LIST, 0);
                        }, 5000);
                    }
                    // The current main device is refreshed only when curDevPos is non-negative.
                    if (devManager.curDevPos >= 0)
                    {
                        Device dev = devManager.GetMainDev(devManager.curDevPos);
                        dataConvert.FreshDevice(dev);
                    }
                    // Each pending-operation flag below is cleared before its message is sent or
                    // scheduled, so a second matching reply runs the follow-up only if the flag
                    // was set again. Delays differ per flag.
                    if (danteConn.getResendFlag(BaseConn.A8F_LoadSavePage_Recall))
                    {
                        danteConn.changeBool(BaseConn.A8F_LoadSavePage_Recall, false);
                        CommonUtil.InvokeDelayTask(() =>
                        {
                            CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, BaseConn.A8F_DeviceConn_Resend_000, 0);
                        }, 2500);
                        
                    }
                    if (danteConn.getResendFlag(BaseConn.A8F_LoadSavePage_Recall_Copy))
                    {
                        danteConn.changeBool(BaseConn.A8F_LoadSavePage_Recall_Copy, false);
                        CommonUtil.InvokeDelayTask(()=> {
                            ConsoleUtil.Log("进入InvokeDelayTask===============PC LOAD SUCCESS");
                            CommonUtil.sendMsgWithoutData("SaveLoadCopyPage", Common.MY_WM_COPY, BaseConn.MSG_PC_OP_SUCCESS, 1);
                            CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, BaseConn.A8F_CUS_RESEND_ALL_SAVE_LOAD_RECALL_COPY, BaseConn.A8F_LoadSavePage_Recall_Copy);
                            CommonUtil.sendMsgWithoutData("DspPage", Common.MY_WM_COPY, BaseConn.A8F_CUS_RESEND_ALL_SAVE_LOAD_RECALL_COPY, BaseConn.A8F_LoadSavePage_Recall_Copy);
                        }, BaseConn.INTERVAL_6000);
                        
                    }
                    if (danteConn.getResendFlag(BaseConn.A8F_LoadSavePage_Save_Load))
                    {
                        ConsoleUtil.Log("BaseConn.Dev_Load..........");
                        danteConn.changeBool(BaseConn.A8F_LoadSavePage_Save_Load, false);

                        CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY,BaseConn.MSG_DELAY_TIME ,1);
                        CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, BaseConn.A8F_CUS_RESEND_ALL_SAVE_LOAD_RECALL_COPY, BaseConn.A8F_LoadSavePage_Save_Load);
                    }
                    if (danteConn.getResendFlag(BaseConn.A8F_LoadSavePage_PCCN))
                    {
                        danteConn.changeBool(BaseConn.A8F_LoadSavePage_PCCN, false);

                        CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, BaseConn.A8F_CUS_RESEND_ALL_SAVE_LOAD_RECALL_COPY, BaseConn.A8F_LoadSavePage_PCCN);
                    }
                    // LoadII waits the longest before releasing the ACK lock with
                    // FreshAckLock(false) and resuming resends.
                    if (danteConn.getResendFlag(BaseConn.A8F_LoadSavePage_LoadII))
                    {
                        danteConn.changeBool(BaseConn.A8F_LoadSavePage_LoadII, false);
                        CommonUtil.InvokeDelayTask(()=> {
                            danteConn.FreshAckLock(false);
                            CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, BaseConn.A8F_DeviceConn_Resend_000, 0);
                        },20000);
                    }
                }
            }

            // RVC1000 and RVA200 scene replies are converted straight from the packet, with no
            // reassembly. In save-all mode one is processed only when GetAllSavePresetDevice finds
            // it, and that device is marked as recalled. Otherwise the RC page and the config and
            // info pages are refreshed.
            if ((appId == DeviceManager.RVC1000_ID || appId == DeviceManager.RVA_200_ID) && cmd == BaseConn.A8F_CUS_SAVED_SCENE_REC)
            {
                if (devManager.isSaveAll)
                {
                    // A null result means this device is not in the all-save set, and the reply is
                    // skipped.
                    Device dev = dataConvert.GetAllSavePresetDevice(appId, devId);
                    if (dev != null)
                    {
                        dev.IsRecall = true;
                        CommonUtil.printAryByte("接收到Sub F_CURRENT_SCEN 返回===", datas);
                        dataConvert.convertRcPageRecallData(obj, appId, devId, datas);
                        CommonUtil.sendMsgWithoutData("AllSaveWindow", Common.MY_WM_COPY, BaseConn.A8F_CUS_SAVED_SCENE_REC, 0);
                    }
                }
                else
                {
                    CommonUtil.printAryByte("接收到Sub F_CURRENT_SCEN 返回===", datas);
                    dataConvert.convertRcPageRecallData(obj, appId, devId, datas);
                    CommonUtil.sendMsgWithoutData("RcPage", Common.MY_WM_COPY, BaseConn.A8F_CUS_SAVED_SCENE_REC, 0);
                    CommonUtil.sendMsgWithoutData("DeviceConfigPage", Common.MY_WM_COPY, BaseConn.RESEND_ACK_COUNT, 0);
                    CommonUtil.sendMsgWithoutData("DeviceInfoPage", Common.MY_WM_COPY, BaseConn.RESEND_ACK_COUNT, 0);
                    // A pending normal recall from the RCT page is cleared, and MainWindow's
                    // resend sequence resumes after a 3000 delay through TaskExecute.
                    if (danteConn.getResendFlag(BaseConn.RCTPage_NormalRecall))
                    {
                        danteConn.changeBool(BaseConn.RCTPage_NormalRecall, false);
                        execute.DelayExecute(3000, () => CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, BaseConn.A8F_DeviceConn_Resend_000, 0));
                    }
                }
            }

            // RPM200 basic block complete: the buffer is converted, the M800RM page gets devId as
            // its parameter, and a pending normal recall is cleared and resends resume.
            if (appId == DeviceManager.RPM200_ID && cmd == BaseConn.F_RM800_BASIC)
            {
                if (dataStart == addrByte - 1)
                {
                    CommonUtil.printAryByte("接收到Sub F_RM800_BASIC 返回===", dicBuffer[devId + BaseConn.F_RM800_BASIC]);
                    dataConvert.convertRMBasicData(obj, appId, devId, dicBuffer[devId + BaseConn.F_RM800_BASIC]);
                    CommonUtil.sendMsgWithoutData("M800RMPage", Common.MY_WM_COPY, BaseConn.F_RM800_BASIC, devId);
                    CommonUtil.sendMsgWithoutData("DeviceConfigPage", Common.MY_WM_COPY, BaseConn.F_RM800_BASIC, 0);
                    CommonUtil.sendMsgWithoutData("DeviceInfoPage", Common.MY_WM_COPY, BaseConn.F_RM800_BASIC, 0);
                    if (danteConn.getResendFlag(BaseConn.RPMPage_NormalRecall))
                    {
                        danteConn.changeBool(BaseConn.RPMPage_NormalRecall, false);
                        CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, BaseConn.A8F_DeviceConn_Resend_000, 0);   
                    }
                }
            }

            // Zone 1 completion converts its buffer and refreshes only the M800RM page.
            if (appId == DeviceManager.RPM200_ID && cmd == BaseConn.F_RM800_ZONE_1)
            {
                if (dataStart == addrByte - 1)
                {
                    CommonUtil.printAryByte("接收到Sub F_RM800_ZONE_1 返回===", dicBuffer[devId + BaseConn.F_RM800_ZONE_1]);
                    dataConvert.convertRMZoneData(cmd, obj, appId, devId, dicBuffer[devId + BaseConn.F_RM800_ZONE_1]);
                    CommonUtil.sendMsgWithoutData("M800RMPage", Common.MY_WM_COPY, BaseConn.F_RM800_ZONE_1, 0);
                }
            }
            // Zone 2 is the last RPM200 block. Save-all mode records the preset and refreshes
            // AllSaveWindow, otherwise MainWindow gets a delay message. A pending zone-2 load
            // marks loadDev as loaded and refreshes the all-save list, else another delay message
            // is sent. So outside save-all with no pending load, MainWindow receives
            // MSG_DELAY_TIME twice.
            if (appId == DeviceManager.RPM200_ID && cmd == BaseConn.F_RM800_ZONE_2)
            {
                if (dataStart == addrByte - 1)
                {
                    CommonUtil.printAryByte("接收到Sub F_RM800_ZONE_2 返回===", dicBuffer[devId + BaseConn.F_RM800_ZONE_2]);

                    if (devManager.isSaveAll)
                    {
                        ConsoleUtil.Log("enter rm isSaveAll");
                        dataConvert.convertAllSavePreset(devId);
                        CommonUtil.sendMsgWithoutData("AllSaveWindow", Common.MY_WM_COPY, BaseConn.A8F_CUS_SAVED_SCENE_REC, 0);
                    }
                    else
                    {
                        CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, BaseConn.MSG_DELAY_TIME, 1);
                    }

                    if (danteConn.getResendFlag(BaseConn.A8F_LoadSavePage_Recall_Zone2))
                    {
                        ConsoleUtil.Log("enter rm BaseConn.Rpm_Load");

                        // loadDev may be null; the flag is still cleared and AllSaveWindow still
                        // refreshed in that case.
                        if (devManager.loadDev != null)
                        {
                            devManager.loadDev.IsLoad = true;
                            devManager.ResetAllSaveLoadDevice(devManager.loadDev);
                            ConsoleUtil.Log("devid Rpm loading============="+devManager.loadDev.StrDevId);
                        }
                        danteConn.changeBool(BaseConn.A8F_LoadSavePage_Recall_Zone2, false);
                        CommonUtil.sendMsgWithoutData("AllSaveWindow", Common.MY_WM_COPY, BaseConn.A8F_CUS_SAVED_SCENE_REC, 0);
                        CommonUtil.sendMsgWithoutData("AllSaveWindow", Common.MY_WM_COPY, BaseConn.FRESH_ALL_SAVE_DEV_LIST, 0);

                    }
                    else
                    {
                        CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, BaseConn.MSG_DELAY_TIME, 1);
                        
                    }
                        
                    // Zone 2 data is converted only after the mode and flag handling above. A
                    // pending zone-2 normal recall then sends the M800RM page the zone-2
                    // controller message, with the command as parameter.
                    dataConvert.convertRMZoneData(cmd, obj, appId, devId, dicBuffer[devId + BaseConn.F_RM800_ZONE_2]);
                    CommonUtil.sendMsgWithoutData("M800RMPage", Common.MY_WM_COPY, BaseConn.F_RM800_ZONE_2, 0);
                    if (danteConn.getResendFlag(BaseConn.RPMPage_NormalRecall_Zone2))
                    {
                        ConsoleUtil.Log("enter rm recall");
                        danteConn.changeBool(BaseConn.RPMPage_NormalRecall_Zone2, false);
                        CommonUtil.sendMsgWithoutData("M800RMPage", Common.MY_WM_COPY, BaseConn.F_PC_CONTROLLER_ZONE_2, BaseConn.F_RM800_ZONE_2);
                    }
                }
                // These ACK-count messages go out for every zone-2 packet, including non-final
                // segments.
                CommonUtil.sendMsgWithoutData("DeviceConfigPage", Common.MY_WM_COPY, BaseConn.RESEND_ACK_COUNT, 0);
                CommonUtil.sendMsgWithoutData("DeviceInfoPage", Common.MY_WM_COPY, BaseConn.RESEND_ACK_COUNT, 0);
            }

            // RVC100D scene completion converts the shared RCT_SCENE buffer, records the preset
            // and refreshes the RCT page and AllSaveWindow. The ACK-count messages after the inner
            // block go out for every segment.
            if (appId == DeviceManager.RVC100D_ID && cmd == BaseConn.A8F_CUS_SAVED_SCENE_REC)
            {
                if (dataStart == addrByte - 1)
                {
                    ConsoleUtil.Log("接收到rvc100D-----recall");
                    dataConvert.convertRctPageRecallData(obj, appId, devId, dicBuffer[RCT_SCENE]);
                    dataConvert.convertAllSavePreset(devId);
                    CommonUtil.sendMsgWithoutData("RctPage", Common.MY_WM_COPY, BaseConn.A8F_CUS_SAVED_SCENE_REC, devId);
                    CommonUtil.sendMsgWithoutData("AllSaveWindow", Common.MY_WM_COPY, BaseConn.A8F_CUS_SAVED_SCENE_REC, 0);
                    if (danteConn.getResendFlag(BaseConn.A8F_LoadSavePage_Recall_Default))
                    {
                        danteConn.changeBool(BaseConn.A8F_LoadSavePage_Recall_Default, false);
                        CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, BaseConn.A8F_DeviceConn_Resend_000, 0);
      
                    }
                    if (danteConn.getResendFlag(BaseConn.A8F_LoadSavePage_Recall_Save_Load_Switch))
                    {
                        danteConn.changeBool(BaseConn.A8F_LoadSavePage_Recall_Save_Load_Switch, false);      
                        CommonUtil.sendMsgWithoutData("AllSaveWindow", Common.MY_WM_COPY, BaseConn.FRESH_ALL_SAVE_DEV_LIST, 0);
                    }        
                }
                CommonUtil.sendMsgWithoutData("DeviceConfigPage", Common.MY_WM_COPY, BaseConn.RESEND_ACK_COUNT, 0);
                CommonUtil.sendMsgWithoutData("DeviceInfoPage", Common.MY_WM_COPY, BaseConn.RESEND_ACK_COUNT, 0);
            }
            

            // Matrix-series commands are handled only when a main device matching ip, appId and
            // devId exists; with no match only a log line is written. The device is refreshed
            // before any case runs.
            if(CommonUtil.IsBelongMatrixSeries(appId))
            {
                Device dev = devManager.GetMainDev(ip, appId, devId);
                if (dev == null)
                {
                    ConsoleUtil.Log("device===null");
                }
                else
                {
                    dataConvert.FreshDevice(dev);
                    switch (cmd)
                    {
                        case BaseConn.A8FRD_ACK:
                            // Sub-command at bytes 11–12; values 83 and 84 mark an EQ flat reply.
                            int subCmd = GetSubCMD(datas);
                            if (subCmd == 83 || subCmd == 84)
                            {
                                CommonUtil.printAryByte("接收到EQ Flat返回===", datas);
                                CommonUtil.sendMsgWithoutData("DspPage", Common.MY_WM_COPY, Common.REC_EQFLAT, 0);
                            }
                            // While mainVerLock is off, ACKs act as a meter watchdog: meterCount
                            // rises on each ACK and every meter reply resets it. With no meter
                            // replies, ACKs raise it to 1, 2, then 3; since 3 is above 2, meters
                            // are reset to defaults, the gain and DSP pages are told, and the
                            // count returns to 0.
                            if (!devManager.mainVerLock)
                            {
                                devManager.meterCount++;
                                if (devManager.meterCount > 2)
                                {
                                    devManager.meterCount = 0;
                                    ConsoleUtil.Log("进入刷新...meter数据为0");
                                    dataConvert.convertMeterDefault(appId, devId, ip);
                                    CommonUtil.sendMsgWithoutData("GainPage", Common.MY_WM_COPY, BaseConn.A8F_METER_REC, 0);
                                    CommonUtil.sendMsgWithoutData("DspPage", Common.MY_WM_COPY, BaseConn.A8F_METER_REC, 0);
                                }
                                // Each such ACK also updates online status and refreshes the info
                                // page and, when a sub-device is selected, that sub-device's page.
                                dataConvert.convertRecOnlineDevice(datas);
                                dataConvert.IdentyOnlineStatus();
                                CommonUtil.sendMsgWithoutData("DeviceInfoPage", Common.MY_WM_COPY, BaseConn.A8F_INIT_DEV_DATA, 0);
                                if (devManager.curSubDevice != null)
                                    CommonUtil.sendMsgWithoutData(CommonUtil.GetSubMsgPageAckStatus(devManager.curSubDevice), Common.MY_WM_COPY, BaseConn.A8F_INIT_DEV_DATA, 0);
                            }
                            break;
                        case BaseConn.A8F_GET_EQ:
                        case BaseConn.A8R_GET_EQ:
                            CommonUtil.printAryByte("接收到EQ返回===", datas);
                            dataConvert.convertEQData(datas);
                            CommonUtil.sendMsgWithoutData("DspPage", Common.MY_WM_COPY, Common.REC_EQ, 0);
                            break;
                        case BaseConn.A8F_GET_IN_GATE:
                            CommonUtil.printAryByte("接收到IN_GATE返回===", datas);
                            dataConvert.convertGateData(datas);
                            CommonUtil.sendMsgWithoutData("DspPage", Common.MY_WM_COPY, BaseConn.A8F_GET_IN_GATE, 0);
                            break;
                        case BaseConn.A8F_GET_COMP:
                        case BaseConn.A8R_GET_COMP:
                            CommonUtil.printAryByte("接收到COMP返回===", datas);
                            dataConvert.convertCompData(datas);
                            CommonUtil.sendMsgWithoutData("DspPage", Common.MY_WM_COPY, Common.REC_COMP, 0);
                            break;
                        case BaseConn.A8F_GET_48V_VAR:
                            CommonUtil.printAryByte("接收到48v返回===", datas);
                            dataConvert.convert48VData(datas);
                            CommonUtil.sendMsgWithoutData("DspPage", Common.MY_WM_COPY, BaseConn.A8F_GET_48V_VAR, 0);
                            break;
                        case BaseConn.A8F_GET_INVER_PHA:
                        case BaseConn.A8R_INVERT:
                            CommonUtil.printAryByte("接收到Invert返回===", datas);
                            dataConvert.convertInvertData(datas);
                            CommonUtil.sendMsgWithoutData("DspPage", Common.MY_WM_COPY, Common.REC_INVERT, 0);
                            break;
                        case BaseConn.A8FSET_SENSITIVE:
                            CommonUtil.printAryByte("接收到Sensitive返回===", datas);
                            dataConvert.convertSensitiveData(datas);
                            CommonUtil.sendMsgWithoutData("DspPage", Common.MY_WM_COPY, BaseConn.A8FSET_SENSITIVE, 0);
                            break;
                        case BaseConn.A8F_DELAY:
                        case BaseConn.A8R_DELAY:
                            CommonUtil.printAryByte("接收到Delay返回===", datas);
                            dataConvert.convertDelayData(datas);
                            CommonUtil.sendMsgWithoutData("DspPage", Common.MY_WM_COPY, Common.REC_DELAY, 0);
                            break;
                        case BaseConn.A8F_MUTE_GROUP:
                            CommonUtil.printAryByte("接收到Mute返回===", datas);
                            dataConvert.convertMuteData(datas);
                            CommonUtil.sendMsgWithoutData("GainPage", Common.MY_WM_COPY, BaseConn.A8F_MUTE_GROUP, 0);
                            break;
                        case BaseConn.A8F_BASIC_GAIN:
                        case BaseConn.A8R_BASIC_GAIN:
                            CommonUtil.printAryByte("接收到GAIN返回===", datas);
                            dataConvert.convertGainData(datas);
                            CommonUtil.sendMsgWithoutData("GainPage", Common.MY_WM_COPY, Common.REC_GAIN, 0);
                            break;
                        case BaseConn.A8F_GET_DUCK_PRIORITY:
                            CommonUtil.printAryByte("接收到Ducker Priority返回===", datas);
                            dataConvert.convertDuckerPriorityData(datas);
                            break;
                        case BaseConn.A8F_DUCKER:
                            CommonUtil.printAryByte("接收到Ducker返回===", datas);
                            dataConvert.convertDuckerData(datas);
                            CommonUtil.sendMsgWithoutData("DuckerPage", Common.MY_WM_COPY, BaseConn.A8F_DUCKER, 0);
                            break;
                        case BaseConn.A8F_Auto_Mixer:
                            CommonUtil.printAryByte("接收到AutoMixer返回===", datas);
                            dataConvert.convertAutoMixerData(datas);
                            CommonUtil.sendMsgWithoutData("AutoMixerPage", Common.MY_WM_COPY, BaseConn.A8F_Auto_Mixer, 0);
                            break;
                        case BaseConn.F_Auto_Mixer_Effect:
                            CommonUtil.printAryByte("接收到AutoMixerOther返回===", datas);
                            dataConvert.convertAutoMixerOtherData(datas);
                            CommonUtil.sendMsgWithoutData("AutoMixerPage", Common.MY_WM_COPY, BaseConn.F_Auto_Mixer_Effect, 0);
                            break;
                        case BaseConn.A8F_SYS_GPI:
                            CommonUtil.printAryByte("接收到System GPI返回===", datas);
                            dataConvert.convertGPIData(datas);
                            // A pending GPI set is cleared and resends resume before SystemPage
                            // refreshes.
                            if (danteConn.getResendFlag(BaseConn.A8F_SysPage_SetGPI))
                            {
                                danteConn.changeBool(BaseConn.A8F_SysPage_SetGPI, false);
                                CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, BaseConn.A8F_DeviceConn_Resend_000, 0);
                            }
                            CommonUtil.sendMsgWithoutData("SystemPage", Common.MY_WM_COPY, BaseConn.A8F_SYS_GPI, 0);
                            break;
                        case BaseConn.A8F_EMGNCY_OUT:
                            CommonUtil.printAryByte("接收到Emergency out返回===", datas);
                            dataConvert.convertEmergencyOutData(appId, devId, ip, datas);
                            
                            // Emergency out and undo each have their own pending flag. Either one
                            // resumes the EmergencyWindow resend and sends a MainWindow delay, and
                            // the window always gets emgFlag as parameter.
                            if (danteConn.getResendFlag(BaseConn.A8F_EmergencyPage_SentEmergencyOut))
                            {
                                danteConn.changeBool(BaseConn.A8F_EmergencyPage_SentEmergencyOut, false);
                                CommonUtil.sendMsgWithoutData("EmergencyWindow", Common.MY_WM_COPY, BaseConn.A8F_DeviceConn_Resend_000, 0);
                                CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, BaseConn.MSG_DELAY_TIME, 1);
                            }
                            if (danteConn.getResendFlag(BaseConn.A8F_EmergencyPage_SentEmergencyUndo))
                            {
                                danteConn.changeBool(BaseConn.A8F_EmergencyPage_SentEmergencyUndo, false);
                                CommonUtil.sendMsgWithoutData("EmergencyWindow", Common.MY_WM_COPY, BaseConn.A8F_DeviceConn_Resend_000, 0);
                                CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, BaseConn.MSG_DELAY_TIME, 1);
                            }
                            CommonUtil.sendMsgWithoutData("EmergencyWindow", Common.MY_WM_COPY, BaseConn.A8F_EMGNCY_OUT, devManager.emgFlag);       
                            break;
                        case BaseConn.A8FSYS_RELAY:
                            CommonUtil.printAryByte("接收到System Relay返回===", datas);
                            dataConvert.convertSysRelayData(datas);
                            CommonUtil.sendMsgWithoutData("SystemPage", Common.MY_WM_COPY, BaseConn.A8FSYS_RELAY, 0);
                            break;
                        case BaseConn.A8F_CHANNEL_NAME_REC:
                            // Byte 12 selects the channel section and byte 11 holds a 1-based
                            // channel number. Section 0 maps channel n to index n-1 and any other
                            // section to n-1+12, e.g. channel 3 in section 1 gives 14. The index
                            // is passed to the pages as the message parameter.
                            int chSection = datas[12];
                            int editCh = 0;
                            if (chSection == 0)
                                editCh = datas[11] - 1;
                            else
                                editCh = datas[11] - 1 + 12;
                            dataConvert.convertChannelNameData(datas);
                            CommonUtil.sendMsgWithoutData("GainPage", Common.MY_WM_COPY, BaseConn.A8F_CHANNEL_NAME_REC, editCh);
                            CommonUtil.sendMsgWithoutData("MatrixPage", Common.MY_WM_COPY, BaseConn.A8F_CHANNEL_NAME_REC, editCh);
                            CommonUtil.sendMsgWithoutData("RcPage", Common.MY_WM_COPY, BaseConn.A8F_CHANNEL_NAME_REC, editCh);
                           
                            break;
                        case BaseConn.A8FRD_CHANGE_NAME:
                            CommonUtil.printAryByte("接收到Change_Device_Name返回===", datas);
                            dataConvert.convertDevNameData(datas);
                            CommonUtil.sendMsgWithoutData("SystemPage", Common.MY_WM_COPY, BaseConn.A8FRD_CHANGE_NAME, 0);
                            CommonUtil.sendMsgWithoutData("DeviceConfigPage", Common.MY_WM_COPY, BaseConn.A8FRD_CHANGE_NAME, 0);
                            CommonUtil.sendMsgWithoutData("DeviceInfoPage", Common.MY_WM_COPY, BaseConn.A8FRD_CHANGE_NAME, 0);
                            CommonUtil.sendMsgWithoutData("DanteRoutPage", Common.MY_WM_COPY, BaseConn.A8FRD_CHANGE_NAME, 0);
                            break;
                        case BaseConn.A8F_MATRIX_ON_OFF:
                            CommonUtil.printAryByte("接收到Matrix返回===", datas);
                            dataConvert.convertMatrixData(datas);
                            CommonUtil.sendMsgWithoutData("MatrixPage", Common.MY_WM_COPY, BaseConn.A8F_MATRIX_ON_OFF, 0);
                            CommonUtil.sendMsgWithoutData("FbcPage", Common.MY_WM_COPY, BaseConn.A8F_MATRIX_ON_OFF, 0);
                            break;
                        case BaseConn.A8F_FBCSet_FLAT:
                            CommonUtil.printAryByte("接收到F_FBC_SET返回===", datas);
                            dataConvert.convertFbcSetData(datas);
                            CommonUtil.sendMsgWithoutData("FbcPage", Common.MY_WM_COPY, BaseConn.A8F_FBCSet_FLAT, 0);
                            break;
                        case BaseConn.A8F_FBC_DYN_FLAT:
                            CommonUtil.printAryByte("接收到F_FBC_DYN返回===", datas);
                            dataConvert.convertFbcDynData(datas);
                            CommonUtil.sendMsgWithoutData("FbcPage", Common.MY_WM_COPY, BaseConn.A8F_FBC_DYN_FLAT, 0);
                            break;
                        case BaseConn.F_GET_DANTE_CHNAME:
                            CommonUtil.printAryByte("接收到F_GET_DANTE_CHNAME返回===", datas);
                            dataConvert.converDanteChannelNameData(datas);
                            break;
                        case BaseConn.A8F_METER_REC:
                            CommonUtil.printAryByte("接收到Meter返回===", datas);
                            // Resetting meterCount here keeps the ACK watchdog above from forcing
                            // default meters while meter data is arriving.
                            devManager.meterCount = 0;
                            dataConvert.convertMeterData(datas);
                            CommonUtil.sendMsgWithoutData("GainPage", Common.MY_WM_COPY, BaseConn.A8F_METER_REC, 0);
                            CommonUtil.sendMsgWithoutData("DspPage", Common.MY_WM_COPY, BaseConn.A8F_METER_REC, 0);
                            break;
                        case BaseConn.F_Dante_Rout_Changed:
                            CommonUtil.printAryByte("接收到Change Rout Data返回===", datas);
                            dataConvert.convertDanteRoutSingleData(appId, devId, ip, datas);
                            CommonUtil.sendMsgWithoutData("DanteRoutPage", Common.MY_WM_COPY, BaseConn.F_Dante_Rout_Changed, 0);
                            break;
                        case BaseConn.F_FBC_Status:
                            CommonUtil.printAryByte("接收到FBC STATUS返回===", datas);
                            dataConvert.convertFbcStatsData(datas);
                            CommonUtil.sendMsgWithoutData("FbcPage", Common.MY_WM_COPY, BaseConn.F_FBC_Status, 0);
                            break;
                        case BaseConn.A8F_VOLUME_PRIORITY:
                            CommonUtil.printAryByte("接收到F_VOL_PRIORITY返回===", datas);
                            dataConvert.convertVolumePriority(datas);
                            CommonUtil.sendMsgWithoutData("DspPage", Common.MY_WM_COPY, BaseConn.A8F_VOLUME_PRIORITY, 0);
                            break;
                        case BaseConn.A8F_STOP_METER_REC:
                            CommonUtil.printAryByte("接收到F_STOP_METER返回===", datas);
                            dataConvert.convertSwitchMeter(appId, devId, ip, datas);
                            break;
                        // Restore-default and factory-reset replies convert no data; they clear
                        // the RESTORE_DEFAULT_FACTORY flag and tell MainWindow the restore
                        // succeeded.
                        case Command.F_RESTORE_DEF_SET:
                        case Command.F_RESET_FACTORY:
                            danteConn.changeBool(CutCmdType.RESTORE_DEFAULT_FACTORY, false);
                            CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.RESTORE_SUCCESS_LOAD, 1);
                            break;
                        case BaseConn.A8F_GET_LOCK:
                            CommonUtil.printAryByte("接收到Lock返回===", datas);
                            dataConvert.convertLockData(datas);
                            CommonUtil.sendMsgWithoutData("DeviceConfigPage", Common.MY_WM_COPY, BaseConn.A8F_GET_LOCK, 0);
                            // Three lock operations may be pending. SetLockId and SetLockAll
                            // resume the plain resend sequence, while SetLockSingal passes its own
                            // flag to MainWindow through the resend-all message.
                            if (danteConn.getResendFlag(BaseConn.A8F_DeviceConfigPage_SetLockId))
                            {
                                danteConn.changeBool(BaseConn.A8F_DeviceConfigPage_SetLockId, false);
                                CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, BaseConn.A8F_DeviceConn_Resend_000, 0);
                            }
                            if (danteConn.getResendFlag(BaseConn.A8F_DeviceConfigPage_SetLockAll))
                            {
                                danteConn.changeBool(BaseConn.A8F_DeviceConfigPage_SetLockAll, false);
                                CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, BaseConn.A8F_DeviceConn_Resend_000, 0);
                            }
                            if (danteConn.getResendFlag(BaseConn.A8F_DeviceConfigPage_SetLockSingal))
                            {
                                danteConn.changeBool(BaseConn.A8F_DeviceConfigPage_SetLockSingal, false);
                                CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, BaseConn.A8F_CUS_RESEND_ALL_SAVE_LOAD_RECALL_COPY, BaseConn.A8F_DeviceConfigPage_SetLockSingal);
                            }
                            break;
                        // Preset names are converted only when the last segment has arrived, but
                        // SaveLoadCopyPage is notified for every segment.
                        case BaseConn.A8F_Save_Preset_Name:
                            if (dataStart == addrByte - 1)
                            {
                                CommonUtil.printAryByte("接收到Device_Save_Preset_Name返回===", dicBuffer[DEV_PREST_NAME]);
                                dataConvert.convertDevPresetNameData(obj, appId, devId, dicBuffer[DEV_PREST_NAME]);
                                if (danteConn.getResendFlag(BaseConn.A8F_AllSaveWindow_GetDevName))
                                {
                                    danteConn.changeBool(BaseConn.A8F_AllSaveWindow_GetDevName, false);
                                    CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, BaseConn.A8F_CUS_RESEND_ALL_SAVE_LOAD_RECALL_COPY, BaseConn.A8F_AllSaveWindow_GetDevName);
                                }
                                if (danteConn.getResendFlag(BaseConn.A8F_LoadSavePage_Copy))
                                {
                                    danteConn.changeBool(BaseConn.A8F_LoadSavePage_Copy, false);
                                    CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, BaseConn.A8F_CUS_RESEND_ALL_SAVE_LOAD_RECALL_COPY, BaseConn.A8F_LoadSavePage_Copy);
                                }
                            }
                            
                            CommonUtil.sendMsgWithoutData("SaveLoadCopyPage", Common.MY_WM_COPY, BaseConn.A8F_Save_Preset_Name, 0);
                            break;
                        case BaseConn.F_EXP_TO_PC:
                            // Export data is converted from this device's reassembled buffer once
                            // its last segment arrives.
                            if (dataStart == addrByte - 1)
                            {
                                int preid = datas[11];
                                CommonUtil.printAryByte("接收到F_EXP_TO_PC返回===", dicBuffer[devId + BaseConn.F_EXP_TO_PC]);
                                dataConvert.convertExport2PcData(dicBuffer[devId + BaseConn.F_EXP_TO_PC]);

                                CommonUtil.sendMsgWithoutData("SaveLoadCopyPage", Common.MY_WM_COPY, BaseConn.F_EXP_TO_PC, 0);
                            }
                            break;
                        case BaseConn.F_IMP_TO_DEV:
                            CommonUtil.printAryByte("接收到F_IMP_TO_DEV_REC返回===", datas);
                            dataConvert.convertImport2DevData(datas);
                            CommonUtil.sendMsgWithoutData("SaveLoadCopyPage", Common.MY_WM_COPY, BaseConn.F_IMP_TO_DEV, 0);
                            break;
                        case BaseConn.A8F_ACK_PACK_CMD_REC:
                            // Packet-level acknowledgement of a segmented send: byte 11 gives the
                            // kind, byte 15 the command being sent and byte 17 the position the
                            // device reports. Kind 16 resets the send position to that value and
                            // restarts sending after an interval. Kind 64 does the same only for
                            // exports, and kinds 232 and 1 abort an export, clear all sending and
                            // notify SaveLoadCopyPage.
                            int cutid = datas[11];
                            if (cutid == 16)
                            {
                                if (datas[15] == BaseConn.F_RM800_ZONE_1)
                                {
                                    // The two zones share one position counter, so each adds the
                                    // reported position to its own base; reported position 2 gives
                                    // F_RM800_ZONE_1_FLAG + 2.
                                    danteConn.curSendPos = BaseConn.F_RM800_ZONE_1_FLAG;
                                    danteConn.curSendPos += datas[17];

                                    danteConn.ReStartCMD(BaseConn.INTERVAL_500);
                                    ConsoleUtil.Log("send pos = "+ danteConn.curSendPos);
                                }else if (datas[15] == BaseConn.F_RM800_ZONE_2) {
                                    danteConn.curSendPos = BaseConn.F_RM800_ZONE_2_FLAG;
                                    danteConn.curSendPos += datas[17];
                                    danteConn.ReStartCMD(BaseConn.INTERVAL_500);
                                } else if (datas[15] == BaseConn.F_RM800_BASIC)
                                {
                                    // RM800 basic, saved-scene and command-155 positions are used
                                    // as reported, with no base; command 155 restarts with the
                                    // longer 1000 interval.
                                    danteConn.curSendPos = datas[17];

                                    danteConn.ReStartCMD(BaseConn.INTERVAL_500);
                                }
                                else if(datas[15] == BaseConn.A8F_SAVE_PRE_SCEN)
                                {
                                    
                                    danteConn.curSendPos = datas[17];
                                    ConsoleUtil.Log("接收到current send pos =" + datas[17]);
                                    danteConn.ReStartCMD(BaseConn.INTERVAL_500);
                                }
                                else if (datas[15] == 155)
                                {
                                    
                                    danteConn.curSendPos = datas[17];
                                    ConsoleUtil.Log("接收到current send pos =" + datas[17]);
                                    danteConn.ReStartCMD(BaseConn.INTERVAL_1000);
                                }
                                else if (datas[15] == BaseConn.A8R_EXP_TO_PC)
                                {
                                    // Export restarts reset the resend total and use
                                    // ReStartLongCMD instead of ReStartCMD.
                                    danteConn.curSendPos = datas[17];
                                    devManager.resendTotal = 0;
                                    ConsoleUtil.Log("接收到current send pos =" + datas[17]);
                                    danteConn.ReStartLongCMD(BaseConn.INTERVAL_500);
                                }
                            }else if(cutid == 64)
                            {
                                if (datas[15] == BaseConn.A8R_EXP_TO_PC)
                                {
                                    danteConn.curSendPos = datas[17];
                                    devManager.resendTotal = 0;
                                    ConsoleUtil.Log("接收到current send pos =" + datas[17]);
                                    danteConn.ReStartLongCMD(BaseConn.INTERVAL_500);
                                }
                            }
                            else if(cutid == 232 || cutid == 01){  //E8 error
                                 if (datas[15] == BaseConn.A8R_EXP_TO_PC)
                                {
                                    
                                    ConsoleUtil.Log("接受到错误E8反馈.."+datas[17]);
                                    danteConn.ClearAll();
                                    CommonUtil.sendMsgWithoutData("SaveLoadCopyPage",Common.MY_WM_COPY,Common.RECALL_WHEN_IMPORTPRESET,0);
                                }
                            }
                            break;
                        case BaseConn.A8F_CUT_SUC_REC:
                            // Cut-success reply: byte 11 names the finished command and byte 12 is
                            // checked against a value per command. Finished imports and saves
                            // clear all sending. A finished RPM200 basic block chains to zone 1,
                            // and zone 1 chains to zone 2, unless a normal RPM-page recall is
                            // pending, in which case sending stops after the basic block.
                            if (datas[11] == BaseConn.A8R_EXP_TO_PC && datas[12] == 8)
                            {
                                ConsoleUtil.Log("receive Fcut_Success==F_IMP_TO_DEV");
                                devManager.resendTotal = 0;
                                danteConn.ClearAll();
                                // SaveLoadCopyPage gets impPos as the parameter of this message.
                                CommonUtil.sendMsgWithoutData("SaveLoadCopyPage", Common.MY_WM_COPY, 599, devManager.impPos);

                            }else if(datas[11] == BaseConn.A8F_SAVE_PRE_SCEN &&datas[12] == 8){
                                danteConn.ClearAll();
                        
                            }
                            else if (datas[11] == 155 && datas[12] == 1)
                            {
                                danteConn.ClearAll();
                                CommonUtil.sendMsgWithoutData("RctPage", Common.MY_WM_COPY, 590, 155);
                            }
                            else if (datas[11] == BaseConn.F_RM800_BASIC && datas[12] == 2)
                            {
                                if (danteConn.getResendFlag(BaseConn.RPMPage_NormalRecall))
                                {
                                    danteConn.ClearAll();
                                    ConsoleUtil.Log("Baseconn lock===true");
                                }
                                else
                                {
                                    // Zone 1 starts from its base position; ReStartCMD receives
                                    // isLoadALL as its second argument.
                                    danteConn.curSendPos = BaseConn.F_RM800_ZONE_1_FLAG;
                                    danteConn.ResetCmdType(BaseConn.F_RM800_ZONE_1);
                                    danteConn.ReStartCMD(BaseConn.INTERVAL_2000, devManager.isLoadALL);
                                }
                            }
                            else if (datas[11] == BaseConn.F_RM800_ZONE_1 && datas[12] == 2)
                            {
                                danteConn.curSendPos = BaseConn.F_RM800_ZONE_2_FLAG;
                                danteConn.ResetCmdType(BaseConn.F_RM800_ZONE_2);
                                danteConn.ReStartCMD(BaseConn.INTERVAL_2000, devManager.isLoadALL);
                            }
                            else if (datas[11] == BaseConn.F_RM800_ZONE_2 && datas[12] == 2)
                            {
                                ConsoleUtil.Log("接受到F_CUT_SUC...F_RM800_ZONE_2");
                                danteConn.ClearAll();
                                CommonUtil.sendMsgWithoutData("M800RMPage", Common.MY_WM_COPY, BaseConn.F_PC_CONTROLLER_ZONE_2, BaseConn.F_RM800_ZONE_2);
                            }
                            break;
                    }
                }
            }
            else
            {
                // Non-matrix devices handle only three commands here: ACK, sub-device info
                // (F_SUB_ACK) and the name-change reply 89.
                switch (cmd)
                { 
                    case BaseConn.A8FRD_ACK:
                        // For ACKs, byte 12 names the acknowledged command. Pending flags are
                        // checked only when it is 93 for RVC1000 or RVA200, or 155 for RVC100D.
                        int resendID = datas[12];

                        if (appId == DeviceManager.RIO_200_ID)
                        {
                            CommonUtil.printAryByte("接收到m822IO-ACK返回===", datas);
                        }
                        if (appId == DeviceManager.RVC1000_ID)
                        {
                            CommonUtil.printAryByte("接收到m800RC-ACK返回===", datas);
                            if (resendID == 93)
                            {
                                // A pending save-name is cleared together with all queued sending
                                // before RcPage is told.
                                if (danteConn.getResendFlag(BaseConn.RESEND_SAVE_NAME))
                                {
                                    danteConn.changeBool(BaseConn.RESEND_SAVE_NAME, false);
                                    danteConn.ClearAll();
                                    ConsoleUtil.Log("end the success ClearAll");
                                    CommonUtil.sendMsgWithoutData("RcPage", Common.MY_WM_COPY, BaseConn.A8F_CUS_RESEND_ALL_SAVE_LOAD_RECALL_COPY, BaseConn.RESEND_SAVE_NAME);
                                }
                                // A pending save-load marks the device being loaded as done and
                                // refreshes AllSaveWindow twice, for the scene and for the device
                                // list.
                                if (danteConn.getResendFlag(BaseConn.RESEND_ALL_SAVE_LOAD))
                                {
                                    if (devManager.loadDev != null)
                                    {
                                        devManager.loadDev.IsLoad = true;
                                        devManager.ResetAllSaveLoadDevice(devManager.loadDev);
                                    }
                                    danteConn.changeBool(BaseConn.RESEND_ALL_SAVE_LOAD, false);
                                    CommonUtil.sendMsgWithoutData("AllSaveWindow", Common.MY_WM_COPY, BaseConn.A8F_CUS_SAVED_SCENE_REC, 0);
                                    CommonUtil.sendMsgWithoutData("AllSaveWindow", Common.MY_WM_COPY, BaseConn.FRESH_ALL_SAVE_DEV_LIST, 0);
                                }
                                // In load-all mode the loaded device's name is copied onto its
                                // load-all map entry, and the config and info pages are told the
                                // load succeeded.
                                if(devManager.isLoadALL){
                                    ConsoleUtil.Log("接收到m800RC Load All Load success 返回");
                                    FreshAllLoadDevName(appId, devId);
                                    CommonUtil.sendMsgWithoutData("DeviceConfigPage", Common.MY_WM_COPY, BaseConn.AllSaveWindows_CUSTOMSAVED_LOAD_SUCCESS, 0);
                                    CommonUtil.sendMsgWithoutData("DeviceInfoPage", Common.MY_WM_COPY, BaseConn.AllSaveWindows_CUSTOMSAVED_LOAD_SUCCESS, 0);
                                }
                            } 
                        }
                        if (appId == DeviceManager.RVA_200_ID)
                        {
                            CommonUtil.printAryByte("接收到m802RC-ACK返回===", datas);
                            if (resendID == 93)
                            {
                                if (danteConn.getResendFlag(BaseConn.RESEND_SAVE_NAME))
                                {
                                    danteConn.changeBool(BaseConn.RESEND_SAVE_NAME, false);
                                    danteConn.ClearAll();
                                    ConsoleUtil.Log("end the success ClearAll");
                                    CommonUtil.sendMsgWithoutData("RcPage", Common.MY_WM_COPY, BaseConn.A8F_CUS_RESEND_ALL_SAVE_LOAD_RECALL_COPY, BaseConn.RESEND_SAVE_NAME);
                                }
                                if (danteConn.getResendFlag(BaseConn.RESEND_ALL_SAVE_LOAD))
                                {
                                    if (devManager.loadDev != null)
                                    {
                                        devManager.loadDev.IsLoad = true;
                                        devManager.ResetAllSaveLoadDevice(devManager.loadDev);
                                    }
                                    danteConn.changeBool(BaseConn.RESEND_ALL_SAVE_LOAD, false);
                                    CommonUtil.sendMsgWithoutData("AllSaveWindow", Common.MY_WM_COPY, BaseConn.A8F_CUS_SAVED_SCENE_REC, 0);
                                    CommonUtil.sendMsgWithoutData("AllSaveWindow", Common.MY_WM_COPY, BaseConn.FRESH_ALL_SAVE_DEV_LIST, 0);
                                }
                                if(devManager.isLoadALL){
                                    ConsoleUtil.Log("接收到m802RC Load All Load success 返回");
                                    FreshAllLoadDevName(appId, devId);
                                    CommonUtil.sendMsgWithoutData("DeviceConfigPage", Common.MY_WM_COPY, BaseConn.AllSaveWindows_CUSTOMSAVED_LOAD_SUCCESS, 0);
                                    CommonUtil.sendMsgWithoutData("DeviceInfoPage", Common.MY_WM_COPY, BaseConn.AllSaveWindows_CUSTOMSAVED_LOAD_SUCCESS, 0);
                                }
                            }
                        }
                        // RVC100D and RPM200 form one if/else chain. RVC100D checks
                        // RESEND_AUTO_ASSIGN and RESEND_Save_Load_All instead of the RC models'
                        // flags.
                        if (appId == DeviceManager.RVC100D_ID)
                        {
                            if (resendID == 155)
                            {
                                CommonUtil.printAryByte("接收到RVC100D_ID-ACK返回===", datas);
                                if (danteConn.getResendFlag(BaseConn.RESEND_AUTO_ASSIGN))
                                {
                                    danteConn.changeBool(BaseConn.RESEND_AUTO_ASSIGN, false);
                                }
                                if (danteConn.getResendFlag(BaseConn.RESEND_Save_Load_All))
                                {
                                    if (devManager.loadDev != null)
                                    {
                                        devManager.loadDev.IsLoad = true;
                                        devManager.ResetAllSaveLoadDevice(devManager.loadDev);
                                        ConsoleUtil.Log("devid RCT loading=============" + devManager.loadDev.StrDevId);
                                    }
                                    danteConn.changeBool(BaseConn.RESEND_Save_Load_All, false);
                                    CommonUtil.sendMsgWithoutData("AllSaveWindow", Common.MY_WM_COPY, BaseConn.A8F_CUS_SAVED_SCENE_REC, 0);
                                    CommonUtil.sendMsgWithoutData("AllSaveWindow", Common.MY_WM_COPY, BaseConn.FRESH_ALL_SAVE_DEV_LIST, 0);
                                }
                                if(devManager.isLoadALL){
                                    ConsoleUtil.Log("接收到接收到RVC100D_ID Load All Load success 返回");
                                    FreshAllLoadDevName(appId, devId);
                                    CommonUtil.sendMsgWithoutData("DeviceConfigPage", Common.MY_WM_COPY, BaseConn.AllSaveWindows_CUSTOMSAVED_LOAD_SUCCESS, 0);
                                    CommonUtil.sendMsgWithoutData("DeviceInfoPage", Common.MY_WM_COPY, BaseConn.AllSaveWindows_CUSTOMSAVED_LOAD_SUCCESS, 0);
                                }
                            }
                         }
                        else if (appId == DeviceManager.RPM200_ID)
                        {
                            CommonUtil.printAryByte("接收到RPM200_ID-ACK返回===", datas);
                        } 
                       

                        // Every ACK from a non-matrix device updates the ACK count for this ip,
                        // appId and devId, whatever command it acknowledges.
                        dataConvert.convertRecAckCountData(ip,appId,devId);


                        break;
                    //device info ack
                    case BaseConn.F_SUB_ACK:
                        // Sub-device info is handled only when it comes from the type of the
                        // currently selected sub-device. RIO200 replies also update its name and
                        // the IO822 page.
                        if (devManager.curSubDevice != null)
                        {
                            if (devManager.curSubDevice.AppId == appId)
                            {
                                CommonUtil.printAryByte("接收到Sub All info 返回===", datas);
                                if (appId == DeviceManager.RIO_200_ID)
                                {
                                    dataConvert.convertSubDevNameData(obj, appId, devId, datas);
                                    CommonUtil.sendMsgWithoutData("IO822Page", Common.MY_WM_COPY, BaseConn.F_SUB_ACK, devId);
                                }
                                CommonUtil.sendMsgWithoutData("DeviceConfigPage", Common.MY_WM_COPY, BaseConn.F_SUB_ACK, 0);
                                CommonUtil.sendMsgWithoutData("DeviceInfoPage", Common.MY_WM_COPY, BaseConn.F_SUB_ACK, 0);
                            }
                        }
                        break;
                    //send  change dev name
                    case 89:
                        // Same gating as F_SUB_ACK, but RIO200 names go through
                        // convertRdDevNameData, and the pages still receive F_SUB_ACK as the
                        // message code.
                        if (devManager.curSubDevice != null)
                        {
                            if (devManager.curSubDevice.AppId == appId)
                            {
                                CommonUtil.printAryByte("接收到F_RD_CHANGE_NAME 返回===", datas);
                                if (appId == DeviceManager.RIO_200_ID)
                                {

                                    dataConvert.convertRdDevNameData(obj, appId, devId, datas);
                                    CommonUtil.sendMsgWithoutData("IO822Page", Common.MY_WM_COPY, BaseConn.F_SUB_ACK, devId);
                                }
                                CommonUtil.sendMsgWithoutData("DeviceConfigPage", Common.MY_WM_COPY, BaseConn.F_SUB_ACK, 0);
                                CommonUtil.sendMsgWithoutData("DeviceInfoPage", Common.MY_WM_COPY, BaseConn.F_SUB_ACK, 0);
                            }
                        }
                        break;

                }
            } 
            
            
        }

        /// <summary>
        /// Copies the device name from the first loadListDev entry matching AppId and DeviceId onto
        /// the device GetLoadAllDevFromMap returns for the same IDs. If either lookup finds
        /// nothing, only the log line is written.
        /// </summary>
        public void FreshAllLoadDevName(int appID, int devID)
        {
            Device srcDev = null, targetDev = null;
            for (int i = 0; i < devManager.loadListDev.Count; i++)
            {
                Device tempDev = devManager.loadListDev[i];
                if (appID == tempDev.AppId && devID == tempDev.DeviceId)
                {
                    srcDev = tempDev;
                    break;
                }
            }
            targetDev = devManager.GetLoadAllDevFromMap(appID, devID);
            ConsoleUtil.Log("loaddev Name ===" + (srcDev != null ? srcDev.DeviceName : "") + "==Target Name======" + (targetDev != null ? targetDev.DeviceName : ""));
            if (targetDev != null && srcDev != null)
                targetDev.DeviceName = srcDev.DeviceName;

        }
        /// <summary>
        /// Big-endian 16-bit value from bytes 11–12, e.g. 0x00,0x53 gives 83; the packet must hold
        /// at least 13 bytes.
        /// </summary>
        public int GetSubCMD(byte[] datas)
        {
            return datas[11] * 256 + datas[12];
        }

        /// <summary>
        /// Copies one segment's payload, which starts at byte 25 of the packet, into the reassembly
        /// buffer at dataStart * 470. The offset is computed as long so the range check cannot
        /// overflow. Segments with negative length, more payload than the packet holds after byte
        /// 25, or an end past the buffer are logged and dropped, leaving the buffer unchanged. For
        /// example, dataStart 8 with length 48 ends at 3808 and fits a scene buffer, while length
        /// 49 is rejected.
        /// </summary>
        private static void CopyPacketSegment(byte[] datas, byte[] target, int dataStart, int length)
        {
            long offset = (long)dataStart * 470;
            if (length < 0 || datas.Length - 25 < length || offset + length > target.Length)
            {
                ConsoleUtil.Log("packet segment out of range, start=" + dataStart + " len=" + length);
                return;
            }
            Array.Copy(datas, 25, target, (int)offset, length);
        }

        /// <summary>
        /// Broadcasts the scene-recall message, with parameter 0, to the ten windows and pages that
        /// show A8 state.
        /// </summary>
        public void SendMsg2AllPageForRecall()
        {
            CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, BaseConn.A8F_CUS_SAVED_SCENE_REC, 0);
            CommonUtil.sendMsgWithoutData("DeviceConfigPage", Common.MY_WM_COPY, BaseConn.A8F_CUS_SAVED_SCENE_REC, 0);
            CommonUtil.sendMsgWithoutData("DeviceInfoPage", Common.MY_WM_COPY, BaseConn.A8F_CUS_SAVED_SCENE_REC, 0);
            CommonUtil.sendMsgWithoutData("DspPage", Common.MY_WM_COPY, BaseConn.A8F_CUS_SAVED_SCENE_REC, 0);
            CommonUtil.sendMsgWithoutData("MatrixPage", Common.MY_WM_COPY, BaseConn.A8F_CUS_SAVED_SCENE_REC, 0);
            CommonUtil.sendMsgWithoutData("GainPage", Common.MY_WM_COPY, BaseConn.A8F_CUS_SAVED_SCENE_REC, 0);
            CommonUtil.sendMsgWithoutData("DuckerPage", Common.MY_WM_COPY, BaseConn.A8F_CUS_SAVED_SCENE_REC, 0);
            CommonUtil.sendMsgWithoutData("SystemPage", Common.MY_WM_COPY, BaseConn.A8F_CUS_SAVED_SCENE_REC, 0);
            CommonUtil.sendMsgWithoutData("AutoMixerPage", Common.MY_WM_COPY, BaseConn.A8F_CUS_SAVED_SCENE_REC, 0);
            CommonUtil.sendMsgWithoutData("FbcPage", Common.MY_WM_COPY, BaseConn.A8F_CUS_SAVED_SCENE_REC, 0);
        }

        public void CutData(byte[] datas)
        {
        }

        /// <summary>
        /// 更新在线的设备
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="ip"></param>
        /// <param name="datas"></param>
        public void convertRefreshDevData(DispatcherObject obj,string ip, byte[] datas)
        {
            // The work runs inside the delegate passed to CommonUtil.Echo with the given
            // DispatcherObject. It finds or creates the Device for this appId, devId and ip, then
            // fills it from the discovery packet. It files the device by ip in devMap, or in
            // extendDevMap for appId 34, and A8 devices also join listMainDev.
            CommonUtil.Echo(obj,()=> {
                int appId = datas[12];
                int devId = 0;
                // Each ID byte becomes upper-case hex, where zero is written "00" but other values
                // under 16 give one digit. StrDevId joins the two and, when shorter than 4
                // characters, gets one leading 0: high 0x01 and low 0 give "1"+"00" = "100",
                // stored as "0100".
                string devH = datas[13]==0?"00": Convert.ToString(datas[13], 16).ToUpper();
                string devL = datas[14] == 0 ? "00" : Convert.ToString(datas[14], 16).ToUpper();
                devId = datas[13] + datas[14];
                Device dev = devManager.GetMainDevFromID( appId, devId, ip);
                if(dev == null)dev=new Device();
                dev.StrDevId = devH + devL;
                if(dev.StrDevId.Length<4) dev.StrDevId = dev.StrDevId.Insert(0, "0");
                dev.RdDevId = devL;
                dev.HDevId = datas[13];
                // ConfigId reads the high byte's hex digits as a decimal number, e.g. 0x12 becomes
                // 12.
                dev.ConfigId =Convert.ToInt32( Convert.ToString(datas[13],16));
                ConsoleUtil.Log("devID========" + dev.StrDevId);
                dev.LDevId = datas[14];
                dev.Ip = ip;
                dev.DanteIp = ip;
                dev.AppId = appId;

                dev.DeviceId = devId;
                // A reported device is marked online; a low ID byte of 0 marks it as the main
                // matrix system.
                dev.Online = 1;
                dev.Status = "Online";
                if (datas[14] == 0)
                    dev.Detail = "Main Matrix System";
                // The name is the 16 bytes at 15–30. Zero bytes become spaces so that Trim removes
                // the padding.
                byte[] devNames = new byte[16];
                for (int i = 15, j = 0; i < 31; i++, j++)
                {
                    devNames[j] = datas[i]==0?(byte)32: datas[i];
                }

                // ConnDeviceName is the same trimmed name with the preDevTitle prefix.
                dev.ConnDeviceName = preDevTitle+CommonUtil.ConverASCIIByte2String(devNames).Trim();
                dev.DeviceName = CommonUtil.ConverASCIIByte2String(devNames).Trim();
                string lanmac = "";
                try
                {
                    // Version uses the same hex-digits-as-decimal reading: 0x55 gives 55 and
                    // StrVersion "v5.5". A byte with a hex letter, such as 0x5A, makes ToInt32
                    // throw. The catch only logs, leaving Version, StrVersion and VerLock
                    // unchanged for this packet.
                    dev.Version = Convert.ToInt32(Convert.ToString(datas[31], 16));
                    string versionTag = dev.Version + "";
                    dev.StrVersion = "v" + versionTag.Insert(1, ".");
                    GetVersionLock(ref dev);
                    ConsoleUtil.Log("appid---" + appId + "----version----" + dev.Version + "----" + dev.StrVersion);
                }
                catch (Exception e)
                {
                    ConsoleUtil.Log("--deviceinfo version exception----" + e.StackTrace.ToString());
                }

                //macAddr
                if (appId == DeviceManager.A8_ID)
                {
                    // For A8 devices bytes 33–38 are the MAC, so MacAddr must hold six entries.
                    // StrMac concatenates them as decimal numbers. lanmac writes upper-case hex
                    // joined by '-', with zero as "00" and other values unpadded, e.g. 0x0A shows
                    // as "A". LanMac comes from CommonUtil.GetRemoteMac for the sender ip.
                    dev.StrMac = "";
                    for (int index = 33, j = 0; index < 39; index++, j++)
                    {
                        dev.MacAddr[j] = datas[index];
                        dev.StrMac += datas[index];

                        //Computer mac addr
                        if (index != 38)
                        {
                            if(datas[index]==0)
                                lanmac += "00" + "-";
                            else
                            lanmac = lanmac + String.Format("{0:X}", datas[index]) + "-";
                        }else{
                           if(datas[index] == 0)
                                lanmac +="00";
                            else
                            lanmac = lanmac + String.Format("{0:X}", datas[index]);
                        }                        
                    }
                    dev.StrMacIp =ip+" : "+ lanmac;
                    dev.LanMac = CommonUtil.GetRemoteMac(ip);
                    dev.DefConfigIp = "DANTE IP : " + ip;
                    dev.DefConfigMac = "MAC : " + dev.LanMac;
                    ConsoleUtil.Log("StrMac========" + dev.StrMac);
                    ConsoleUtil.Log("LanMac========" + dev.LanMac);

                }

                // Devices are grouped per sender ip: a new ip gets a fresh list holding this
                // device, while an existing list goes through AddDev.
                Dictionary<string, ObservableCollection<Device>> devMap = appId == 34 ? devManager.extendDevMap : devManager.devMap;
                if (!devMap.ContainsKey(ip))
                {
                    ObservableCollection<Device> list = new ObservableCollection<Device>();
                    list.Add(dev);
                    devMap.Add(ip, list);
                }
                else
                {
                    ObservableCollection<Device> list = devMap[ip];
                    devManager.AddDev(ref list, dev);
                }
                
                if (appId == DeviceManager.A8_ID)
                {
                    devManager.AddDev(ref devManager.listMainDev, dev);
                }
            });
        
        }

        /// <summary>
        /// Sets VerLock when Version is below the minimum for the device's AppId; other device
        /// types keep VerLock as it was. It must run after Version is parsed, as
        /// convertRefreshDevData does.
        /// </summary>
        public void GetVersionLock(ref Device dev)
        {
            if(dev.AppId == DeviceManager.A8_ID)
            {
                dev.VerLock = dev.Version<A8_VERSION?true:false;
            }else if(dev.AppId == DeviceManager.RVA_200_ID||dev.AppId == DeviceManager.RVC1000_ID)
            {
                dev.VerLock = dev.Version < RVA_VERSION ? true : false;
            }else if(dev.AppId == DeviceManager.RIO_200_ID)
            {
                dev.VerLock = dev.Version < RIO_VERSION ? true : false;
            }else if(dev.AppId == DeviceManager.RPM200_ID)
            {
                dev.VerLock = dev.Version < RPM_VERSION ? true : false;
            }else if(dev.AppId == DeviceManager.RVC100D_ID)
            {
                dev.VerLock = dev.Version < RVC100_VERSION ? true : false;
            }
        }

        /// <summary>
        /// Returns the picture for a device type; any unrecognised appId falls back to the A8
        /// image.
        /// </summary>
        public BitmapImage GetDeviceImg(int appId)
        {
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
            else
                return CommonUtil.getImageFromStream(DeviceManager.A8_IMG);
        }

    }
}
