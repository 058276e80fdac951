using System;
using Lib.Controls;

namespace LanleVio.bean
{
	/// <summary>
	/// Edit state of one channel: EQ bands, gate and limiter, delay, gain, mute and AGC.
	/// </summary>
	[Serializable()]
	public class CHEdit
	{
		public FFT.EQParam[] m_eqEdit;
		public LimitEdit gateExpData = new LimitEdit();
		public LimitEdit dynLimitData = new LimitEdit();

		public int chMute;
		public int invert;
		public int chGain;
		public int DC48VFlag;
		public int delayPower;
		public int delayTime;
		public int eqAll_bypas;
		public int sensitivityindex;

		/// <summary>
		/// 0 unlinked; otherwise AGC edits are copied to the partner module.
		/// </summary>
		public int Link;
		/// <summary>
		/// 0 means AGC on.
		/// </summary>
		public int AGC_bypass;
		public int ANCPassby;
		public int AGC_Attack;
		public int AGC_Release;
		/// <summary>
		/// Four curve points, each {x, y} as raw 0-120 values (value - 100 dB).
		/// </summary>
		public int[][] AGC_Datas = new int[AGC_POINTS][];

		public const int AGC_POINTS = 4;
		private static readonly int[] AGC_DEF = new int[] { 0, 30, 60, 90 };

		public CHEdit(int eqMax)
		{
			m_eqEdit = new FFT.EQParam[eqMax];
			for (int i = 0; i < eqMax; i++)
			{
				m_eqEdit[i] = new FFT.EQParam();
			}
			for (int i = 0; i < AGC_POINTS; i++)
			{
				AGC_Datas[i] = new int[2];
			}
			Reset_AGC_Datas();
		}

		/// <summary>
		/// Puts the AGC curve back to its default straight line.
		/// </summary>
		public void Reset_AGC_Datas()
		{
			for (int i = 0; i < AGC_POINTS; i++)
			{
				AGC_Datas[i][0] = AGC_DEF[i];
				AGC_Datas[i][1] = AGC_DEF[i];
			}
		}

		/// <summary>
		/// Takes the AGC settings of the linked module src.
		/// </summary>
		public void C_Copy_For_Link(CHEdit src)
		{
			for (int i = 0; i < AGC_POINTS; i++)
			{
				AGC_Datas[i][0] = src.AGC_Datas[i][0];
				AGC_Datas[i][1] = src.AGC_Datas[i][1];
			}
			AGC_bypass = src.AGC_bypass;
			ANCPassby = src.ANCPassby;
			AGC_Attack = src.AGC_Attack;
			AGC_Release = src.AGC_Release;
		}
	}
}
