using System;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace FFT
{
    /// <summary>
    /// The EQ graph: log frequency 20 Hz..20 kHz across, gain in dB up, with each band's point,
    /// its curve and the summed curve. Drawing API:
    /// <list type="bullet">
    /// <item><c>CEQNumber</c>: number of bands (default FFTConstaint.CEQ_MAX).</item>
    /// <item><c>QTable</c>: the Q values that Q indices point at; the wheel steps through it.</item>
    /// <item><c>SetBand(band, param, visible)</c>: stores the band's point (Freq, Gain, QValue,
    /// ByPass) and computes its curve on a log frequency grid; a hidden band draws nothing and
    /// adds nothing to the sum.</item>
    /// <item><c>Redraw()</c>: sums the visible band curves and repaints.</item>
    /// </list>
    /// Dragging a point raises onFFTMouseMoveEvent(freqIndex, gainIndex, -100, band); the wheel
    /// over a point (or the last clicked one) raises it with (-101, gainIndex, qIndex, band).
    /// </summary>
    public class FFTDrawer : FrameworkElement
    {
        /// <summary>
        /// qindex -100 marks a drag; freqindex -101 marks a wheel step.
        /// </summary>
        public delegate void fftDrawMouseMove(int freqindex, int gaindex, int qindex, int pkindex, MouseEventArgs e);
        public event fftDrawMouseMove onFFTMouseMoveEvent;

        /// <summary>
        /// Curves beyond ±24 dB are clamped to the top or bottom edge.
        /// </summary>
        private const double MaxDb = 24, MinDb = -24, PointRadius = 6;
        /// <summary>
        /// Crossover bands 8 and 9 are grey. Brushes repeat by b % length beyond 10 bands.
        /// </summary>
        private static readonly Brush[] BandBrushes =
        {
            Brushes.OrangeRed, Brushes.Orange, Brushes.Gold, Brushes.LimeGreen, Brushes.Cyan,
            Brushes.DodgerBlue, Brushes.MediumPurple, Brushes.HotPink, Brushes.LightGray, Brushes.LightGray
        };

        private int ceqNumber;
        private EQParam[] bands;
        private bool[] shown;
        private double[][] curves;
        private double[] sum;
        /// <summary>
        /// dragBand is -1 when not dragging. selectedBand survives release, so the wheel can still
        /// act on it.
        /// </summary>
        private int dragBand = -1, selectedBand = -1, lastFreq, lastGain;

        /// <summary>The frequencies (Hz) on which the curves are computed.</summary>
        private readonly double[] Frequencies = EQMath.LogGrid(201);
        /// <summary>
        /// The wheel moves one index, so neighbouring entries must be the next Q values.
        /// </summary>
        public double[] QTable { get; set; }

        public FFTDrawer()
        {
            CEQNumber = FFTConstaint.CEQ_MAX;
            ClipToBounds = true;
        }

        public int CEQNumber
        {
            get { return ceqNumber; }
            set
            {
                // Replaces all arrays, dropping bands already set; set this before SetBand.
                ceqNumber = value;
                bands = new EQParam[value];
                shown = new bool[value];
                curves = new double[value][];
                sum = new double[Frequencies.Length];
            }
        }

        public void SetBand(int band, EQParam param, bool visible)
        {
            // band must be below CEQNumber. The curve is computed now, so later changes to param
            // show only after another SetBand.
            bands[band] = param;
            shown[band] = visible;
            curves[band] = visible ? EQMath.BandResponse(param, band, Frequencies) : null;
        }

        public void Redraw()
        {
            // SetBand alone does not repaint; call this afterwards.
            sum = EQMath.Sum(curves, Frequencies.Length);
            InvalidateVisual();
        }

        /// <summary>
        /// 20 Hz maps to 0 and 20 kHz to full width: 632 Hz (1.5 decades) lands mid-width.
        /// </summary>
        private double X(double f) => Math.Log10(f / 20) / 3 * ActualWidth;
        /// <summary>
        /// +24 dB is at the top, 0 dB mid-height, -24 dB at the bottom.
        /// </summary>
        private double Y(double db) => (MaxDb - Math.Max(MinDb, Math.Min(MaxDb, db))) / (MaxDb - MinDb) * ActualHeight;
        /// <summary>
        /// The minimum of 1 avoids dividing by zero before layout.
        /// </summary>
        private double FreqAt(double x) => 20 * Math.Pow(1000, x / Math.Max(1, ActualWidth));
        private double DbAt(double y) => MaxDb - y / Math.Max(1, ActualHeight) * (MaxDb - MinDb);

        protected override void OnRender(DrawingContext dc)
        {
            double w = ActualWidth, h = ActualHeight;
            dc.DrawRectangle(new SolidColorBrush(Color.FromRgb(30, 30, 36)), null, new Rect(0, 0, w, h));
            Pen grid = new Pen(new SolidColorBrush(Color.FromRgb(70, 70, 80)), 1);
            foreach (double f in new double[] { 20, 50, 100, 200, 500, 1000, 2000, 5000, 10000, 20000 })
            {
                dc.DrawLine(grid, new Point(X(f), 0), new Point(X(f), h));
                Label(dc, f >= 1000 ? (f / 1000) + "k" : f.ToString(CultureInfo.InvariantCulture), X(f) + 2, h - 14);
            }
            for (double db = MinDb; db <= MaxDb; db += 6)
            {
                dc.DrawLine(grid, new Point(0, Y(db)), new Point(w, Y(db)));
                Label(dc, db.ToString(CultureInfo.InvariantCulture), 2, Y(db));
            }
            for (int b = 0; b < ceqNumber; b++)
                if (curves[b] != null && bands[b].ByPass == 0)
                    dc.DrawGeometry(null, new Pen(BandBrushes[b % BandBrushes.Length], 1), Curve(curves[b]));
            // The sum is drawn over the band curves, and the points come after so they sit on top.
            dc.DrawGeometry(null, new Pen(Brushes.White, 2), Curve(sum));
            for (int b = 0; b < ceqNumber; b++)
            {
                if (!shown[b] || bands[b] == null)
                    continue;
                Point c = PointOf(b);
                Brush fill = bands[b].ByPass != 0 ? Brushes.Gray : BandBrushes[b % BandBrushes.Length];
                dc.DrawEllipse(fill, new Pen(b == selectedBand ? Brushes.White : Brushes.Black, 1), c, PointRadius, PointRadius);
                // Parametric bands are numbered from 1; crossovers show H or L.
                Label(dc, !EQMath.IsCrossover(bands[b]) ? (b + 1).ToString() : (b == FFTConstaint.CEQ_MAX - 2 ? "H" : "L"),
                    c.X - 3, c.Y - 20);
            }
        }

        private Point PointOf(int b)
        {
            // Crossover points sit on the 0 dB line at their corner frequency.
            double db = EQMath.IsCrossover(bands[b]) ? 0 : bands[b].Gain;
            // Freq below 20 Hz (such as 0) is pinned to the left edge; X(0) would be minus
            // infinity.
            return new Point(X(Math.Max(20, bands[b].Freq)), Y(db));
        }

        private StreamGeometry Curve(double[] db)
        {
            StreamGeometry g = new StreamGeometry();
            using (StreamGeometryContext ctx = g.Open())
            {
                ctx.BeginFigure(new Point(X(Frequencies[0]), Y(db[0])), false, false);
                for (int i = 1; i < db.Length; i++)
                    ctx.LineTo(new Point(X(Frequencies[i]), Y(db[i])), true, false);
            }
            // Frozen geometry cannot change and is cheaper to render.
            g.Freeze();
            return g;
        }

        private void Label(DrawingContext dc, string text, double x, double y)
        {
            dc.DrawText(new FormattedText(text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                new Typeface("Segoe UI"), 10, Brushes.Silver, VisualTreeHelper.GetDpi(this).PixelsPerDip), new Point(x, y));
        }

        private int HitBand(Point p)
        {
            // Searches from the last-drawn point down, so the point on top wins an overlap. The
            // hit radius is 8 px.
            for (int b = ceqNumber - 1; b >= 0; b--)
                if (shown[b] && bands[b] != null && (PointOf(b) - p).Length <= PointRadius + 2)
                    return b;
            return -1;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            dragBand = HitBand(e.GetPosition(this));
            if (dragBand < 0)
                return;
            selectedBand = dragBand;
            // Starting from the band's current indices means a click without movement raises
            // nothing.
            lastFreq = EQMath.Nearest(FFTConstaint.FreqTable, bands[dragBand].Freq);
            lastGain = EQMath.Nearest(FFTConstaint.EqGain, bands[dragBand].Gain);
            // Capture keeps the drag going outside the control.
            CaptureMouse();
            InvalidateVisual();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragBand < 0 || e.LeftButton != MouseButtonState.Pressed)
                return;
            Point p = e.GetPosition(this);
            int freq = EQMath.Nearest(FFTConstaint.FreqTable, FreqAt(p.X));
            // Crossover bands have no gain: theirs stays as it is.
            int gain = EQMath.IsCrossover(bands[dragBand]) ? lastGain : EQMath.Nearest(FFTConstaint.EqGain, DbAt(p.Y));
            // An event is raised only when a table index changes, not on every pixel.
            if (freq == lastFreq && gain == lastGain)
                return;
            lastFreq = freq;
            lastGain = gain;
            // The band is not moved here; the page must call SetBand and Redraw.
            onFFTMouseMoveEvent?.Invoke(freq, gain, -100, dragBand, e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // selectedBand stays set for the wheel.
            dragBand = -1;
            ReleaseMouseCapture();
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            int b = HitBand(e.GetPosition(this));
            if (b < 0)
                b = selectedBand;
            // Crossovers have no Q.
            if (b < 0 || bands[b] == null || EQMath.IsCrossover(bands[b]) || QTable == null || QTable.Length == 0)
                return;
            // Example: QValue 1.41 on Tables.QVFactorTable is index 35, so wheel up sends 36.
            int q = EQMath.Nearest(QTable, bands[b].QValue) + (e.Delta > 0 ? 1 : -1);
            // At either end nothing is raised and the wheel event is left unhandled.
            if (q < 0 || q >= QTable.Length)
                return;
            e.Handled = true;
            // Sends the current gain index, so a wheel step leaves gain unchanged.
            onFFTMouseMoveEvent?.Invoke(-101, EQMath.Nearest(FFTConstaint.EqGain, bands[b].Gain), q, b, e);
        }
    }
}
