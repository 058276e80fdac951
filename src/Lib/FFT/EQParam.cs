using System;

namespace FFT
{
    /// <summary>
    /// One EQ band. The index fields hold the device's table indices; Freq (Hz), Gain (dB),
    /// QValue and TypeFilter are the real values that the curve calculation reads.
    /// </summary>
    [Serializable]
    public class EQParam
    {
        public int FreqIndex;
        public int GainIndex;
        public int QIndex;
        public int TypeIndex;
        public byte ByPass;
        public double Freq;
        public double Gain;
        public double QValue;
        public int TypeFilter;

        public EQParam()
        {
        }
    }
}
