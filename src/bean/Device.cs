/*
 * Holds the in-memory state of one device: processing settings for 24 channels (12 inputs, then 12
 * outputs), names, routing tables, zone layouts, and the meter, ducker, matrix, Fbc, auto-mix,
 * preset and GPI sub-objects. The constructor builds every array and fills in defaults, and every
 * other method indexes into those arrays. EQ settings are stored as table indices, and paramOfEQ
 * and paramOfFlatEQ turn them into filter values. CopyData2Channel copies values from one channel
 * to another, while ResetChannel takes another device's objects by reference. The routing reset
 * methods clear danteRoutDic and the per-output status arrays in place.
 */
using System;
using System.Collections.Generic;
using Lib.Controls;
using LanleVio.common;
using FFT;
using LanleVio.bean;

namespace LanleVio.bean
{
	[Serializable]
	public class Device : BaseDevice
	{
		public string[] STR_IN =  { "IN01", "IN02", "IN03", "IN04",  "IN05",  "IN06",  "IN07",  "IN08",  "IN09",  "IN10",  "IN11",  "IN12"};
		public string[] STR_OUT = { "OUT01", "OUT02", "OUT03", "OUT04", "OUT05", "OUT06", "OUT07", "OUT08", "OUT09", "OUT10", "OUT11", "OUT12" };
		/// <summary>
		/// CHMax sizes m_ChanelEdit and bounds the constructor's channel loops, but chNames and
		/// strChNames are fixed at 24, so the two must agree.
		/// </summary>
		public int CHMax = 24;
		public int EQMax = 10;
		public CHEdit[] m_ChanelEdit;
		public int chPos ; 
		public int feqPos;
		public int duckPos;
		/// <summary>
		/// Each of the 24 rows holds 20 character codes, and the constructor fills every one with
		/// 0x20, a space.
		/// </summary>
		public int[][] chNames;
		public string[] strChNames;
		public int relayCtrl_1 ;
		public int relayCtrl_2 ;
		public bool isFreshData;
		public byte[] expBuffer;
		public int expPos;
		public int impPos;
		public int impTempPos;
		public int zonePos;
		/// <summary>
		/// Fixed at 38 bytes; ResetTempGpiDatas zeroes it in place.
		/// </summary>
		public byte[] tempGPIDatas = new byte[38];
		public Preset preset;
		public Meter meter;
		public Ducker ducker;
		public Matrix matrix;
		public Fbc fbc;
		public AutoMix autoMix;
		public Gpi[] Gpi;
		public int VolPriority { get; set; }
		public int CopyAllSel { get; set; }
		public int CopyPos { get; set; }
		public int ScreenSaver { get; set; }
		public int lockFlag { get; set; }
		public bool Is_Get_PassWord { get; set; }
		public int tempLockFlag { get; set; }
		public int tempZonePos { get; set; }
		public int rpmMode { get; set; }
		public int[] CpSelection { get; set; } = new int[12];
		public int Ack { get; set; }
		public bool isTcpFirst = true;
		public string[] RctChNames { get; set; }
		public string[] RcChNames { get; set; }
		public int MeterFlag = 1;
		public bool hasShowOffline { get; set; }
		public bool IsRecall { get; set; }
		public bool IsLoad { get; set; }
		public bool IsDetail { get; set; }
		public bool EmgLoadFlag { get; set; }
		public bool EmgSaveFlag { get; set; }
		public string[] RoutTempChName { get; set; }
		public string[] RoutTempDevName { get; set; }

		public string[] RoutChName { get; set; }
		public string[] RoutDevName { get; set; }
		public int[][] RoutChNameData { get; set; }
		public int[][] RoutDevNameData { get; set; }
		public int[] Rva200_Status { get; set; }


		public string password { get; set;} = "PASSWORD_PLACEHOLDER";
		public string tempPassword { get; set;} = "PASSWORD_PLACEHOLDER";

