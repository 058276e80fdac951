/*
 * Serializable Fbc settings: mode, gain, release, bypass, filter and LED values, 24 selections, 24
 * filter states, 12 output states and 24 EQ bands. Device.paramOfFBCEQ reads the frequency and
 * gain of these bands directly as values.
 */
using FFT;
using System;

namespace LanleVio.bean{
    [Serializable()]
    public class Fbc{
        public int mode;
        public int gain=53;
        public int release;
        public int bypass;
        public int stFliter;
        public int ledStep;
        public int[] selections;
        public int[] outStatus;
        public int[] filterStatus;
        public int MAX = 24;
        public EQParam[] m_eqEdit;
        public Fbc(){
            m_eqEdit = new EQParam[MAX];
            filterStatus = new int[MAX];
            selections = new int[MAX];
            outStatus = new int[MAX / 2];
            for (int i = 0; i < m_eqEdit.Length; i++)
            {
                m_eqEdit[i] = new EQParam();
            }
        }
        /// <summary>
        /// Restores gain to 53 and zeroes the other scalars and the status arrays; ledStep and the
        /// EQ bands keep their values.
        /// </summary>
        public void Reset(){
            mode = 0;
            release = 0;
            gain = 53;
            bypass = 0;
            stFliter = 0;
            for (int i = 0; i < MAX; i++){
                filterStatus[i] = 0;
                selections[i] = 0;
                if (i < MAX / 2) outStatus[i] = 0;
            }
        }
    }
}
