namespace VAS3000.Adapter
{
    public class AppDefine
    {
        /// <summary>
        /// VAS module AppIDs. IORFM starts as the RFM (40); its Data_Res makes it the RPM-600 (39).
        /// </summary>
        public enum AppID
        {
            AppID_SPM64RPM = 39,
            AppID_SPM64RFM = 40
        }
    }
}
