/*
 * Log window bound to the shared Code_Reader_Class.CLC object. It can empty that object's log and
 * toggle its Stop flag, and it labels the button with the action the next click will take.
 */
using LanleVio.common;
using System.Windows;
using System.Windows.Controls;

namespace LanleVio.page
{
    /// <summary>
    /// Code_Show_Page.xaml 的互動邏輯
    /// </summary>
    public partial class Code_Show_Page : Window
    {
        public Code_Show_Page()
        {
            InitializeComponent();
            this.DataContext = Code_Reader_Class.CLC;
        }

        private void Clear_Log_Click(object sender, RoutedEventArgs e)
        {
            Code_Reader_Class.CLC.Code_Log = "";
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // After the toggle, Stop true shows "Start" and Stop false shows "Stop".
            Code_Reader_Class.CLC.Stop = !Code_Reader_Class.CLC.Stop;
            if (Code_Reader_Class.CLC.Stop)
                RRR.Content = "Start";
            else
                RRR.Content = "Stop";
        }
    }
}
