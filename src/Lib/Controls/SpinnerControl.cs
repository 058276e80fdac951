/*
 * Builds its visual tree in code: a TextBox spanning two rows, beside a 16 px column holding two
 * RepeatButtons. The control never sets Value or valueTxt itself. Each step and each committed
 * entry leaves through onSpinValueClickChangeEvent, and the display changes only when the owner
 * writes valueTxt. Typed entry also needs onStrToValue to turn text into an int. While the box is
 * editable, arrow keys and the wheel go to the TextBox and do not step, and losing focus commits
 * the entry the same way Enter does.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Lib.Controls
{
    /// <summary>
    /// A value text with up/down buttons. Up/down (buttons, arrow keys, wheel) and typed entry
    /// (double-click the text when IsCanDoubleClick, Enter to commit) raise
    /// onSpinValueClickChangeEvent with the new value; the page stores it and writes Value and
    /// valueTxt back. Clicks stay within 0..Maximum.
    /// </summary>
    public class SpinnerControl : UserControl
    {
        /// <summary>
        /// etype is always OtherType when raised here, and itg carries iTg so that one handler can
        /// tell several spinners apart.
        /// </summary>
        public delegate void spinValueClickChange(object sender, int cvalue, EQFragType etype, int itg, EventArgs e);
        /// <summary>
        /// Returning false rejects the typed text, and value is then ignored.
        /// </summary>
        public delegate bool StrToValue(out int value, string str);

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(int), typeof(SpinnerControl), new PropertyMetadata(0));
        public static readonly DependencyProperty valueTxtProperty =
            DependencyProperty.Register("valueTxt", typeof(string), typeof(SpinnerControl),
                new PropertyMetadata("", (d, e) => ((SpinnerControl)d).ShowText()));
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(int), typeof(SpinnerControl), new PropertyMetadata(int.MaxValue));

        public event spinValueClickChange onSpinValueClickChangeEvent;
        public event StrToValue onStrToValue;

        private readonly TextBox text = new TextBox();

        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string valueTxt
        {
            get { return (string)GetValue(valueTxtProperty); }
            set { SetValue(valueTxtProperty, value); }
        }

        public int Maximum
        {
            get { return (int)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        /// <summary>
        /// iTg goes out with every change event; iTag is not read in this class.
        /// </summary>
        public int iTg { get; set; }
        public int iTag { get; set; }
        public bool IsCanDoubleClick { get; set; } = true;

        public SpinnerControl()
        {
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(16) });
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());

            text.IsReadOnly = true;
            text.VerticalContentAlignment = VerticalAlignment.Center;
            text.HorizontalContentAlignment = HorizontalAlignment.Center;
            text.MinWidth = 40;
            text.MouseDoubleClick += (s, e) => BeginEdit();
            text.KeyDown += Text_KeyDown;
            // Clicking or tabbing away from the box commits the typed text, just as Enter does.
            text.LostKeyboardFocus += (s, e) => EndEdit(true);
            Grid.SetRowSpan(text, 2);
            grid.Children.Add(text);

            // A held RepeatButton keeps firing Click, but Step starts from Value each time, so it
            // raises the same Value + 1 again until the owner writes back the new Value.
            grid.Children.Add(Arrow("\u25B2", 0, 1));
            grid.Children.Add(Arrow("\u25BC", 1, -1));
            Content = grid;
            MinHeight = 22;
        }

        private RepeatButton Arrow(string glyph, int row, int step)
        {
            // Because the button is not focusable, clicking an arrow leaves keyboard focus where
            // it is and neither ends nor commits an edit in progress.
            RepeatButton b = new RepeatButton { Content = glyph, FontSize = 7, Padding = new Thickness(0), Focusable = false };
            Grid.SetColumn(b, 1);
            Grid.SetRow(b, row);
            b.Click += (s, e) => Step(step);
            return b;
        }

        /// <summary>Raises the change event for Value + delta, kept within 0..Maximum.</summary>
        private void Step(int delta)
        {
            // The sum is done in long, so Value int.MaxValue plus 1 does not wrap. For example,
            // Value 0 with delta -1 clamps to 0, which equals Value, so nothing is raised; Value 5
            // with Maximum 5 and delta +1 also raises nothing.
            long v = Math.Min(Math.Max((long)Value + delta, 0), Maximum);
            if (v != Value)
                Raise((int)v);
        }

        private void Raise(int v)
        {
            // With no subscriber, a step or a committed entry is dropped silently.
            if (onSpinValueClickChangeEvent != null)
                onSpinValueClickChangeEvent(this, v, EQFragType.OtherType, iTg, EventArgs.Empty);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Preview routing catches the arrow keys before the TextBox does, but only while it is
            // read-only; during an edit they move the caret.
            if (text.IsReadOnly && (e.Key == Key.Up || e.Key == Key.Down))
            {
                Step(e.Key == Key.Up ? 1 : -1);
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            if (IsEnabled && text.IsReadOnly)
            {
                Step(e.Delta > 0 ? 1 : -1);
                e.Handled = true;
            }
            base.OnMouseWheel(e);
        }

        private void BeginEdit()
        {
            // Without a converter, double-clicking does nothing, and the box stays read-only.
            if (!IsCanDoubleClick || onStrToValue == null)
                return;
            text.IsReadOnly = false;
            // Selecting all the text lets the first keystroke replace the shown value.
            text.SelectAll();
        }

        private void Text_KeyDown(object sender, KeyEventArgs e)
        {
            if (text.IsReadOnly)
                return;
            if (e.Key == Key.Enter)
                EndEdit(true);
            else if (e.Key == Key.Escape)
                EndEdit(false);
        }

        private void EndEdit(bool commit)
        {
            // This guard stops a second commit: after Enter sets read-only, the later
            // LostKeyboardFocus returns here without raising again.
            if (text.IsReadOnly)
                return;
            // Setting read-only before ShowText lets ShowText put back valueTxt; the typed text is
            // saved first because that overwrites it.
            text.IsReadOnly = true;
            string typed = text.Text;
            ShowText();
            int v;
            // Typed values skip Step's 0..Maximum clamp and its equality check, so the converter
            // alone decides which values are accepted; rejected text leaves the old valueTxt on
            // screen.
            if (commit && onStrToValue != null && onStrToValue(out v, typed))
                Raise(v);
        }

        private void ShowText()
        {
            if (text.IsReadOnly)
                text.Text = valueTxt;
        }
    }
}
