/*
 * Fills the window's name and version text from the DeviceManager singleton when it is built, and
 * closes the window when its button is clicked.
 */
using System.Windows;
using LanleVio.Util;

namespace LanleVio
{
    /// <summary>
    /// Shows the program's name and version.
    /// </summary>
    public partial class AboutWindow : MahApps.Metro.Controls.MetroWindow
    {
        public AboutWindow()
        {
            InitializeComponent();
            DeviceManager devManager = DeviceManager.getInstance();
            // The name is devName directly followed by sysFixLast, with no separator between them.
            tb_name.Text = devManager.devName + devManager.sysFixLast;
            tb_version.Text = "Version " + devManager.version;
        }

        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
