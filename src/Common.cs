namespace LanleVio
{
    /// <summary>
    /// Names and ids of the page messages that MainWindow sends and handles. The page names are the
    /// names each receiver registers; the ids match the numbers the other senders use. It derives
    /// from the device lists class so that files importing LanleVio.common still reach those lists.
    /// </summary>
    class Common : LanleVio.common.Common
    {
        public const int MY_WM_COPY = 500;

        public const string NAME_MAIN_WINDOW = "MainWindow";
        public const string DEVICE_CONFIG_PAGE = "DeviceConfigPage";
        public const string DEVICE_INFO_PAGE = "DeviceInfoPage";
        public const string DSP_PAGE = "DspPage";
        public const string MATRIX_PAGE = "MatrixPage";
        public const string GAIN_PAGE = "GainPage";
        public const string DUCKER_PAGE = "DuckerPage";
        public const string SYSTEM_PAGE = "SystemPage";
        public const string AUTOMIXER_PAGE = "AutoMixerPage";
        public const string FbcPage = "FbcPage";
        public const string SAVE_LOAD_COPY_PAGE = "SaveLoadCopyPage";
        public const string RC_PAGE = "RcPage";
        public const string RCT_PAGE = "RctPage";
        public const string M800_RM_PAGE = "M800RMPage";
        public const string R_IO822_PAGE = "IO822Page";
        public const string ALLSAVE_WINDOW = "AllSaveWindow";
        public const string NAME_EMERGENCY_WINDOW = "EmergencyWindow";

        public const string ONLINE_ON = "Online";
        public const string OFFLINE_ON = "Offline";

        /// <summary>
        /// MainWindow's own cases. COMMON_LOAD: wpl 0 hides the loading overlay, 1 shows it with
        /// ChannelManager.loadMsg, 2 changes its text. MAIN_BTN_CHANGE is sent the same way.
        /// </summary>
        public const int COMMON_LOAD = 100;
        public const int MAIN_BTN_CHANGE = COMMON_LOAD;
        public const int FRESH_RECALL = 96;
        public const int FRESH_ONLINE_STATUS = 106;
        public const int UDP_RECV_END = 582;
        public const int CLOSE_TCP_FROM_ADDDEVICEWINDOW = 583;
        public const int RESTORE_SUCCESS_LOAD = 584;
        public const int COMM_DEV_REFRESH = 586;
        public const int FRESH_DEVICEINFO = 587;
        public const int DANTE_RELEASE = 589;
        public const int EXECUTE_SUCCESS_CUT = 591;
        public const int EXECUTE_ERROR_CUT = 592;
        public const int CONN_SUCCESS = 593;
        public const int INIT_START_SCAN = 594;
        public const int SORT_DEVICE_LIST = 596;
        public const int RECALL_SCENE = 600;
        public const int SHOW_VISUAL = 603;
        public const int UDP_FRESH_ONLINE = 604;
        public const int CHANGE_METER_STATUS = 605;
        public const int FRESH_CONF_BTN = 606;
        public const int CONFIG_METER_STAT = 609;

        /// <summary>
        /// Ids sent on to the pages; most equal the device frame's function code.
        /// </summary>
        public const int REFRESH_DEV_IO = 3;
        public const int REC_INGATE = 67;
        public const int REC_DUCKER = 75;
        public const int REC_MATRIX = 78;
        public const int REC_SENSITIVE = 81;
        public const int REC_48V = 86;
        public const int REC_AUTOMIXER_OTHER = 87;
        public const int RESET_DEV_NAME = 88;
        public const int RESET_CH_NAME = 90;
        public const int REC_CUR_SCENE = 96;
        public const int REC_PRESETNAME = 97;
        public const int REC_METER = 99;
        public const int FRESH_METER = 99;
        public const int REC_MUTE = 101;
        public const int RESTORE_EXPORT2PC_DATA = 102;
        public const int RESTORE_IMP2DEV_DATA = 106;
        public const int REC_RELAY = 109;
        public const int REC_FBC_SET = 110;
        public const int REC_FBC_STATUS = 111;
        public const int REC_FBC_DYN = 112;
        public const int REC_AUTOMIXER = 134;
        public const int REC_LOCK = 137;
        public const int REC_SUB_M800_BASIC = 150;
        public const int REC_SUB_M800_ZONE = 151;
        public const int REC_CONFIGID = 156;
        public const int REC_GPI = 157;
        public const int REC_VOL_PRIORITY = 168;
        public const int EMG_CLOSE = 172;
        public const int REC_EQ = 503;
        public const int REC_COMP = 504;
        public const int REC_DELAY = 505;
        public const int REC_INVERT = 506;
        public const int REC_EQFLAT = 507;
        public const int REC_GAIN = 508;
        public const int RECALL_WHEN_IMPORTPRESET = 598;
        public const int MSG_IDENTY = 607;
        public const int DEMO_PAGE_INIT = 608;
    }
}
