using System;
using System.Windows.Controls;

namespace Lib.Controls
{
    public delegate void SelectionChangingEventHandler(object sender, SelectionChangingEventArgs e);

    public class SelectionChangingEventArgs : EventArgs
    {
        /// <summary>Set by a handler to keep the change from SelectionChanged; it stays shown.</summary>
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// A ComboBox whose selection changes first raise SelectionChanging (SelectedIndex already
    /// holds the new index); a cancelled change stays shown and raises no SelectionChanged.
    /// setSelectindex shows a value without raising SelectionChanging, and its SelectionChanged
    /// reaches no handler: the pages refresh their combos from the model with it.
    /// </summary>
    public class TComboBox : ComboBox
    {
        private bool quiet;

        public int iTg { get; set; }

        public event SelectionChangingEventHandler SelectionChanging;

        public void setSelectindex(int index)
        {
            quiet = true;
            try
            {
                SelectedIndex = index;
            }
            finally
            {
                quiet = false;
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            bool cancel = false;
            if (!quiet && SelectedIndex >= 0 && SelectionChanging != null)
            {
                SelectionChangingEventArgs args = new SelectionChangingEventArgs();
                SelectionChanging(this, args);
                cancel = args.Cancel;
            }
            e.Handled = quiet || cancel;
            base.OnSelectionChanged(e);
        }
    }
}