		//规格
		public bool finish = true;
		public int MaxZone { get; set; }
		public int[] RctVolIn { get; set; }
		public int[] RctNetIn { get; set; }
		public int[] RctVolOut { get; set; }
		public int[] RctRoutIn { get; set; }
		public int[] RctPageEnable { get; set; }
		public int[][][] Rm800Out { get; set; }
		public string[] RmZoneNames { get; set; }
		public int[] RoutTBDevSel { get; set; }
		public int[] RoutTBOutSel { get; set; }
		public int[] RoutStatus { get; set; }
		public int[] RmParams { get; set; }
		/// <summary>
		/// Maps each key to an int[][] grid; ResetRout and ResetRoutDictionary zero the grids in
		/// place and keep the keys, while ClearRoutDic removes every entry.
		/// </summary>
		public Dictionary<int, int[][]> danteRoutDic = new Dictionary<int, int[][]>();
		//当前设备输出连接状态
		public string[] routConnDevInfo = new string[8];
		//标记dante连接的第三方的输出通道是否连接
		public bool[] thirdRoutFlag = new bool[8];
		public Device()
		{
			meter = new Meter();
			ducker = new Ducker();
			fbc = new Fbc();
			matrix = new Matrix();
			autoMix = new AutoMix();
			preset = new Preset();
			chNames = new int[24][];
			strChNames = new string[24];
            
			RoutTempChName = new string[8];
			RoutTempDevName = new string[8];
			RoutChName = new string[8];
			RoutDevName = new string[8];
			RoutChNameData = new int[8][];
			RoutDevNameData = new int[8][];
			// The slots stay null until the channel loop below fills them, and setUser_EQFlat
			// needs them built first.
			m_ChanelEdit = new CHEdit[CHMax];
			Gpi = new Gpi[2];
			expBuffer = new byte[103209];

			// For all 8 routing slots, every name starts as an empty string and each name-data row
			// holds 32 ints.
			for (int j = 0; j < RoutTempChName.Length; j++)
			{
				RoutTempChName[j] = "";
				RoutTempDevName[j] = "";
				RoutChName[j] = "";
				RoutDevName[j] = "";
				RoutChNameData[j] = new int[32];
				RoutDevNameData[j] = new int[32];
			}

			for (int i = 0; i < Gpi.Length; i++)
			{
				Gpi[i] = new Gpi();
			}

			// Channels 0-11 get labels IN01-IN12 and channels 12-23 get OUT01-OUT12; for example,
			// channel 14 gets STR_OUT[2], which is "OUT03".
			for (int i = 0; i < CHMax; i++)
			{
				m_ChanelEdit[i] = new CHEdit(EQMax);
				chNames[i] = new int[20];
				if(i < 12){
					strChNames[i] = STR_IN[i];
				}else{
					strChNames[i] = STR_OUT[i - 12];
				}
				for (int j = 0; j < 20; j++)
				{
					chNames[i][j] = 0x20;
				}
			}

			// Must come after the loop above, because it writes into the CHEdit objects created
			// there.
			for (int i = 0; i < CHMax; i++)
			{
				setUser_EQFlat(i);
			}

			RctChNames = new string[24];
			RcChNames = new string[24];
			// RCT_CH_NAMES must hold at least 24 entries, and both arrays start with the same
			// names.
			for (int i = 0; i < RctChNames.Length; i++)
			{
				RctChNames[i] = RCT_CH_NAMES[i];
				RcChNames[i] = RCT_CH_NAMES[i];
			}

			RctVolIn = new int[12];
			RctNetIn = new int[16];
			RctVolOut = new int[12];
			RctRoutIn = new int[12];
			RctPageEnable = new int[3];

			/**
			 * 规格
			 */
			MaxZone = 12;
			Rm800Out = new int[64][][];
			RmZoneNames = new string[64];
			
			// Each of the 64 zones has 60 rows of 12 outputs. For zones 0-11, only output k equal
			// to the zone index is 1 in every row, so zone 2 starts with output 2 on. Zones 12-63
			// start with everything at zero.
			for (int i = 0; i < 64; i++){
				Rm800Out[i] = new int[60][];
				for (int j = 0; j < 60; j++)
				{
					Rm800Out[i][j] = new int[12];
					for (int k = 0; k < 12; k++)
					{
						if (i < 12 && k == i)
						{
							Rm800Out[i][j][k] = 1;
						}
						else
						{
							Rm800Out[i][j][k] = 0;
						}
					}
				}
				// Names are padded to two digits: index 0 gives "Zone01", index 8 gives "Zone09"
				// and index 9 gives "Zone10".
				if(i < 9){
					RmZoneNames[i] = "Zone0" + (i + 1);
				}else{
					RmZoneNames[i] = "Zone" + (i + 1);
				}
			}

			RoutTBDevSel = new int[8];
			RoutTBOutSel = new int[8];
			RoutStatus = new int[8];
			RmParams = new int[6];

			Rva200_Status = new int[36];
			for (int i = 0; i < Rva200_Status.Length; i++)
			{
				Rva200_Status[i] = 1;
			}

			// One loop over the 16 network inputs also enables the first 3 pages and the first 12
			// volume-in, volume-out and routing entries.
			for (int i = 0; i < RctNetIn.Length; i++){
				if(i < 3){
					RctPageEnable[i] = 1;
				}
				if(i < 12){
					RctVolIn[i] = 1;
					RctVolOut[i] = 1;
					RctRoutIn[i] = 1;
				}
				RctNetIn[i] = 1;
			}

			for (int i = 0; i < routConnDevInfo.Length; i++){
				routConnDevInfo[i] = "----------";
			}
		}

