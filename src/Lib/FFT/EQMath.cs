using System;
using System.Numerics;

namespace FFT
{
    /// <summary>
    /// Magnitude responses of the EQ bands (analog prototypes), in dB over a frequency grid.
    /// Parametric bands use TypeFilter (peak, low/high shelf, notch); the crossover bands
    /// (CEQ_MAX - 2 high-pass, CEQ_MAX - 1 low-pass) use the XoverType coded in TypeFilter.
    /// </summary>
    public static class EQMath
    {
        private const double ShelfQ = 0.7071;
        private const double FloorDb = -120;

        /// <summary>count frequencies, log spaced from 20 Hz to 20 kHz.</summary>
        public static double[] LogGrid(int count)
        {
            double[] f = new double[count];
            for (int i = 0; i < count; i++)
                f[i] = 20 * Math.Pow(1000, count > 1 ? i / (double)(count - 1) : 0);
            return f;
        }

        /// <summary>The band's gain in dB at each frequency; a bypassed band is flat.</summary>
        public static double[] BandResponse(EQParam p, int band, double[] freqs)
        {
            double[] db = new double[freqs.Length];
            if (p.ByPass != 0)
                return db;
            for (int i = 0; i < freqs.Length; i++)
                db[i] = BandGain(p, band, freqs[i]);
            return db;
        }

        /// <summary>The sum (in dB) of the band curves.</summary>
        public static double[] Sum(double[][] curves, int length)
        {
            double[] sum = new double[length];
            foreach (double[] c in curves)
                if (c != null)
                    for (int i = 0; i < length; i++)
                        sum[i] += c[i];
            return sum;
        }

        /// <summary>Index of the table value nearest to v.</summary>
        public static int Nearest(double[] table, double v)
        {
            int best = 0;
            for (int i = 1; i < table.Length; i++)
                if (Math.Abs(table[i] - v) < Math.Abs(table[best] - v))
                    best = i;
            return best;
        }

        private static double BandGain(EQParam p, int band, double f)
        {
            if (p.Freq <= 0)
                return 0;
            double w = f / p.Freq;
            if (band >= FFTConstaint.CEQ_MAX - 2)
                return Crossover((FFTConstaint.XoverType)(p.TypeFilter - FFTConstaint.TYPE_XOVER),
                    band == FFTConstaint.CEQ_MAX - 2, w);
            Complex s = new Complex(0, w);
            double q = p.QValue > 0 ? p.QValue : ShelfQ;
            double a = Math.Pow(10, p.Gain / 40);
            double k = Math.Sqrt(a) / ShelfQ;
            Complex h;
            switch (p.TypeFilter)
            {
                case FFTConstaint.TYPE_LSF:
                    h = a * (s * s + k * s + a) / (a * s * s + k * s + 1);
                    break;
                case FFTConstaint.TYPE_HSF:
                    h = a * (a * s * s + k * s + 1) / (s * s + k * s + a);
                    break;
                case FFTConstaint.TYPE_NOTCH:
                    h = (s * s + 1) / (s * s + s / q + 1);
                    break;
                default:
                    h = (s * s + s * (a / q) + 1) / (s * s + s / (a * q) + 1);
                    break;
            }
            return ToDb(h.Magnitude);
        }

        /// <summary>w is f / fc. Butterworth and Bessel are -3 dB at fc, Linkwitz-Riley -6 dB.</summary>
        private static double Crossover(FFTConstaint.XoverType type, bool highPass, double w)
        {
            if (type <= FFTConstaint.XoverType.Bypass || type > FFTConstaint.XoverType.LK48)
                return 0;
            string name = type.ToString();
            int order = int.Parse(name.Substring(name.StartsWith("BES") ? 3 : 2)) / 6;
            if (highPass)
                w = 1 / w;
            if (name.StartsWith("BW"))
                return ToDb(1 / Math.Sqrt(1 + Math.Pow(w, 2 * order)));
            if (name.StartsWith("LK"))
                return 2 * ToDb(1 / Math.Sqrt(1 + Math.Pow(w, order)));
            return ToDb(Bessel(order, w * BesselCutoff(order)));
        }

        /// <summary>|H(jw)| of the Bessel low-pass 1 / theta_n(s), normalised to 1 at DC.</summary>
        private static double Bessel(int n, double w)
        {
            Complex s = new Complex(0, w), sum = Complex.Zero, pow = Complex.One;
            double a0 = 0;
            for (int k = 0; k <= n; k++)
            {
                double ak = Factorial(2 * n - k) / (Math.Pow(2, n - k) * Factorial(k) * Factorial(n - k));
                if (k == 0)
                    a0 = ak;
                sum += ak * pow;
                pow *= s;
            }
            return a0 / sum.Magnitude;
        }

        /// <summary>The w at which the Bessel prototype is at -3 dB.</summary>
        private static double BesselCutoff(int n)
        {
            double lo = 0.01, hi = 100;
            for (int i = 0; i < 60; i++)
            {
                double mid = Math.Sqrt(lo * hi);
                if (Bessel(n, mid) > Math.Sqrt(0.5))
                    lo = mid;
                else
                    hi = mid;
            }
            return lo;
        }

        private static double Factorial(int n)
        {
            double r = 1;
            for (int i = 2; i <= n; i++)
                r *= i;
            return r;
        }

        private static double ToDb(double mag)
        {
            return mag > 0 ? Math.Max(FloorDb, 20 * Math.Log10(mag)) : FloorDb;
        }
    }
}
