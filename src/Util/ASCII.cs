namespace LanleVio.Util
{
    /// <summary>
    /// ASCII codes used to pad and fill device text fields.
    /// </summary>
    public static class ASCII
    {
        public const int SpaceChar = 0x20;
        public const int NumCharZero = 0x30;
    }
}
