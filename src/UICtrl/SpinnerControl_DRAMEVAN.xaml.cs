using System;
using System.Windows;
using System.Windows.Controls;

namespace LanleVio.UICtrl
{
    /// <summary>
    /// A - / + spinner. A click steps Value by one within Minimum..Maximum and reports it; the
    /// handler sets the shown text through valueTxt.
    /// </summary>
    public partial class SpinnerControl_DRAMEVAN : UserControl
    {
        public delegate void spinValueClickChange(object sender, int cvalue, EQFragType_DRAMEVAN etype, int itg, EventArgs e);
        public event spinValueClickChange onSpinValueClickChangeEvent;

        public int Minimum { get; set; } = 0;
        public int Maximum { get; set; } = 100;
        public int Value { get; set; }
        public int iTag { get; set; }

        public string valueTxt
        {
            get { return txtValue.Text; }
            set { txtValue.Text = value; }
        }

        public SpinnerControl_DRAMEVAN()
        {
            InitializeComponent();
        }

        private void Spin_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's Tag holds the signed step. A Tag that does not convert to an
            // int throws here.
            int step = Convert.ToInt32(((FrameworkElement)sender).Tag);
            // Clamped to the range. Value 100 with Maximum 100 and step +1 stays 100, so the next
            // line returns without raising the event.
            int v = Math.Max(Minimum, Math.Min(Maximum, Value + step));
            if (v == Value) return;
            Value = v;
            if (onSpinValueClickChangeEvent != null)
            {
                // The type is always OtherType. The shown text is left to the handler.
                onSpinValueClickChangeEvent(this, Value, EQFragType_DRAMEVAN.OtherType, iTag, e);
            }
        }
    }
}
