/*
 * Drives a WPF page for eight ducker columns, each with threshold, depth and attack-time spinners,
 * a bypass button and a column of twenty priority-level combo boxes. Each user edit is first
 * written into the current device's ducker model and then either sent as a command (through
 * connect when Conn.mode is 0 and connected, through danteConn when it is 1) or shown directly on
 * the controls. Incoming window copy-data messages trigger a redraw of one column or of every
 * column from that same model. The constructor runs initData, initWidget, initEvent and
 * initDefault in that order, because later steps use the singletons, receiver and device that
 * initData sets up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using LanleVio.bean;
using LanleVio.Util;
using Lib.Controls;
using CommLibrary;


namespace LanleVio.page
{
    /// <summary>
    /// DuckerPage.xaml 的交互逻辑
    /// </summary>
    public partial class DuckerPage : Page
    {
        /// <summary>
        /// The values 0, 1 and 2 match the iTg codes that DuckerChanged and FreshDuckerValue branch
        /// on, though those methods compare the literals directly.
        /// </summary>
        public const int THRES = 0;
        public const int DEPT = 1;
        public const int ACTIME = 2;
        /// <summary>
        /// Number of ducker columns; it must not exceed 8, the fixed outer length of tLevelBoxes.
        /// </summary>
        public int MAX = 8;
        private List<Border> netLists;
        private List<TextBlock> tbDanteLists;
        private List<SpinnerControl> threshLists;
        private List<SpinnerControl> depthLists;
        private List<SpinnerControl> actLists;
        private List<Button> bypassLists;
        /// <summary>
        /// Indexed as [column][row]: 8 columns of 20 boxes, filled by initWidget.
        /// </summary>
        private TComboBox[][] tLevelBoxes = new TComboBox[8][];
        private ChannelManager chManager;
        private MessageReceiver m_MsgRecver;
        private DanteConn danteConn;
        private DeviceManager devManager;
        private Util.Connect connect;
        private Command command;
        private Device device;
        public DuckerPage()
        {
            InitializeComponent();
            init();
        }
        public void init()
        {
            initData();
            initWidget();
            initEvent();
            initDefault();
        }
        public void initEvent()
        {
            m_MsgRecver.WndProc += WindowMsg_receiverWndProc;
            this.IsVisibleChanged += Visibility_Change_Event;
        }
        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // On becoming visible, the page re-reads the main device at the current position
                // and shows or hides the rows that depend on the connection mode.
                device = devManager.GetMainDev(devManager.curDevPos);
                ShowVisualCombobox(Conn.mode);
            }
            else
            {

            }
        }
        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {
            if (e.Message == Common.MY_WM_COPY)
            {
                COPYDATASTRUCT mystr = new COPYDATASTRUCT();
                Type mytype = mystr.GetType();
                // The message's lParam points to a COPYDATASTRUCT, and its preWph field selects
                // which refresh to run.
                mystr = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, mytype);
                switch (mystr.preWph)
                {
                    case Common.REC_DUCKER:
                        // Only the column recorded in device.duckPos is redrawn, using values
                        // already stored in the model.
                        FreshOneColumnDuckerValue(device.duckPos);
                        FreshBtnStatus(device.duckPos);
                        break;
                    case Common.FRESH_RECALL:
                    case 588:
                        // A negative curDevPos means no device is selected, so the page keeps its
                        // current device and display.
                        if(devManager.curDevPos >= 0)
                        {
                            device = devManager.curDevice;
                            FreshALLDatas();
                        }  
                        break;
                
                }
            }

        }
        public void initDefault()
        {
            showVisualBorder(1);
            FreshALLDatas();
        }
        public void initData()
        {
            chManager = ChannelManager.getInstance();
            devManager = DeviceManager.getInstance();
            connect = Util.Connect.getInstance();
            command = Command.getInstance();
            danteConn = DanteConn.getInstance();
            netLists = new List<Border>();
            threshLists = new List<SpinnerControl>();
            depthLists = new List<SpinnerControl>();
            actLists = new List<SpinnerControl>();
            bypassLists = new List<Button>();
            m_MsgRecver = new MessageReceiver("DuckerPage");
            device = devManager.GetMainDev(devManager.curDevPos);
        }
        public void initWidget()
        {
            String controlName = "";
            tbDanteLists = new List<TextBlock>();
            for (int j = 0; j < MAX; j++)
            {
                // Controls are found by name, so the page markup must define
                // Combobox{column+1}_{row} for rows 0 to 19 of every column.
                tLevelBoxes[j] = new TComboBox[20];

                controlName = "tb_dante_" + (j + 1);
                TextBlock tbName = FindName(controlName) as TextBlock;
                tbDanteLists.Add(tbName);

                for (int i = 0; i < 20; i++)
                {
                    controlName = "Combobox" + (j + 1) + "_" + i;
                    TComboBox lBox = FindName(controlName) as TComboBox;
                    // Tag holds the column index and iTg the row index; LevelSelectionChanged
                    // reads both back to find the arrLevel cell.
                    lBox.Tag = j;
                    lBox.iTg = i;
                    lBox.ItemsSource = Tables.DUCK_ITEMS;
                    // The initial index is set before the handler is attached, so this setup does
                    // not write to the model or send a command.
                    lBox.setSelectindex(0);
                    lBox.SelectionChanged += LevelSelectionChanged;
                    tLevelBoxes[j][i] = lBox;
                }
                controlName = "Ducker_Threshold_" + j;
                SpinnerControl spinThreshould = FindName(controlName) as SpinnerControl;
                threshLists.Add(spinThreshould);
                // The spinner stores a raw value from 0 to 80, which freshThresholdValue shows as
                // -80 to 0 dB.
                spinThreshould.Maximum = 80;
                spinThreshould.onSpinValueClickChangeEvent += DuckerChanged;
                spinThreshould.onStrToValue += Threshold_onStrToValue;

                controlName = "Ducker_Depth_" + j;
                SpinnerControl spinDepth = FindName(controlName) as SpinnerControl;
                // DuckerChanged routes iTg 1 to depth and 2 to attack time; threshold spinners are
                // routed by iTg 0.
                spinDepth.iTg = 1;
                depthLists.Add(spinDepth);
                spinDepth.Maximum = 60;
                spinDepth.onSpinValueClickChangeEvent += DuckerChanged;
                spinDepth.onStrToValue += Depth_onStrToValue;

                controlName = "Ducker_Time_" + j;
                SpinnerControl spinTime = FindName(controlName) as SpinnerControl;
                spinTime.iTg = 2;
                spinTime.IsCanDoubleClick = true;
                actLists.Add(spinTime);
                // The raw time value is an index into Duck_AcTime_Tables, so the maximum is its
                // last index.
                spinTime.Maximum = Tables.Duck_AcTime_Tables.Length - 1;
                spinTime.onSpinValueClickChangeEvent += DuckerChanged;
                spinTime.onStrToValue += DuckTime_onStrToValue;

                controlName = "Ducker_Bypass_" + j;
                Button duckBtn = FindName(controlName) as Button;
                bypassLists.Add(duckBtn);
            }
        }
        public void ShowVisualCombobox(int mode)
        {
            for (int j = 0; j < MAX; j++)
            {
                // In mode 0 the Dante labels and rows 12 to 19 of every column are hidden; any
                // other mode shows them.
                tbDanteLists[j].Visibility = mode == 0 ? Visibility.Hidden : Visibility.Visible;
                for (int i = 12; i < 20; i++)
                {
                    tLevelBoxes[j][i].Visibility = mode == 0 ? Visibility.Hidden : Visibility.Visible;
                }
            }


        }
        private bool DuckTime_onStrToValue(out int value, String str)
        {
            int n;
            if (int.TryParse(str, out n))
            {
                // A typed number is converted to a table index by searching Duck_AcTime_Int, not
                // stored as milliseconds.
                value = CommonUtil.search(Tables.Duck_AcTime_Int, Tables.Duck_AcTime_Int.Length, n);
                return true;
            }
            else
            {
                value = 0;
                return false;
            }
        }
        private bool Depth_onStrToValue(out int value, String str)
        {
            // Any fractional part is dropped before parsing, so "-20.5" becomes "-20".
            str = (str.Split('.'))[0];
            int n;
            if (int.TryParse(str, out n))
            {
                // Converts dB to the raw scale and clamps it: -20 gives 40, -75 gives 0 after the
                // clamp, and +5 gives 60.
                value = n + 60;
                value = Math.Min(60, Math.Max(0, value));
                return true;
            }
            else
            {
                value = 0;
                return false;
            }
        }
        private bool Threshold_onStrToValue(out int value, String str)
        {
            str = (str.Split('.'))[0];
            int n;
            if (int.TryParse(str, out n))
            {
                // Same conversion with an offset of 80: -30 dB gives 50, and anything below -80
                // clamps to 0.
                value = n + 80;
                value = Math.Min(80, Math.Max(0, value));
                return true;
            }
            else
            {
                value = 0;
                return false;
            }
        }
        private void DuckerChanged(object sender, int cvalue, EQFragType etype, int itg, EventArgs e)
        {
            SpinnerControl skScale = sender as SpinnerControl;
            // The spinner's Tag is expected to hold its column index from the markup.
            int pos = Convert.ToInt16(skScale.Tag);
            // The model is updated first because CMD_Ducker(pos) builds its command from the
            // stored column values.
            if (itg == 0) device.ducker.thresValues[pos] = cvalue;
            else if (itg == 1) device.ducker.depthValues[pos] = cvalue;
            else device.ducker.actValues[pos] = cvalue;
            // When a command is sent, the local display is not updated here; it is refreshed
            // locally only when mode 0 is disconnected or the mode is neither 0 nor 1.
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.CMD_Ducker(pos));
                }
                else
                {
                    FreshDuckerValue(itg, pos, cvalue);
                }

            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.CMD_Ducker(pos));
            }
            else
            {
                FreshDuckerValue(itg, pos, cvalue);
            }


        }

        public void FreshOneColumnDuckerValue(int pos)
        {

            freshThresholdValue(pos, device.ducker.thresValues[pos]);
            freshDepthValue(pos, device.ducker.depthValues[pos]);
            freshActimeValue(pos, device.ducker.actValues[pos]);
        }
        public void FreshDuckerValue(int itg, int pos, int value)
        {
            if (itg == 0) freshThresholdValue(pos, value);
            else if (itg == 1) freshDepthValue(pos, value);
            else freshActimeValue(pos, value);
        }
        public void freshThresholdValue(int pos, int value)
        {
            threshLists[pos].Value = value;
            // Raw 50 is shown as "-30dB".
            threshLists[pos].valueTxt = (-80 + value) + "dB";
        }
        public void freshDepthValue(int pos, int value)
        {
            depthLists[pos].Value = value;
            depthLists[pos].valueTxt = (-60 + value) + "dB";
        }
        public void freshActimeValue(int pos, int value)
        {
            actLists[pos].Value = value;
            // value must be a valid index into Duck_AcTime_Tables.
            actLists[pos].valueTxt = Tables.Duck_AcTime_Tables[value];


        }



        private void Bypass_Click(object sender, RoutedEventArgs e)
        {
            Button bypassBtn = sender as Button;
            int pos = Convert.ToInt16(bypassBtn.Tag);
            // Bypass is stored as 0 or 1 and flips on every click; the button colour follows
            // through FreshBtnStatus.
            device.ducker.bypassValues[pos] = (device.ducker.bypassValues[pos] == 0 ? 1 : 0);


            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.CMD_Ducker(pos));
                }
                else
                {
                    FreshBtnStatus(pos);
                }

            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.CMD_Ducker(pos));
            }
            else
            {
                FreshBtnStatus(pos);
            }

        }

        private void Ducker_Load(object sender, RoutedEventArgs e)
        {
            // The Loaded handler fetches the channel manager again and redraws every column from
            // the current device.
            chManager = ChannelManager.getInstance();
            FreshALLDatas();
        }
        public void FreshBtnStatus(int pos)
        {
            int val = device.ducker.bypassValues[pos];
            BrushUtil.FreshBtnColor(bypassLists[pos], val, 1);
        }

        /// <summary>
        /// Redraws every column: its twenty level boxes from arrLevel, then its three spinners and
        /// its bypass button.
        /// </summary>
        public void FreshALLDatas()
        {
            Ducker myduck = device.ducker;
            for (int j = 0; j < MAX; j++)
            {
                for (int i = 0; i < 20; i++)
                {
                    tLevelBoxes[j][i].setSelectindex(myduck.arrLevel[j][i]);
                }

                FreshOneColumnDuckerValue(j);
                FreshBtnStatus(j);
            }

        }
        /// <summary>
        /// Accepts a flag but does nothing; initDefault calls it with 1.
        /// </summary>
        public void showVisualBorder(int flag)
        {

        }
        private void LevelSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TComboBox cb = sender as TComboBox;
            ConsoleUtil.Log("box========" + cb.SelectedIndex);
            int pos = Convert.ToInt16(cb.Tag);
            int j = cb.iTg;
            // Stores the chosen level in row j of column pos, then sends the priority command for
            // that whole column.
            device.ducker.arrLevel[pos][j] = cb.SelectedIndex;
            // Unlike DuckerChanged, any mode other than 0 sends through Dante, and when mode 0 is
            // disconnected only the model changes.
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.CMD_Duck_Priority(pos));
                }
                else
                {

                }

            }
            else
            {
                danteConn.NotifySendMulThread(command.CMD_Duck_Priority(pos));
            }
        }
    }
}
