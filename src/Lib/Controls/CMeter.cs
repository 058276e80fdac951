/*
 * Draws 16 stacked segments from the bottom and lights the lowest posvalue of them. posvalue
 * affects render, so setting it repaints the meter.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Lib.Controls
{
    /// <summary>A vertical LED level meter: posvalue 0..16 lights that many of 16 segments.</summary>
    public class CMeter : FrameworkElement
    {
        private const int Segments = 16;

        public static readonly DependencyProperty posvalueProperty =
            DependencyProperty.Register("posvalue", typeof(int), typeof(CMeter),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsRender));

        public int posvalue
        {
            get { return (int)GetValue(posvalueProperty); }
            set { SetValue(posvalueProperty, value); }
        }

        public CMeter()
        {
            Width = 10;
            MinHeight = 48;
        }

        protected override void OnRender(DrawingContext dc)
        {
            // Clamping makes negative values light nothing and values above 16 light every
            // segment.
            int lit = Math.Min(Segments, Math.Max(0, posvalue));
            double seg = ActualHeight / Segments;
            for (int i = 0; i < Segments; i++)
            {
                // Lit segments 0-10 are green, 11-13 orange and 14-15 red.
                Brush b = i >= lit ? Brushes.DimGray : (i >= 14 ? Brushes.Red : (i >= 11 ? Brushes.Orange : Brushes.LimeGreen));
                // Segment i counts up from the bottom, with a 1-pixel gap on each side and a
                // height of at least 1 pixel.
                dc.DrawRectangle(b, null, new Rect(0, ActualHeight - (i + 1) * seg + 1, ActualWidth, Math.Max(1, seg - 2)));
            }
        }
    }
}
