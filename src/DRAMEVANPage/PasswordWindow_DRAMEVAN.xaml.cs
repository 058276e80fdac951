/*
 * Checks the typed current password against password, which the caller sets before showing the
 * dialog. IsChangePSWMode1 picks the mode by showing or hiding the new and confirm fields. On any
 * failed check lbHint shows the reason and the dialog stays open. Only a full pass sets
 * DialogResult true, after which the caller reads password.
 */
using System.Windows;
using LanleVio.AVSCLASS;
using LanleVio.bean;
using LanleVio.common.Messenger;
using LanleVio.Util;

namespace LanleVio.DRAMEVANPage
{
    /// <summary>
    /// The VAS lock password. Change mode checks the current password and returns the new
    /// 4-character one in password with DialogResult true. Unlock mode checks the password, then
    /// (if IS_Send_Unlock) writes the cleared lock flag to the current sub-device and raises
    /// "RPM900_UnLock".
    /// </summary>
    public partial class PasswordWindow_DRAMEVAN : Window
    {
        public string password = "";
        public bool IS_Send_Unlock = true;
        private bool isChangeMode;

        public PasswordWindow_DRAMEVAN()
        {
            InitializeComponent();
            // Goes through the setter rather than the field, so the new and confirm fields start
            // collapsed and the title reads Unlock.
            IsChangePSWMode1 = false;
        }

        public bool IsChangePSWMode1
        {
            get { return isChangeMode; }
            set
            {
                isChangeMode = value;
                Visibility v = value ? Visibility.Visible : Visibility.Collapsed;
                lbNew.Visibility = newPwd.Visibility = lbConfirm.Visibility = confirmPwd.Visibility = v;
                Title = value ? "Change Password" : "Unlock";
            }
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // This check runs before either mode, so a wrong current password blocks both the
            // change and the unlock.
            if (curPwd.Password != password)
            {
                lbHint.Text = "Password Error , Please check";
                return;
            }
            if (isChangeMode)
            {
                if (!PwdRule.IsInCharterOrNum(newPwd.Password))
                {
                    lbHint.Text = "The password must be 4 letters or digits";
                    return;
                }
                if (newPwd.Password != confirmPwd.Password)
                {
                    lbHint.Text = "New Password and Confirm Password is not the same";
                    return;
                }
                // password is only overwritten here; in unlock mode it keeps the value the caller
                // set.
                password = newPwd.Password;
            }
            else
            {
                if (IS_Send_Unlock)
                {
                    Device dev = DeviceManager.getInstance().curSubDevice;
                    // The flag is cleared before writePassword, which sends it to the sub-device
                    // currently selected in DeviceManager.
                    CVASData.mCVASData.loackFlag = false;
                    CVASData.mCVASData.writePassword(dev.AppId, dev.DeviceId);
                }
                // Raised even when IS_Send_Unlock is false, so listeners hear of the unlock
                // whether or not the device was written.
                Messenger_Comm.Notify("RPM900_UnLock");
            }
            DialogResult = true;
        }
    }
}
