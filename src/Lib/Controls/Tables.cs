using System;
using System.Globalization;

namespace Lib.Controls
{
    /// <summary>
    /// The value tables the pages index. Numeric tables are ascending (except SensitivityInt,
    /// which is descending) so typed text can be searched into an index; each string table has
    /// one text for every index of its numeric twin.
    /// </summary>
    public static class Tables
    {
        /// <summary>EQ frequency index 0..300 to Hz: 20 Hz to 20 kHz, 100 steps a decade (as FFT.FFTConstaint.FreqTable).</summary>
        public static readonly double[] FreqTable = Make(301, i => Math.Round(20 * Math.Pow(10, i / 100.0), 1));
        public static readonly string[] strFreqTable = Texts(FreqTable, f => f >= 1000 ? (f / 1000).ToString("0.00", CultureInfo.InvariantCulture) + "kHz" : f.ToString("0.0", CultureInfo.InvariantCulture) + "Hz");

        /// <summary>EQ gain index 0..72 to dB: -18..+18 dB in 0.5 dB steps, index 36 is 0 dB.</summary>
        public static readonly double[] EqGain = Make(73, i => (i - 36) * 0.5);
        public static readonly string[] strGainTable = Texts(EqGain, g => g.ToString("0.0", CultureInfo.InvariantCulture) + "dB");

        /// <summary>EQ Q index 0..70: Q 0.1 to 20, log spaced; index 35 (the flat default) is Q 1.41.</summary>
        public static readonly double[] QVFactorTable = Make(71, i => Math.Round(0.1 * Math.Pow(200, i / 70.0), 2));
        public static readonly string[] strQFactorTable = Texts(QVFactorTable, q => q.ToString("0.00", CultureInfo.InvariantCulture));

        /// <summary>Parametric band filter types (TypeIndex 0..3); FFT draws TypeIndex + 1.</summary>
        public static readonly string[] FILTERS = { "PEQ", "LSF", "HSF", "Notch" };

        /// <summary>Gate/compressor and AGC attack times in ms; index 8 is the flat default.</summary>
        public static readonly double[] NoiseAttackTimeIndex = { 1, 2, 3, 5, 8, 10, 15, 20, 30, 50, 80, 100, 150, 200, 300, 500, 800, 1000 };
        public static readonly string[] StrAttackTable = Texts(NoiseAttackTimeIndex, t => t + "ms");

        /// <summary>Gate/compressor and AGC release times in ms; index 11 is the flat default.</summary>
        public static readonly double[] strNoiseReleseTableIndex = { 10, 20, 30, 50, 80, 100, 150, 200, 300, 500, 800, 1000, 1500, 2000, 3000, 5000 };
        public static readonly string[] StrReleaseTable = Texts(strNoiseReleseTableIndex, t => t + "ms");

        /// <summary>Ratios (n:1); the last, 11, stands for "Limit" (compressor) or "Gate" (gate).</summary>
        public static readonly double[] strNoiseRatioTableStrIndex = { 1, 1.5, 2, 2.5, 3, 4, 5, 6, 8, 10, 11 };
        public static readonly string[] StrCRatioTable = RatioTexts("Limit");
        public static readonly string[] StrGRatioTable = RatioTexts("Gate");

        /// <summary>Compressor make-up gain, a gain code 0..190 (0.5 dB steps from -80 dB; 160 is 0 dB).</summary>
        public static readonly string[] StrCompGainTable = Texts(Make(191, i => i * 0.5 - 80), g => g.ToString("0.0", CultureInfo.InvariantCulture) + "dB");

        /// <summary>Mic input sensitivity, descending; index 0 (line level) is the default.</summary>
        public static readonly double[] SensitivityInt = Make(10, i => -6 * i);
        public static readonly string[] Sensitivity = Texts(SensitivityInt, s => s + "dB");

        public static readonly string[] CH_NAMES = Names("IN", 12, "OUT", 12);

        /// <summary>Ducker level of one input for one channel (a nibble on the wire).</summary>
        public static readonly string[] DUCK_ITEMS = { "Off", "Priority 1", "Priority 2", "Priority 3" };

        /// <summary>Ducker action times in ms.</summary>
        public static readonly double[] Duck_AcTime_Int = { 10, 20, 50, 100, 200, 300, 500, 1000, 1500, 2000, 3000, 5000 };
        public static readonly string[] Duck_AcTime_Tables = Texts(Duck_AcTime_Int, t => t + "ms");

        /// <summary>GPI input level.</summary>
        public static readonly string[] SYS_INPUT = { "Mic", "Line" };
        /// <summary>GPI control mode 0..3: 1 shows the volume bars, 3 the paging level, priority and zone.</summary>
        public static readonly string[] GPI_CTRL = { "None", "Volume", "Mute", "Paging" };
        /// <summary>Relay mode 0..8 (stored values fold by 16).</summary>
        public static readonly string[] SYS_RELAY = { "Off", "Mode 1", "Mode 2", "Mode 3", "Mode 4", "Mode 5", "Mode 6", "Mode 7", "Mode 8" };

        private static double[] Make(int n, Func<int, double> f)
        {
            double[] t = new double[n];
            for (int i = 0; i < n; i++)
                t[i] = f(i);
            return t;
        }

        private static string[] Texts(double[] values, Func<double, string> f)
        {
            return Array.ConvertAll(values, v => f(v));
        }

        private static string[] RatioTexts(string last)
        {
            string[] t = Texts(strNoiseRatioTableStrIndex, r => r.ToString(CultureInfo.InvariantCulture) + ":1");
            t[t.Length - 1] = last;
            return t;
        }

        private static string[] Names(string a, int na, string b, int nb)
        {
            string[] t = new string[na + nb];
            for (int i = 0; i < t.Length; i++)
                t[i] = i < na ? a + (i + 1).ToString("00") : b + (i - na + 1).ToString("00");
            return t;
        }
    }

    /// <summary>EQ defaults and the crossover filter names (bands 8 and 9, FFT.FFTConstaint.XoverType order).</summary>
    public static class CFinal
    {
        /// <summary>Flat frequency index of each band: spread over the range, HPF at 20 Hz, LPF at 20 kHz.</summary>
        public static readonly int[] inital_freq_ary = { 30, 60, 90, 130, 170, 200, 230, 270, 0, 300 };
        public static readonly string[] strHL_FILTER =
        {
            "Bypass", "BW6", "BES6", "BW12", "BES12", "LK12", "BW18", "BES18", "BW24", "BES24", "LK24",
            "BW30", "BES30", "BW36", "BES36", "LK36", "BW42", "BES42", "BW48", "BES48", "LK48"
        };
    }

    public static class Final
    {
        public static readonly int[] inital_freq_ary = CFinal.inital_freq_ary;
    }

    public static class StrValueTables
    {
        public static readonly double[] QVFactorTable = Tables.QVFactorTable;
    }

    public static class CNoiseGateAjustControl
    {
        public static readonly double[] strNoiseRatioTableStrIndex = Tables.strNoiseRatioTableStrIndex;
    }
}
