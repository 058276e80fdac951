using System;

namespace LanleVio.bean
{
	/// <summary>
	/// Contents of a sub-device file (Save to PC / Open from PC). Each page fills only the fields of
	/// its own device kind; every field has the name and type of the Device field it copies.
	/// </summary>
	[Serializable()]
	public class SubSerializable
	{
		public string DeviceName { get; set; }
		public int ScreenSaver { get; set; }

		public int MaxZone { get; set; }
		public int[][][] Rm800Out { get; set; }
		public int[] RmParams { get; set; }
		public string[] RmZoneNames { get; set; }

		public int[] Rva200_Status { get; set; }
		public string[] RcChNames { get; set; }

		public int[] RctVolIn { get; set; }
		public int[] RctVolOut { get; set; }
		public int[] RctRoutIn { get; set; }
		public int[] RctNetIn { get; set; }
		public int[] RctPageEnable { get; set; }
		public string[] RctChNames { get; set; }
	}
}
