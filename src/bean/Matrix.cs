/*
 * Serializable 22-by-22 grids of status and gain values. The constructor starts every gain at 160
 * and every status at 0, and Reset sets every cell of both grids to 0.
 */
using System;

namespace LanleVio.bean
{
	[Serializable]
	public class Matrix
	{
		public int[][] Status = new int[22][];
		public int[][] Gain = new int[22][];

		public Matrix()
		{
			for (int i = 0; i < Status.Length; i++)
			{
				Status[i] = new int[22];
				Gain[i] = new int[22];
				for (int j = 0; j < 22; j++)
				{
					Gain[i][j] = 160;
				}
			}
		}

		public void Reset()
		{
			for (int i = 0; i < Status.Length; i++)
			{
				for (int j = 0; j < Status.Length; j++)
				{
					Status[i][j] = 0;
					Gain[i][j] = 0;
				}
			}
		}
	}
}
