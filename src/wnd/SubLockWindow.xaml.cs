using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LanleVio.bean;
using LanleVio.page;
using LanleVio.Util;

namespace LanleVio
{
    /// <summary>
    /// Unlocks the locked sub-device devManager.curSubDevice: its password or the sub-device super
    /// password (PwdRule.IsUnlockPwd), then its page (CommonUtil.GetSubMsgPageAckStatus) is told
    /// to unlock with 500/104.
    /// </summary>
    public partial class SubLockWindow : MahApps.Metro.Controls.MetroWindow
    {
        private DeviceManager devManager;

        private Device device;

        public SubLockWindow()
        {
            InitializeComponent();
            devManager = DeviceManager.getInstance();
            device = devManager.curSubDevice;
            pwd.Focus();
        }

        private void Et_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                IdentitySend();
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
            if (device == null)
            {
                this.Close();
                return;
            }
            if (string.IsNullOrEmpty(pwd.Password))
            {
                MessageBox.Show("Password Setting is Not Empty");
                return;
            }
            if (!PwdRule.IsUnlockPwd(pwd.Password, device.password, devManager.superSubPwd))
            {
                MessageBox.Show("Password Error , Please check");
                return;
            }
            // The pages resend their settings frame with tempLockFlag as the lock byte.
            device.tempLockFlag = 0;
            // RcPage, RctPage and M800RMPage all take 104 (CMD_WND_BTN_UNLOCK_M800PRE) as unlock.
            CommonUtil.sendMsgWithoutData(CommonUtil.GetSubMsgPageAckStatus(device), Common.MY_WM_COPY, ConstString.CMD_WND_BTN_UNLOCK_M800PRE, 0);
            this.Close();
        }
    }
}
