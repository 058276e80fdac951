using System;

namespace LanleVio.bean
{
	/// <summary>
	/// Identity, address and connection state of a unit, shared by every device kind.
	/// </summary>
	[Serializable()]
	public class BaseDevice
	{
		public int AppId { get; set; }
		/// <summary>
		/// Sum of the two id bytes of the unit's frames.
		/// </summary>
		public int DeviceId { get; set; }
		public int HDevId { get; set; }
		public int LDevId { get; set; }
		public string StrDevId { get; set; }
		public string RdDevId { get; set; }
		public int ConfigId { get; set; }

		public string DeviceName { get; set; }
		/// <summary>
		/// Edited name waiting for the unit's acknowledgement.
		/// </summary>
		public string TempDevName { get; set; }
		public string ConnDeviceName { get; set; }
		public string CurPresetName { get; set; }
		public string Detail { get; set; }

		/// <summary>
		/// 1 online, 0 offline.
		/// </summary>
		public int Online { get; set; }
		public string Status { get; set; }
		public int Version { get; set; }
		public string StrVersion { get; set; }
		public bool VerLock { get; set; }

		public string Ip { get; set; }
		public string DanteIp { get; set; }
		public string StrMac { get; set; } = "";
		public string LanMac { get; set; }
		public string StrMacIp { get; set; }
		public string DefConfigIp { get; set; }
		public string DefConfigMac { get; set; }
		public int[] MacAddr { get; set; } = new int[6];

		/// <summary>
		/// Default channel names of an M-800RCT, 12 inputs then 12 outputs.
		/// </summary>
		public string[] RCT_CH_NAMES = new string[] { "IN01", "IN02", "IN03", "IN04", "IN05", "IN06", "IN07", "IN08", "IN09",
			"IN10", "IN11", "IN12", "OUT01", "OUT02", "OUT03", "OUT04", "OUT05", "OUT06", "OUT07", "OUT08", "OUT09", "OUT10", "OUT11", "OUT12" };
	}
}
