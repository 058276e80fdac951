/*
 * Serializable meter readings: 24 signal values, 24 comp values and 12 gate values, all starting
 * at zero.
 */
using System;

namespace LanleVio.bean{
	[Serializable()]
	public class Meter{
		public int[] sigMeter;
		public int[] compMeter;
		public int[] gateMeter;
		public Meter(){
			gateMeter = new int[12];
			compMeter = new int[24];
			sigMeter = new int[24];

		}
	}
}
