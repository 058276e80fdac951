// Stand-in for the MaterialDesignThemes package, written from this program's calls only:
// the icon element that two VAS pages show as a check mark.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf
{
    public enum PackIconKind
    {
        Check,
        CheckCircle
    }

    /// <summary>Draws a check mark, in a circle for CheckCircle.</summary>
    public class PackIcon : Control
    {
        public static readonly DependencyProperty KindProperty = DependencyProperty.Register(
            "Kind", typeof(PackIconKind), typeof(PackIcon), new FrameworkPropertyMetadata(PackIconKind.Check, FrameworkPropertyMetadataOptions.AffectsRender));

        public PackIconKind Kind
        {
            get { return (PackIconKind)GetValue(KindProperty); }
            set { SetValue(KindProperty, value); }
        }

        public PackIcon()
        {
            Width = Height = 16;
        }

        protected override void OnRender(DrawingContext dc)
        {
            Pen pen = new Pen(Foreground ?? Brushes.Green, 2);
            double w = ActualWidth, h = ActualHeight;
            if (Kind == PackIconKind.CheckCircle)
            {
                dc.DrawEllipse(null, pen, new Point(w / 2, h / 2), w / 2 - 1, h / 2 - 1);
            }
            dc.DrawLine(pen, new Point(w * 0.25, h * 0.5), new Point(w * 0.45, h * 0.7));
            dc.DrawLine(pen, new Point(w * 0.45, h * 0.7), new Point(w * 0.75, h * 0.3));
        }
    }
}
