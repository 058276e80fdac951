namespace LanleVio.bean
{
    /// <summary>
    /// Other names the pages give the Conn.mode values: CM/HID the direct TCP mode (0), DANTE the
    /// multicast mode (1), TCP_CLENT/USB the offline demo (2).
    /// </summary>
    public static class ConnMode
    {
        public const int CM = 0;
        public const int HID = 0;
        public const int DANTE = 1;
        public const int TCP_CLENT = 2;
        public const int USB = 2;
    }
}
