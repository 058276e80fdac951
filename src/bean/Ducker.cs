/*
 * Serializable ducker settings for 8 units: threshold, depth, action and bypass values, plus a
 * 20-entry level row for each unit. Reset zeroes every value and every level in place without
 * reallocating anything.
 */
using System;

namespace LanleVio.bean
{
	[Serializable()]
	public class Ducker
	{
		public int[][] arrLevel=new int[MAX][];
		public int[] thresValues;
		public int[] depthValues;
		public int[] actValues;
		public int[] bypassValues;
		public const int MAX = 8;
		public Ducker(){
			thresValues = new int[MAX];
			depthValues = new int[MAX];
			actValues = new int[MAX];
			bypassValues = new int[MAX];

			for (int i = 0; i < MAX; i++)
			{
				arrLevel[i] = new int[20];
			}
		}

		public void Reset()
		{
			for (int i = 0; i < MAX; i++)
			{
				thresValues[i] = 0;
				depthValues[i] = 0;
				actValues[i] = 0;
				bypassValues[i] = 0;
				for (int j = 0; j < 20; j++)
				{
					arrLevel[i][j] = 0;
				}
			}
		}

	}
}
