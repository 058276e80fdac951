/*
 * Edits the routing gains of a 20-input by 20-output matrix for one of three modules (A, B, C),
 * along with that module's ANC switch and AGC curve, and sends each change to the device. A
 * module's cells sit at index Current_Channel + 20: an input cell is Status/Gain[module+20][input]
 * and an output cell is [output][module+20]. Clicking a value button opens the topCanvas popup,
 * whose slider and on/off button edit the shared tempGain and statusFlag; OKButton_Click then
 * writes them back to the matrix. Every handler that commits a change works the same way: in CM
 * mode with a live connection, or in DANTE mode, it hands a command to the connection and does not
 * redraw here; otherwise it redraws from the model at once. Other code asks for redraws through
 * the Messenger_Comm keys registered in the constructor.
 */
using Lib.Controls;
using LanleVio.bean;
using LanleVio.common;
using LanleVio.common.Messenger;
using LanleVio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace LanleVio.page
{
    /// <summary>
    /// AGC_ANC配置页面
    /// </summary>
    public partial class AGC_ANC_Page : Page
    {
        /// <summary>
        /// 当前通道
        /// </summary>
        private int Current_Channel = 0;
        /// <summary>
        /// 通道按钮List
        /// </summary>
        private List<Button> Channel_Btn_List = new List<Button>();
        /// <summary>
        /// 输入按钮List
        /// </summary>
        private List<Button> Input_Channel_Btn_List = new List<Button>();
        /// <summary>
        /// 输出按钮List
        /// </summary>
        private List<Button> Output_Channel_Btn_List = new List<Button>();
        /// <summary>
        /// 输入按钮显示List
        /// </summary>
        private List<Button> Input_Channel_Value_Btn_List = new List<Button>();
        /// <summary>
        /// 输出按钮显示List
        /// </summary>
        private List<Button> Output_Channel_Value_Btn_List = new List<Button>();
        /// <summary>
        /// SpinnerControl XList
        /// </summary>
        private List<SpinnerControl> SpinnerControl_X_List = new List<SpinnerControl>();
        /// <summary>
        /// SpinnerControl YList
        /// </summary>
        private List<SpinnerControl> SpinnerControl_Y_List = new List<SpinnerControl>();
        /// <summary>
        /// 声道管理类
        /// </summary>
        private ChannelManager chManager;
        /// <summary>
        /// 设备管理类
        /// </summary>
        private DeviceManager devManager;
        /// <summary>
        /// DANTE连接类
        /// </summary>
        private DanteConn danteConn;
        /// <summary>
        /// CM网络连接类
        /// </summary>
        private Connect connect;
        /// <summary>
        /// 命令管理类
        /// </summary>
        private Command command;
        /// <summary>
        /// 设备
        /// </summary>
        private Device device;
        /// <summary>
        /// 网状盒状态标志
        /// </summary>
        private int statusFlag;
        /// <summary>
        /// 网状盒增益标志
        /// </summary>
        private int tempGain;
        /// <summary>
        /// 当前按钮序号
        /// </summary>
        private int Current_Btn_Num;
        /// <summary>
        /// 按钮类型
        /// </summary>
        private int Btn_Type;
        /// <summary>
        /// 实例化AGC_ANC_Page
        /// </summary>
        public AGC_ANC_Page()
        {
            InitializeComponent();
            // The two callbacks reach Refersh_Page and Refresh_AGC(Device), and both post their
            // drawing to the page's Dispatcher.
            Messenger_Comm.Register("Refersh_AGC_ANC_Page", () => Refersh_Page_Current());
            Messenger_Comm.Register("Refersh_AGC", () => Refersh_AGC());
            // The managers and connections are singletons. The device field holds the main device
            // at the manager's current position. OKButton_Click and A12_A6_Visibility_Change
            // re-read it, so they use whichever device is at that position when they run.
            devManager = DeviceManager.getInstance();
            chManager = ChannelManager.getInstance();
            danteConn = DanteConn.getInstance();
            connect = Connect.getInstance();
            command = Command.getInstance();
            device = devManager.GetMainDev(devManager.curDevPos);
            //AGC工具
            sp_anc_attack.onStrToValue += new SpinnerControl.StrToValue(AtackSpin_onStrToValue);
            // The attack and release spinners hold an index into the attack/release tables.
            // onStrToValue turns typed text into such an index, and the click-change event stores
            // it for the current module.
            sp_anc_attack.onSpinValueClickChangeEvent += new SpinnerControl.spinValueClickChange(sp_anc_attack_ChangeHandle);
            sp_anc_release.onStrToValue += new SpinnerControl.StrToValue(ReleaseSpin_onStrToValue);
            sp_anc_release.onSpinValueClickChangeEvent += new SpinnerControl.spinValueClickChange(sp_anc_release_ChangeHandle);
            // Dragging a point on the AGC graph reports the point index and its new X and Y
            // values; onAgcDragMoveHandle stores and sends them.
            agcCtrl.onAgcDragMoveEvent += new common.AgcUserControl.AgcDragMove(onAgcDragMoveHandle);
            //3个声道按钮的List化
            for (int i = 0; i < 3; i++)
            {
                // Channel_Btn_0..2 select modules A, B and C. A button's position in this list
                // equals the module index that Refersh_Page highlights.
                string name = string.Format("Channel_Btn_{0}", i);
                Button btn = (Button)FindName(name);
                Channel_Btn_List.Add(btn);
            }
            //12个Input按钮的List化
            for (int i = 0; i < 12; i++)
            {
                // List order matters: positions 0-11 hold the analog buttons and positions 12-19,
                // added by the next loop, hold the Dante ones. This matches matrix indices 0-19.
                // Only the analog name buttons get the double-click rename handler.
                string name = string.Format("Input_BTN_{0}", i);
                Button btn = (Button)FindName(name);
                btn.MouseDoubleClick += Input_Channel_Name_Change;
                Input_Channel_Btn_List.Add(btn);
            }
            //8个dante的Input按钮的List化
            for (int i = 0; i < 8; i++)
            {
                // The Dante input name buttons take list positions 12-19, so the matrix cell and
                // the highlight for Dante input n use index 12 + n.
                string name = string.Format("Input_DBTN_{0}", i);
                Button btn = (Button)FindName(name);
                Input_Channel_Btn_List.Add(btn);
            }
            //12个蓝色Output按钮的List化
            for (int i = 0; i < 12; i++)
            {
                // The output name buttons follow the same layout: analog 0-11 with rename on
                // double-click, then Dante 12-19.
                string name = string.Format("Output_BTN_{0}", i);
                Button btn = (Button)FindName(name);
                btn.MouseDoubleClick += Output_Channel_Name_Change;
                Output_Channel_Btn_List.Add(btn);
            }
            //8个dante的Output按钮的List化
            for (int i = 0; i < 8; i++)
            {
                string name = string.Format("Output_DBTN_{0}", i);
                Button btn = (Button)FindName(name);
                Output_Channel_Btn_List.Add(btn);
            }
            //12个蓝色Input_Value按钮的List化
            for (int i = 0; i < 12; i++)
            {
                // A value button's Tag is parsed as the index into these lists and into the
                // matrix. Each Tag must therefore equal that button's list position (0-11 analog,
                // 12-19 Dante).
                string name = string.Format("Input_Value_BTN_{0}", i);
                Button btn = (Button)FindName(name);
                btn.Click += Input_Channel_Click;
                Input_Channel_Value_Btn_List.Add(btn);
            }
            //8个dante的Input_Value按钮的List化
            for (int i = 0; i < 8; i++)
            {
                string name = string.Format("Input_Value_DBTN_{0}", i);
                Button btn = (Button)FindName(name);
                btn.Click += Input_Channel_Click;
                Input_Channel_Value_Btn_List.Add(btn);
            }
            //12个蓝色Output按钮的List化
            for (int i = 0; i < 12; i++)
            {
                // The output value buttons follow the same rule that Tag equals list position;
                // clicking one opens the popup in output mode.
                string name = string.Format("Output_Value_BTN_{0}", i);
                Button btn = (Button)FindName(name);
                btn.Click += Output_Channel_Click;
                Output_Channel_Value_Btn_List.Add(btn);
            }
            //8个dante的Output按钮的List化
            for (int i = 0; i < 8; i++)
            {
                string name = string.Format("Output_Value_DBTN_{0}", i);
                Button btn = (Button)FindName(name);
                btn.Click += Output_Channel_Click;
                Output_Channel_Value_Btn_List.Add(btn);
            }
            //4个spinner_x点位按钮的List化
            for (int i = 0; i < 4; i++)
            {
                // Spinner i edits point i of the AGC curve: the X spinner feeds AGC_Datas[i][0]
                // and the Y spinner feeds AGC_Datas[i][1]. Both axes use the same text parser,
                // which maps -100..20 dB onto 0..120.
                string xName = string.Format("sp_x_locate_{0}", i);
                SpinnerControl xSpinner = (SpinnerControl)FindName(xName);
                xSpinner.onStrToValue += sp_x_Str_To_Value;
                xSpinner.onSpinValueClickChangeEvent += onSpinLocateChangeHandle;
                SpinnerControl_X_List.Add(xSpinner);

                string yName = string.Format("sp_y_locate_{0}", i);
                SpinnerControl ySpinner = (SpinnerControl)FindName(yName);
                ySpinner.onStrToValue += sp_x_Str_To_Value;
                ySpinner.onSpinValueClickChangeEvent += onSpinLocateChangeHandle;
                SpinnerControl_Y_List.Add(ySpinner);
            }

            // Applied once now, and again each time the A12_A6_Visibility_Change message arrives.
            A12_A6_Visibility_Change();
            Messenger_Comm.Register("A12_A6_Visibility_Change", () => A12_A6_Visibility_Change());
        }

        /// <summary>
        /// 判断设备 界面显示改变
        /// </summary>
        private void A12_A6_Visibility_Change()
        {
            // Posted to the Dispatcher, so the row heights change on the UI thread even when the
            // message is sent from elsewhere.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                device = devManager.GetMainDev(devManager.curDevPos);
                // A12_ROW is 16 px tall only when the current main device's AppId equals A12_ID;
                // otherwise it collapses to 0.
                if (device.AppId == DeviceManager.A12_ID)
                {
                    A12_ROW.Height = new GridLength(16);
                }
                else
                {
                    A12_ROW.Height = new GridLength(0);
                }
                // D_ROW follows the connection mode. TCP client mode shows it only when IsDante is
                // set, CM hides it, DANTE shows it, and any other mode leaves its height
                // unchanged.
                if (LanleVio.bean.Conn.mode == (int)ConnMode.TCP_CLENT)
                {
                    if (LanleVio.bean.Conn.IsDante)
                    {
                        D_ROW.Height = new GridLength(16);
                    }
                    else
                    {
                        D_ROW.Height = new GridLength(0);
                    }

                }
                else if (LanleVio.bean.Conn.mode == (int)ConnMode.CM)
                {
                    D_ROW.Height = new GridLength(0);
                }
                else if (LanleVio.bean.Conn.mode == (int)ConnMode.DANTE)
                {
                    D_ROW.Height = new GridLength(16);
                }
            }));

        }


        /// <summary>
        /// 页面加载事件，初始化窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The slider works directly on the raw gain scale, in 0.5 dB steps: 0 is Mute and 160
            // is 0 dB (see UpdateSlider).
            slider.Maximum = 160;
            slider.Minimum = 0;
            slider.Value = 0;
            // Draws the module selected by Current_Channel, which is 0 (Module A) on first load.
            Refersh_Page(Current_Channel);

        }

        /// <summary>
        /// 点击通道按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Channel_Select(object sender, RoutedEventArgs e)
        {
            Button Btn_Channel = sender as Button;
            // The Tag holds the module index 0-2. It indexes Channel_Btn_List and m_ChanelEdit,
            // and module + 20 selects the matrix row or column.
            Current_Channel = int.Parse(Btn_Channel.Tag.ToString());
            Refersh_Page(Current_Channel);
        }

        /// <summary>
        /// 输入通道按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Input_Channel_Click(object sender, RoutedEventArgs e)
        {
            // Btn_Type 0 and Current_Btn_Num record which cell the popup edits. OKButton_Click and
            // Refersh_Float_Ctrl read them back later.
            Btn_Type = 0;
            Button Btn_Channel = sender as Button;
            int pos = int.Parse(Btn_Channel.Tag.ToString());
            Current_Btn_Num = pos;
            // Every name button in both lists is dimmed, then this input's button is marked, so
            // only the edited cell's name stays highlighted.
            foreach (var btn in Input_Channel_Btn_List)
            {
                btn.Foreground = BrushUtil.GetBrush(BrushUtil.BrushIndex_Dark);

            }
            foreach (var btn in Output_Channel_Btn_List)
            {
                btn.Foreground = BrushUtil.GetBrush(BrushUtil.BrushIndex_Dark);
            }
            Input_Channel_Btn_List[pos].Foreground = BrushUtil.GetBrush(BrushUtil.BrushIndex_Bg_R);
            // Input cells are row Current_Channel + 20, column pos. Example: input 3 of Module B
            // (1) reads Status[21][3].
            statusFlag = device.matrix.Status[Current_Channel + 20][pos];
            // A cell that is off opens at gain 160 (0 dB). This gain is written into the matrix
            // immediately, before OK, while the status is written only on OK.
            if (statusFlag == 0)//默认选中后跳转值为160
            {
                tempGain = 160;
                device.matrix.Gain[Current_Channel + 20][pos] = tempGain;
            }
            else
            {
                tempGain = device.matrix.Gain[Current_Channel + 20][pos];
            }
            // UpdateSlider sets slider.Value. That raises SliderValueChanged, which sets tempGain
            // to the same value.
            UpdateSlider(tempGain);
            FreshBtnStatus(statusFlag);
            // The popup is placed at point (20,3) of the clicked button, converted into root_gird
            // coordinates and used as topCanvas's margin.
            Point point = Btn_Channel.TranslatePoint(new Point(20, 3), root_gird);
            topCanvas.Visibility = Visibility.Visible;
            topCanvas.Margin = new Thickness(point.X, point.Y, 0, 0);
        }
        /// <summary>
        /// OK按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Re-read so that the write goes to the main device at the current position, not the
            // one captured in the constructor.
            device = devManager.GetMainDev(devManager.curDevPos);
            int x = 0;
            int y = 0;
            // Input cells are [module+20][button] and output cells are [button][module+20]. x, the
            // row, is also passed to CMD_MATRIX, so an input edit sends row module+20 and an
            // output edit sends that output's own row.
            if (Btn_Type == 0)//输入
            {
                x = Current_Channel + 20;
                y = Current_Btn_Num;
                Input_Channel_Btn_List[Current_Btn_Num].Foreground = BrushUtil.GetBrush(BrushUtil.BrushIndex_Dark);
            }
            else//输出
            {
                x = Current_Btn_Num;
                y = Current_Channel + 20;
                Output_Channel_Btn_List[Current_Btn_Num].Foreground = BrushUtil.GetBrush(BrushUtil.BrushIndex_Dark);
            }

            // statusFlag comes from the on/off button and tempGain from the slider, both as last
            // set while the popup was open.
            device.matrix.Status[x][y] = statusFlag;
            device.matrix.Gain[x][y] = tempGain;
            topCanvas.Visibility = Visibility.Hidden;
            // In connected CM, FreshAckLock(true) is called before the send and nothing is
            // redrawn. Disconnected CM and any mode other than CM or DANTE redraw from the model
            // at once. DANTE only sends.
            if (LanleVio.bean.Conn.mode == (int)ConnMode.CM)
            {
                if (connect.conn)
                {
                    connect.FreshAckLock(true);
                    connect.NotifySendThread(command.CMD_MATRIX(device, x));
                }
                else
                {
                    Refersh_Page(Current_Channel);
                }
            }
            else if (LanleVio.bean.Conn.mode == (int)ConnMode.DANTE)
            {
                danteConn.NotifySendMulThread(command.CMD_MATRIX(device, x));
            }
            else
            {
                Refersh_Page(Current_Channel);
            }
        }

        /// <summary>
        /// 状态按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StatusButton_Click(object sender, RoutedEventArgs e)
        {
            // Any nonzero status becomes 0, and 0 becomes 1. The new value stays in statusFlag
            // until OKButton_Click stores it.
            statusFlag = statusFlag != 0 ? 0 : 1;
            FreshBtnStatus(statusFlag);
        }

        /// <summary>
        /// 刷新网状盒状态value
        /// </summary>
        /// <param name="flag">0=mute;1=以当前值</param>
        public void FreshBtnStatus(int flag)
        {
            // BrushUtil sets the on/off button's text and colour from flag, using the
            // BrushIndex_Bg_R brush.
            BrushUtil.FreshBtTextAndColor(btn_on_off, flag, BrushUtil.BrushIndex_Bg_R);
        }

        /// <summary>
        /// 同步value
        /// </summary>
        /// <param name="gain"></param>
        public void UpdateSlider(int gain)
        {
            // Setting Value raises SliderValueChanged only when the value differs, so the call
            // from SliderValueChanged does not loop back.
            slider.Value = gain;
            // dB = 0.5 * gain - 80, so gain 160 shows 0dB, 100 shows -30dB and 1 shows -79.5dB.
            // Gain 0 shows Mute instead of -80dB.
            double dbVal = 0.5 * gain - 80;
            string dbStr = string.Format("{0}dB", dbVal);
            tb_slider.Text = gain == 0 ? "Mute" : dbStr;
        }

        /// <summary>
        /// slider值改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider slider = sender as Slider;
            // The slider only changes tempGain; nothing reaches the matrix until OK. The local
            // name slider hides the field but refers to the event's sender.
            tempGain = (int)slider.Value;
            UpdateSlider(tempGain);//刷新外部value
        }

        /// <summary>
        /// 通道重命名
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Input_Channel_Name_Change(object sender, MouseButtonEventArgs e)
        {
            Button btn = sender as Button;
            // The Tag is the analog input index 0-11 and is passed straight to the rename window
            // as its slot.
            int pos = Convert.ToInt16(btn.Tag);
            NameWindow win = new NameWindow(NameWindow.WINDOW_O);
            win.ResetPos(pos);
            win.ShowDialog();
        }
        /// <summary>
        /// Output names use the same window type as inputs. Output index 0-11 is shifted by 12, the
        /// same offset Refersh_Page uses when reading output names from strChNames.
        /// </summary>
        private void Output_Channel_Name_Change(object sender, MouseButtonEventArgs e)
        {
            Button btn = sender as Button;
            int pos = Convert.ToInt16(btn.Tag);
            NameWindow win = new NameWindow(NameWindow.WINDOW_O);
            win.ResetPos(pos + 12);
            win.ShowDialog();
        }

        /// <summary>
        /// 输出通道按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Output_Channel_Click(object sender, RoutedEventArgs e)
        {
            // Mirrors Input_Channel_Click, but with Btn_Type 1 and the cell at row pos, column
            // Current_Channel + 20. Example: output 5 of Module C reads Status[5][22]. An off cell
            // likewise gets gain 160 written at once.
            Btn_Type = 1;
            Button Btn_Channel = sender as Button;
            int pos = int.Parse(Btn_Channel.Tag.ToString());
            Current_Btn_Num = pos;
            foreach (var btn in Input_Channel_Btn_List)
            {
                btn.Foreground = BrushUtil.GetBrush(BrushUtil.BrushIndex_Dark);

            }
            foreach (var btn in Output_Channel_Btn_List)
            {
                btn.Foreground = BrushUtil.GetBrush(BrushUtil.BrushIndex_Dark);
            }
            Output_Channel_Btn_List[pos].Foreground = BrushUtil.GetBrush(BrushUtil.BrushIndex_Bg_R);
            statusFlag = device.matrix.Status[pos][Current_Channel + 20];
            if (statusFlag == 0)//默认选中后跳转值为160
            {
                tempGain = 160;
                device.matrix.Gain[pos][Current_Channel + 20] = tempGain;
            }
            else
            {
                tempGain = device.matrix.Gain[pos][Current_Channel + 20];
            }
            UpdateSlider(tempGain);
            FreshBtnStatus(statusFlag);

            //横坐标及自动根据按钮的位置调整
            Point point = Btn_Channel.TranslatePoint(new Point(30, 3), root_gird);
            // The output popup uses offset (30,3) inside the clicked button, compared with (20,3)
            // for inputs.
            topCanvas.Visibility = Visibility.Visible;
            topCanvas.Margin = new Thickness(point.X, point.Y, 0, 0);
        }
        /// <summary>
        /// 刷新AGC按键
        /// </summary>
        private void Refersh_AGC()
        {
            // Redraws the AGC area from the last Device in Common.Data_For_AGC_Show; an empty list
            // leaves the page unchanged.
            if (Common.Data_For_AGC_Show.Count > 0)
            {
                Refresh_AGC(Common.Data_For_AGC_Show[Common.Data_For_AGC_Show.Count - 1]);
            }
        }
        /// <summary>
        /// 刷新当前页面
        /// </summary>
        private void Refersh_Page_Current()
        {
            Refersh_Page(Current_Channel);
        }

        /// <summary>
        /// 刷新当前页面
        /// </summary>
        /// <param name="Channel_Num"></param>
        private void Refersh_Page(int Channel_Num)
        {
            // All drawing is posted to the Dispatcher. The matrix loops read Current_Channel,
            // while the module highlight, ANC and AGC read Channel_Num; every caller shown passes
            // Current_Channel, so the two agree.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                //选中切换颜色
                foreach (Button btn in Channel_Btn_List)
                {
                    btn.Background = BrushUtil.GetBrush(BrushUtil.BrushIndex_Normal);
                }
                Channel_Btn_List[Channel_Num].Background = BrushUtil.GetBrush(BrushUtil.BrushIndex_Bg);

                //按键值刷新 输入输出
                for (int i = 0; i < 20; i++)
                {
                    // An off cell shows an empty button with the Normal brush. An on cell shows
                    // its dB value without a unit (gain 140 shows -10), or Mute when the gain is
                    // 0, on the highlighted brush.
                    if (device.matrix.Status[Current_Channel + 20][i] == 0)
                    {
                        Input_Channel_Value_Btn_List[i].Content = "";
                        Input_Channel_Value_Btn_List[i].Background = BrushUtil.GetBrush(BrushUtil.BrushIndex_Normal);
                    }
                    else
                    {
                        double dbVal = 0.5 * device.matrix.Gain[Current_Channel + 20][i] - 80;
                        string dbStr = string.Format("{0}", dbVal);
                        Input_Channel_Value_Btn_List[i].Content = device.matrix.Gain[Current_Channel + 20][i] == 0 ? "Mute" : dbStr;
                        Input_Channel_Value_Btn_List[i].Background = BrushUtil.GetBrush(BrushUtil.BrushIndex_Bg);
                    }

                }
                // Output value buttons read column Current_Channel + 20 of each output's row, for
                // all 20 outputs.
                for (int i = 0; i < 20; i++)
                {
                    if (device.matrix.Status[i][Current_Channel + 20] == 0)
                    {
                        Output_Channel_Value_Btn_List[i].Content = "";
                        Output_Channel_Value_Btn_List[i].Background = BrushUtil.GetBrush(BrushUtil.BrushIndex_Normal);
                    }
                    else
                    {
                        double dbVal = 0.5 * device.matrix.Gain[i][Current_Channel + 20] - 80;
                        string dbStr = string.Format("{0}", dbVal);
                        Output_Channel_Value_Btn_List[i].Content = device.matrix.Gain[i][Current_Channel + 20] == 0 ? "Mute" : dbStr;
                        Output_Channel_Value_Btn_List[i].Background = BrushUtil.GetBrush(BrushUtil.BrushIndex_Bg);
                    }
                }
                // ANCPassby 1 draws the ANC button with the Normal brush; any other value draws it
                // highlighted with the ANC ON label.
                Refersh_Btn_Color_F(ANC_Btn, device.m_ChanelEdit[Channel_Num].ANCPassby);
                // Runs synchronously inside this posted action, so the AGC area is redrawn in the
                // same UI pass as the matrix.
                Refresh_AGC(Channel_Num);
                //Input通道名
                for (int k = 0; k < 12; k++)
                {
                    // strChNames 0-11 label the analog input buttons, and strChNames 12-19 label
                    // the first 8 output buttons. The Dante name buttons are not relabelled here.
                    Input_Channel_Btn_List[k].Content = devManager.strChNames[k];
                }
                for (int k = 0; k < 8; k++)
                {
                    Output_Channel_Btn_List[k].Content = devManager.strChNames[k + 12];
                }
                //刷新切换按钮
                Refersh_Float_Ctrl();
                //当前通道显示
                if (Current_Channel == 0) Channel_Name_Show.Text = "Module A";
                else if (Current_Channel == 1) Channel_Name_Show.Text = "Module B";
                else if (Current_Channel == 2) Channel_Name_Show.Text = "Module C";
            }));

        }

        /// <summary>
        /// agc触发值拖动后刷新spinner
        /// </summary>
        private void onAgcDragMoveHandle(int index, int xID, int yID)
        {
            // index is the curve point 0-3. xID and yID are raw values, shown as value - 100 dB.
            // They go into the spinners and into the current module's AGC_Datas before anything is
            // sent.
            SpinnerControl_X_List[index].Value = xID;
            SpinnerControl_X_List[index].valueTxt = getCalAgcStrx(xID);

            SpinnerControl_Y_List[index].Value = yID;
            SpinnerControl_Y_List[index].valueTxt = getCalAgcStry(yID);
            device.m_ChanelEdit[Current_Channel].AGC_Datas[index][0] = xID;
            device.m_ChanelEdit[Current_Channel].AGC_Datas[index][1] = yID;
            // Test_BLOCK shows the stored X and its dB value; for example, X = 70 shows
            // 70-100=-30.
            Test_BLOCK.Text = string.Format("{1}-100={0}", (device.m_ChanelEdit[Current_Channel].AGC_Datas[index][0] - 100).ToString(), device.m_ChanelEdit[Current_Channel].AGC_Datas[index][0].ToString());
            // Connected CM and DANTE only send AGC_SET. Otherwise the graph is just redrawn,
            // because the spinners and the model are already updated.
            if (LanleVio.bean.Conn.mode == (int)ConnMode.CM)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.AGC_SET(device, Current_Channel));
                }
                else
                {
                    agcCtrl.InvalidateVisual();
                }
            }
            else if (LanleVio.bean.Conn.mode == (int)ConnMode.DANTE)
            {
                danteConn.NotifySendMulThread(command.AGC_SET(device, Current_Channel));
            }
            else
            {
                agcCtrl.InvalidateVisual();
            }
        }

        /// <summary>
        /// 刷新agc界面
        /// </summary>
        /// <param name="chPos">通道</param>
        public void Refresh_AGC(int chPos)
        {
            // The synchronous counterpart of Refresh_AGC(Device). It reads module chPos from the
            // page's own device and is called from Refersh_Page's posted action and from
            // Button_Click.
            agcCtrl.InvalidateVisual();
            var temAgcData = device.m_ChanelEdit[chPos].AGC_Datas;
            for (int i = 0; i < 4; i++)
            {
                FreshAgcSpinner(SpinnerControl_X_List[i], temAgcData[i][0]);
                FreshAgcSpinner(SpinnerControl_Y_List[i], temAgcData[i][1]);
            }
            // The attack and release values are indices into Tables.StrAttackTable and
            // Tables.StrReleaseTable, which supply the spinner texts.
            FreshAgcSpinner_Attack(sp_anc_attack, device.m_ChanelEdit[chPos].AGC_Attack);
            FreshAgcSpinner_Release(sp_anc_release, device.m_ChanelEdit[chPos].AGC_Release);
            // The graph points are placed from the stored values only when the control's
            // locParam[0] is set.
            if (agcCtrl.locParam[0] != null)
            {
                for (int i = 0; i < 4; i++)
                {
                    agcCtrl.GetPositionFromId(0, i, temAgcData[i][0]);
                    agcCtrl.GetPositionFromId(1, i, temAgcData[i][1]);
                }
            }
            // AGC_bypass 0 means AGC is on: the button is highlighted with AGC ON, and the curve
            // and spinners are enabled.
            Refersh_Btn_Color_F(AGC_Btn, device.m_ChanelEdit[chPos].AGC_bypass);

            Set_AGC_Enable(device.m_ChanelEdit[chPos].AGC_bypass == 0);
            //控件重绘
            agcCtrl.InvalidateVisual();
        }

        /// <summary>
        /// 刷新agc界面
        /// </summary>
        /// <param name="Dev">设备</param>
        public void Refresh_AGC(Device Dev)
        {
            // Same steps as Refresh_AGC(int), but it reads the given Device at Current_Channel and
            // runs on the Dispatcher; Refersh_AGC calls it with the newest entry of
            // Common.Data_For_AGC_Show.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                agcCtrl.InvalidateVisual();
                var temAgcData = Dev.m_ChanelEdit[Current_Channel].AGC_Datas;
                for (int i = 0; i < 4; i++)
                {
                    FreshAgcSpinner(SpinnerControl_X_List[i], temAgcData[i][0]);
                    FreshAgcSpinner(SpinnerControl_Y_List[i], temAgcData[i][1]);
                }
                FreshAgcSpinner_Attack(sp_anc_attack, Dev.m_ChanelEdit[Current_Channel].AGC_Attack);
                FreshAgcSpinner_Release(sp_anc_release, Dev.m_ChanelEdit[Current_Channel].AGC_Release);
                if (agcCtrl.locParam[0] != null)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        agcCtrl.GetPositionFromId(0, i, temAgcData[i][0]);
                        agcCtrl.GetPositionFromId(1, i, temAgcData[i][1]);
                    }
                }
                Refersh_Btn_Color_F(AGC_Btn, Dev.m_ChanelEdit[Current_Channel].AGC_bypass);

                Set_AGC_Enable(Dev.m_ChanelEdit[Current_Channel].AGC_bypass == 0);
                //控件重绘
                agcCtrl.InvalidateVisual();
            }));
        }

        /// <summary>
        /// 设置agc开关
        /// </summary>
        /// <param name="IsEnable">判断是否可用</param>
        private void Set_AGC_Enable(bool IsEnable)
        {
            // Enabled controls are fully opaque; disabled ones are shown at 0.7 opacity.
            if (IsEnable == true)
            {
                agcCtrl.IsEnabled = true;
                sp_anc_attack.IsEnabled = true;
                sp_anc_release.IsEnabled = true;
                for (int i = 0; i < 4; i++)
                {
                    SpinnerControl_X_List[i].IsEnabled = true;
                    SpinnerControl_Y_List[i].IsEnabled = true;
                }
                agcCtrl.Opacity = 1;
                sp_anc_attack.Opacity = 1;
                sp_anc_release.Opacity = 1;
                for (int i = 0; i < 4; i++)
                {
                    SpinnerControl_X_List[i].Opacity = 1;
                    SpinnerControl_Y_List[i].Opacity = 1;
                }
            }
            else
            {
                agcCtrl.IsEnabled = false;
                sp_anc_attack.IsEnabled = false;
                sp_anc_release.IsEnabled = false;
                for (int i = 0; i < 4; i++)
                {
                    SpinnerControl_X_List[i].IsEnabled = false;
                    SpinnerControl_Y_List[i].IsEnabled = false;
                }
                agcCtrl.Opacity = 0.7;
                sp_anc_attack.Opacity = 0.7;
                sp_anc_release.Opacity = 0.7;
                for (int i = 0; i < 4; i++)
                {
                    SpinnerControl_X_List[i].Opacity = 0.7;
                    SpinnerControl_Y_List[i].Opacity = 0.7;
                }
            }
            // Whatever IsEnable is, X of point 3 and Y of point 0 stay disabled and dimmed, so
            // these two coordinates cannot be typed here. onSpinLocateChangeHandle has no ordering
            // check for them.
            SpinnerControl_X_List[3].IsEnabled = false;//X限制范围
            SpinnerControl_X_List[3].Opacity = 0.7;//X限制范围
            SpinnerControl_Y_List[0].IsEnabled = false;//Y限制范围
            SpinnerControl_Y_List[0].Opacity = 0.7;//Y限制范围
        }

        /// <summary>
        /// 刷新spinner
        /// </summary>
        /// <param name="sp"></param>
        /// <param name="value"></param>
        public void FreshAgcSpinner(SpinnerControl sp, int value)
        {
            // iTag picks the formatter. Both return value - 100 followed by dB, so 70 shows -30dB
            // and 120 shows 20dB.
            sp.Value = value;
            if (sp.iTag == 0)
            {
                sp.valueTxt = getCalAgcStrx(value);
            }
            else
            {
                sp.valueTxt = getCalAgcStry(value);
            }
        }

        /// <summary>
        /// agc界面默认值
        /// </summary>
        /// <param name="cvalue"></param>
        /// <returns></returns>
        public string getCalAgcStrx(int cvalue)
        {
            // Raw 0 maps to -100dB. There is no clamping, so a raw 130 would show 30dB.
            return string.Concat((-100 + cvalue), "dB");
        }

        /// <summary>
        /// agc界面默认值
        /// </summary>
        /// <param name="cvalue"></param>
        /// <returns></returns>
        public string getCalAgcStry(int cvalue)
        {
            // Same mapping as the X formatter, applied to Y spinners whose iTag is nonzero.
            return string.Concat((-100 + cvalue), "dB");
        }

        /// <summary>
        /// ANC按键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ANC_Click(object sender, RoutedEventArgs e)
        {
            // ANCPassby 0 becomes 1, and any other value becomes 0.
            device.m_ChanelEdit[Current_Channel].ANCPassby = ((device.m_ChanelEdit[Current_Channel].ANCPassby == 0) ? 1 : 0);
            // Connected CM and DANTE send ANC_C without redrawing; in the other cases only the ANC
            // button is redrawn.
            if (LanleVio.bean.Conn.mode == (int)ConnMode.CM)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.ANC_C(device, Current_Channel));
                }
                else
                {
                    Refersh_Btn_Color_F(ANC_Btn, device.m_ChanelEdit[Current_Channel].ANCPassby);
                }
            }
            else if (LanleVio.bean.Conn.mode == (int)ConnMode.DANTE)
            {
                danteConn.NotifySendMulThread(command.ANC_C(device, Current_Channel));
            }
            else
            {
                Refersh_Btn_Color_F(ANC_Btn, device.m_ChanelEdit[Current_Channel].ANCPassby);
            }
        }

        /// <summary>
        /// AGC按键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AGC_Click(object sender, RoutedEventArgs e)
        {
            // Toggles AGC_bypass between 0 and 1 (any nonzero value becomes 0). AGC_SET is the
            // same command that the curve-point, attack and release handlers send.
            device.m_ChanelEdit[Current_Channel].AGC_bypass = ((device.m_ChanelEdit[Current_Channel].AGC_bypass == 0) ? 1 : 0);
            if (LanleVio.bean.Conn.mode == (int)ConnMode.CM)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.AGC_SET(device, Current_Channel));
                }
                else
                {
                    // Offline, the button label and the enabled state of every AGC control are
                    // updated together.
                    Refersh_Btn_Color_F(AGC_Btn, device.m_ChanelEdit[Current_Channel].AGC_bypass);
                    Set_AGC_Enable(device.m_ChanelEdit[Current_Channel].AGC_bypass == 0);


                }
            }
            else if (LanleVio.bean.Conn.mode == (int)ConnMode.DANTE)
            {
                danteConn.NotifySendMulThread(command.AGC_SET(device, Current_Channel));
            }
            else
            {
                Refersh_Btn_Color_F(AGC_Btn, device.m_ChanelEdit[Current_Channel].AGC_bypass);
                Set_AGC_Enable(device.m_ChanelEdit[Current_Channel].AGC_bypass == 0);
            }
        }

        /// <summary>
        /// AGC默认配置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AGC_Default_Click(object sender, RoutedEventArgs e)
        {
            // Reset_AGC_Datas resets the current module's AGC values. Offline, the whole page is
            // redrawn rather than only the AGC area.
            device.m_ChanelEdit[Current_Channel].Reset_AGC_Datas();
            if (LanleVio.bean.Conn.mode == (int)ConnMode.CM)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.AGC_SET(device, Current_Channel));//发送数据
                }
                else
                {
                    Refersh_Page(Current_Channel);
                }
            }
            else if (LanleVio.bean.Conn.mode == (int)ConnMode.DANTE)
            {
                danteConn.NotifySendMulThread(command.AGC_SET(device, Current_Channel));
            }
            else
            {
                Refersh_Page(Current_Channel);
            }
        }

        /// <summary>
        /// spinner中的string转变值为value，返回是否成功。
        /// </summary>
        /// <param name="value"></param>
        /// <param name="str"></param>
        /// <returns></returns>
        private bool AtackSpin_onStrToValue(out int value, String str)
        {
            // The parsed number is passed to CommonUtil.search over Tables.NoiseAttackTimeIndex,
            // and the result becomes the spinner index. Text that is not a number gives index 0
            // and returns false.
            double v;
            if (double.TryParse(str, out v))
            {
                value = CommonUtil.search(Tables.NoiseAttackTimeIndex, Tables.NoiseAttackTimeIndex.Length, v);
                return true;
            }
            else
            {
                value = 0;
                return false;
            }
        }
        /// <summary>
        /// value indexes StrAttackTable directly, so it must lie in 0..Length-1.
        /// </summary>
        public void FreshAgcSpinner_Attack(SpinnerControl sp, int value)
        {
            sp.Value = value;
            sp.valueTxt = Tables.StrAttackTable[value];
        }
        /// <summary>
        /// Only the upper end is clamped: a value past the table becomes its last index (12 with a
        /// 10-entry table becomes 9). The index is stored as AGC_Attack and then sent, or shown
        /// locally when offline.
        /// </summary>
        public void sp_anc_attack_ChangeHandle(Object sender, int cvalue, EQFragType etype, int itg, EventArgs e)
        {
            SpinnerControl sc = (SpinnerControl)sender;
            if (cvalue > Tables.StrAttackTable.Length - 1)
            {
                cvalue = Tables.StrAttackTable.Length - 1;
            }
            device.m_ChanelEdit[Current_Channel].AGC_Attack = cvalue;
            if (LanleVio.bean.Conn.mode == (int)ConnMode.CM)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.AGC_SET(device, Current_Channel));

                }
                else
                {
                    FreshAgcSpinner_Attack(sc, cvalue);
                }
            }
            else if (LanleVio.bean.Conn.mode == (int)ConnMode.DANTE)
            {
                danteConn.NotifySendMulThread(command.AGC_SET(device, Current_Channel));
            }
            else
            {
                FreshAgcSpinner_Attack(sc, cvalue);
            }
        }

        /// <summary>
        /// spinner中的string转变值为value，返回是否成功。
        /// </summary>
        /// <param name="value"></param>
        /// <param name="str"></param>
        /// <returns></returns>
        private bool ReleaseSpin_onStrToValue(out int value, String str)
        {
            double v;
            if (double.TryParse(str, out v))
            {
                // Same as the attack parser, but searches Tables.strNoiseReleseTableIndex.
                value = CommonUtil.search(Tables.strNoiseReleseTableIndex, Tables.strNoiseReleseTableIndex.Length, v);
                return true;
            }
            else
            {
                value = 0;
                return false;
            }
        }

        /// <summary>
        /// value indexes StrReleaseTable directly, so it must be a valid index into it.
        /// </summary>
        public void FreshAgcSpinner_Release(SpinnerControl sp, int value)
        {
            sp.Value = value;
            sp.valueTxt = Tables.StrReleaseTable[value];
        }
        /// <summary>
        /// Clamps to the last StrReleaseTable index, stores AGC_Release, then sends or redraws the
        /// spinner just as the attack handler does.
        /// </summary>
        public void sp_anc_release_ChangeHandle(Object sender, int cvalue, EQFragType etype, int itg, EventArgs e)
        {
            SpinnerControl sc = (SpinnerControl)sender;
            if (cvalue > Tables.StrReleaseTable.Length - 1)
            {
                cvalue = Tables.StrReleaseTable.Length - 1;
            }
            device.m_ChanelEdit[Current_Channel].AGC_Release = cvalue;
            if (LanleVio.bean.Conn.mode == (int)ConnMode.CM)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.AGC_SET(device, Current_Channel));
                }
                else
                {
                    FreshAgcSpinner_Release(sc, cvalue);
                }
            }
            else if (LanleVio.bean.Conn.mode == (int)ConnMode.DANTE)
            {
                danteConn.NotifySendMulThread(command.AGC_SET(device, Current_Channel));
            }
            else
            {
                FreshAgcSpinner_Release(sc, cvalue);
            }
        }

        #region spinner
        /// <summary>
        /// spinner中的string转变值为value，返回是否成功。
        /// </summary>
        /// <param name="value"></param>
        /// <param name="str"></param>
        /// <returns></returns>
        private bool sp_x_Str_To_Value(out int value, String str)
        {
            // The result counts the whole numbers -100..20 that v exceeds, giving the 0..120 scale
            // shown as value - 100 dB. Example: -30 exceeds -100..-31, which is 70 numbers, so it
            // gives 70 (-30dB). -30.5 also gives 70, so fractions round up to the next step.
            double v;
            if (double.TryParse(str, out v))
            {
                value = 0;
                for (int i = -100; i < 21; i++)
                {
                    if (v > i)
                    {
                        value++;
                    }
                }
                // Values at or above 20 are pinned to 120, and values at or below -100 to 0.
                // Without the first line, 25 would count 121.
                if (v >= 20) value = 120;
                if (v <= -100) value = 0;
                return true;
            }
            else
            {
                value = 0;
                return false;
            }
        }
        #endregion


        /// <summary>
        /// 输入输出通道 spinner 区间设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="cvalue"></param>
        /// <param name="etype"></param>
        /// <param name="e"></param>
        private void onSpinLocateChangeHandle(Object sender, int cvalue, EQFragType etype, int itg, EventArgs e)
        {
            // itg selects the axis (0 for X, otherwise Y). The spinner's string Tag gives the
            // curve point loc.
            ConsoleUtil.Log("itg pos===========" + cvalue);
            SpinnerControl spinner = sender as SpinnerControl;
            int loc = int.Parse((string)spinner.Tag);
            // X values must keep the points strictly increasing: point 0 below point 1, point 1
            // between points 0 and 2, point 2 between points 1 and 3. A value that breaks this is
            // dropped with no redraw and no send. Example: with X = 20, 50, 80, 120, setting point
            // 1 to 80 is rejected.
            if (itg == 0)
            {
                //X  限制 //组内区间限制
                if (loc == 0 && cvalue >= device.m_ChanelEdit[Current_Channel].AGC_Datas[1][0])
                {
                    return;
                }
                if (loc == 1)
                {
                    if (cvalue <= device.m_ChanelEdit[Current_Channel].AGC_Datas[0][0])
                    {
                        return;
                    }
                    if (cvalue >= device.m_ChanelEdit[Current_Channel].AGC_Datas[2][0])
                    {
                        return;
                    }
                }
                if (loc == 2)
                {
                    if (cvalue <= device.m_ChanelEdit[Current_Channel].AGC_Datas[1][0])
                    {
                        return;
                    }
                    if (cvalue >= device.m_ChanelEdit[Current_Channel].AGC_Datas[3][0])
                    {
                        return;
                    }
                }
                //  限制
                if (loc == 4)
                {
                    // For loc 4 and 5, a value out of range is not stored. The spinner is redrawn
                    // at the nearest bound (200-240 for loc 4, 240-280 for loc 5) and the handler
                    // returns.
                    if (cvalue < 200)
                    {
                        FreshAgcSpinner(spinner, 200);
                        return;
                    }
                    if (cvalue > 240)
                    {
                        FreshAgcSpinner(spinner, 240);
                        return;
                    }

                }
                if (loc == 5)
                {
                    if (cvalue < 240)
                    {
                        FreshAgcSpinner(spinner, 240);
                        return;
                    }
                    if (cvalue > 280)
                    {
                        FreshAgcSpinner(spinner, 280);
                        return;
                    }
                }
                // The accepted X is stored before sending so that AGC_SET carries it. Offline, the
                // spinner and the graph point on axis 0 are updated locally.
                device.m_ChanelEdit[Current_Channel].AGC_Datas[loc][0] = cvalue;
                if (LanleVio.bean.Conn.mode == (int)ConnMode.CM)
                {
                    if (connect.conn)
                    {
                        connect.NotifySendThread(command.AGC_SET(device, Current_Channel));
                    }
                    else
                    {
                        FreshAgcSpinner(spinner, cvalue);
                        agcCtrl.GetPositionFromId(0, loc, cvalue);
                    }
                }
                else if (LanleVio.bean.Conn.mode == (int)ConnMode.DANTE)
                {
                    danteConn.NotifySendMulThread(command.AGC_SET(device, Current_Channel));
                }
                else
                {
                    FreshAgcSpinner(spinner, cvalue);
                    agcCtrl.GetPositionFromId(0, loc, cvalue);
                }
            }
            else
            {
                //Y//限制
                if (loc == 1)
                {
                    // Y rules: point 1 may not exceed point 2; point 2 must be at least point 1
                    // and below point 3; point 3 must be above point 2. Point 0 has no check, and
                    // points 1 and 2 may share a Y value.
                    if (cvalue > device.m_ChanelEdit[Current_Channel].AGC_Datas[2][1])
                    {
                        return;
                    }

                }
                else if (loc == 2)
                {
                    if (cvalue < device.m_ChanelEdit[Current_Channel].AGC_Datas[1][1])
                    {
                        return;
                    }
                    if (cvalue >= device.m_ChanelEdit[Current_Channel].AGC_Datas[3][1])
                    {
                        return;
                    }

                }
                else if (loc == 3)
                {
                    if (cvalue <= device.m_ChanelEdit[Current_Channel].AGC_Datas[2][1])
                    {
                        return;
                    }
                }
                // Stored, then sent or drawn the same way as X, using axis 1 on the graph.
                device.m_ChanelEdit[Current_Channel].AGC_Datas[loc][1] = cvalue;
                if (LanleVio.bean.Conn.mode == (int)ConnMode.CM)
                {
                    if (connect.conn)
                    {
                        connect.NotifySendThread(command.AGC_SET(device, Current_Channel));
                    }
                    else
                    {
                        FreshAgcSpinner(spinner, cvalue);
                        agcCtrl.GetPositionFromId(1, loc, cvalue);
                    }
                }
                else if (LanleVio.bean.Conn.mode == (int)ConnMode.DANTE)
                {
                    danteConn.NotifySendMulThread(command.AGC_SET(device, Current_Channel));
                }
                else
                {
                    FreshAgcSpinner(spinner, cvalue);
                    agcCtrl.GetPositionFromId(1, loc, cvalue);
                }
            }

            // Reached only for accepted values; rejected ones returned before any redraw.
            agcCtrl.InvalidateVisual();
        }

        /// <summary>
        /// 按钮颜色改变
        /// </summary>
        /// <param name="BTN"></param>
        /// <param name="Color"></param>
        private void Refersh_Btn_Color(Button BTN, int Color)
        {
            // Maps 0 to the Normal brush and anything else to the highlighted brush, the reverse
            // of Refersh_Btn_Color_F.
            if (Color == 0)
            {
                BTN.Background = BrushUtil.GetBrush(BrushUtil.BrushIndex_Normal);
            }
            else
            {
                BTN.Background = BrushUtil.GetBrush(BrushUtil.BrushIndex_Bg);
            }
        }


        private void Page_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Redraws the AGC area of the current module from the page's device.
            Refresh_AGC(Current_Channel);
        }

        /// <summary>
        /// Color 1 means bypassed and gets the Normal brush; anything else is highlighted. The
        /// label is chosen by the button's Tag and read from the current module, not from Color, so
        /// it follows Current_Channel.
        /// </summary>
        private void Refersh_Btn_Color_F(Button BTN, int Color)
        {
            if (Color == 1)
            {
                BTN.Background = BrushUtil.GetBrush(BrushUtil.BrushIndex_Normal);
            }
            else
            {
                BTN.Background = BrushUtil.GetBrush(BrushUtil.BrushIndex_Bg);
            }
            if ((string)BTN.Tag == "AGC_BTN_T")
            {
                BTN.Content = device.m_ChanelEdit[Current_Channel].AGC_bypass == 0 ? "AGC ON" : "AGC OFF";
            }
            if ((string)BTN.Tag == "ANC_BTN_T")
            {
                BTN.Content = device.m_ChanelEdit[Current_Channel].ANCPassby == 0 ? "ANC ON" : "ANC OFF";
            }
        }


        /// <summary>
        /// topCanvas是否被激活，是则刷新开关和值，否则不操作
        /// </summary>
        private void Refersh_Float_Ctrl()
        {
            //浮动按键被激活，则刷新页面数据
            if (topCanvas.Visibility == Visibility.Visible)
            {
                // Reloads the popup from the cell it edits, using the same row/column rule as
                // OKButton_Click. Any slider or on/off change not yet confirmed with OK is
                // replaced by the stored values.
                int x = 0;
                int y = 0;
                if (Btn_Type == 0)
                {
                    x = Current_Channel + 20;
                    y = Current_Btn_Num;
                }
                else
                {
                    x = Current_Btn_Num;
                    y = Current_Channel + 20;
                }
                statusFlag = device.matrix.Status[x][y];
                tempGain = device.matrix.Gain[x][y];
                UpdateSlider(tempGain);
                FreshBtnStatus(statusFlag);
            }
        }

        /// <summary>
        /// 声道联动
        /// </summary>
        private void Updata_Link()
        {
            // Nothing happens unless the current module's Link is nonzero, and only modules 0 and
            // 1 form a pair.
            if (device.m_ChanelEdit[Current_Channel].Link == 0)
                return;
            if (Current_Channel == 0 || Current_Channel == 1)
            {
                // Connected CM and DANTE take no action here; the copy runs only for disconnected
                // CM and the other modes.
                if (LanleVio.bean.Conn.mode == (int)ConnMode.CM)
                {
                    if (connect.conn)
                    {

                    }
                    else
                    {
                        // Q = module / 2, so modules 0 and 1 both give the pair 0 and 1. From
                        // module 0, C_Copy_For_Link is called on module 1 with module 0 as the
                        // argument; from module 1 it is the reverse.
                        int Q = Current_Channel / 2;
                        int channel1 = 2 * Q;
                        int channel2 = 2 * Q + 1;
                        if (channel1 == Current_Channel)
                        {
                            device.m_ChanelEdit[channel2].C_Copy_For_Link(device.m_ChanelEdit[channel1]);
                        }
                        else
                        {
                            device.m_ChanelEdit[channel1].C_Copy_For_Link(device.m_ChanelEdit[channel2]);
                        }
                    }
                }
                else if (LanleVio.bean.Conn.mode == (int)ConnMode.DANTE)
                {

                }
                else
                {
                    // Same pairing and copy as the disconnected CM branch above.
                    int Q = Current_Channel / 2;
                    int channel1 = 2 * Q;
                    int channel2 = 2 * Q + 1;
                    if (channel1 == Current_Channel)
                    {
                        device.m_ChanelEdit[channel2].C_Copy_For_Link(device.m_ChanelEdit[channel1]);
                    }
                    else
                    {
                        device.m_ChanelEdit[channel1].C_Copy_For_Link(device.m_ChanelEdit[channel2]);
                    }
                }
            }
        }
    }
}
