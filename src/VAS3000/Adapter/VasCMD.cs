/*
 * Holds the integer function codes and message IDs that other code puts into, or matches against,
 * device and window messages, plus a few window class names and three process-wide flags. The
 * codes are grouped loosely by feature: device discovery and naming, DSP parameter blocks such as
 * gate, EQ, compressor and delay, presets and surveillance data, log and error messages, firmware
 * update steps, and window-to-window message IDs. Several names share one value, so a switch on
 * these constants can use only one name from each such pair as a case label. The static bool and
 * string fields are mutable, and every caller in the process shares them.
 */
using VAS3000.OsMacros;
using VAS3000.DeviceCMD;
using MultiNetworkInterfaceLib;
namespace VAS3000.Adapter {
    // Function code
    public static class VasCMD
    {
        /// <summary>
        /// 0xE6 to 0xE8 form one block for the message set: load to the device, recall from it, and
        /// restore its default. 0xE9 and 0xEA below close and open the main device broadcast.
        /// </summary>
        public const int F_DefaultSetRFM700MSG              = 0xE8;
        public const int F_LoadtoRPM700_MsgToDevice         = 0xE6;
        public const int F_RecallRPM700_MsgFromDev          = 0xE7;

        public const int ScanNetworkIPAdress_Type = 7;			//	scan network ip address
        public const int F_ChangeDeviceID_Type = 8;			   // change device id

        public const int F_CloseMainDevBrocast = 0xE9;
        public const int search_mdev=9;
        public const int Get_Zones_Name = 0xB6;

        public const int F_PCGetDeviceInfo = 0xC;		// pc get device information
        public const int F_ScanDeviceID = 3;			//  scan network Device ID
        public const int F_LoadfromDevice = 0x5D;
        public const int F_GetDanteInfo = 6;			//  get Dante information

        public const int F_NetworkRouting = 0x8d;

        // device scan command@
        public const int device_scan_cmd =0x0D;
        public const int device_scanLT_cmd=0xA;
        public const int device_scan_FAULT = 0xB;
        /// <summary>
        /// At 0x109 (265), this code is too large for one byte, unlike the codes around it.
        /// </summary>
        public const int LT_dev_set_name=0x109;//設定名稱

        //計時廣播進入頁面
        public const int Enter_200BGM_Timer_Setting_Page = 0xE2;
        public const int Leave_200BGM_Timer_Setting_Page = 0xE3;

