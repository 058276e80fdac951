using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CommLibrary;
using LanleVio.bean;
using LanleVio.Util;

namespace LanleVio
{
    /// <summary>
    /// Saves the current scene of every device of the listed systems into one .MSPF file, or loads
    /// such a file (already read into devManager.loadListDev) into the devices it names.
    /// SAVE: with isSaveAll set, each device is asked for its current scene; the converters mark
    /// the answered ones IsRecall (through allPreLists) and send REC_CUR_SCENE and the Dante
    /// messages here. When all have answered, MainWindow.SaveAllDialog writes the file; one that
    /// has not when the requests are done fails the save. In stand-alone mode only the connected
    /// system is saved, since the link reaches no other. LOAD: FreshLoadAllDevice keeps the
    /// file's devices this system has, MainWindow.PrepareToSendLoadAllDevice sends them with
    /// isLoadALL set; the list shows IsLoad.
    /// Closing the window ends either job's flags.
    /// </summary>
    public partial class AllSaveWindow : MahApps.Metro.Controls.MetroWindow
    {
        public const int LOAD = 0;

        public const int SAVE = 1;

        /// <summary>
        /// Pause between two devices' scene requests, in ms.
        /// </summary>
        public const int SEND_DELAY = 3000;

        public int type;

        private bool busy;

        private List<Device> devs = new List<Device>();

        private DeviceManager devManager;

        private Connect connect;

        private DanteConn danteConn;

        private Command command;

        private MainWindow mainWindow;

        private MessageReceiver m_MsgRecver;

        public AllSaveWindow(int type)
        {
            this.type = type;
            InitializeComponent();
            devManager = DeviceManager.getInstance();
            connect = Connect.getInstance();
            danteConn = DanteConn.getInstance();
            command = Command.getInstance();
            mainWindow = (MainWindow)PageManager.getInstance().GetWindow(PageManager.MAIN);
            m_MsgRecver = new MessageReceiver("AllSaveWindow", null);
            m_MsgRecver.WndProc += new EventHandler<MessageEventArgs>(WindowMsg_receiverWndProc);
            this.Closed += (s, e) =>
            {
                m_MsgRecver.WndProc -= new EventHandler<MessageEventArgs>(WindowMsg_receiverWndProc);
                busy = false;
                devManager.isSaveAll = false;
                devManager.isLoadALL = false;
            };
            base.Title = type == SAVE ? "Save All Devices" : "Load All Devices";
            btnStart.Content = type == SAVE ? "Save" : "Load";
            initDevList();
            FreshList();
        }

        /// <summary>
        /// The devices whose current scene is saved and loaded: the matrix and the RC, RCT and RM
        /// units (PrepareToSendLoadAllDevice sends these kinds).
        /// </summary>
        public static bool IsAllSaveDev(Device d)
        {
            return d.AppId == DeviceManager.A8_ID || d.AppId == DeviceManager.RVA_200_ID || d.AppId == DeviceManager.RVC1000_ID
                || d.AppId == DeviceManager.RVC100D_ID || d.AppId == DeviceManager.RPM200_ID;
        }

        /// <summary>
        /// Fills allPreLists, one entry a system, with the same Device objects the converters
        /// write into, so that the saved file holds the answered scenes.
        /// </summary>
        public void initDevList()
        {
            devManager.ClearAllPre();
            if (type == SAVE)
            {
                foreach (Device main in devManager.listMainDev)
                {
                    if (!devManager.devMap.ContainsKey(main.Ip) || (Conn.mode == Conn.SINGLE_MODE && main != devManager.GetMainDev(devManager.curDevPos)))
                        continue;
                    AllPresetBean bean = new AllPresetBean();
                    foreach (Device d in devManager.devMap[main.Ip])
                    {
                        if (IsAllSaveDev(d))
                        {
                            bean.DevList.Add(d);
                            devs.Add(d);
                        }
                    }
                    devManager.allPreLists.Add(bean);
                }
            }
            else
            {
                List<Device> fileDevs = new List<Device>(devManager.loadListDev);
                devManager.loadListDev.Clear();
                for (int i = 0; i < fileDevs.Count; i++)
                {
                    Device d = fileDevs[i];
                    if (IsAllSaveDev(d))
                        mainWindow.FreshLoadAllDevice(ref d);
                }
                // FreshLoadAllDevice adds a device once for every system device with its id.
                devManager.loadListDev = devManager.loadListDev.Distinct().ToList();
                AllPresetBean bean = new AllPresetBean();
                foreach (Device d in devManager.loadListDev)
                {
                    bean.DevList.Add(d);
                    devs.Add(d);
                }
                devManager.allPreLists.Add(bean);
            }
        }