		/// <summary>
		/// i must be 0-23; this restores the IN or OUT label that the constructor assigned to that
		/// channel.
		/// </summary>
		public void ResetChNames(int i){
			if(i < 12){
				strChNames[i] = STR_IN[i];
			}else{
				strChNames[i] = STR_OUT[i - 12];
			}
		}

		/// <summary>
		/// Sets all 8 connection texts to empty strings.
		/// </summary>
		public void ResetRoutStrInfoDefault()
		{
			for (int i = 0; i < routConnDevInfo.Length; i++)
			{
				routConnDevInfo[i] = "";
			}
		}

		public void ClearRoutDic(){
			danteRoutDic.Clear();
		}

		/// <summary>
		/// Clears the 8 thirdRoutFlag and RoutStatus entries, then zeroes every grid in
		/// danteRoutDic while keeping its keys.
		/// </summary>
		public void ResetRout(){
			for (int i = 0; i < 8; i++)
			{
				thirdRoutFlag[i] = false;
				RoutStatus[i] = 0;
			}

			foreach (KeyValuePair<int, int[][]> kvp in danteRoutDic)
			{
				var value = kvp.Value;
				for (int i = 0; i < value.Length; i++)
				{
					for (int j = 0; j < value[i].Length; j++)
					{
						value[i][j] = 0;
					}
				}
			}
		}

		/// <summary>
		/// Zeroes the grids the same way ResetRout does, but leaves thirdRoutFlag and RoutStatus
		/// untouched.
		/// </summary>
		public void ResetRoutDictionary(){
			foreach (KeyValuePair<int, int[][]> kvp in danteRoutDic)
			{
				var value = kvp.Value;
				for (int i = 0; i < value.Length; i++)
				{
					for (int j = 0; j < value[i].Length; j++)
					{
						value[i][j] = 0;
					}
				}
			}
		}

		/// <summary>
		/// For inputs (chindex below 12), bands 5-7 are bypassed and all other bands are active;
		/// every band of an output channel is active. Each band gets type index 0, the frequency
		/// from Final.inital_freq_ary for that band, gain index 36 and Q index 35.
		/// </summary>
		public void setUser_EQFlat(int chindex)
		{
			for (byte j = 0; j < EQMax; j++)
			{
				if( chindex < 12 && (j >= 5 && j < 8)){
					m_ChanelEdit[chindex].m_eqEdit[j].ByPass = 1;
				}else
					m_ChanelEdit[chindex].m_eqEdit[j].ByPass = 0;
				m_ChanelEdit[chindex].m_eqEdit[j].TypeIndex = 0;
				m_ChanelEdit[chindex].m_eqEdit[j].FreqIndex = Final.inital_freq_ary[j];
				m_ChanelEdit[chindex].m_eqEdit[j].GainIndex = 36;
				m_ChanelEdit[chindex].m_eqEdit[j].QIndex = 35;
			}
		}

