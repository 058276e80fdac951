using System;

namespace LanleVio.Widget
{
    /// <summary>
    /// One row of the M-800RM zone list: the zone number and its name, shown by binding.
    /// </summary>
    [Serializable]
    public class ZoneItem
    {
        public ZoneItem(string zoneNum, string zoneName)
        {
            ZoneNum = zoneNum;
            ZoneName = zoneName;
        }

        public string ZoneNum { get; set; }
        public string ZoneName { get; set; }
    }
}
