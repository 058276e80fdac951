using System;
using System.Collections.Generic;

namespace LanleVio.bean
{
	/// <summary>
	/// One main unit's devices for Save All / Load All. DevList holds the same Device objects as
	/// DeviceManager's lists, so recalled data lands in them.
	/// </summary>
	[Serializable()]
	public class AllPresetBean
	{
		public List<Device> DevList = new List<Device>();
	}
}