        //PX device count cmd
        public const int PX_SEND_CONFIG_CMD					=0x5A; // send configure data
        public const int PX_READ_CONFIG_CMD					=0x5B; // recall configure data
        public const int PX_SEND_surveillance_CMD			=0x63;
        public const int PX_READ_surveillance_CMD			=0x62;


#region EQ CMD


/// <summary>
/// Codes 67 to 74 come in input/output pairs: each odd value is the input side and the next even
/// value is the output side, for gate, EQ, compressor and delay.
/// </summary>
public const int F_InputExpGATE   = 67;
public const int F_OutputExpGATE  = 68;
public const int F_InputEQ        = 69;
public const int F_OutputEQ       = 70;
public const int F_InputCOMP      = 71;
public const int F_OutputCOMP     = 72;
public const int F_InputDelay     = 73;
public const int F_OutputDelay    = 74;
public const int F_DuckerParameter= 75;
public const int F_DuckerInputMixer= 76;

public const int F_DuckerGainInsert= 100;

/// <summary>
/// Alias of F_InputEQ, so the 40D EQ message and the input EQ message carry the same code, 69.
/// </summary>
public const int F_40DEQ		 = F_InputEQ;
public const int F_40DALLEQ		 = 0xC2;
public const int F_40DFlat		 = 0xB7;
public const int F_40DMeter		 = 0xD1;
public const int F_RDPortOutSourceSet = 77;
public const int F_MatrixMixer   = 78;
public const int F_PagingMixer   = 79;
public const int F_ReadStatus    = 80;
public const int F_KHz20Enable   = 81;
public const int F_Ack           = 82;
public const int F_InputEQFlat   = 83;
public const int F_OutEQFlat     = 84;
public const int F_Copy          = 85;
public const int F_LoadtoVASZonePreset= 86;
public const int F_RecallVASZonePreset= 87;
public const int F_ReturnMSGTimerConfigToPC = 0xA4;
public const int F_LoadMSGTimerConfigFromPC = 0xA5;
public const int F_ReturnRECFileListToPC	= 0xDE;
public const int F_RECFileListSD			= 0xE1;
public const int F_RECFilePlay				= 0xDF;
public const int F_RECFileStop				= 0xE0;

#endregion
/// <summary>
/// Several values in this block are repeated further down: 90 is also F_LoadtoVAS3606, 91 is
/// F_ReturnDeviceConfigToPC, 92 is F_SystemInitialize (0x5C) and 93 is F_LoadfromDevice (0x5D).
/// </summary>
public const int F_RdDevInfo		=89;
public const int F_WrDevInfo		=88;
public const int F_ReChName			=90;
public const int F_StoreSinglePreset=91;
public const int F_RecallSinglePreset=92;
public const int F_LoadFromPC		=93;
public const int F_ReturnDefaultSetting=95;

public const int F_LoadtoVAS3606 = 90;
public const int F_ReturnDeviceConfigToPC = 91;

public const int F_SystemInitialize = 0x5C;
public const int F_SystemInitialize_finish =0xA6;
public const int F_LoadDSPSettingFromPC = 94;
public const int F_LogMessageFromDev = 0x96;//0x96(150)
public const int F_ErrorMessageFromDev = 0x97;//0x97(151) 
public const int F_ClearLogMessage = 0x98;//0x98(152)
public const int F_ClearErrorMessage  = 0x99;//0x99(153) 
    

public const int F_MutiPackageFault  = 0xAA;
public const int F_MutiPackageSuccess  = 0xAB;
    
public const int F_LoadtoRPM_ToDevice = 0xC8;    
public const int F_RecallRPM_SetToPC = 0xC9;    
public const int F_ReturnDSPSettingToPC = 97;
public const int F_DeleteSinglePreset = 98;
/// <summary>
/// 98 is also F_DeleteSinglePreset. The 64-channel surveillance pair below uses 0xCA and 0xCB
/// instead of 99 and 98.
/// </summary>
public const int F_RecallVASSurveilance	=98;
public const int F_LoadtoVASSurveilance	=99;
    
public const int F_RecallVAS64Surveilance	=0xCB;
public const int F_LoadtoVAS64Surveilance	=0xCA;
    
public const int F_DefaultSet3606		=180;
    
public const int F_DefaultSetRFM = 0xCC;

public const int RecallBGMFileList		=0xDC; 
public const int F_Mute = 101;
public const int F_MemoryExport = 102;
public const int F_MemoryImport = 105;
public const int F_MemoryImportAck = 106;
/// <summary>
/// 133 is also F_BGMSelect in the ASCII command block below.
/// </summary>
public const int F_BordcastEvent = 133;
/// <summary>
/// ACK_CMD (15) and F_Ack (82) are separate values.
/// </summary>
public const int ACK_CMD                = 15;
public const int F_WrDevSerialNO                = 107;
public const int F_SetPageZoneIndex		=108;
public const int F_RelayControl = 0x6D;
public const int F_FBCSetting = 0x6E;
public const int F_GetFBCStatus = 0x6F;
        public const int F_FBCSetup = 0x70;
public const int F_GetInitalDevList = 0xA3;
public const int F_DRAMEVAN40D_48V = 0xD7;
public const int F_DRAMEVAN40D_MIC = 0xD8;

//TCP IP parameter setting msg
public const int MSG_TCP_ParaConnected = 0x2BC;
public const int F_OpenMainDevBrocast = 0xEA;
    
    
    // ASCII command
 public   const int F_InpuGain = 120;
/// <summary>
/// These ASCII command codes step by two, from 120 (input gain) to 126 (output phase). 121, 123 and
/// 125 are not assigned here.
/// </summary>
public  const int F_InpuPhase = 122;
public  const int F_OutputGain = 124;
public  const int F_OutputPhase = 126;
public  const int F_BGMSelect = 133;
public  const int F_AutoMixerCHSelect = 134;
public  const int F_ResetToFactorySetting = 135;
public  const int F_ReadLockPWD = 137;
/// <summary>
/// 888 is far above the other codes in this block and, like 0x109, does not fit in one byte.
/// </summary>
public  const int F_ReadLockPWDUpdate = 888;
public  const int F_WriteLockPWD = 138;
/// <summary>
/// The firmware update steps use 238 and 239 to enter in-application programming, 240 while
/// programming, 241 to finish and 224 to leave the mode.
/// </summary>
public const int IAP_MODE_EXIT = 224;
public const int IAP_PROGRAMING = 240;
public const int IAP_FINISH     = 241;
public const int IAP_ENTER_IN_APP     = 238;
public const int IAP_MODE_ENTER_READY = 239;
public const int F_DSPFirmwareUpdate    = 0xF2;
public const int F_UpdateProgress    = 0xF3;
public const int F_ReadDSPCode    = 0xF4;
public const int F_SendMCUStart = 0xF5;
/// <summary>
/// Mutable process-wide flag. Every reader sees the last value any caller wrote, and nothing in
/// this class resets it.
/// </summary>
public static bool isManualUnlockPwd = false;
public const int F_RVC100D_Recall=0xD4;
public const int F_RecallCurrentScene = 0xD5;
#region 2024.03.14 all page  pass msg with messagetransfer class
/// <summary>
/// Window message IDs, kept apart from the device function codes: 0x500 to 0x508 for device pages,
/// 0x601 and 0x602 for the main window, 0x707 for the load LED form, and 0xFFFD for the disconnect
/// notice.
/// </summary>
public const int MatrixA8_MSG_Transfer = 0x501;
public const int LoadLed_MSG_Transfer = 0x707;
public const int MainWindow_MSG_Transfer = 0x601;
public const int WM_Msg_Exit = 0x602;
public const int RVA200_MSG_Transfer = 0x500;
public const int RPM200_MSG_Transfer = 0x504;
public const int RVC1000_MSG_Transfer = 0x508;
public const int ChangeDevName_MSG_Transfer = 0x502;
public const int MSG_NoticeDisconnect = 0xFFFD;
/// <summary>
/// Declared static but neither const nor readonly, so these class-name strings can be reassigned at
/// run time and every reader then sees the new value.
/// </summary>
public static string MatrixGUIClass = "MatrixPage";
public static string LoadLEDGUIClass = "LoadLEDForm";
    
public static string RVAGUIClass = "RVADevPage";
public static string RPMGUIClass = "RPM200Page";

#endregion

        /// <summary>
        /// Like isManualUnlockPwd, these two flags start false and are shared across the whole
        /// process.
        /// </summary>
        public static bool isDSPRun = false;
        public static bool isEQRunning = false;
        //Define RVCSeriesWnd GUI MSG
        public static string RVCUIClass = "RVCSeriesWnd";
        public static string CGNewDevNameGUIClass = "CNewDeveName";
        public static string CMainWindowGUIClass = "MainWindow";
    }

    


}
