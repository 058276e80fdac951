/*
 * Serializable preset name lists for 24 slots. Each slot gets a two-digit prefix from "01." to
 * "24.", so the device and PC lists start with entries like "01.Empty". sendDevPreNames holds
 * plain "Empty" for every slot, tempName starts empty, and devPrePos and pcPrePos start at zero.
 */
using System;
using System.Collections.Generic;

namespace LanleVio.bean{
	[Serializable()]
	public class Preset{
        public List<string> devPreNames;
        public List<string> pcPreNames;
        public List<string> sendDevPreNames;
        public string[] PRE_FIX_TAB;
        public string tempName = "";
        public int devPrePos;
        public int pcPrePos;
        public int MAX = 24;
        public const string EMP = "Empty";

        public Preset(){
            devPreNames = new List<string>();
            pcPreNames = new List<string>();
            sendDevPreNames = new List<string>();
            PRE_FIX_TAB = new string[MAX];
            for (int i = 0; i < MAX; i++){
                if (i < 9){
                    PRE_FIX_TAB[i] = "0" + (i + 1) + ".";
                }else{
                    PRE_FIX_TAB[i] = (i + 1) + ".";
                }
                devPreNames.Add(PRE_FIX_TAB[i] + EMP);
                pcPreNames.Add(PRE_FIX_TAB[i] + EMP);
                sendDevPreNames.Add(EMP);
            }
        }
	}
}
