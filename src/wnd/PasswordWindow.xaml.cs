using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LanleVio.bean;
using LanleVio.Util;

namespace LanleVio
{
    /// <summary>
    /// Sets the password of the selected matrix: the current password (or the super password),
    /// then a new 4-character password twice, checked by PwdRule as SubPasswordWindow checks
    /// the sub-device passwords. The password goes out in the lock frame with the current lock
    /// flag; MainWindow reports the Dante result (CutCmdType.SET_PASSWORD), and the device's lock
    /// reply updates the model. Demo mode sets the model only.
    /// </summary>
    public partial class PasswordWindow : MahApps.Metro.Controls.MetroWindow
    {
        private DeviceManager devManager;

        private Connect connect;

        private DanteConn danteConn;

        private Command command;

        private Device device;

        private List<PasswordBox> pwdLists;

        public PasswordWindow()
        {
            InitializeComponent();
            devManager = DeviceManager.getInstance();
            connect = Connect.getInstance();
            danteConn = DanteConn.getInstance();
            command = Command.getInstance();
            device = devManager.GetMainDev(devManager.curDevPos);
            // The list order matches the PasswordBox Tags 0, 1 and 2.
            pwdLists = new List<PasswordBox> { curPwd, newPwd, confirmPwd };
            curPwd.Focus();
        }

        private void Et_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
                return;
            int pos = System.Convert.ToInt16((sender as PasswordBox).Tag);
            if (pos < pwdLists.Count - 1)
                pwdLists[pos + 1].Focus();
            else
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
            int result = PwdRule.CheckPwd(curPwd.Password, newPwd.Password, confirmPwd.Password, device.password, devManager.superPwd);
            if (result != PwdRule.CORRECT)
            {
                ShowMsgHint(result);
                return;
            }
            byte[] pwds = CommonUtil.ConverStr2ByteArray(newPwd.Password);
            if (Conn.mode == Conn.SINGLE_MODE)
            {
                if (connect.conn)
                    connect.NotifySendThread(command.CMD_Lock(device.lockFlag, pwds));
            }
            else if (Conn.mode == Conn.DANTE_MODE)
            {
                danteConn.NotifySendMulThread(command.CMD_Lock(device.lockFlag, pwds));
                danteConn.CheckResend(BaseConn.A8F_DeviceConfigPage_SetLockSingal, command.CMD_Lock(device.lockFlag, pwds), 3000);
            }
            else
            {
                device.password = newPwd.Password;
                ShowMsgHint(result);
            }
            this.Close();
        }

        public void ShowMsgHint(int result)
        {
            string msg = "";
            if (result == PwdRule.PWD_ERR)
                msg = "Password Error , Please check";
            else if (result == PwdRule.EMPTY)
                msg = "Password Setting is Not Empty";
            else if (result == PwdRule.WARN)
                msg = "Password must be 4 characters (1-9,a-z,A-Z) without space";
            else if (result == PwdRule.NOT_SAME)
                msg = "New Password and Confirm Password is not the same";
            else if (result == PwdRule.CORRECT)
                msg = "New Password setting success !";
            MessageBox.Show(msg);
        }
    }
}
