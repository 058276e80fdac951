using Lib.Controls;
using Xunit;

namespace LanleVio.Tests
{
    public class ControlsTests
    {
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
