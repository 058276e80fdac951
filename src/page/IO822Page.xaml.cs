/*
 * Shows the current sub-device on a WPF page and renames it. On construction it fetches the shared
 * managers, puts the current sub-device's name on the device button, and subscribes to window
 * messages and visibility changes. Incoming copy-data messages either switch to a device by id,
 * show the pending name, re-read the current sub-device, or repaint the online LED. Renaming sends
 * either the edited temporary name or the brand default over HID or Dante on a background task,
 * while the main window's screen is locked.
 */
using CommLibrary;
using LanleVio.bean;
using LanleVio.Util;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace LanleVio.page
{
    /// <summary>
    /// IO822Page.xaml 的交互逻辑
    /// </summary>
    public partial class IO822Page : Page
    {
        public string MELDARIA_RIO = "M-822IO";
        public string BRIDEFEN_RIO = "DZ-BOX22";
        public string FOX_RIO = "MPX-410ES";
        /// <summary>
        /// Brand default name, chosen from devManager.logo in initData and sent when a
        /// non-zero-tagged button resets the name.
        /// </summary>
        public string rioName;


        private DeviceManager devManager;
        private ChannelManager chManager;
        private Command command;
        private Connect connect;
        private DanteConn danteConn;
        private Device device;
        private MessageReceiver m_MsgRecver;
        public IO822Page()
        {
            InitializeComponent();
            // initData must run before initEvent, because initEvent subscribes to m_MsgRecver,
            // which initData creates.
            init();
        }
        public string GetRioName(int logo)
        {
            // A logo that matches no known brand falls back to the MELDARIA name.
            if (logo == DeviceManager.MELDARIA)
                return MELDARIA_RIO;
            else if (logo == DeviceManager.BRIDEFEN)
                return BRIDEFEN_RIO;
            else if (logo == DeviceManager.FOX)
                return FOX_RIO;
            else
                return MELDARIA_RIO;
        }
        public void init()
        {
            initData();
            initEvent();
        }

        public void initEvent()
        {
            this.m_MsgRecver.WndProc += WindowMsg_receiverWndProc;
            this.IsVisibleChanged += Visibility_Change_Event;
        }
        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only acts when the page becomes visible; hiding it changes nothing.
            if ((bool)e.NewValue)
            {
                FreshConnLed(device.Online);
            }
        }
        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {
            // 处理消息
            if (e.Message == Common.MY_WM_COPY)
            {
                COPYDATASTRUCT cp = new COPYDATASTRUCT();
                Type myType = cp.GetType();
                // Copies the COPYDATASTRUCT that the sender placed at lParam into a managed
                // struct.
                cp = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, myType);
                // The high word picks the action; for REFRESH_DEV_IO the low word carries the device id to
                // select.
                switch (cp.preWph)
                {
                    case Common.REFRESH_DEV_IO:
                        int devId = cp.preWpl;
                        SynDeviceName(devId);
                        break;
                    case (int)CopyFormat.DEVICEINFOPAGE_GET_FINISH:
                        FreshDeviceName();
                        // In USB mode the pending name is committed as the real name, and the
                        // config and info pages are told to refresh with action code 3.
                        if (Conn.mode == ConnMode.USB)
                        {
                            device.DeviceName = device.TempDevName;
                            CommonUtil.sendMsgWithoutData("DeviceConfigPage", Common.MY_WM_COPY, 3, 0);
                            CommonUtil.sendMsgWithoutData("DeviceInfoPage", Common.MY_WM_COPY, 3, 0);
                        }
                        break;
                    // Re-reads the current sub-device from the manager and shows its name.
                    case 102:
                        FreshCommRecall();
                        break;
                    case Common.FRESH_ONLINE_STATUS:
                        FreshConnLed(device.Online);
                        break;
                    default:
                        break;
                }
            }
        }
        public void FreshConnLed(int flag)
        {
            // Online flag 0 uses brush 5; any other value uses brush 2.
            tb_led.Background = flag == 0 ? BrushUtil.GetBrush(5) : BrushUtil.GetBrush(2);
        }
        public void FreshCommRecall()
        {
            device = devManager.curSubDevice;
            if (device != null)
            {
                btnDevice.Content = device.DeviceName;
                command.FreshDevice(device);
            }
        }
        public void SynDeviceName(int devId)
        {
            // Looks the device up under the RIO_200_ID application id, then makes it the manager's
            // current sub-device so later calls that read curSubDevice see it.
            device = devManager.GetDevFromAppID(DeviceManager.RIO_200_ID, devId);
            devManager.curSubDevice = device;
            btnDevice.Content = device.DeviceName;
        }
        public void FreshDeviceName()
        {
            btnDevice.Content = device.TempDevName;
        }
        public void initData()
        {
            chManager = ChannelManager.getInstance();
            command = Command.getInstance();
            connect = Connect.getInstance();
            danteConn = DanteConn.getInstance();
            devManager = DeviceManager.getInstance();
            // The receiver is keyed by the class name, the same way the other pages are addressed
            // by name in the sendMsgWithoutData calls below.
            m_MsgRecver = new MessageReceiver(this.GetType().Name);
            device = devManager.curSubDevice;
            if (device != null)
            {
                btnDevice.Content = device.DeviceName;
                command.FreshDevice(device);
            }
            rioName = GetRioName(devManager.logo);
        }

        private void Btn_Dev_Click(object sender, RoutedEventArgs e)
        {
            SubNameWindow sub = new SubNameWindow(0);
            // Modal dialog, so this handler blocks until the dialog closes.
            sub.ShowDialog();
        }

        private void Btn_To_Dev(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // Tag 0 sends the edited TempDevName; any other tag resets the name to rioName and, in
            // USB mode, commits it locally at once.
            int tag = Convert.ToInt16(btn.Tag);
            byte[] names;
            if (tag == 0)
            {
                names = CommonUtil.ConverStr2ByteArray(device.TempDevName);
            }
            else
            {
                string chName = rioName;
                device.TempDevName = chName;
                names = CommonUtil.ConverStr2ByteArray(chName);
                if (Conn.mode == ConnMode.USB)
                {
                    device.DeviceName = device.TempDevName;
                    FreshDeviceName();
                    CommonUtil.sendMsgWithoutData("DeviceConfigPage", Common.MY_WM_COPY, 3, 0);
                    CommonUtil.sendMsgWithoutData("DeviceInfoPage", Common.MY_WM_COPY, 3, 0);
                }
            }
            // In HID mode it sends the rename, waits 1 s, and then asks for all device info, about
            // 2 s in total. In Dante mode it sends the rename and waits 2 s plus 1 s. Other modes
            // only wait 1 s.
            Task loadTask = new Task(() =>
            {
                chManager.loadMsg = "Changing...";
                // LOCK_SCREEN with 1 locks the main window for the length of the task; the
                // continuation below unlocks it.
                CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, (int)CopyFormat.LOCK_SCREEN, 1);
                if (Conn.mode == ConnMode.HID)
                {
                    connect.NotifySendThread(command.CMD_CHANGE_DEV_NAME(names));
                    Thread.Sleep(1000);
                    connect.NotifySendThread(command.DETECT_ALL_INFO());
                }
                else if (Conn.mode == ConnMode.DANTE)
                {
                    danteConn.NotifySendMulThread(command.CMD_CHANGE_DEV_NAME(names));
                    Thread.Sleep(2000);
                }
                Thread.Sleep(1000);
            });

            loadTask.Start();
            // ContinueWith with no options runs whether or not the task fails, so LOCK_SCREEN 0
            // always follows.
            Task.WhenAll(loadTask).ContinueWith(t =>
            {
                CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, (int)CopyFormat.LOCK_SCREEN, 0);
            });
        }

    }
}
