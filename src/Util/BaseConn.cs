using LanleVio.bean;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;

namespace LanleVio.Util
{
    /// <summary>
    /// Base of the two device links, DanteConn (A8, UDP multicast) and Connect (X86, TCP). It holds
    /// the frame function codes the receive side switches on (bytes 9-10 of a frame, the same
    /// numbers as Command's F_ codes), the resend-flag ids (keys 0..29 of resendBuffer), the window
    /// message ids posted with them, and the ACK heartbeat and resend logic both links share.
    /// </summary>
    public abstract class BaseConn
    {
        //frame function codes
        public const int F_SUB_ACK = 3;
        public const int F_Dante_Rout_Rec_Recall = 6;
        public const int A8F_GET_IN_GATE = 67;
        public const int A8F_GET_EQ = 69;
        public const int A8R_GET_EQ = 70;
        public const int A8F_GET_COMP = 71;
        public const int A8R_GET_COMP = 72;
        public const int A8F_DELAY = 73;
        public const int A8R_DELAY = 74;
        public const int A8F_DUCKER = 75;
        public const int A8F_GET_DUCK_PRIORITY = 76;
        public const int A8F_MATRIX_ON_OFF = 78;
        public const int A8FSET_SENSITIVE = 81;
        public const int A8FRD_ACK = 82;
        public const int A8F_GET_48V_VAR = 86;
        public const int F_Auto_Mixer_Effect = 87;
        public const int A8FRD_CHANGE_NAME = 88;
        public const int A8F_CHANNEL_NAME_REC = 90;
        public const int A8F_SAVE_PRE_SCEN = 93;
        public const int A8F_CUS_SAVED_SCENE_REC = 96;
        public const int A8F_Save_Preset_Name = 97;
        public const int A8_NAME_PRESET_REC = 97;
        public const int A8F_METER_REC = 99;
        public const int A8F_MUTE_GROUP = 101;
        public const int F_EXP_TO_PC = 102;
        public const int A8R_EXP_TO_PC = 105;
        public const int F_IMP_TO_DEV = 106;
        public const int A8FSYS_RELAY = 109;
        public const int A8F_FBCSet_FLAT = 110;
        public const int F_FBC_Status = 111;
        public const int A8F_FBC_DYN_FLAT = 112;
        public const int A8F_BASIC_GAIN = 120;
        public const int A8F_GET_INVER_PHA = 122;
        public const int A8R_BASIC_GAIN = 124;
        public const int A8R_INVERT = 126;
        public const int A8F_Auto_Mixer = 134;
        public const int A8F_GET_LOCK = 137;
        public const int F_Dante_Rout_Changed = 141;
        public const int F_GET_DANTE_CHNAME = 148;
        public const int F_RM800_BASIC = 150;
        public const int F_RM800_ZONE_1 = 151;
        public const int F_RM800_ZONE_2 = 152;
        public const int F_GET_FACTORY_RECALL = 156;
        public const int A8F_SYS_GPI = 157;
        public const int A8F_ACK_PACK_CMD_REC = 164;
        public const int A8F_CUT_SUC_REC = 165;
        public const int A8F_VOLUME_PRIORITY = 168;
        public const int A8F_STOP_METER_REC = 169;
        public const int A8F_EMGNCY_OUT = 172;

        //positions in cmdList where the RM800 zone segments start (3 segments each)
        public const int F_RM800_ZONE_1_FLAG = 3;
        public const int F_RM800_ZONE_2_FLAG = 6;
        public const int FOUR_SIZE = 4;
        public const int INTERVAL_500 = 500;
        public const int INTERVAL_1000 = 1000;
        public const int INTERVAL_2000 = 2000;
        public const int INTERVAL_6000 = 6000;

        //resend-flag ids, keys of resendBuffer; the numbers are the ids the pages pass to CheckResend/changeBool
        public const int A8F_LoadSavePage_Recall = 0;
        public const int RESEND_RECALL = 0;
        public const int A8F_LoadSavePage_Recall_Default = 1;
        public const int RCTPage_NormalRecall = 2;
        public const int RPMPage_NormalRecall_Zone2 = 3;
        public const int A8F_LoadSavePage_Save_Load = 4;
        public const int A8F_LoadSavePage_Copy = 5;
        public const int A8F_AllSaveWindow_GetDevName = 6;
        public const int A8F_LoadSavePage_Recall_Copy = 7;
        public const int A8F_DeviceConfigPage_SetLockSingal = 8;
        public const int A8F_LoadSavePage_PCCN = 9;
        public const int RESEND_AUTO_ASSIGN = 10;
        public const int MSG_DANTE_ROUT_RECALL = 11;
        public const int A8F_LoadSavePage_Recall_Zone2 = 12;
        public const int RESEND_Save_Load_All = 13;
        public const int RESEND_SAVE_NAME = 14;
        public const int RESEND_SAVE_BASIC_BY_DEVICE_ID = 14;
        public const int RESEND_ALL_SAVE_LOAD = 15;
        public const int RPMPage_NormalRecall = 16;
        public const int RESEND_RM_RECALL = 16;
        public const int A8F_LoadSavePage_Recall_Save_Load_Switch = 17;
        public const int A8F_DeviceConfigPage_SetLockId = 19;
        public const int A8F_LoadSavePage_LoadII = 20;
        public const int RESEND_BLOCK_DEVICE_ID = 20;
        public const int A8F_DeviceConfigPage_SetLockAll = 21;
        public const int A8F_EmergencyPage_SentEmergencyOut = 22;
        public const int A8F_EmergencyPage_SentEmergencyUndo = 23;
        public const int A8F_SysPage_SetGPI = 24;

