namespace LanleVio.Util
{
    /// <summary>
    /// Message ids, brush indexes and window kinds used by the M-800RM page. The message ids are
    /// the numbers the other pages send for the same jobs.
    /// </summary>
    public static class ConstString
    {
        public const int CMD_WM_DEVQUERY = 500;
        public const int CMD_WM_DEVQUERY_CALLBACK = 500;

        //to MainWindow
        public const int CMD_WND_DEV_MAINWND = 100;
        public const int CMD_WND_RESEND = 609;

        //to the device pages
        public const int CMD_WND_ETHER_GETDATA = 3;

        //M800RMPage's own cases, and the zone frame codes
        public const int CMD_WND_QUERY_M800PRE = 102;
        public const int CMD_WND_BTN_PWD_M800PRE = 103;
        public const int CMD_WND_BTN_UNLOCK_M800PRE = 104;
        public const int CMD_WND_CONN_M800PRE = 106;
        public const int CMD_WND_SEL = 150;
        public const int CMD_WND_BTN_BASIC_M800PRE = 150;
        public const int CMD_WND_BTN_SAVE_M800PRE = 151;
        public const int CMD_WND_SELECT_GET_M800PRE = 152;
        public const int CMD_WND_LOAD_EDIT_NAME = 581;
        public const int CMD_WND_RES_MIGRATION = BaseConn.F_PC_CONTROLLER_ZONE_2;

        //BrushUtil indexes
        public const int SEND_MAX = 2;
        public const int SEND_OFF = 5;
        public const int SEND_RM = BrushUtil.BrushIndex_Bg;

        /// <summary>
        /// SubNameWindow kind: 0 edits the device name, this one a zone name.
        /// </summary>
        public const int WINDOW_NAME_ZONE = SubNameWindow.ZONE;
    }
}
