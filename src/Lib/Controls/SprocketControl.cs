/*
 * Draws the spokes once in OnRender at fixed angles with rising opacity. The turning comes from
 * animating the Angle of a RotateTransform about the centre, so no frame needs a redraw. The
 * constructor and the IsIndeterminate change callback both call Show, which sets visibility and
 * starts or removes the animation.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Lib.Controls
{
    /// <summary>A busy indicator: a ring of spokes that turns while IsIndeterminate is true and is hidden otherwise.</summary>
    public class SprocketControl : FrameworkElement
    {
        private const int Spokes = 12;
        private readonly RotateTransform turn = new RotateTransform();

        public static readonly DependencyProperty IsIndeterminateProperty =
            DependencyProperty.Register("IsIndeterminate", typeof(bool), typeof(SprocketControl),
                new PropertyMetadata(false, (d, e) => ((SprocketControl)d).Show()));

        public bool IsIndeterminate
        {
            get { return (bool)GetValue(IsIndeterminateProperty); }
            set { SetValue(IsIndeterminateProperty, value); }
        }

        public SprocketControl()
        {
            RenderTransform = turn;
            // A relative origin of 0.5,0.5 keeps the rotation about the centre at any size.
            RenderTransformOrigin = new Point(0.5, 0.5);
            Show();
        }

        private void Show()
        {
            // Hidden, unlike Collapsed, keeps the control's layout space, so showing and hiding it
            // does not shift its neighbours.
            Visibility = IsIndeterminate ? Visibility.Visible : Visibility.Hidden;
            DoubleAnimation spin = IsIndeterminate
                ? new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1)) { RepeatBehavior = RepeatBehavior.Forever }
                : null;
            // Passing null removes the running animation, and Angle returns to its base value of
            // 0.
            turn.BeginAnimation(RotateTransform.AngleProperty, spin);
        }

        protected override void OnRender(DrawingContext dc)
        {
            double r = Math.Min(ActualWidth, ActualHeight) / 2;
            Point c = new Point(ActualWidth / 2, ActualHeight / 2);
            for (int i = 0; i < Spokes; i++)
            {
                double a = 2 * Math.PI * i / Spokes;
                // Integer math gives spoke 0 an alpha of 255*1/12 = 21 and spoke 11 an alpha of
                // 255, so the spokes darken as the angle grows.
                byte alpha = (byte)(255 * (i + 1) / Spokes);
                // The pen is a fifth of the radius wide but never thinner than 1.
                Pen p = new Pen(new SolidColorBrush(Color.FromArgb(alpha, 0x40, 0x40, 0x40)), Math.Max(1, r / 5));
                p.StartLineCap = p.EndLineCap = PenLineCap.Round;
                // Each spoke runs from 45% to 85% of the radius. For r = 50 the pen is 10 wide,
                // and its round cap adds 5, so the spoke ends at 47.5, inside the bounds.
                dc.DrawLine(p, new Point(c.X + Math.Cos(a) * r * 0.45, c.Y + Math.Sin(a) * r * 0.45),
                    new Point(c.X + Math.Cos(a) * r * 0.85, c.Y + Math.Sin(a) * r * 0.85));
            }
        }
    }
}