        //window message ids (wParam of CommonUtil.sendMsgWithoutData)
        public const int RESEND_ACK_COUNT = 3;
        public const int A8F_DeviceConn_Resend_000 = 100;
        public const int A8F_INIT_DEV_DATA = 106;
        public const int F_PC_CONTROLLER_ZONE_2 = 590;
        public const int A8F_CUS_RESEND_ALL_SAVE_LOAD_RECALL_COPY = 593;
        public const int MSG_PC_OP_SUCCESS = 602;
        public const int F_GET_ConfigIP = 606;
        public const int MSG_DELAY_TIME = 609;
        public const int FRESH_ALL_SAVE_DEV_LIST = 610;
        public const int AllSaveWindows_CUSTOMSAVED_LOAD_SUCCESS = 611;

        public bool conn = false;
        public bool ackLock = false;
        public int maxResend = 4;
        public int curResend = 0;
        public int delayResendTime = 5000;
        public Dictionary<int, bool> resendBuffer;
        protected ObservableCollection<Device> devList;

        protected BaseConn()
        {
            resendBuffer = new Dictionary<int, bool>();
            for (int i = 0; i < 30; i++)
            {
                resendBuffer.Add(i, false);
            }
        }

        public abstract void NotifySendThread(byte[] cmd);

        /// <summary>
        /// Writes one frame on the link; the ACK heartbeat sends through it.
        /// </summary>
        protected abstract void SendFrame(byte[] cmd);

        public abstract void closeSocket();

        public void changeBool(int id, bool flag)
        {
            resendBuffer[id] = flag;
        }

        public bool getResendFlag(int id)
        {
            return resendBuffer[id];
        }

        public void ResetDelayTime(int time)
        {
            this.delayResendTime = time;
        }

        public void FreshAckLock(bool ackLock)
        {
            this.ackLock = ackLock;
        }

        /// <summary>
        /// Runs on a pool thread. It resends cmdDatas every `time` ms until resendBuffer[cmdType]
        /// is cleared elsewhere through changeBool. With maxResend 4, the pre-increment loop sends
        /// 3 resends; after a further time+1000 ms with the flag still set, MainWindow gets message
        /// 592. cmdType must be a key from 0 to 29, or the indexer throws.
        /// </summary>
        public void CheckResend(int cmdType,byte[] cmdDatas,int time)
        {
            Task.Factory.StartNew(() =>
            {
                // curResend is one shared field, so two overlapping CheckResend calls advance the
                // same counter and each loop ends early.
                curResend = 0;
                this.delayResendTime = time;
                resendBuffer[cmdType] = true;
                try
                {
                    while (++curResend < maxResend)
                    {
                        Thread.Sleep(delayResendTime);
                        if (resendBuffer[cmdType])
                        {
                            NotifySendThread(cmdDatas);
                        }
                        else
                        {
                            return;
                        }
                    }
                    Thread.Sleep(delayResendTime + 1000);
                    if (getResendFlag(cmdType))
                    {
                        if (curResend >= maxResend)
                        {
                            //當前cmdType 超過最大試發次數
                            CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.EXECUTE_ERROR_CUT, cmdType);
                        }
                    }
                }
                catch (Exception e)
                {
                    ConsoleUtil.Log("Resend cmd error==" + e.StackTrace.ToString());
                }

            });
        }

        public void SendACK()
        {
            SendACK(CancellationToken.None);
        }

        /// <summary>
        /// Each cycle with devices takes about 3.5 s (1500 ms after the send plus 2000 ms), then
        /// signals MainWindow with 106. ackLock only skips the send; the loop keeps sleeping 2 s.
        /// The ACK is built from devList[0] alone. The loop ends when conn is cleared or the token
        /// is cancelled.
        /// </summary>
        protected void SendACK(CancellationToken token)
        {
            try
            {
                while (conn && !token.IsCancellationRequested)
                {
                    if (!ackLock)
                    {
                        if (devList !=null && devList.Count >0)
                        {
                            Command cmd = Command.getInstance();
                            ConsoleUtil.Log("发送Ack======" + devList[0].MeterFlag);
                            SendFrame(cmd.CMD_ACK(devList[0]));
                            Thread.Sleep(1500);
                            CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.FRESH_ONLINE_STATUS, 0);
                        }
                        else
                        {
                            Thread.Sleep(1000);
                            ConsoleUtil.Log("ack null.....");
                        }
                    }
                    Thread.Sleep(2000);
                }
            }
            catch (Exception e)
            {
                ConsoleUtil.Log("發送ACK異常");
                ConsoleUtil.Log(e.StackTrace.ToString());
                closeSocket();
            }
        }
    }
}
