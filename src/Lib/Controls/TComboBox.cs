using System;
using System.Windows.Controls;

namespace Lib.Controls
{
    public delegate void SelectionChangingEventHandler(object sender, SelectionChangingEventArgs e);

    public class SelectionChangingEventArgs : EventArgs
    {
        /// <summary>Set by a handler to put the previous selection back.</summary>
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// A ComboBox whose selection changes first raise SelectionChanging (SelectedIndex already
    /// holds the new index); a cancelled change is undone and raises no SelectionChanged.
    /// setSelectindex shows a value without raising SelectionChanging, and its SelectionChanged
    /// reaches no handler: the pages refresh their combos from the model with it.
    /// </summary>
    public class TComboBox : ComboBox
    {
        private bool quiet;
        private bool reverting;
        private int accepted = -1;
        private int shown;

        public int iTg { get; set; }

        public event SelectionChangingEventHandler SelectionChanging;

        public void setSelectindex(int index)
        {
            quiet = true;
            shown++;
            try
            {
                SelectedIndex = index;
                accepted = SelectedIndex;
            }
            finally
            {
                quiet = false;
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (reverting)
                return;
            if (!quiet && SelectedIndex >= 0 && SelectionChanging != null)
            {
                SelectionChangingEventArgs args = new SelectionChangingEventArgs();
                int before = shown;
                SelectionChanging(this, args);
                if (args.Cancel)
                {
                    // Put the previous selection back, unless the handler already set one.
                    int back = accepted;
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (shown != before || SelectedIndex == back)
                            return;
                        reverting = true;
                        SelectedIndex = back;
                        reverting = false;
                    }));
                    return;
                }
            }
            accepted = SelectedIndex;
            e.Handled = quiet;
            base.OnSelectionChanged(e);
        }
    }
}
