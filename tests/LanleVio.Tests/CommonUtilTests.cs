using System.Linq;
using LanleVio.Util;
using Lib.Controls;
using Xunit;

namespace LanleVio.Tests
{
    /// <summary>
    /// CommonUtil's table search, with the order of the tables it searches, and its ASCII fields.
    /// </summary>
    public class CommonUtilTests
    {
        // Typed spinner text becomes an index into the page's table, never outside it.
        [Fact]
        public void TableSearchGivesAnIndexInsideTheTable()
        {
            int gains = Tables.EqGain.Length;
            Assert.Equal(36, CommonUtil.search(Tables.EqGain, gains, 0));
            Assert.Equal(37, CommonUtil.search(Tables.EqGain, gains, 0.3));
            Assert.Equal(0, CommonUtil.search(Tables.EqGain, gains, -100));
            Assert.Equal(gains - 1, CommonUtil.search(Tables.EqGain, gains, 100));

            int[] zones = Enumerable.Range(1, 64).ToArray();
            Assert.Equal(63, CommonUtil.search(zones, zones.Length, 200));
            Assert.Equal(0, CommonUtil.search(zones, zones.Length, 0));

            int sens = Tables.SensitivityInt.Length;
            Assert.Equal(2, CommonUtil.searchOpp(Tables.SensitivityInt, sens, -12));
            Assert.Equal(0, CommonUtil.searchOpp(Tables.SensitivityInt, sens, 6));
            Assert.Equal(sens - 1, CommonUtil.searchOpp(Tables.SensitivityInt, sens, -100));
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

        // Device names are fixed, NUL-padded ASCII fields; the pages trim what they show.
        [Fact]
        public void AsciiFieldsConvertBothWays()
        {
            Assert.True(CommonUtil.IsNotInAscllRange(0));
            Assert.True(CommonUtil.IsNotInAscllRange(0x7F));
            Assert.True(CommonUtil.IsNotInAscllRange(0xC8));
            Assert.False(CommonUtil.IsNotInAscllRange(0x20));
            Assert.False(CommonUtil.IsNotInAscllRange(0x7E));

            Assert.True(CommonUtil.isInAscII("Zone 1~"));
            Assert.False(CommonUtil.isInAscII("Zoné"));
            Assert.False(CommonUtil.isInAscII("a\tb"));

            Assert.Equal("AB  ", CommonUtil.ConverASCIIByte2String(new byte[] { 0x41, 0x42, 0, 0 }));
            Assert.Equal(new byte[] { 0x41, 0x42, 0x31 }, CommonUtil.ConverStr2ByteArray("AB1"));
            Assert.Equal(new byte[] { 0x41, 0x20 }, CommonUtil.ConverStr2ByteArray("Aé"));
            Assert.Empty(CommonUtil.ConverStr2ByteArray(null));
        }
    }
}
