/*
 * Checks EQMath.BandResponse against known filter shapes; it gives a band's response in dB at each
 * frequency it is given. Band builds an EQParam from indexes into FFTConstaint's frequency and
 * gain tables, and At reads the response at one frequency. The same parameters give a high-pass at
 * band CEQ_MAX - 2 and a low-pass at CEQ_MAX - 1, so the band index also picks the crossover's
 * side.
 */
using FFT;
using Xunit;

namespace LanleVio.Tests
{
    public class FftTests
    {
        /// <summary>
        /// freqIndex and gainIndex are positions in the FFTConstaint tables, not Hz or dB, so they
        /// must fall inside those tables.
        /// </summary>
        private static EQParam Band(int freqIndex, int gainIndex, double q, int typeFilter)
        {
            return new EQParam
            {
                Freq = FFTConstaint.FreqTable[freqIndex],
                Gain = FFTConstaint.EqGain[gainIndex],
                QValue = q,
                TypeFilter = typeFilter
            };
        }

        private static double At(EQParam p, int band, double hz)
        {
            // BandResponse returns one dB value per input frequency, so a one-element array gives
            // a single point.
            return EQMath.BandResponse(p, band, new[] { hz })[0];
        }

        [Fact]
        public void PeakingBandGivesItsGainAtCentreNothingFarAwayAndNothingBypassed()
        {
            EQParam p = Band(200, 60, 2, 1); // peak (type 1), 2 kHz, +12 dB
            Assert.Equal(12, At(p, 0, p.Freq), 3);
            // Far from its centre a peaking band falls back to about 0 dB. The tolerance at 20 kHz
            // is wider than the one at 20 Hz.
            Assert.InRange(At(p, 0, 20), -0.1, 0.1);
            Assert.InRange(At(p, 0, 20000), -0.2, 0.2);
            // Bypassed, the band is flat.
            p.ByPass = 1;
            // LogGrid(50) spreads test points across the range, and each one must be exactly 0
            // once ByPass is set.
            foreach (double db in EQMath.BandResponse(p, 0, EQMath.LogGrid(50)))
                Assert.Equal(0, db);
        }

        [Fact]
        public void ShelvesAndNotchShapeTheirSide()
        {
            EQParam low = Band(100, 48, 1, FFTConstaint.TYPE_LSF);   // 200 Hz, +6 dB
            Assert.Equal(6, At(low, 1, 20), 1);
            Assert.InRange(At(low, 1, 20000), -0.05, 0.05);
            EQParam high = Band(100, 24, 1, FFTConstaint.TYPE_HSF);  // 200 Hz, -6 dB
            Assert.Equal(-6, At(high, 2, 20000), 1);
            Assert.InRange(At(high, 2, 20), -0.05, 0.05);
            EQParam notch = Band(150, 36, 4, FFTConstaint.TYPE_NOTCH);
            // At its centre a notch cuts far deeper than any table gain, below -60 dB, while far
            // away it stays at or just under 0.
            Assert.True(At(notch, 3, notch.Freq) < -60);
            Assert.InRange(At(notch, 3, 20), -0.1, 0);
        }

        [Fact]
        public void CrossoversCutTheirSideAtTheirSlope()
        {
            int hpf = FFTConstaint.CEQ_MAX - 2, lpf = FFTConstaint.CEQ_MAX - 1;
            EQParam bw12 = Band(100, 36, 0.05, FFTConstaint.getFilterWithType(FFTConstaint.XoverType.BW12));
            // A 12 dB/octave Butterworth is -3.01 dB at its corner. Two octaves below it (Freq /
            // 4), the cut is 2 × 12 = 24 dB.
            Assert.Equal(-3.01, At(bw12, hpf, bw12.Freq), 2);
            Assert.Equal(-24, At(bw12, hpf, bw12.Freq / 4), 0);   // 12 dB an octave
            Assert.InRange(At(bw12, hpf, 20000), -0.01, 0);
            Assert.Equal(-24, At(bw12, lpf, bw12.Freq * 4), 0);    // the low-pass mirrors it
            EQParam lk24 = Band(200, 36, 0.05, FFTConstaint.getFilterWithType(FFTConstaint.XoverType.LK24));
            // A Linkwitz-Riley crossover is -6.02 dB at its corner. At 24 dB/octave, two octaves
            // above gives -48.
            Assert.Equal(-6.02, At(lk24, lpf, lk24.Freq), 2);
            Assert.Equal(-48, At(lk24, lpf, lk24.Freq * 4), 0);
            EQParam bes48 = Band(200, 36, 0.05, FFTConstaint.getFilterWithType(FFTConstaint.XoverType.BES48));
            Assert.Equal(-3.01, At(bes48, lpf, bes48.Freq), 2);
            // A Bessel filter rolls off gently near its corner, so the test only asks that the
            // octave from 2× to 4× the corner drops by more than 20 dB.
            Assert.True(At(bes48, lpf, bes48.Freq * 4) < At(bes48, lpf, bes48.Freq * 2) - 20);
            EQParam off = Band(200, 36, 0.05, FFTConstaint.getFilterWithType(FFTConstaint.XoverType.Bypass));
            // The Bypass crossover type leaves the band flat, exactly 0 dB even at 20 Hz.
            Assert.Equal(0, At(off, hpf, 20));
        }
    }
}
