/*
 * Shows IsSelected by swapping two shared frozen brush sets. The property callback repaints
 * whenever the page changes the value. iTag is a free integer the page can use.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lib.Controls
{
    /// <summary>
    /// A button with a selected state shown by its colours. A click does not change IsSelected;
    /// the page sets it.
    /// </summary>
    public class CSwitcher : Button
    {
        private static readonly Brush OnBack = Frozen(Color.FromRgb(0x2E, 0x8B, 0x57));
        private static readonly Brush OffBack = Frozen(Color.FromRgb(0xE0, 0xE0, 0xE0));

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(CSwitcher),
                new PropertyMetadata(false, (d, e) => ((CSwitcher)d).ShowState()));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public int iTag { get; set; }

        public CSwitcher()
        {
            // The callback only fires on a change, so the default false state has to be painted
            // once here.
            ShowState();
        }

        private void ShowState()
        {
            Background = IsSelected ? OnBack : OffBack;
            Foreground = IsSelected ? Brushes.White : Brushes.Black;
        }

        private static Brush Frozen(Color c)
        {
            SolidColorBrush b = new SolidColorBrush(c);
            // Freezing lets one brush instance be shared by every switcher, even across threads.
            b.Freeze();
            return b;
        }
    }
}
