// Stand-in for the MahApps.Metro package, written from this program's calls only:
// the window base class, the busy ring of MainWindow, and the namespaces and XAML names the program imports.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    /// <summary>The program's windows derive from it; it adds nothing to Window.</summary>
    public class MetroWindow : Window
    {
    }

    /// <summary>A ring that turns and shows only while IsActive is true.</summary>
    public class ProgressRing : ContentControl
    {
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            "IsActive", typeof(bool), typeof(ProgressRing), new PropertyMetadata(false, (d, e) => ((ProgressRing)d).Update()));

        private readonly RotateTransform rotate = new RotateTransform();

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        public ProgressRing()
        {
            Width = Height = 40;
            Content = new Ellipse
            {
                Stroke = Brushes.SteelBlue,
                StrokeThickness = 4,
                StrokeDashArray = new DoubleCollection { 4, 2 },
                RenderTransformOrigin = new Point(0.5, 0.5),
                RenderTransform = rotate
            };
            Update();
        }

        private void Update()
        {
            Visibility = IsActive ? Visibility.Visible : Visibility.Collapsed;
            rotate.BeginAnimation(RotateTransform.AngleProperty, IsActive
                ? new DoubleAnimation(0, 360, new Duration(System.TimeSpan.FromSeconds(1))) { RepeatBehavior = RepeatBehavior.Forever }
                : null);
        }
    }
}

namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>The program imports this namespace and uses nothing from it.</summary>
    internal static class DialogsNamespace
    {
    }
}