		/// <summary>
		/// Looks up the stored indices of band eqindex on channel chnum: frequency comes from
		/// FreqTable and gain from EqGain. Q comes from QVFactorTable, except for bands from
		/// CEQ_MAX - 2 upward, which get a fixed 0.05.
		/// </summary>
		public FFT.EQParam paramOfEQ(int eqindex, int chnum)
		{
			FFT.EQParam eqp = new FFT.EQParam();
			int freqP = m_ChanelEdit[chnum].m_eqEdit[eqindex].FreqIndex;
			int gainP = m_ChanelEdit[chnum].m_eqEdit[eqindex].GainIndex;
			int qP = m_ChanelEdit[chnum].m_eqEdit[eqindex].QIndex;
			int stP = m_ChanelEdit[chnum].m_eqEdit[eqindex].TypeIndex;
			byte bypass = m_ChanelEdit[chnum].m_eqEdit[eqindex].ByPass;

			eqp.Freq = FFTConstaint.FreqTable[freqP];
			eqp.Gain = FFTConstaint.EqGain[gainP];
			if (eqindex < FFTConstaint.CEQ_MAX - 2)
				eqp.QValue = StrValueTables.QVFactorTable[qP];
			else
				eqp.QValue = 0.05;

			// Bands 0-7 add one to the type index, so TypeIndex 0 gives TypeFilter 1. Higher bands
			// cast the index to XoverType and map it through getFilterWithType.
			if (eqindex >= 0 && eqindex < 8)
			{
				eqp.TypeFilter = stP + 1;
			}
			else
			{
				FFTConstaint.XoverType xT = (FFTConstaint.XoverType)stP;
				stP = FFTConstaint.getFilterWithType(xT);
				eqp.TypeFilter = stP;
			}

			eqp.ByPass = bypass;

			return eqp;
		}

		/// <summary>
		/// Does the same conversion as paramOfEQ but always uses gain index 36, the value
		/// setUser_EQFlat writes, so the band's stored gain is ignored.
		/// </summary>
		public FFT.EQParam paramOfFlatEQ(int eindex, int chnum){
			FFT.EQParam eqp = new FFT.EQParam();
			int freqp = m_ChanelEdit[chnum].m_eqEdit[eindex].FreqIndex;
			int gainp = 36;
			int qp = m_ChanelEdit[chnum].m_eqEdit[eindex].QIndex;
			int stp = m_ChanelEdit[chnum].m_eqEdit[eindex].TypeIndex;
			byte bypass = m_ChanelEdit[chnum].m_eqEdit[eindex].ByPass;

			eqp.Freq = FFTConstaint.FreqTable[freqp];
			eqp.Gain = FFTConstaint.EqGain[gainp];
			if (eindex < FFTConstaint.CEQ_MAX - 2)
				eqp.QValue = StrValueTables.QVFactorTable[qp];
			else
				eqp.QValue = 0.05;

			if (eindex >= 0 && eindex < 8)
			{
				eqp.TypeFilter = stp + 1;
			}
			else
			{
				FFTConstaint.XoverType xT = (FFTConstaint.XoverType)stp;
				stp = FFTConstaint.getFilterWithType(xT);
				eqp.TypeFilter = stp;
			}

			eqp.ByPass = bypass;

			return eqp;
		}

		/// <summary>
		/// Fbc bands store frequency and gain as values, not table indices. Gain is multiplied by
		/// -0.001, so 3000 becomes -3.0; Q is 48 when fbc.mode is 0 and 96 otherwise; the type
		/// index is shifted up by one.
		/// </summary>
		public Lib.Controls.EQParam paramOfFBCEQ(int eindex)
		{
			Lib.Controls.EQParam eqp = new Lib.Controls.EQParam();
			double freq = fbc.m_eqEdit[eindex].Freq;
			double gain = fbc.m_eqEdit[eindex].Gain;
			int qp = fbc.m_eqEdit[eindex].QIndex;
			int stp = fbc.m_eqEdit[eindex].TypeIndex;
			byte bypass = fbc.m_eqEdit[eindex].ByPass;
			eqp.Freq = freq;
			eqp.Gain = gain * -0.001;
			eqp.QValue = fbc.mode == 0 ? 48 : 96;
			eqp.TypeFilter = stp + 1;
			eqp.ByPass = bypass;
			return eqp;
		}

