using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using LanleVio.bean;
using LanleVio.Util;

namespace LanleVio
{
    /// <summary>
    /// Sets the config ID of one listed matrix unit, which the device finds by its IP and MAC
    /// (Command.CMD_CONFIG_ID is a broadcast). The ID is the two-digit number the unit shows;
    /// CMD_CONFIG_ID sends it read as hex. The unit's reply (REC_CONFIGID) updates the model.
    /// </summary>
    public partial class ConfigIDWindow : MahApps.Metro.Controls.MetroWindow
    {
        private DeviceManager devManager;

        private Connect connect;

        private DanteConn danteConn;

        private Command command;

        public ConfigIDWindow()
        {
            InitializeComponent();
            devManager = DeviceManager.getInstance();
            connect = Connect.getInstance();
            danteConn = DanteConn.getInstance();
            command = Command.getInstance();
            cbDev.ItemsSource = devManager.GetMainDevAndIDNames();
            cbDev.SelectedIndex = devManager.curDevPos >= 0 && devManager.curDevPos < devManager.listMainDev.Count ? devManager.curDevPos : 0;
        }

        private void CbDev_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Device device = devManager.GetMainDev(cbDev.SelectedIndex);
            if (cbDev.SelectedIndex < 0 || device == null)
                return;
            tb_ip.Text = device.Ip;
            string mac = "";
            for (int i = 0; i < 6; i++)
                mac += (i > 0 ? "-" : "") + ((int)device.MacAddr[i]).ToString("X2");
            tb_mac.Text = mac;
            tbId.Text = device.ConfigId.ToString();
        }

        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            // Button Tag "0" is OK and any other Tag closes the window.
            if (System.Convert.ToInt16((sender as Button).Tag) == 0)
                IdentitySend();
            else
                this.Close();
        }

        public void IdentitySend()
        {
            Device device = cbDev.SelectedIndex < 0 ? null : devManager.GetMainDev(cbDev.SelectedIndex);
            if (device == null)
            {
                this.Close();
                return;
            }
            if (!Regex.IsMatch(tbId.Text, "^\\d{1,2}$"))
            {
                MessageBox.Show("Config ID can only be a number from 0 to 99");
                return;
            }
            // The frame is built with the new ID; the model keeps the old one until the reply.
            int oldId = device.ConfigId;
            device.ConfigId = System.Convert.ToInt32(tbId.Text);
            byte[] cmd = command.CMD_CONFIG_ID(device);
            device.ConfigId = oldId;
            if (Conn.mode == Conn.SINGLE_MODE)
            {
                if (connect.conn)
                    connect.NotifySendThread(cmd);
            }
            else if (Conn.mode == Conn.DANTE_MODE)
            {
                danteConn.NotifySendMulThread(cmd);
            }
            this.Close();
        }
    }
}
