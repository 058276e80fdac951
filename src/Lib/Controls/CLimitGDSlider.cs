/*
 * setLimitData_fresh turns a LimitEdit's indexes into a threshold in dB and a ratio from Tables,
 * keeps them with the bypass flag, and invalidates the control. OnRender then draws a grid and
 * plots Transfer across the input range, using X and Y to map dB to pixels. IsCompressor repaints
 * on change but does not move the stored threshold, so set it before calling setLimitData_fresh.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Lib.Controls
{
    /// <summary>
    /// The static transfer curve (output dB over input dB, -80..+20) of a gate/expander or, when
    /// IsCompressor is set, a compressor, from a LimitEdit's threshold and ratio indexes.
    /// </summary>
    public class CLimitGDSlider : FrameworkElement
    {
        /// <summary>
        /// The threshold index is added to this base. For example, a gate index of 30 gives -50 dB,
        /// and a compressor index of 30 gives 0 dB.
        /// </summary>
        private const double GateThresBase = -80;
        private const double CompThresBase = -30;
        private const double Lo = -80, Hi = 20;

        public static readonly DependencyProperty IsCompressorProperty =
            DependencyProperty.Register("IsCompressor", typeof(bool), typeof(CLimitGDSlider),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        public bool IsCompressor
        {
            get { return (bool)GetValue(IsCompressorProperty); }
            set { SetValue(IsCompressorProperty, value); }
        }

        private double threshold = GateThresBase;
        private double ratio = 1;
        private bool bypassed;

        public CLimitGDSlider()
        {
            MinWidth = 60;
            MinHeight = 60;
        }

        public void setLimitData_fresh(LimitEdit d)
        {
            if (d == null)
                return;
            // The base is chosen when this runs; toggling IsCompressor later redraws with the
            // threshold from the old base.
            threshold = (IsCompressor ? CompThresBase : GateThresBase) + d.limit_threshold;
            double[] ratios = Tables.strNoiseRatioTableStrIndex;
            // An index past the table end is clamped to the last entry, so it selects the
            // Limit/Gate ratio instead of throwing.
            ratio = ratios[Math.Min(d.limit_ratio, ratios.Length - 1)];
            bypassed = d.limit_bypas != 0;
            InvalidateVisual();
        }

        /// <summary>Output level for an input level; the last ratio entry (Limit/Gate) acts as infinite.</summary>
        private static double Transfer(double input, double threshold, double ratio, bool compressor)
        {
            bool hard = ratio >= Tables.strNoiseRatioTableStrIndex[Tables.strNoiseRatioTableStrIndex.Length - 1];
            if (compressor)
                return input <= threshold ? input : (hard ? threshold : threshold + (input - threshold) / ratio);
            // Gate below threshold. With threshold -50, ratio 2 and input -60, the output is -50 -
            // 10*2 = -70. A hard ratio gives -120, which OnRender clamps to the bottom edge.
            return input >= threshold ? input : (hard ? Lo - 40 : threshold + (input - threshold) * ratio);
        }

        protected override void OnRender(DrawingContext dc)
        {
            double w = ActualWidth, h = ActualHeight;
            dc.DrawRectangle(Brushes.Black, new Pen(Brushes.Gray, 1), new Rect(0, 0, w, h));
            Pen grid = new Pen(Brushes.DimGray, 0.5);
            // Draws grid lines at -80, -60 and so on up to 20, six each way, edges included.
            for (double db = Lo; db <= Hi; db += 20)
            {
                dc.DrawLine(grid, new Point(X(db, w), 0), new Point(X(db, w), h));
                dc.DrawLine(grid, new Point(0, Y(db, h)), new Point(w, Y(db, h)));
            }
            StreamGeometry g = new StreamGeometry();
            using (StreamGeometryContext c = g.Open())
            {
                // 0.5 is exact in binary, so the loop hits Lo and Hi exactly: 201 points, with the
                // first one starting the figure.
                for (double x = Lo; x <= Hi; x += 0.5)
                {
                    double y = bypassed ? x : Transfer(x, threshold, ratio, IsCompressor);
                    Point p = new Point(X(x, w), Y(Math.Max(Lo, y), h));
                    if (x == Lo)
                        c.BeginFigure(p, false, false);
                    else
                        c.LineTo(p, true, false);
                }
            }
            dc.DrawGeometry(null, new Pen(bypassed ? Brushes.Gray : Brushes.LimeGreen, 2), g);
        }

        /// <summary>
        /// Maps -80 dB to 0 and 20 dB to w. Y is inverted so that louder draws higher; with h =
        /// 100, 0 dB lands at y = 20.
        /// </summary>
        private static double X(double db, double w) { return (db - Lo) / (Hi - Lo) * w; }
        private static double Y(double db, double h) { return h - (db - Lo) / (Hi - Lo) * h; }
    }
}