        public void FreshList()
        {
            lbDevs.Items.Clear();
            foreach (Device d in devs)
            {
                bool done = type == SAVE ? d.IsRecall : d.IsLoad;
                lbDevs.Items.Add(d.DeviceName + "   ID " + d.StrDevId + "   " + (busy || done ? (done ? "OK" : "...") : ""));
            }
            int count = devs.Count(d => type == SAVE ? d.IsRecall : d.IsLoad);
            tb_status.Text = busy ? count + " / " + devs.Count + (type == SAVE ? " saved" : " loaded") : devs.Count + " device(s)";
        }

        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            if (Convert.ToInt16((sender as Button).Tag) != 0)
            {
                this.Close();
                return;
            }
            // The stand-alone link reaches the connected system only (and the load restores it).
            if (Conn.mode == Conn.SINGLE_MODE && (!connect.conn || devManager.curDevPos < 0))
            {
                MessageBox.Show("Current mode is stand alone , please connect device first !");
                return;
            }
            if (devs.Count == 0)
            {
                MessageBox.Show("No device to " + (type == SAVE ? "save" : "load") + " !");
                return;
            }
            foreach (Device d in devs)
            {
                d.IsRecall = false;
                d.IsLoad = false;
            }
            busy = true;
            btnStart.IsEnabled = false;
            if (type == SAVE)
            {
                devManager.isSaveAll = true;
                StartRecall();
            }
            else
            {
                devManager.isLoadALL = true;
                mainWindow.PrepareToSendLoadAllDevice(devManager.loadListDev);
            }
            FreshList();
        }

        /// <summary>
        /// Asks each device for its current scene, one after the other, then ends the save.
        /// </summary>
        public void StartRecall()
        {
            List<Device> list = new List<Device>(devs);
            Task.Factory.StartNew(() =>
            {
                foreach (Device d in list)
                {
                    // Addressed to d itself, so Command's current device is left as it is.
                    byte[] cmd = command.CMD_RECALL(d);
                    if (Conn.mode == Conn.SINGLE_MODE)
                    {
                        if (connect.conn)
                            connect.NotifySendThread(cmd);
                    }
                    else
                    {
                        danteConn.NotifySendMulThread(cmd);
                    }
                    Thread.Sleep(SEND_DELAY);
                }
                Thread.Sleep(SEND_DELAY);
                this.Dispatcher.BeginInvoke(new Action(() => FinishSave()));
            });
        }

        /// <summary>
        /// Writes the devices to the file if all have answered; otherwise the save fails.
        /// </summary>
        public void FinishSave()
        {
            if (!busy || type != SAVE)
                return;
            busy = false;
            devManager.isSaveAll = false;
            btnStart.IsEnabled = true;
            FreshList();
            if (!devs.TrueForAll(d => d.IsRecall))
            {
                mainWindow.ShowResendErrorMsg(CutCmdType.ALL_SAVE_PRESET);
                return;
            }
            mainWindow.SaveAllDialog(devs);
            this.Close();
        }

        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {
            if (e.Message != Common.MY_WM_COPY || !busy)
                return;
            COPYDATASTRUCT cds = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, typeof(COPYDATASTRUCT));
            if (cds.preWph == 595)
            {
                // A Dante send timed out; the timer repeats the report until its list is cleared.
                danteConn.ClearAll();
                busy = false;
                devManager.isLoadALL = false;
                btnStart.IsEnabled = true;
                FreshList();
                if (type == SAVE)
                    mainWindow.ShowResendErrorMsg(CutCmdType.ALL_SAVE_PRESET);
                else
                    MessageBox.Show("Load all presets fail , please try again !");
                return;
            }
            FreshList();
            if (type == SAVE && devs.TrueForAll(d => d.IsRecall))
            {
                FinishSave();
            }
            else if (type == LOAD && devs.TrueForAll(d => d.IsLoad))
            {
                busy = false;
                devManager.isLoadALL = false;
                btnStart.IsEnabled = true;
                FreshList();
                MessageBox.Show("Load all presets success !");
            }
        }
    }
}