		/// <summary>
		/// Copies field values rather than references, so the two channels stay independent
		/// afterwards. The gate copy leaves out limit_gain, the dynamic limiter copy includes it,
		/// and channel names are not copied.
		/// </summary>
		public void CopyData2Channel(int srcPos, int targetPos)
		{
			LimitEdit srcGate = m_ChanelEdit[srcPos].gateExpData;
			LimitEdit targetGate = m_ChanelEdit[targetPos].gateExpData;
			targetGate.limit_threshold = srcGate.limit_threshold;
			targetGate.limit_ratio = srcGate.limit_ratio;
			targetGate.limit_attack = srcGate.limit_attack;
			targetGate.limit_release = srcGate.limit_release;
			targetGate.limit_bypas = srcGate.limit_bypas;

			LimitEdit srcDynLimit = m_ChanelEdit[srcPos].dynLimitData;
			LimitEdit targetDynLimit = m_ChanelEdit[targetPos].dynLimitData;
			targetDynLimit.limit_threshold = srcDynLimit.limit_threshold;
			targetDynLimit.limit_ratio = srcDynLimit.limit_ratio;
			targetDynLimit.limit_attack = srcDynLimit.limit_attack;
			targetDynLimit.limit_release = srcDynLimit.limit_release;
			targetDynLimit.limit_bypas = srcDynLimit.limit_bypas;
			targetDynLimit.limit_gain = srcDynLimit.limit_gain;

			// Loops over a fixed 10 bands, which matches the default EQMax.
			for (int j = 0; j < 10; j++)
			{
				FFT.EQParam srcEqParam = m_ChanelEdit[srcPos].m_eqEdit[j];
				FFT.EQParam targetEqParam = m_ChanelEdit[targetPos].m_eqEdit[j];
				targetEqParam.FreqIndex = srcEqParam.FreqIndex;
				targetEqParam.QIndex = srcEqParam.QIndex;
				targetEqParam.GainIndex = srcEqParam.GainIndex;
				targetEqParam.TypeIndex = srcEqParam.TypeIndex;
				targetEqParam.ByPass = srcEqParam.ByPass;
			}

			//eq group bypass
			m_ChanelEdit[targetPos].eqAll_bypas = m_ChanelEdit[srcPos].eqAll_bypas;

			//invert
			m_ChanelEdit[targetPos].invert = m_ChanelEdit[srcPos].invert;

			//DC 48V
			m_ChanelEdit[targetPos].DC48VFlag = m_ChanelEdit[srcPos].DC48VFlag;
			m_ChanelEdit[targetPos].sensitivityindex = m_ChanelEdit[srcPos].sensitivityindex;
			//Delay Power
			m_ChanelEdit[targetPos].delayPower = m_ChanelEdit[srcPos].delayPower;
			//dealy
			m_ChanelEdit[targetPos].delayTime = m_ChanelEdit[srcPos].delayTime;

			//mute
			m_ChanelEdit[targetPos].chMute = m_ChanelEdit[srcPos].chMute;

			//ch_gain
			m_ChanelEdit[targetPos].chGain = m_ChanelEdit[srcPos].chGain;
		}

		/// <summary>
		/// Takes the other device's objects by reference, so afterwards both devices share the same
		/// channel, ducker, matrix, preset, auto-mix, Fbc and GPI objects and the same name array,
		/// and an edit through either shows in both. Routing and zone data keep this device's own
		/// values.
		/// </summary>
		public void ResetChannel(Device device)
		{
			m_ChanelEdit = device.m_ChanelEdit;
			ducker = device.ducker;
			matrix = device.matrix;
			preset = device.preset;
			autoMix = device.autoMix;
			fbc = device.fbc;
			Gpi = device.Gpi;

			relayCtrl_1 = device.relayCtrl_1;
			relayCtrl_2 = device.relayCtrl_2;

			strChNames = device.strChNames;

			// Assumes 24 channels and 24 Fbc EQ bands in the other device.
			for (int i = 0; i < 24; i++)
			{
				m_ChanelEdit[i].m_eqEdit = device.m_ChanelEdit[i].m_eqEdit;
				fbc.m_eqEdit[i] = device.fbc.m_eqEdit[i];

			}

			VolPriority = device.VolPriority;
		}

		public void ResetTempGpiDatas()
		{
			for (int i = 0; i < tempGPIDatas.Length; i++)
			{
				tempGPIDatas[i] = 0;
			}
		}
	}
}
