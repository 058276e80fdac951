using System;

namespace LanleVio.vo
{
    /// <summary>
    /// Address of the unit a chunked VAS frame is meant for: machine and device ids and its IP.
    /// </summary>
    [Serializable]
    public class DeviceProvision
    {
        public ushort pMachineID;
        public ushort pDeviceID;
        public byte[] pIP = new byte[4];
    }
}
