/*
 * Serializable record of eight channel names, eight device names and eight status values; the
 * names start null and the status values start at zero.
 */
using System;
using Lib.Controls;


namespace LanleVio.bean{
	[Serializable]
	public class DanteSerializable{
		public string[] chNames;
		public string[] devNames;
		public int[] status;
		public DanteSerializable(){
			chNames = new string[8];
			devNames = new string[8];
			status = new int[8];
		}


	}
}
