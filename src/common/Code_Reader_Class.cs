/*
 * Builds a text log, kept in the shared static CLC instance, that bindings can follow through
 * Code_Log change notifications.
 */
using CommLibrary;
using LanleVio.Util;

namespace LanleVio.common
{
    class Code_Reader_Class : Ctrl_PropertyChanged
    {
        private string _Code_Log;

        public string Code_Log
        {
            get
            {
                return _Code_Log;
            }

            // Every assignment raises a change notification, so each Add_Log call notifies once.
            set
            {
                _Code_Log = value;
                OnPropertyChanged("Code_Log");
            }
        }
        /// <summary>
        /// Appends the text plus each byte as " XX" hex and a newline to CLC's log, whichever
        /// instance is called, and returns at once if this instance's Stop is set. "RX" with {0x0A,
        /// 0xFF} adds "RX 0A FF\n".
        /// </summary>
        public void Add_Log(string log = "", byte[] datas = null)
        {
            if (Stop) return;
            string temp = "";
            if (datas != null)
            {
                foreach (byte idata in datas)
                {
                    temp += " " + idata.ToString("X2");
                }
            }
            log = log + temp;
            CLC.Code_Log = CLC.Code_Log + log + "\n";
        }
        public bool Stop = false;
        public static Code_Reader_Class CLC = new Code_Reader_Class();

    }
}
