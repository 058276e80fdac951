using System;

namespace LanleVio.bean
{
	[Serializable()]
	public class AutoMix
	{
		/// <summary>
		/// Per-channel automix selection: 0-11 analog inputs, 12-19 network inputs.
		/// </summary>
		public int[] autoMix = new int[MAX];
		/// <summary>
		/// 0 means automix on.
		/// </summary>
		public int autoMixPower;
		public int autoMixTime;
		public const int MAX = 24;

		/// <summary>
		/// Sets every value to 0.
		/// </summary>
		public void Reset()
		{
			for (int i = 0; i < MAX; i++)
			{
				autoMix[i] = 0;
			}
			autoMixPower = 0;
			autoMixTime = 0;
		}
	}
}
