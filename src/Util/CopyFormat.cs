namespace LanleVio.Util
{
    /// <summary>
    /// Message ids of the IO822 page: LOCK_SCREEN is MainWindow's loading overlay (Common.COMMON_LOAD),
    /// DEVICEINFOPAGE_GET_FINISH the renamed-device notice SubNameWindow sends.
    /// </summary>
    public enum CopyFormat
    {
        LOCK_SCREEN = 100,
        DEVICEINFOPAGE_GET_FINISH = 581
    }
}
