/*
 * Draws everything directly in OnRender from the control's current size and its dependency
 * properties. It has no template, and no state beyond those properties. Each property is
 * registered with AffectsRender, so setting any of them schedules a redraw. The ring, the border
 * and the text all scale with the smaller of the actual width and height, so a non-square control
 * draws a centred circle that fits the shorter side.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lib.Controls
{
    /// <summary>
    /// A grey ring with 0 in the middle. The page sets only its colours and flags; nothing gives it
    /// a value, so no coloured arc is drawn.
    /// </summary>
    public class RingProgressBarA : Control
    {
        public static readonly DependencyProperty ForeNumColorProperty = Prop("ForeNumColor", typeof(Brush), Brushes.Black);
        public static readonly DependencyProperty GreenColorProperty = Prop("GreenColor", typeof(Brush), Brushes.Green);
        public static readonly DependencyProperty OrangeColorProperty = Prop("OrangeColor", typeof(Brush), Brushes.Orange);
        public static readonly DependencyProperty RedColorProperty = Prop("RedColor", typeof(Brush), Brushes.Red);
        public static readonly DependencyProperty ShowNumTxtProperty = Prop("ShowNumTxt", typeof(bool), true);
        public static readonly DependencyProperty ShowPercentageSignsProperty = Prop("ShowPercentageSigns", typeof(bool), true);
        public static readonly DependencyProperty ShowBorderProperty = Prop("ShowBorder", typeof(bool), true);

        public Brush ForeNumColor { get { return (Brush)GetValue(ForeNumColorProperty); } set { SetValue(ForeNumColorProperty, value); } }
        public Brush GreenColor { get { return (Brush)GetValue(GreenColorProperty); } set { SetValue(GreenColorProperty, value); } }
        public Brush OrangeColor { get { return (Brush)GetValue(OrangeColorProperty); } set { SetValue(OrangeColorProperty, value); } }
        public Brush RedColor { get { return (Brush)GetValue(RedColorProperty); } set { SetValue(RedColorProperty, value); } }
        public bool ShowNumTxt { get { return (bool)GetValue(ShowNumTxtProperty); } set { SetValue(ShowNumTxtProperty, value); } }
        public bool ShowPercentageSigns { get { return (bool)GetValue(ShowPercentageSignsProperty); } set { SetValue(ShowPercentageSignsProperty, value); } }
        public bool ShowBorder { get { return (bool)GetValue(ShowBorderProperty); } set { SetValue(ShowBorderProperty, value); } }

        public RingProgressBarA()
        {
            // At the 40 px minimum the ring is 4 px thick and the centre text is 10 units high.
            MinWidth = 40;
            MinHeight = 40;
        }

        private static DependencyProperty Prop(string name, Type type, object def)
        {
            // The owner is RingProgressBarA, so each name can be registered only once for this
            // type; a second Register with the same name throws while the type initialises.
            return DependencyProperty.Register(name, type, typeof(RingProgressBarA),
                new FrameworkPropertyMetadata(def, FrameworkPropertyMetadataOptions.AffectsRender));
        }

        protected override void OnRender(DrawingContext dc)
        {
            double size = Math.Min(ActualWidth, ActualHeight);
            // Before the first layout, or when the control has no area, the size is 0 and nothing
            // is drawn.
            if (size <= 0)
                return;
            Point c = new Point(ActualWidth / 2, ActualHeight / 2);
            // The pen is centred on the radius, so for a 100 px control the ring is 10 thick at
            // radius 45, spanning 40 to 50, and its outer edge meets the control's edge.
            double thick = size / 10, r = size / 2 - thick / 2;
            dc.DrawEllipse(null, new Pen(Brushes.LightGray, thick), c, r, r);
            if (ShowBorder)
                dc.DrawEllipse(null, new Pen(Brushes.Gray, 1), c, size / 2, size / 2);
            if (ShowNumTxt)
            {
                string s = "0" + (ShowPercentageSigns ? "%" : "");
                // Uses the control's own font settings with an em size of a quarter of the ring
                // size, invariant culture and 1.0 pixels per dip.
                FormattedText t = new FormattedText(s, CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                    new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), size / 4, ForeNumColor, 1.0);
                // Subtracts half the measured width and height so the text's centre lands on the
                // ring's centre.
                dc.DrawText(t, new Point(c.X - t.Width / 2, c.Y - t.Height / 2));
            }
        }
    }
}
