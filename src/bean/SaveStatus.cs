using System;

namespace LanleVio.bean
{
	/// <summary>
	/// Progress state of Save All; DeviceManager holds one and nothing reads it yet.
	/// </summary>
	[Serializable()]
	public class SaveStatus
	{
	}
}
