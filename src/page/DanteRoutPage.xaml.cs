using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using LanleVio.bean;
using LanleVio.Util;
using CommLibrary;
using CSFileIO;

namespace LanleVio.page
{
    /// <summary>
    /// Dante routing between the matrix units of the system: for the chosen receiving unit, each
    /// of its 8 Dante RX channels shows the unit and TX channel it is routed from, and can be
    /// routed anew. The edits go to the unit's RoutTempChName/RoutTempDevName/RoutStatus and are
    /// sent per channel (CMD_CHANGE_DAN_ROUT) or all at once (CMD_CHANGE_ALL_ROUT) in Dante mode;
    /// in demo mode they change the model only.
    /// </summary>
    public partial class DanteRoutPage : Page
    {
        public const int MAX = 8;
        public const string NO_ROUT = "----------";
        public string Rout_Filter = "Dante Routing File(*.DRT)|*.DRT";
        public string Rout_Path = AppDomain.CurrentDomain.BaseDirectory + "Dante";
        private MessageReceiver m_MsgRecver;
        private DanteConn danteConn;
        private DeviceManager devManager;
        private ChannelManager chManager;
        private Command command;
        private string[] txNames;
        /// <summary>
        /// The source combo's items: "None" (no route), then the Dante names of the units as the
        /// routing replies carry them (danteName-StrDevId), in listMainDev order.
        /// </summary>
        private List<string> srcNames = new List<string>();
        private TextBlock[] tbRouts = new TextBlock[MAX];
        private ComboBox[] cbSrcs = new ComboBox[MAX];
        private ComboBox[] cbTxs = new ComboBox[MAX];
        /// <summary>Set while the controls are filled from the model, so their events edit nothing.</summary>
        private bool freshing;

