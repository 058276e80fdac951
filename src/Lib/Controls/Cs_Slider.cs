/*
 * Draws a track and a knob placed at ValueNum's fraction of 0..190 along the track length, less
 * the knob. A press captures the mouse so a drag keeps working outside the control. Both drag and
 * wheel go through SetByUser, which clamps the value, ignores repeats and then raises the event. A
 * drag across one code therefore raises the event only once.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Lib.Controls
{
    /// <summary>
    /// A fader over the gain codes 0..190. It lies horizontally when
    /// it is wider than high. Dragging or the wheel moves the knob and raises
    /// OnKaCs_SliderValueChanged; setting ValueNum only moves the knob.
    /// </summary>
    public class Cs_Slider : FrameworkElement
    {
        public delegate void Cs_SliderValueChanged(object sender, int value);

        public static readonly DependencyProperty ValueNumProperty =
            DependencyProperty.Register("ValueNum", typeof(int), typeof(Cs_Slider),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsRender));

        public event Cs_SliderValueChanged OnKaCs_SliderValueChanged;

        private const int Minimum = 0, Maximum = 190;
        private const double Knob = 12;
        private static readonly Pen TrackPen = new Pen(Brushes.DimGray, 4);
        private static readonly Brush KnobBrush = Brushes.SteelBlue;

        public int ValueNum
        {
            get { return (int)GetValue(ValueNumProperty); }
            set { SetValue(ValueNumProperty, value); }
        }

        public int iTag { get; set; }

        public Cs_Slider()
        {
            MinWidth = 20;
            MinHeight = 20;
        }

        private bool Horizontal { get { return ActualWidth > ActualHeight; } }
        /// <summary>
        /// Taking off the knob keeps its centre half a knob from each end. The floor of 1 keeps
        /// MoveTo from dividing by zero.
        /// </summary>
        private double Length { get { return Math.Max(1, (Horizontal ? ActualWidth : ActualHeight) - Knob); } }

        private double Fraction
        {
            get
            {
                // Only the drawing is clamped; a ValueNum set outside 0..190 is stored as given.
                return Math.Min(1, Math.Max(0, (ValueNum - Minimum) / (double)(Maximum - Minimum)));
            }
        }

        protected override void OnRender(DrawingContext dc)
        {
            // The transparent fill makes the whole area hit-testable, not just the track and knob.
            dc.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, ActualWidth, ActualHeight));
            // For example, a horizontal slider 202 wide has Length 190; a ValueNum of 95 puts the
            // knob centre at 6 + 0.5*190 = 101.
            double h = Knob / 2, pos = h + Fraction * Length;
            if (Horizontal)
            {
                double y = ActualHeight / 2;
                dc.DrawLine(TrackPen, new Point(h, y), new Point(ActualWidth - h, y));
                dc.DrawRectangle(KnobBrush, null, new Rect(pos - h, y - Knob, Knob, Knob * 2));
            }
            else
            {
                double x = ActualWidth / 2;
                // Flips the vertical position so that 0 sits at the bottom.
                pos = ActualHeight - pos;
                dc.DrawLine(TrackPen, new Point(x, h), new Point(x, ActualHeight - h));
                dc.DrawRectangle(KnobBrush, null, new Rect(x - Knob, pos - h, Knob * 2, Knob));
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // A click jumps the knob straight to the pointer before any drag.
            CaptureMouse();
            MoveTo(e.GetPosition(this));
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Capture is held only between a press on this control and its release, so hovering
            // changes nothing.
            if (IsMouseCaptured)
                MoveTo(e.GetPosition(this));
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            ReleaseMouseCapture();
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            // Each wheel event moves one code, whatever the size of Delta.
            SetByUser(ValueNum + (e.Delta > 0 ? 1 : -1));
            e.Handled = true;
        }

        private void MoveTo(Point p)
        {
            // This inverts the render mapping. At width 202, p.X = 101 gives (101-6)/190 = 0.5,
            // which rounds to code 95.
            double f = Horizontal ? (p.X - Knob / 2) / Length : (ActualHeight - Knob / 2 - p.Y) / Length;
            SetByUser(Minimum + (int)Math.Round(Math.Min(1, Math.Max(0, f)) * (Maximum - Minimum)));
        }

        private void SetByUser(int v)
        {
            v = Math.Min(Maximum, Math.Max(Minimum, v));
            // At the ends, or when the drag stays on the same code, nothing is set and no event is
            // raised.
            if (v == ValueNum)
                return;
            // ValueNum is set before the event, so handlers reading it see the new code.
            ValueNum = v;
            if (OnKaCs_SliderValueChanged != null)
                OnKaCs_SliderValueChanged(this, v);
        }
    }
}
