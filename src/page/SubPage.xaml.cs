using System.Windows.Controls;

namespace LanleVio.page
{
    /// <summary>
    /// The page of a device that has no edit page of its own (the extension units).
    /// </summary>
    public partial class SubPage : Page
    {
        public SubPage()
        {
            InitializeComponent();
        }
    }
}
