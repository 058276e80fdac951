using System;
using System.Windows;
using System.Windows.Controls;
using CommLibrary;
using LanleVio.bean;
using LanleVio.common;
using LanleVio.Util;

namespace LanleVio.page
{
    /// <summary>
    /// The "Edit" tab: the devices of the current system and, in a frame, the edit page of the one
    /// selected. The Matrix gets the function buttons (PageManager ids 3-9, 15); a sub-device
    /// becomes devManager.curSubDevice and its page is asked to recall (102).
    /// </summary>
    public partial class DeviceConfigPage : Page
    {
        private DeviceManager devManager;
        private PageManager pageManager;
        private MessageReceiver m_MsgRecver;
        private Device shownMain;
        private bool freshing;

        public DeviceConfigPage()
        {
            InitializeComponent();
            devManager = DeviceManager.getInstance();
            pageManager = PageManager.getInstance();
            m_MsgRecver = new MessageReceiver("DeviceConfigPage", null);
            m_MsgRecver.WndProc += WindowMsg_receiverWndProc;
            IsVisibleChanged += Visibility_Change_Event;
        }

        /// <summary>
        /// Every message sent here (names, IDs, IO, recall, refresh or scan ended, MSG_IDENTY, the
        /// lock state REC_LOCK/137, demo load, mode change 583) means the lists or their fields changed.
        /// </summary>
        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                FreshList();
            }
        }

        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {
            FreshList();
        }

        /// <summary>
        /// Shows the current system's devices again, keeping the selection; another system (or none,
        /// after a mode change) clears the edit frame.
        /// </summary>
        public void FreshList()
        {
            Device main = devManager.GetMainDev(devManager.curDevPos);
            freshing = true;
            object selected = main == shownMain ? lb_devices.SelectedItem : null;
            lb_devices.ItemsSource = DeviceInfoPage.DevicesOf(devManager, main);
            tb_lock.Text = lb_devices.ItemsSource == null ? "" : (main.lockFlag != 0 ? "Matrix: Locked" : "Matrix: Unlocked");
            sp_unlock.Visibility = lb_devices.ItemsSource != null && main.lockFlag != 0 ? Visibility.Visible : Visibility.Collapsed;
            lb_devices.SelectedItem = selected;
            freshing = false;
            if (main != shownMain)
            {
                shownMain = main;
                sp_func.Visibility = Visibility.Collapsed;
                frame_page.Content = null;
            }
        }

        private void Device_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Device device = lb_devices.SelectedItem as Device;
            if (freshing || device == null)
            {
                return;
            }
            if (device.AppId == DeviceManager.A8_ID || device.AppId == DeviceManager.A12_ID)
            {
                devManager.curSubDevice = null;
                // The Matrix pages build their frames from Command's device, which a sub-device
                // page may have pointed elsewhere.
                Command.getInstance().FreshDevice(devManager.GetMainDev(devManager.curDevPos));
                sp_func.Visibility = Visibility.Visible;
                frame_page.Content = pageManager.changePage(PageManager.GAIN);
                return;
            }
            sp_func.Visibility = Visibility.Collapsed;
            if (device.VerLock)
            {
                MessageBox.Show(StringUtil.VersionSupport(device.AppId) + "\n" + StringUtil.VersionHint(device.AppId, device.StrVersion));
            }
            devManager.curSubDevice = device;
            Page page = pageManager.changePage(GetSubPageId(device.AppId));
            frame_page.Content = page;
            // The sub pages listen under their class name; SubPage has no receiver.
            CommonUtil.sendMsgWithoutData(page.GetType().Name, Common.MY_WM_COPY, 102, 0);
        }

        /// <summary>
        /// Unlocks the Matrix front panel that SystemPage locked: the panel's password (or the super
        /// password), then CMD_Lock with flag 0, sent as SystemPage sends the lock; in Dante mode
        /// under the resend id that the lock echo clears (A8F_DeviceConfigPage_SetLockId, which then
        /// hides the overlay). The echo (REC_LOCK / A8F_GET_LOCK) shows the new state here.
        /// </summary>
        private void Unlock_Click(object sender, RoutedEventArgs e)
        {
            Device device = devManager.GetMainDev(devManager.curDevPos);
            if (!PwdRule.IsUnlockPwd(pwd_unlock.Password, device.password, devManager.superPwd))
            {
                MessageBox.Show("Password Error , Please check");
                return;
            }
            pwd_unlock.Clear();
            Command command = Command.getInstance();
            command.FreshDevice(device);
            byte[] pwds = CommonUtil.ConverStr2ByteArray(device.password);
            if (Conn.mode == Conn.SINGLE_MODE)
            {
                if (Connect.getInstance().conn)
                    Connect.getInstance().NotifySendThread(command.CMD_Lock(0, pwds));
            }
            else if (Conn.mode == Conn.DANTE_MODE)
            {
                ChannelManager.getInstance().loadMsg = "Unlocking...";
                CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.MAIN_BTN_CHANGE, 1);
                DanteConn.getInstance().NotifySendThread(command.CMD_Lock(0, pwds));
                DanteConn.getInstance().CheckResend(BaseConn.A8F_DeviceConfigPage_SetLockId, command.CMD_Lock(0, pwds), 3000);
            }
            else
            {
                device.lockFlag = 0;
                FreshList();
            }
        }

        private void Func_Click(object sender, RoutedEventArgs e)
        {
            frame_page.Content = pageManager.changePage(Convert.ToInt32(((Button)sender).Tag));
        }

        private int GetSubPageId(int appId)
        {
            if (appId == DeviceManager.RPM200_ID)
                return PageManager.M800_RM;
            if (appId == DeviceManager.RVA_200_ID || appId == DeviceManager.RVC1000_ID)
                return PageManager.RC_200_1000;
            if (appId == DeviceManager.RVC100D_ID)
                return PageManager.RCT_800;
            if (appId == DeviceManager.RIO_200_ID)
                return PageManager.IO_822;
            return PageManager.SUB;
        }
    }
}
