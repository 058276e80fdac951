using System;

namespace Lib.Controls
{
    /// <summary>
    /// What a spinner edits; passed with onSpinValueClickChangeEvent.
    /// </summary>
    public enum EQFragType
    {
        OtherType
    }

    /// <summary>
    /// Gate/expander or compressor settings of a channel. threshold, ratio, attack and release are
    /// indexes: threshold is an offset from the block's floor (gate -80 dB, compressor -30 dB),
    /// ratio indexes Tables.StrGRatioTable / StrCRatioTable, attack and release index
    /// Tables.StrAttackTable / StrReleaseTable, gain is a gain code (0.5 dB steps, 160 = 0 dB).
    /// </summary>
    [Serializable]
    public class LimitEdit
    {
        public byte limit_threshold;
        public int limit_attack;
        public int limit_release;
        public byte limit_ratio;
        public byte limit_bypas;
        public byte limit_gain;

        public LimitEdit()
        {
            clearData();
        }

        /// <summary>Flat settings: lowest threshold, ratio 1:1, shortest times, 0 dB gain, not bypassed.</summary>
        public void clearData()
        {
            limit_threshold = 0;
            limit_attack = 0;
            limit_release = 0;
            limit_ratio = 0;
            limit_bypas = 0;
            limit_gain = 160;
        }
    }

    /// <summary>
    /// A band's real values for plotting (feedback-canceller notches): Hz, dB, Q, filter code, bypass.
    /// </summary>
    [Serializable]
    public class EQParam
    {
        public double Freq;
        public double Gain;
        public double QValue;
        public int TypeFilter;
        public byte ByPass;
    }
}

namespace Lib.Controls.MyControls
{
    /// <summary>LanleVio.cs imports this namespace and uses none of its types; this marks it.</summary>
    internal static class NamespaceDoc
    {
    }
}
