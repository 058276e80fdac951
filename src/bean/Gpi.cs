/*
 * Serializable Gpi settings: control, level, priority and gain values, eight output gains and two
 * 16-by-12 grids in emgOutSel. Reset zeroes ctrl, inLevel, inGain and the eight output gains.
 */
using System;
using System.Collections.Generic;

namespace LanleVio.bean
{
	[Serializable()]
	public class Gpi
	{
		public int ctrl;
		public int inLevel;
		public int priority;
		public int inGain;
		public int[] outGains = new int[8];
        public List<int[,]> emgOutSel = new List<int[,]>();


		public Gpi()
		{
			for (int i = 0; i < 2; i++){
				int[,] A16x12 = new int[16, 12];
				emgOutSel.Add(A16x12);
			}
		}

		public void Reset()
		{
			ctrl = 0;
			inLevel = 0;
			inGain = 0;
			for (int i = 0; i < outGains.Length; i++)
			{
				outGains[i] = 0;
			}
		}

	}
}
