using System;

namespace LanleVio.bean
{
	/// <summary>
	/// The type of DeviceManager.saveStatus. No code uses that field beyond creating it, so the
	/// type has no members.
	/// </summary>
	[Serializable()]
	public class SaveStatus
	{
	}
}
