using System;

namespace FFT
{
    /// <summary>
    /// The EQ tables and filter type codes. Bands 0 to CEQ_MAX - 3 are parametric bands whose
    /// TypeFilter is the filter index plus one; the last two bands are the high-pass and
    /// low-pass crossovers, whose TypeFilter comes from getFilterWithType.
    /// </summary>
    public static class FFTConstaint
    {
        public const int CEQ_MAX = 10;

        public const int TYPE_LSF = 2;
        public const int TYPE_HSF = 3;
        public const int TYPE_NOTCH = 4;
        /// <summary>TypeFilter of a crossover band is TYPE_XOVER + (int)XoverType.</summary>
        public const int TYPE_XOVER = 10;

        /// <summary>Frequency index 0..300 to Hz: 20 Hz to 20 kHz, 100 steps a decade.</summary>
        public static readonly double[] FreqTable = MakeFreqTable();

        /// <summary>Gain index 0..72 to dB: -18 dB to +18 dB in 0.5 dB steps, index 36 is 0 dB.</summary>
        public static readonly double[] EqGain = MakeGainTable();

        /// <summary>Crossover filters: Butterworth (BW), Bessel (BES), Linkwitz-Riley (LK), in dB/octave.</summary>
        public enum XoverType
        {
            Bypass, BW6, BES6, BW12, BES12, LK12, BW18, BES18, BW24, BES24, LK24,
            BW30, BES30, BW36, BES36, LK36, BW42, BES42, BW48, BES48, LK48
        }

        public static int getFilterWithType(XoverType type)
        {
            return TYPE_XOVER + (int)type;
        }

        private static double[] MakeFreqTable()
        {
            double[] table = new double[301];
            for (int i = 0; i < table.Length; i++)
                table[i] = Math.Round(20 * Math.Pow(10, i / 100.0), 1);
            return table;
        }

        private static double[] MakeGainTable()
        {
            double[] table = new double[73];
            for (int i = 0; i < table.Length; i++)
                table[i] = (i - 36) * 0.5;
            return table;
        }
    }
}
