using System;
using Lib.Controls;
using Xunit;

namespace LanleVio.Tests
{
    public class ControlsTests
    {
        [Fact]
        public void ZoneFlagsPackIntoBitsAndBack()
        {
            // RowZoneUnit: 6 port flags -> one byte, and a stored byte -> flags (bit 0 = port 0).
            byte packed = CUlitity.convertByte6ToLow6(new byte[] { 1, 0, 0, 1, 0, 2 });
            Assert.Equal(0x29, packed);
            Assert.Equal(new byte[] { 1, 0, 0, 1, 0, 1, 0, 0 }, CUlitity.catsByteHLToByteAry8(packed));

            // RPM700RowZoneUnit: 12 key flags <-> ushort.
            byte[] keys = { 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 1, 1 };
            ushort u = CUlitity.combine12BitBytesToUnit16(keys);
            Assert.Equal(0xC01, u);
            Assert.Equal(keys, CUlitity.separateUInt16To12BitBytes(u));
            Assert.Equal(new byte[12], CUlitity.separateUInt16To12BitBytes(0xF000));
        }

        [Fact]
        public void ShownDelayTypesBackToItsSampleCount()
        {
            // DspPage shows count / 48 ms with 4 decimals and parses typed ms with decodeDelayvalue.
            const int DelayMax = 65342;
            Assert.Equal(4800, CDelayControl.decodeDelayvalue(100));
            Assert.Equal(DelayMax, CDelayControl.decodeDelayvalue(1361.2916));
            for (int count = 0; count <= DelayMax; count++)
                Assert.Equal(count, CDelayControl.decodeDelayvalue(CUlitity.fRound(count / 48.0, 4)));
            Assert.Equal(DelayMax, CUlitity.limitValue(70000, DelayMax, 0));
            Assert.Equal(0, CUlitity.limitValue(-5, DelayMax, 0));
        }

        [Fact]
        public void TablesCoverTheIndexesTheProtocolUses()
        {
            // EQ: frequency index 0..300 (ReceiveConverter clamps to 300), gain 36 = 0 dB, flat Q index 35.
            Assert.Equal(301, Tables.FreqTable.Length);
            Assert.Equal(20, Tables.FreqTable[0]);
            Assert.Equal(20000, Tables.FreqTable[300]);
            Assert.Equal(0, Tables.EqGain[CFinal.Inital_Gain_index]);
            Assert.InRange(CFinal.Inital_QV_index, 0, StrValueTables.QVFactorTable.Length - 1);
            Assert.Equal(10, Final.inital_freq_ary.Length);
            Assert.All(Final.inital_freq_ary, f => Assert.InRange(f, 0, 300));
            // Crossover names follow the crossover types 0..20 (FFTConstaint.XoverType).
            Assert.Equal(21, CFinal.strHL_FILTER.Length);

            // Flat gate/compressor defaults (attack 8, release 11, ratio 9) and a cleared LimitEdit index the tables.
            LimitEdit d = new LimitEdit();
            Assert.InRange(8, 0, Tables.StrAttackTable.Length - 1);
            Assert.InRange(11, 0, Tables.StrReleaseTable.Length - 1);
            Assert.InRange(9, 0, Tables.StrGRatioTable.Length - 1);
            Assert.Equal("0.0dB", Tables.StrCompGainTable[d.limit_gain]);
            // The comp gain slider runs over the gain codes 0..190.
            Assert.Equal(191, Tables.StrCompGainTable.Length);
            // "Limit" is typed as ratio 11, the last ratio.
            Assert.Equal("Limit", Tables.StrCRatioTable[Array.IndexOf(CNoiseGateAjustControl.strNoiseRatioTableStrIndex, 11.0)]);
        }

        [Fact]
        public void SearchedTablesAreOrderedAndMatchTheirTexts()
        {
            // Typed text is searched in the numeric table and the index shown from the string table.
            (double[] values, string[] texts)[] pairs =
            {
                (Tables.FreqTable, Tables.strFreqTable), (Tables.EqGain, Tables.strGainTable),
                (Tables.QVFactorTable, Tables.strQFactorTable), (Tables.NoiseAttackTimeIndex, Tables.StrAttackTable),
                (Tables.strNoiseReleseTableIndex, Tables.StrReleaseTable), (Tables.strNoiseRatioTableStrIndex, Tables.StrCRatioTable),
                (Tables.strNoiseRatioTableStrIndex, Tables.StrGRatioTable), (Tables.Duck_AcTime_Int, Tables.Duck_AcTime_Tables),
            };
            foreach (var (values, texts) in pairs)
            {
                Assert.Equal(values.Length, texts.Length);
                for (int i = 1; i < values.Length; i++)
                    Assert.True(values[i] > values[i - 1]);
            }
            // searchOpp reads SensitivityInt in descending order.
            Assert.Equal(Tables.SensitivityInt.Length, Tables.Sensitivity.Length);
            for (int i = 1; i < Tables.SensitivityInt.Length; i++)
                Assert.True(Tables.SensitivityInt[i] < Tables.SensitivityInt[i - 1]);
        }
    }
}
