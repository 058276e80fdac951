using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using LanleVio.bean;
using LanleVio.Util;
using CommLibrary;

namespace LanleVio.page
{
    /// <summary>
    /// The feedback canceller (FBC) of the main matrix: its settings (device.fbc: bypass, mode,
    /// gain, release, static filter count, clearing), which inputs feed it and which outputs it
    /// feeds (row and column Command.FBC_INPUT of device.matrix, the same order as
    /// fbc.selections and strChNames), and the 24 notch filters the device reports, drawn as an EQ
    /// curve.
    /// </summary>
    public partial class FbcPage : Page
    {
        public const int MAX = 24;
        public const int CH = 12;
        private MessageReceiver m_MsgRecver;
        private DanteConn danteConn;
        private DeviceManager devManager;
        private Util.Connect connect;
        private Command command;
        private Device device;
        private Ellipse[] leds = new Ellipse[MAX];
        private TextBlock[] tbFilters = new TextBlock[MAX];
        private ToggleButton[] selBtns = new ToggleButton[MAX];
        /// <summary>Set while the controls are filled from the model, so their events send nothing.</summary>
        private bool freshing;

        public FbcPage()
        {
            InitializeComponent();
            init();
        }
        public void init()
        {
            devManager = DeviceManager.getInstance();
            connect = Util.Connect.getInstance();
            command = Command.getInstance();
            danteConn = DanteConn.getInstance();
            m_MsgRecver = new MessageReceiver("FbcPage");
            device = devManager.GetMainDev(devManager.curDevPos);
            initWidget();
            m_MsgRecver.WndProc += WindowMsg_receiverWndProc;
            this.IsVisibleChanged += Visibility_Change_Event;
        }
        public void initWidget()
        {
            for (int i = 0; i <= MAX; i++) cb_static.Items.Add(i);
            fftDrawer.CEQNumber = MAX;
            for (int i = 0; i < MAX; i++)
            {
                leds[i] = new Ellipse { Width = 10, Height = 10 };
                tbFilters[i] = new TextBlock { FontSize = 10, TextAlignment = TextAlignment.Center };
                StackPanel sp = new StackPanel { Margin = new Thickness(2) };
                sp.Children.Add(new TextBlock { Text = "" + (i + 1), TextAlignment = TextAlignment.Center });
                sp.Children.Add(leds[i]);
                sp.Children.Add(tbFilters[i]);
                ug_filters.Children.Add(sp);

                selBtns[i] = new ToggleButton { Tag = i, Margin = new Thickness(1) };
                selBtns[i].Click += Selection_Click;
                (i < CH ? ug_inputs : ug_outputs).Children.Add(selBtns[i]);
            }
        }

        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                device = devManager.GetMainDev(devManager.curDevPos);
                FreshALLDatas();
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
                    case Common.REC_MATRIX://or A8F_MATRIX_ON_OFF: a matrix row or column changed
                        FreshSelections();
                        break;
                    case Common.REC_FBC_SET://or A8F_FBCSet_FLAT
                    case Common.REC_FBC_DYN://or A8F_FBC_DYN_FLAT
                        FreshSettings();
                        break;
                    case Common.REC_FBC_STATUS://or F_FBC_Status
                        FreshFilters();
                        break;
                    case Common.FRESH_RECALL://or A8F_CUS_SAVED_SCENE_REC
                    case 588://demo defaults reset
                        device = devManager.GetMainDev(devManager.curDevPos);
                        FreshALLDatas();
                        break;
                }
            }
        }

        private void Fbc_Load(object sender, RoutedEventArgs e)
        {
            FreshALLDatas();
        }

        public void FreshALLDatas()
        {
            if (device == null) return;
            FreshSettings();
            FreshSelections();
        }

        public void FreshSettings()
        {
            Fbc fbc = device.fbc;
            freshing = true;
            btn_bypass.IsChecked = fbc.bypass != 0;
            cb_mode.SelectedIndex = fbc.mode == 0 ? 0 : 1;
            sl_gain.Value = fbc.gain;
            sl_release.Value = fbc.release;
            tb_gain.Text = "" + fbc.gain;
            tb_release.Text = "" + fbc.release;
            cb_static.SelectedIndex = fbc.stFliter;
            freshing = false;
            // The mode sets the notches' Q, so the curve follows it.
            FreshFilters();
        }

        /// <summary>
        /// Status 0 is an idle filter (grey), 1 a dynamic one (green), 2 a static one (orange; the
        /// state a preset keeps). Active filters show their frequency and depth and are drawn.
        /// </summary>
        public void FreshFilters()
        {
            Fbc fbc = device.fbc;
            for (int i = 0; i < MAX; i++)
            {
                int status = fbc.filterStatus[i];
                var p = device.paramOfFBCEQ(i);
                leds[i].Fill = status == 0 ? Brushes.Gray : (status == 1 ? Brushes.LimeGreen : Brushes.Orange);
                tbFilters[i].Text = status == 0 ? "--" : p.Freq + "Hz\n" + p.Gain.ToString("0.0") + "dB";
                FFT.EQParam band = new FFT.EQParam
                {
                    Freq = p.Freq, Gain = p.Gain, QValue = p.QValue, TypeFilter = p.TypeFilter, ByPass = p.ByPass
                };
                fftDrawer.SetBand(i, band, status != 0);
            }
            fftDrawer.Redraw();
        }

        public void FreshSelections()
        {
            for (int i = 0; i < MAX; i++)
            {
                selBtns[i].Content = device.strChNames[i];
                selBtns[i].IsChecked = device.fbc.selections[i] != 0;
            }
        }

        /// <summary>
        /// X86 sends over TCP while connected, Dante multicasts; the echo refreshes the page. In
        /// demo mode, or X86 without a connection, the model alone holds the change.
        /// </summary>
        private void Send(Func<byte[]> cmd, Action fresh)
        {
            if (Conn.mode == 0 && connect.conn)
                connect.NotifySendThread(cmd());
            else if (Conn.mode == 1)
                danteConn.NotifySendMulThread(cmd());
            else
                fresh();
        }

        private void Bypass_Click(object sender, RoutedEventArgs e)
        {
            if (device == null) return;
            device.fbc.bypass = btn_bypass.IsChecked == true ? 1 : 0;
            Send(command.CMD_Fbc_Set, FreshSettings);
        }

        private void Set_Changed(object sender, SelectionChangedEventArgs e)
        {
            if (freshing || device == null) return;
            device.fbc.mode = cb_mode.SelectedIndex;
            Send(command.CMD_Fbc_Set, FreshSettings);
        }

        private void Slider_Changed(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (freshing || device == null) return;
            device.fbc.gain = (int)sl_gain.Value;
            device.fbc.release = (int)sl_release.Value;
            tb_gain.Text = "" + device.fbc.gain;
            tb_release.Text = "" + device.fbc.release;
            Send(command.CMD_Fbc_Set, FreshSettings);
        }

        private void Static_Changed(object sender, SelectionChangedEventArgs e)
        {
            if (freshing || device == null) return;
            device.fbc.stFliter = cb_static.SelectedIndex;
            Send(() => command.CMD_Fbc_Dyn(0, 0), FreshSettings);
        }

        /// <summary>Tag 1 clears the dynamic filters, tag 2 all of them.</summary>
        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            if (device == null) return;
            int type = Convert.ToInt16(((Button)sender).Tag);
            Send(() => command.CMD_Fbc_Dyn(type == 1 ? 1 : 0, type == 2 ? 1 : 0), () =>
            {
                for (int i = 0; i < MAX; i++)
                {
                    if (type == 2 || device.fbc.filterStatus[i] == 1) device.fbc.filterStatus[i] = 0;
                }
                FreshFilters();
            });
        }

        /// <summary>
        /// Inputs (0-11) feed the FBC through its matrix row, CMD_MATRIX(FBC_INPUT); the FBC feeds
        /// output ch (12-23) through the FBC column of that output's row, CMD_MATRIX(ch). On is
        /// 0 dB (160), off is 0, as ReceiveConverter reads the selections back.
        /// </summary>
        private void Selection_Click(object sender, RoutedEventArgs e)
        {
            if (device == null) return;
            int i = (int)((ToggleButton)sender).Tag;
            int sel = ((ToggleButton)sender).IsChecked == true ? 1 : 0;
            device.fbc.selections[i] = sel;
            if (i < CH)
            {
                device.matrix.Gain[Command.FBC_INPUT][i] = sel == 1 ? 160 : 0;
                device.matrix.Status[Command.FBC_INPUT][i] = sel;
                Send(() => command.CMD_MATRIX(Command.FBC_INPUT), FreshSelections);
            }
            else
            {
                device.matrix.Gain[i - CH][Command.FBC_INPUT] = sel == 1 ? 160 : 0;
                Send(() => command.CMD_MATRIX(i - CH), FreshSelections);
            }
        }
    }
}
