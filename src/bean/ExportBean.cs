/*
 * Serializable wrapper around one fixed, zero-filled buffer of 102825 bytes.
 */
using System;

namespace LanleVio.bean{
	[Serializable]
	public class ExportBean{
		public byte[] datas = new byte[102825];
	}
}
