using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LanleVio.bean;
using LanleVio.Util;

namespace LanleVio
{
    /// <summary>
    /// Demo mode: adds a model device from the "Add Device" menu. Tag 0 is a matrix system (a new
    /// entry of listMainDev with its own devMap list); tags 1-5 are the sub-devices RPM200, RIO200,
    /// RVA200, RVC1000 and RVC100D, added to the selected system (or the last one). The id must
    /// be unused in that list. The device pages are then rebuilt and MainWindow goes back to the
    /// device info tab.
    /// </summary>
    public partial class AddDeviceWindow : MahApps.Metro.Controls.MetroWindow
    {
        /// <summary>
        /// AppId a menu tag, in the order of the "Add Device" menu.
        /// </summary>
        public static readonly int[] APP_IDS = { DeviceManager.A8_ID, DeviceManager.RPM200_ID, DeviceManager.RIO_200_ID,
            DeviceManager.RVA_200_ID, DeviceManager.RVC1000_ID, DeviceManager.RVC100D_ID };

        public int tag;

        private DeviceManager devManager;

        public AddDeviceWindow(int tag)
        {
            this.tag = tag;
            InitializeComponent();
            devManager = DeviceManager.getInstance();
            MainWindow mainWindow = (MainWindow)PageManager.getInstance().GetWindow(PageManager.MAIN);
            tbName.Text = mainWindow.getHeaderName(devManager.logo)[tag];
            base.Title = "Add " + tbName.Text;
            tbId.Focus();
        }

        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            // Button Tag "0" is OK and any other Tag closes the window.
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
            int id;
            if (!int.TryParse(tbId.Text, out id) || id < 1 || id > 255)
            {
                MessageBox.Show("Device ID must be a number from 1 to 255");
                return;
            }
            if (string.IsNullOrEmpty(tbName.Text) || !CommonUtil.isInAscII(tbName.Text))
            {
                MessageBox.Show("Name can only contains ASCII (Keyboard Character)");
                return;
            }
            Device dev = new Device();
            dev.AppId = APP_IDS[tag];
            dev.HDevId = id;
            dev.LDevId = 0;
            dev.DeviceId = id;
            dev.StrDevId = id.ToString("X2") + "00";
            dev.DeviceName = tbName.Text;
            dev.TempDevName = tbName.Text;
            if (tag == 0)
            {
                // Each demo system is keyed by an address of its own.
                int n = devManager.listMainDev.Count + 1;
                while (devManager.devMap.ContainsKey("127.0.0." + n))
                    n++;
                dev.Ip = "127.0.0." + n;
                if (devManager.listMainDev.Count > 0 && devManager.IsExistDev(devManager.listMainDev, dev))
                {
                    MessageBox.Show("The device ID already exists !");
                    return;
                }
                devManager.AddDev(ref devManager.listMainDev, dev);
                devManager.ipLists.Add(dev.Ip);
                devManager.AddSubDevices(dev.Ip, new ObservableCollection<Device> { dev });
            }
            else
            {
                Device main = devManager.curDevPos >= 0 ? devManager.GetMainDev(devManager.curDevPos) : null;
                if (main == null)
                    main = devManager.listMainDev[devManager.listMainDev.Count - 1];
                dev.Ip = main.Ip;
                ObservableCollection<Device> list = devManager.devMap[main.Ip];
                if (devManager.IsExistDev(list, dev))
                {
                    MessageBox.Show("The device ID already exists !");
                    return;
                }
                devManager.AddDev(ref list, dev);
            }
            CommonUtil.sendMsgWithoutData(Common.DEVICE_INFO_PAGE, Common.MY_WM_COPY, Common.DEMO_PAGE_INIT, 0);
            CommonUtil.sendMsgWithoutData(Common.DEVICE_CONFIG_PAGE, Common.MY_WM_COPY, Common.DEMO_PAGE_INIT, 0);
            CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.CLOSE_TCP_FROM_ADDDEVICEWINDOW, 0);
            this.Close();
        }
    }
}