        public DanteRoutPage()
        {
            InitializeComponent();
            init();
        }
        public void init()
        {
            devManager = DeviceManager.getInstance();
            chManager = ChannelManager.getInstance();
            command = Command.getInstance();
            danteConn = DanteConn.getInstance();
            txNames = ReceiveConverter.getInstance().Net_Out_Tab;
            m_MsgRecver = new MessageReceiver("DanteRoutPage");
            initWidget();
            m_MsgRecver.WndProc += WindowMsg_receiverWndProc;
            this.IsVisibleChanged += Visibility_Change_Event;
        }
        public void initWidget()
        {
            for (int i = 0; i < MAX; i++)
            {
                TextBlock tbName = new TextBlock { Text = "RX " + (i + 1), VerticalAlignment = VerticalAlignment.Center };
                tbRouts[i] = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
                cbSrcs[i] = new ComboBox { Tag = i, Margin = new Thickness(2, 3, 8, 3) };
                cbTxs[i] = new ComboBox { Tag = i, Margin = new Thickness(2, 3, 8, 3), ItemsSource = txNames };
                cbSrcs[i].SelectionChanged += Rout_SelectionChanged;
                cbTxs[i].SelectionChanged += Rout_SelectionChanged;
                Button btnApply = new Button { Tag = i, Content = "Apply", Margin = new Thickness(2, 3, 2, 3) };
                btnApply.Click += Apply_Click;
                UIElement[] cells = { tbName, tbRouts[i], cbSrcs[i], cbTxs[i], btnApply };
                for (int c = 0; c < cells.Length; c++)
                {
                    Grid.SetRow(cells[c], i + 1);
                    Grid.SetColumn(cells[c], c);
                    gd_rout.Children.Add(cells[c]);
                }
            }
        }

        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                FreshDevList();
                if (Conn.mode == 1 && devManager.listMainDev.Count > 0)
                    Recall(0);
            }
        }

        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {
            if (e.Message == Common.MY_WM_COPY)
            {
                COPYDATASTRUCT mystr = new COPYDATASTRUCT();
                Type mytype = mystr.GetType();
                mystr = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, mytype);
                switch (mystr.preWph)
                {
                    case BaseConn.F_Dante_Rout_Rec_Recall:
                        // A unit's whole routing arrived (RoutChName/RoutDevName and the edit
                        // buffers RoutTemp*): it becomes the shown state, and the status the edits
                        // start from follows the edit buffers.
                        foreach (Device dev in devManager.listMainDev)
                        {
                            for (int i = 0; i < MAX; i++)
                            {
                                dev.RoutStatus[i] = string.IsNullOrEmpty(dev.RoutTempDevName[i]) ? 0 : 1;
                                dev.routConnDevInfo[i] = string.IsNullOrEmpty(dev.RoutDevName[i]) ? NO_ROUT : dev.RoutChName[i] + "@@" + dev.RoutDevName[i];
                            }
                        }
                        FreshRouts();
                        break;
                    case BaseConn.F_Dante_Rout_Changed:
                        FreshRouts();
                        break;
                    case BaseConn.F_GET_FACTORY_RECALL:
                    case BaseConn.A8FRD_CHANGE_NAME:
                        // Unit ids or names changed: the unit and source lists are rebuilt.
                        FreshDevList();
                        break;
                }
            }
        }

        private void DanteRout_Load(object sender, RoutedEventArgs e)
        {
            FreshDevList();
        }

        /// <summary>The unit chosen in cb_dev, or null when there is none.</summary>
        private Device CurRoutDev()
        {
            int pos = cb_dev.SelectedIndex;
            return pos >= 0 && pos < devManager.listMainDev.Count ? devManager.listMainDev[pos] : null;
        }

        public void FreshDevList()
        {
            int pos = cb_dev.SelectedIndex;
            List<string> devNames = new List<string>();
            srcNames.Clear();
            srcNames.Add("None");
            foreach (Device dev in devManager.listMainDev)
            {
                devNames.Add(dev.DeviceName + " (" + dev.StrDevId + ")");
                srcNames.Add(devManager.danteName + "-" + dev.StrDevId);
            }
            freshing = true;
            cb_dev.ItemsSource = devNames;
            for (int i = 0; i < MAX; i++)
            {
                cbSrcs[i].ItemsSource = null;
                cbSrcs[i].ItemsSource = srcNames;
            }
            cb_dev.SelectedIndex = pos >= 0 && pos < devNames.Count ? pos : (devNames.Count > 0 ? 0 : -1);
            freshing = false;
            FreshRouts();
        }

        /// <summary>
        /// Shows the chosen unit's routes (routConnDevInfo, "chName@@devName", marked when the
        /// source is a third-party Dante device) and sets the combos from its edit buffers.
        /// </summary>
        public void FreshRouts()
        {
            Device dev = CurRoutDev();
            freshing = true;
            for (int i = 0; i < MAX; i++)
            {
                if (dev == null)
                {
                    tbRouts[i].Text = "";
                    cbSrcs[i].SelectedIndex = -1;
                    cbTxs[i].SelectedIndex = -1;
                    continue;
                }
                string info = dev.routConnDevInfo[i] ?? NO_ROUT;
                tbRouts[i].Text = info.Replace("@@", " @ ") + (dev.thirdRoutFlag[i] ? " (third party)" : "");
                // A source that is not one of the units (third party) leaves the combo blank.
                cbSrcs[i].SelectedIndex = dev.RoutStatus[i] == 0 ? 0 : srcNames.IndexOf(dev.RoutTempDevName[i]);
                int tx = Array.IndexOf(txNames, dev.RoutTempChName[i]);
                cbTxs[i].SelectedIndex = tx < 0 && dev.RoutStatus[i] == 0 ? 0 : tx;
            }
            freshing = false;
        }

        private void Dev_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!freshing) FreshRouts();
        }

        /// <summary>Writes one RX channel's source unit and TX channel into the edit buffers.</summary>
        private void Rout_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Device dev = CurRoutDev();
            if (freshing || dev == null) return;
            int i = (int)((ComboBox)sender).Tag;
            int src = cbSrcs[i].SelectedIndex;
            int tx = cbTxs[i].SelectedIndex;
            dev.RoutStatus[i] = src > 0 ? 1 : 0;
            dev.RoutTempDevName[i] = src > 0 ? srcNames[src] : "";
            dev.RoutTempChName[i] = src > 0 && tx >= 0 ? txNames[tx] : "";
        }

        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            Device dev = CurRoutDev();
            if (dev == null) return;
            int i = (int)((Button)sender).Tag;
            if (Conn.mode == 1)
            {
                // The unit answers with F_Dante_Rout_Changed, which updates routConnDevInfo.
                danteConn.NotifySendMulThread(command.CMD_CHANGE_DAN_ROUT(dev, i, dev.RoutStatus[i], dev.RoutTempChName[i], dev.RoutTempDevName[i]));
            }
            else
            {
                ApplyToModel(dev, i);
                FreshRouts();
            }
        }

        private void ApplyAll_Click(object sender, RoutedEventArgs e)
        {
            ApplyAll();
        }

        public void ApplyAll()
        {
            Device dev = CurRoutDev();
            if (dev == null) return;
            if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.CMD_CHANGE_ALL_ROUT(dev, dev.RoutStatus, dev.RoutTempDevName, dev.RoutTempChName));
                // The whole-routing command has no reply of its own, so the routing is read back.
                Recall(2000);
            }
            else
            {
                for (int i = 0; i < MAX; i++) ApplyToModel(dev, i);
                FreshRouts();
            }
        }

        /// <summary>Demo mode: the edited route becomes the unit's route in the model.</summary>
        private void ApplyToModel(Device dev, int i)
        {
            dev.RoutChName[i] = dev.RoutTempChName[i];
            dev.RoutDevName[i] = dev.RoutTempDevName[i];
            dev.thirdRoutFlag[i] = false;
            dev.routConnDevInfo[i] = dev.RoutStatus[i] == 0 ? NO_ROUT : dev.RoutChName[i] + "@@" + dev.RoutDevName[i];
        }

        /// <summary>
        /// Asks every unit for its Dante channel names and routing (after delay ms), with the
        /// loading overlay; the first routing reply clears MSG_DANTE_ROUT_RECALL and ends the
        /// resends.
        /// </summary>
        public void Recall(int delay)
        {
            chManager.loadMsg = "Recalling Dante routing..";
            CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 1);
            Task.Factory.StartNew(new Action(() =>
            {
                try
                {
                    Thread.Sleep(delay);
                    danteConn.NotifySendMulThread(command.CMD_GET_DANTE_CH_NAME());
                    Thread.Sleep(1000);
                    danteConn.NotifySendMulThread(command.CMD_DANTE_ROUT_RECALL());
                    danteConn.CheckResend(BaseConn.MSG_DANTE_ROUT_RECALL, command.CMD_DANTE_ROUT_RECALL(), 3000);
                }
                catch (Exception err)
                {
                    ConsoleUtil.Log(err.StackTrace.ToString());
                }
            }));
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            FreshDevList();
            if (Conn.mode == 1 && devManager.listMainDev.Count > 0)
                Recall(0);
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            Device dev = CurRoutDev();
            if (dev == null) return;
            SaveFileDialog saveDialog = new SaveFileDialog { InitialDirectory = Rout_Path, Filter = Rout_Filter, DefaultExt = ".DRT" };
            if (saveDialog.ShowDialog() == true)
            {
                DanteSerializable rout = new DanteSerializable();
                Array.Copy(dev.RoutTempChName, rout.chNames, MAX);
                Array.Copy(dev.RoutTempDevName, rout.devNames, MAX);
                Array.Copy(dev.RoutStatus, rout.status, MAX);
                FileIOUtility.WriteToBinaryFile<DanteSerializable>(saveDialog.FileName, rout, false);
            }
        }

        /// <summary>A loaded routing replaces the chosen unit's edit buffers and is applied at once.</summary>
        private void Load_Click(object sender, RoutedEventArgs e)
        {
            Device dev = CurRoutDev();
            if (dev == null) return;
            OpenFileDialog openDialog = new OpenFileDialog { InitialDirectory = Rout_Path, Filter = Rout_Filter };
            if (openDialog.ShowDialog() == true)
            {
                DanteSerializable rout = FileIOUtility.ReadFromBinaryFile<DanteSerializable>(openDialog.FileName);
                Array.Copy(rout.chNames, dev.RoutTempChName, MAX);
                Array.Copy(rout.devNames, dev.RoutTempDevName, MAX);
                Array.Copy(rout.status, dev.RoutStatus, MAX);
                FreshRouts();
                ApplyAll();
            }
        }
    }
}
