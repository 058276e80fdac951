namespace LanleVio.bean
{
    /// <summary>
    /// The connection mode chosen in the start window (FirstWindow.GetMode): 0 X86 "Alone", one
    /// TCP link through Connect; 1 A8 "Dante", UDP multicast through DanteConn; 2 TIO / TIO Dante,
    /// the offline demo that only changes the local model.
    /// </summary>
    public class Conn
    {
        public const int SINGLE_MODE = 0;
        public const int DANTE_MODE = 1;
        public const int DEMO_MODE = 2;

        public const int CONN_DIRECT = 0;
        public const int CONN_DANTE = 1;

        public enum modeDef
        {
            Direct = 0,
            Dante = 1,
            Offline = 2
        }

        public static int mode = SINGLE_MODE;
        //TIO Dante: the demo shows the Dante channels
        public static bool IsDante = false;
        //set when X86 is chosen
        public static bool change = false;
    }
}
