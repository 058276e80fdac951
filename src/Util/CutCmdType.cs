namespace LanleVio.Util
{
    /// <summary>
    /// Ids MainWindow gets back with a success or failure report. The resend ids are the keys
    /// the pages pass to CheckResend (0..29, as BaseConn's); the others are the function codes of
    /// chunked (cut) transfers, which DanteConn reports when they time out.
    /// </summary>
    public static class CutCmdType
    {
        //resend ids
        public const int RECALL_DATA = 0;
        public const int LOAD_BLOCK_PRESET = 4;
        public const int SAVE_BLOCK_PRESET = 5;
        public const int DELETE_BLOCK_PRESET = 6;
        public const int COPY_BLOCK_PRESET = 7;
        public const int SET_PASSWORD = BaseConn.A8F_DeviceConfigPage_SetLockSingal;
        public const int SAVE_PRESET_NAME = BaseConn.RESEND_SAVE_NAME;
        public const int ALL_SAVE_PRESET = BaseConn.RESEND_ALL_SAVE_LOAD;
        public const int RESTORE_DEFAULT_FACTORY = 18;
        public const int EMG_SAVE_OUT = BaseConn.A8F_EmergencyPage_SentEmergencyOut;
        public const int EMG_RECALL_OUT = BaseConn.A8F_EmergencyPage_SentEmergencyUndo;
        public const int SWITCH_MAIN_DEVICE = 25;
        public const int M800_RECALL = 26;
        public const int M800_LOCK = 27;

        //cut transfer function codes
        public const int EXPORT_PRESET_TO_PC = 102;
        public const int IMPORT_PRESET_TO_DEVICE = 105;
        public const int M800_BASIC_SAVE = 150;
        public const int M800_ZONE_SAVE = 151;
        public const int ZONE_151_SAVE = 151;
        public const int M800_LCOK_SAVE = 152;
        public const int ZONE_152_SAVE = 152;
        public const int RCT_SAVE_RCT = 155;
    }

    public static class Combine
    {
        /// <summary>
        /// Resends of one imported preset before the import is given up.
        /// </summary>
        public const int RESEND_END = 3;
    }
}
