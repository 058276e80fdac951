using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using CommLibrary;
using LanleVio.bean;
using LanleVio.common;
using LanleVio.Util;

namespace LanleVio.page
{
    /// <summary>
    /// The "Device Info" tab: the Matrix systems found by the scan (or added in demo mode) and the
    /// devices of the one selected. Connect makes the selected system current and opens the Edit tab.
    /// </summary>
    public partial class DeviceInfoPage : Page
    {
        private DeviceManager devManager;
        private MessageReceiver m_MsgRecver;

        public DeviceInfoPage()
        {
            InitializeComponent();
            devManager = DeviceManager.getInstance();
            lb_system.ItemsSource = devManager.listMainDev;
            m_MsgRecver = new MessageReceiver("DeviceInfoPage", null);
            m_MsgRecver.WndProc += WindowMsg_receiverWndProc;
            IsVisibleChanged += Visibility_Change_Event;
        }

        /// <summary>
        /// Every message sent here (scan/refresh ended, online status, names, IDs, IO, recall, demo
        /// load, mode change 583) means the device lists or their fields changed: show them again.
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

        public void FreshList()
        {
            btn_scan.IsEnabled = Conn.mode != Conn.DEMO_MODE;
            btn_refresh.IsEnabled = Conn.mode != Conn.DEMO_MODE;
            lb_system.Items.Refresh();
            Device main = lb_system.SelectedItem as Device ?? devManager.GetMainDev(devManager.curDevPos);
            lv_devices.ItemsSource = DevicesOf(devManager, main);
        }

        /// <summary>
        /// The devices of a system (main unit and sub-devices) followed by its extension units; null
        /// when the system has none listed.
        /// </summary>
        public static CompositeCollection DevicesOf(DeviceManager devManager, Device main)
        {
            if (main == null || main.Ip == null || !devManager.devMap.ContainsKey(main.Ip))
            {
                return null;
            }
            CompositeCollection devices = new CompositeCollection();
            devices.Add(new CollectionContainer { Collection = devManager.devMap[main.Ip] });
            ObservableCollection<Device> extend;
            if (devManager.extendDevMap.TryGetValue(main.Ip, out extend))
            {
                devices.Add(new CollectionContainer { Collection = extend });
            }
            return devices;
        }

        private void Scan_Click(object sender, RoutedEventArgs e)
        {
            CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.INIT_START_SCAN,
                Conn.mode == Conn.DANTE_MODE ? MainWindow.SUB_FIND : MainWindow.SCAN);
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.COMM_DEV_REFRESH, 0);
        }

        private void System_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            lv_devices.ItemsSource = DevicesOf(devManager, lb_system.SelectedItem as Device);
        }

        /// <summary>
        /// Makes the selected system current: X86 opens its TCP session (which recalls the scene),
        /// Dante points the ACK sender at its devices and recalls the scene, demo needs nothing more.
        /// MainWindow then shows the Edit tab.
        /// </summary>
        private void Connect_Click(object sender, RoutedEventArgs e)
        {
            Device device = lb_system.SelectedItem as Device;
            if (device == null)
            {
                return;
            }
            // A Matrix whose firmware is too old is not controlled; its replies are skipped.
            devManager.mainVerLock = device.VerLock;
            if (device.VerLock)
            {
                MessageBox.Show(StringUtil.VersionSupport(device.AppId) + "\n" + StringUtil.VersionHint(device.AppId, device.StrVersion));
                return;
            }
            devManager.curDevPos = lb_system.SelectedIndex;
            devManager.curDevice = device;
            devManager.curSubDevice = null;
            MainWindow mainWindow = (MainWindow)PageManager.getInstance().GetWindow(PageManager.MAIN);
            if (Conn.mode == Conn.SINGLE_MODE)
            {
                mainWindow.StartToConnectDev(device);
            }
            else if (Conn.mode == Conn.DANTE_MODE)
            {
                DanteConn.getInstance().ResetDevList(devManager.devMap[device.Ip]);
                // RecallData sends Command's argument-less CMD_RECALL, addressed to Command's device.
                Command.getInstance().FreshDevice(device);
                CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.RECALL_SCENE, 0);
            }
            // The tab state that MainWindow's own tab buttons set; FRESH_DEVICEINFO only swaps the page.
            mainWindow.pagePos = PageManager.getInstance().pagePos = PageManager.DEV_CONFIG;
            mainWindow.ChangeWidgetStats(PageManager.DEV_CONFIG);
            CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.FRESH_DEVICEINFO, 0);
        }
    }

    /// <summary>
    /// Device picture for an AppId, for the device lists of DeviceInfoPage and DeviceConfigPage.
    /// </summary>
    public class DeviceImgConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DeviceManager.getInstance().GetDeviceImg((int)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
