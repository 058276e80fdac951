/*
 * Collects a preset name. IdentitySend validates the text, stores it on the current main device
 * and signals SaveLoadCopyPage, which does the sending, so this window never touches a connection.
 * Enter and the Tag 0 button both submit; other buttons close.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LanleVio.bean;
using LanleVio.Util;

namespace LanleVio
{
    /// <summary>
    /// Asks for the name of the preset to save on the device (ASCII, at most 16 characters), keeps
    /// it in device.preset.tempName and tells SaveLoadCopyPage (500/91), which sends it.
    /// </summary>
    public partial class SavePresetWindow : MahApps.Metro.Controls.MetroWindow
    {
        private Device device;

        public SavePresetWindow()
        {
            InitializeComponent();
            DeviceManager devManager = DeviceManager.getInstance();
            // The device is captured once here, so a later change of curDevPos does not retarget
            // an open window.
            device = devManager.GetMainDev(devManager.curDevPos);
            tbName.Focus();
        }

        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            if (System.Convert.ToInt16((sender as Button).Tag) == 0)
                IdentitySend();
            else
                this.Close();
        }

        private void MetroWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                IdentitySend();
        }

        public void IdentitySend()
        {
            string name = tbName.Text;
            if (string.IsNullOrEmpty(name))
            {
                MessageBox.Show("Save name is not empty");
                return;
            }
            if (!CommonUtil.isInAscII(name))
            {
                MessageBox.Show("Name can only contains ASCII (Keyboard Character)");
                return;
            }
            // With no device, the name is dropped and the window just closes without a message.
            if (device != null)
            {
                // tempName is the handoff slot that SaveLoadCopyPage picks up on message 91.
                device.preset.tempName = name;
                CommonUtil.sendMsgWithoutData("SaveLoadCopyPage", Common.MY_WM_COPY, 91, 0);
            }
            this.Close();
        }
    }
}
