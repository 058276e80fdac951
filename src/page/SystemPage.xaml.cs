/*
 * Shows and edits the two GPI channels and two relays of the current device: for each GPI an input
 * gain, input level, control mode, priority and eight output gains, plus reset, rename, lock and
 * password actions. The constructor runs initData, initWidget and initEvent in that order, because
 * the singletons and control lists must exist before widgets are filled and handlers attached. UI
 * handlers write the chosen value into the shared device model and then, by Conn.mode, queue a
 * command on Connect (mode 0, only while connected) or DanteConn (mode 1); in other modes some
 * handlers redraw locally. Updates arrive as window messages carrying a COPYDATASTRUCT whose
 * preWph selects which part of the page is redrawn from the model. Stored GPI control and relay
 * values of 16 or more are mapped back to combo indexes by removing 16.
 */
using CommLibrary;
using Lib.Controls;
using LanleVio.bean;
using LanleVio.Util;
using LanleVio.wnd;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

namespace LanleVio.page
{
    /// <summary>
    /// SystemPage.xaml 的交互逻辑
    /// </summary>
    public partial class SystemPage : Page
    {
       
        /// <summary>
        /// Text put into chManager.loadMsg by SendDefFactoryDevice while a restore to defaults is
        /// pending; STR_FAC below is used for a factory reset.
        /// </summary>
        public  const string STR_DEF = "Reseting default...wait a moment";
        public  const string STR_FAC = "Reseting factory...wait a moment";
        public  const string STR_DEV_INIT = "Device Initialization...";

        /// <summary>
        /// Index of the first and second GPI: used as the Tag of the output sliders (0 for sliders
        /// 1–8, 1 for 9–16) and as the position in device.Gpi and the two-entry combo lists.
        /// </summary>
        public  const int GPI1 = 0;
        public  const int GPI2 = 1;
        /// <summary>
        /// resetType values for SendDefFactoryDevice: 0 picks the default-restore command and
        /// STR_DEF, 1 the factory-reset command and STR_FAC.
        /// </summary>
        public  const int CMD_DEF = 0;
        public  const int CMD_FAC = 1;

        /// <summary>
        /// The 16 output-gain sliders in order optSlider1..optSlider16; positions 0–7 belong to GPI
        /// 1 and 8–15 to GPI 2, and freshOptSliderGain indexes this list by that position.
        /// </summary>
        private List<Cs_Slider> optSliders;

        /// <summary>
        /// Text boxes showing the dB value of the slider at the same position in optSliders.
        /// </summary>
        private List<TextBox> optTbs;

        /// <summary>
        /// Each of these per-GPI combo lists holds the GPI 1 control at index 0 and the GPI 2
        /// control at index 1, so UpdateAllGPIData can address them by GPI number.
        /// </summary>
        private List<TComboBox> tbGPIList;

        private List<TComboBox> tbLevelList;

        private List<TComboBox> tbPriorityList;

        private List<TComboBox> tbRelayList;

        private DeviceManager devManager;

        private ReceiveConverter recConverter;

        /// <summary>
        /// Device model used by all handlers; they write into it before sending commands, and it is
        /// replaced from DeviceManager when the page becomes visible and on several incoming
        /// messages.
        /// </summary>
        private bean.Device device;

        private Connect connect;

        private Command command;

        private DanteConn danteConn;

        private ChannelManager chManager;

        /// <summary>
        /// Raises WndProc for the window messages addressed to this page, handled by
        /// WindowMsg_receiverWndProc.
        /// </summary>
        private MessageReceiver m_MsgRecver;

        public SystemPage()
        {

            // InitializeComponent must run first, since init looks up named XAML controls and uses
            // the fields it generates.
            InitializeComponent();
            init();
        }

        public void init()
        {
            // initData creates the lists and singletons that initWidget fills and reads; initEvent
            // attaches handlers only after the initial selections are set.
            initData();
            initWidget();
            initEvent();

        }

        //自定义的代码
        public void initWidget()
        {
            // Controls are found by name, so the XAML must define optSlider1–16 and optTb1–16;
            // FindName returns null for an unknown name and the next member access would throw.
            for (int i = 0; i < 16; i++)
            {
                string name = string.Format("optSlider{0}", i + 1);
                Cs_Slider sld = (Cs_Slider)FindName(name);
                if (i < 8)
                    sld.Tag = GPI1;
                else
                    sld.Tag = GPI2;
                optSliders.Add(sld);
                sld.OnKaCs_SliderValueChanged += Opt_OnKaCs_SliderValueChanged;

                name = string.Format("optTb{0}", i + 1);
                TextBox tb = (TextBox)FindName(name);
                // Matches getGainText(0): 0 * 0.5 - 80 = -80.
                tb.Text = "-80dB";
                optTbs.Add(tb);
            }
            // Labels "1" to "16" for the priority combos; picking "1" stores priority 0, because
            // TbNewPrioritySelectionChanged saves the SelectedIndex.
            String[] newArray = new string[16];
            for (int i = 0; i < newArray.Length; i++)
            {
                newArray[i] = (i + 1) + "";
            }

            #region tbInput init
            tbInputLevel1.ItemsSource = Tables.SYS_INPUT;
            tbInputLevel1.setSelectindex(0);
            tbInputLevel2.ItemsSource = Tables.SYS_INPUT;
            tbInputLevel2.setSelectindex(0);
            #endregion

            #region tbNewPri init
            tbNewPri1.ItemsSource = newArray;
            tbNewPri1.setSelectindex(0);
            tbNewPri2.ItemsSource = newArray;
            tbNewPri2.setSelectindex(0);
            #endregion

            // Added in GPI order, so index 0 is GPI 1 and index 1 is GPI 2 in UpdateAllGPIData.
            tbLevelList.Add(tbInputLevel1);
            tbLevelList.Add(tbInputLevel2);
            tbPriorityList.Add(tbNewPri1);
            tbPriorityList.Add(tbNewPri2);

            #region tbCtrlGpi init
            tbGPI1.ItemsSource = Tables.GPI_CTRL;
            tbGPI1.setSelectindex(0);
            tbGPI2.ItemsSource = Tables.GPI_CTRL;
            tbGPI2.setSelectindex(0);
            #endregion

            tbGPIList.Add(tbGPI1);
            tbGPIList.Add(tbGPI2);

            #region init relay comboBox
            RelayControl1.ItemsSource = Tables.SYS_RELAY;
            RelayControl1.setSelectindex(0);
            RelayControl2.ItemsSource = Tables.SYS_RELAY;
            RelayControl2.setSelectindex(0);

            #endregion

            tbRelayList.Add(RelayControl1);
            tbRelayList.Add(RelayControl2);

        }


        //自定义的代码
        public void initEvent()
        {
            // setSelectindex reaches no SelectionChanged handler, so neither these nor the input
            // level and priority handlers wired in XAML send anything for initWidget's selections.
            tbGPI1.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(GpiCtrlSelectionEvent);
            tbGPI2.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(GpiCtrlSelectionEvent);

            RelayControl1.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(RelayCtrlSelectionEvent);
            RelayControl2.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(RelayCtrlSelectionEvent);

            // Links the receiver created in initData to this page's message handler.
            m_MsgRecver.WndProc += new EventHandler<MessageEventArgs>(WindowMsg_receiverWndProc);

            IsVisibleChanged += Visibility_Change_Event;
        }

        #region System_Event

        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)
        {

            // NewValue is true when the page turns visible; only then is the device re-read from
            // the current position and the GPI layout redrawn. Hiding the page does nothing.
            if ((Boolean)e.NewValue)
            {
                device = devManager.GetMainDev(devManager.curDevPos);
                ChangeAllGpiSelectVisual(device);
            }

        }

        private void RelayCtrlSelectionEvent(object sender, SelectionChangedEventArgs e)
        {

            // iTg 0 updates relay 1 and any other value relay 2. The raw SelectedIndex is stored,
            // and this handler does not redraw the relay LEDs; FreshRelayLed runs on REC_RELAY or
            // from UpdateAllGPIData.
            TComboBox cobox = sender as TComboBox;

            int tg = cobox.iTg;
            if (tg == 0)
                device.relayCtrl_1 = cobox.SelectedIndex;
            else
                device.relayCtrl_2 = cobox.SelectedIndex;
            // Mode 0 queues the relay command on Connect only while connected, mode 1 uses
            // DanteConn's multi-send, and any other mode only keeps the value in the model.
            if (LanleVio.bean.Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.CMD_RELAY_CTRL());
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.CMD_RELAY_CTRL());
            }
            else
            {

            }

        }

        public void FreshDevName(string name)
        {
            btnDevice.Content = name;
        }
        /// <summary>
        /// Messages other than MY_WM_COPY are ignored.
        /// </summary>
        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {
            if (e.Message == Common.MY_WM_COPY)
            {
                /**获取COPYDATA协议传送过来的值*/
                COPYDATASTRUCT _Recive = new COPYDATASTRUCT();
                Type _type = _Recive.GetType();
                // lParam is read as a COPYDATASTRUCT; only its preWph field is used, as the id for
                // the switch.
                _Recive = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, _type);
                switch (_Recive.preWph)
                {
                    case Common.REC_GPI:
                        // Redraws from the device field as it stands; this case does not re-read
                        // it from DeviceManager.
                        FreshALLGPI();
                        break;

                    case Common.REC_RELAY:
                        // A negative curDevPos means no current device, so the redraw is skipped.
                        if (devManager.curDevPos >= 0)
                        {
                            device = devManager.curDevice;
                            FreshRelayLed(device.relayCtrl_1, device.relayCtrl_2);
                        }
                        break;

                    // After a recall the name, all GPI values and the GPI section layout are
                    // redrawn from the re-read device.
                    case Common.FRESH_RECALL:
                        if (devManager.curDevPos >= 0)
                        {
                            device = devManager.curDevice;
                            FreshDevName(device.DeviceName);
                            UpdateAllGPIData();
                            ChangeAllGpiSelectVisual(device);
                        }
                        break;

                    // SendMsg2EachPageDefault also sends 588 to this page, so a local reset
                    // returns here to redraw. Unlike FRESH_RECALL, the section layout is not
                    // redrawn in this case.
                    case 588:
                        if (devManager.curDevPos >= 0)
                        {
                            device = devManager.curDevice;
                            FreshDevName(device.DeviceName);
                            UpdateAllGPIData();
                        }

                        // After a reset has been applied here, the config and info pages are told
                        // to refresh the device name (RESET_DEV_NAME).
                        CommonUtil.sendMsgWithoutData("DeviceConfigPage", Common.MY_WM_COPY, Common.RESET_DEV_NAME, 0);
                        CommonUtil.sendMsgWithoutData("DeviceInfoPage", Common.MY_WM_COPY, Common.RESET_DEV_NAME, 0);
                        break;

                    // Uses the device already held, without checking curDevPos.
                    case Common.RESET_DEV_NAME:
                        FreshDevName(device.DeviceName);
                        break;

                    // Same page notifications as case 588, but without re-reading the device or
                    // the GPI data.
                    case 108:
                        FreshDevName(device.DeviceName);
                        /*发送message通知deviceconfig和deviceinfo界面刷新界面*/
                        CommonUtil.sendMsgWithoutData("DeviceConfigPage", Common.MY_WM_COPY, Common.RESET_DEV_NAME, 0);
                        CommonUtil.sendMsgWithoutData("DeviceInfoPage", Common.MY_WM_COPY, Common.RESET_DEV_NAME, 0);
                        break;
                }
            }
        }
        #endregion System_Event

        #region Gpi_function
        /*
       *@Converter
       *Update UI function
       */

        public void FreshGpiLed(int ctrl1, int ctrl2)
        {
            // A control value above 16 lights the LED with brushes 2 and 0, the same pair as a lit
            // relay button; 16 or below shows the unlit brushes 5 and 4. Example: ctrl1 = 17
            // lights led0, ctrl1 = 16 does not.
            led0.Background = BrushUtil.GetBrush(ctrl1 > 16 ? 2 : 5);
            led1.Background = BrushUtil.GetBrush(ctrl2 > 16 ? 2 : 5);
            led0.Foreground = BrushUtil.GetBrush(ctrl1 > 16 ? 0 : 4);
            led1.Foreground = BrushUtil.GetBrush(ctrl2 > 16 ? 0 : 4);
        }

        /// <summary>
        /// Redraws gains, LEDs, section layout and control and priority selections from the device
        /// field; input level and relay combos are not touched here.
        /// </summary>
        public void FreshALLGPI()
        {
            freshHoriSlider(0, device.Gpi[0].inGain);
            freshHoriSlider(1, device.Gpi[1].inGain);
            // Slider i shows GPI 1 output i for i < 8, otherwise GPI 2 output i - 8; e.g. slider
            // 10 shows device.Gpi[1].outGains[2].
            for (int i = 0; i < Enumerable.Count<Cs_Slider>(optSliders); i++)
            {
                int thisej = 0;
                if (i < 8)
                {
                    thisej = device.Gpi[0].outGains[i];
                }
                else
                {
                    thisej = device.Gpi[1].outGains[i - 8];
                }

                optSliders[i].ValueNum = thisej;
                optTbs[i].Text = getGainText(thisej);
            }

            FreshGpiLed(device.Gpi[0].ctrl, device.Gpi[1].ctrl);
            FreshAllGpiSelectVisual(device);
            // Stored controls may be 16 above the combo index; FreshTbGpiSelect removes that, e.g.
            // 19 selects index 3. Priorities pass through the same mapping.
            FreshTbGpiSelect(tbGPI1, device.Gpi[0].ctrl);
            FreshTbGpiSelect(tbGPI2, device.Gpi[1].ctrl);
            FreshTbGpiSelect(tbNewPri1, device.Gpi[0].priority);
            FreshTbGpiSelect(tbNewPri2, device.Gpi[1].priority);
        }

        /// <summary>
        /// Values of 16 or more are reduced by 16 before selection, so 17 and 1 both select index
        /// 1; smaller values are used as they are.
        /// </summary>
        public void FreshTbGpiSelect(TComboBox comboBox, int ctrl)
        {
            if (ctrl < 16)
            {
                comboBox.setSelectindex(ctrl);
            }
            else
            {
                comboBox.setSelectindex(ctrl - 16);
            }
        }

        public void FreshTbPrioritySelect(TComboBox comboBox, int priority)
        {
            comboBox.setSelectindex(priority);
        }
        /// <summary>
        /// Sets each GPI's layout from its stored ctrl; unlike ChangeAllGpiSelectVisual it does not
        /// check device for null.
        /// </summary>
        public void FreshAllGpiSelectVisual(bean.Device device)
        {
            for (int i = 0; i < 2; i++)
            {
                bean.Gpi _gpi = device.Gpi[i];
                ShowGpiSelectVisual(i, _gpi.ctrl);
            }
        }
        private void GpiCtrlSelectionEvent(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            TComboBox cobox = sender as TComboBox;
            // iTg picks the GPI (0 or 1); the new ctrl is the raw combo index, without any 16
            // offset.
            int gpiPos = cobox.iTg;
            device.Gpi[gpiPos].ctrl = cobox.SelectedIndex;
            // With mode 0 and a connection the layout is not changed here; with mode 0 and no
            // connection, and in modes other than 0 and 1, it is redrawn at once.
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.CMD_GPI());

                }
                else
                {
                    ShowGpiSelectVisual(gpiPos, cobox.SelectedIndex);
                }
            }
            else if (Conn.mode == 1)
            {
                // Mode 1 marks the device for refresh, sets loadMsg before sending MainWindow
                // COMMON_LOAD with 2 then 1, queues the GPI command, and asks DanteConn to resend
                // it with id 24 and 500 ms.
                device.isFreshData = true;

                chManager.loadMsg = "Switching...";
                CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 2);
                CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 1);

                danteConn.NotifySendThread(command.CMD_GPI());
                danteConn.CheckResend(24, command.CMD_GPI(), 500);
            }

            else
            {
                ShowGpiSelectVisual(gpiPos, cobox.SelectedIndex);
            }
        }

        /// <summary>
        /// Checks device for null first, so nothing happens when no device is loaded; used by the
        /// visibility handler and FRESH_RECALL.
        /// </summary>
        public void ChangeAllGpiSelectVisual(bean.Device device)
        {
            if (device != null)
            {
                for (int i = 0; i < 2; i++)
                {
                    bean.Gpi _gpi = device.Gpi[i];
                    ShowGpiSelectVisual(i, _gpi.ctrl);
                }
            }
        }

        /// <summary>
        /// gpiPos 0 drives the GPI 1 controls and any other value those of GPI 2. pos 1 or 17 shows
        /// bars, input level and input gain and hides zone button and priority; pos 3 or 19 hides
        /// bars and gain and shows input level, zone button and priority; any other pos hides all
        /// of them. The pairs 16 apart accept both a combo index and a stored ctrl.
        /// </summary>
        public void ShowGpiSelectVisual(int gpiPos, int pos)
        {
            if (gpiPos == 0)
            {
                if (pos != 1 && pos != 17)
                {
                    gd_gpi1_bars.Visibility = Visibility.Hidden;
                    tb_pri_title_1.Visibility = Visibility.Hidden;
                    tb_bar1_title.Visibility = Visibility.Hidden;
                    tbInputLevel1.Visibility = Visibility.Hidden;
                    inputGainSlider1.Visibility = Visibility.Hidden;
                    inputGainTb1.Visibility = Visibility.Hidden;
                    if (pos == 3 || pos == 19)
                    {
                        tb_pri_title_1.Visibility = Visibility.Visible;
                        tbInputLevel1.Visibility = Visibility.Visible;
                        btn_zone1.Visibility = Visibility.Visible;
                        tb_pri_title_3.Visibility = Visibility.Visible;
                        tbNewPri1.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        tb_pri_title_1.Visibility = Visibility.Hidden;
                        tbInputLevel1.Visibility = Visibility.Hidden;
                        btn_zone1.Visibility = Visibility.Hidden;
                        tb_pri_title_3.Visibility = Visibility.Hidden;
                        tbNewPri1.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    gd_gpi1_bars.Visibility = Visibility.Visible;
                    tb_pri_title_1.Visibility = Visibility.Visible;
                    tb_bar1_title.Visibility = Visibility.Visible;
                    btn_zone1.Visibility = Visibility.Hidden;
                    tb_pri_title_3.Visibility = Visibility.Hidden;
                    tbNewPri1.Visibility = Visibility.Hidden;
                    tbInputLevel1.Visibility = Visibility.Visible;
                    inputGainSlider1.Visibility = Visibility.Visible;
                    inputGainTb1.Visibility = Visibility.Visible;

                }

            }
            else
            {
                // Same layout rules as for GPI 1, applied to the GPI 2 controls.
                if (pos != 1 && pos != 17)
                {
                    gd_gpi2_bars.Visibility = Visibility.Hidden;
                    tb_pri_title_2.Visibility = Visibility.Hidden;
                    tb_bar2_title.Visibility = Visibility.Hidden;
                    tbInputLevel2.Visibility = Visibility.Hidden;
                    inputGainSlider2.Visibility = Visibility.Hidden;
                    inputGainTb2.Visibility = Visibility.Hidden;
                    if (pos == 3 || pos == 19)
                    {
                        tb_pri_title_2.Visibility = Visibility.Visible;
                        tbInputLevel2.Visibility = Visibility.Visible;
                        btn_zone2.Visibility = Visibility.Visible;
                        tb_pri_title_4.Visibility = Visibility.Visible;
                        tbNewPri2.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        tb_pri_title_2.Visibility = Visibility.Hidden;
                        tbInputLevel2.Visibility = Visibility.Hidden;
                        btn_zone2.Visibility = Visibility.Hidden;
                        tb_pri_title_4.Visibility = Visibility.Hidden;
                        tbNewPri2.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    gd_gpi2_bars.Visibility = Visibility.Visible;
                    tb_pri_title_2.Visibility = Visibility.Visible;
                    tb_bar2_title.Visibility = Visibility.Visible;
                    btn_zone2.Visibility = Visibility.Hidden;
                    tb_pri_title_4.Visibility = Visibility.Hidden;
                    tbNewPri2.Visibility = Visibility.Hidden;
                    tbInputLevel2.Visibility = Visibility.Visible;
                    inputGainSlider2.Visibility = Visibility.Visible;
                    inputGainTb2.Visibility = Visibility.Visible;

                }

            }
        }

        /// <summary>
        /// 16个OutPut Gain的改变值
        /// </summary>
        private void Opt_OnKaCs_SliderValueChanged(object sender, int value)
        {

            // Tag gives the GPI (0 or 1), and iTag serves as the slider's 0–15 position, since
            // freshOptSliderGain indexes optSliders with it. Example: optSlider12 has Tag 1 and
            // iTag 11, so pos = 11 - 8 = 3 and Gpi[1].outGains[3] is set.
            Cs_Slider cs = sender as Cs_Slider;
            int index = Convert.ToInt16(cs.Tag);
            int tg = cs.iTag;
            int pos = index == 0 ? tg : tg - 8;
            device.Gpi[index].outGains[pos] = value;

            // Mode 0 with a connection and mode 1 only send the whole GPI block; the slider and
            // its text are redrawn locally only when nothing is sent.
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.CMD_GPI());

                }
                else
                {
                    freshOptSliderGain(tg, value);
                }

            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendThread(command.CMD_GPI());
            }
            else
            {
                freshOptSliderGain(tg, value);
            }
        }

        /// <summary>
        /// pos is the 0–15 index shared by optSliders and optTbs; the text shows the same value
        /// through getGainText.
        /// </summary>
        public void freshOptSliderGain(int pos, int value)
        {
            Cs_Slider opt = optSliders[pos];
            opt.ValueNum = value;
            optTbs[pos].Text = getGainText(value);
        }

        #endregion Gpi_function

        #region Input_Slider_Event

        public void initData()
        {
            // The singletons are fetched once here so later handlers can use them.
            recConverter = ReceiveConverter.getInstance();

            devManager = DeviceManager.getInstance();

            chManager = ChannelManager.getInstance();

            connect = Connect.getInstance();

            command = Command.getInstance();

            danteConn = DanteConn.getInstance();

            optSliders = new List<Cs_Slider>();

            optTbs = new List<TextBox>();

            tbGPIList = new List<TComboBox>();

            tbLevelList = new List<TComboBox>();

            tbPriorityList = new List<TComboBox>();

            tbRelayList = new List<TComboBox>();

            // "SystemPage" is the same target name SendMsg2EachPageDefault uses when messaging
            // this page.
            m_MsgRecver = new MessageReceiver("SystemPage", null);

            // The device is taken from the current position at construction;
            // Visibility_Change_Event and the message handler re-read it later.
            device = devManager.GetMainDev(devManager.curDevPos);

        }

        private void InputChannelcbSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {

            // iTg picks the GPI and SelectedIndex is stored as inLevel; mode 0 sends only while
            // connected, mode 1 uses the multi-send, and other modes only store the value.
            TComboBox cb = sender as TComboBox;
            int tg = cb.iTg;
            device.Gpi[tg].inLevel = cb.SelectedIndex;
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.CMD_GPI());
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.CMD_GPI());
            }
            else
            {

            }

        }

        private void InputGainSliderValueChange(object sender, int value)
        {
            // iTag picks the GPI whose input gain is stored; as with the output sliders, the local
            // redraw happens only when nothing is sent.
            Cs_Slider cs = sender as Cs_Slider;
            int pos = cs.iTag;
            device.Gpi[pos].inGain = value;
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.CMD_GPI());
                }
                else
                {
                    freshHoriSlider(pos, value);
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendThread(command.CMD_GPI());
            }
            else
            {
                freshHoriSlider(pos, value);
            }
        }

        /// <summary>
        /// type 0 updates GPI 1; any other value updates GPI 2.
        /// </summary>
        public void freshHoriSlider(int type, int value)
        {
            if (type == 0)
            {
                inputGainSlider1.ValueNum = value;
                inputGainTb1.Text = getGainText(value);
            }
            else
            {
                inputGainSlider2.ValueNum = value;
                inputGainTb2.Text = getGainText(value);
            }
        }

        /// <summary>
        /// Converts a raw value to dB in 0.5 dB steps from -80: 0 gives "-80dB", 160 gives "0dB",
        /// 161 gives "0.5dB"; the decimal separator follows the current culture.
        /// </summary>
        public string getGainText(int value)
        {
            return string.Format("{0}dB", value * 0.5 - 80);
        }

        #endregion Input_Slider_Event

        #region Func_Btn_Event
        private void btnRelay_Click(object sender, RoutedEventArgs e)
        {

        }

        private void resetBtn_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Are you sure to Restore Default Setting?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                // After confirmation, message 585 goes to SaveLoadCopyPage in every mode, before
                // any reset is sent.
                CommonUtil.sendMsgWithoutData("SaveLoadCopyPage", Common.MY_WM_COPY, 585, 0);
                // Mode 0 resets the device only while connected and mode 1 always sends; other
                // modes reset the model through ResetDemoDefault and notify every page with
                // message 588.
                if (LanleVio.bean.Conn.mode == 0)
                {
                    if (connect.conn)
                    {
                        SendDefFactoryDevice(Conn.mode, CMD_DEF);
                    }
                    else
                    {

                    }

                }
                else if (LanleVio.bean.Conn.mode == 1)
                {
                    SendDefFactoryDevice(Conn.mode, CMD_DEF);
                }
                else
                {

                    recConverter.ResetDemoDefault(device);
                    SendMsg2EachPageDefault();

                }

            }
        }

        /// <summary>
        /// Sends 588 to seven pages, this one included, so each redraws from the reset model; this
        /// page handles it in WindowMsg_receiverWndProc.
        /// </summary>
        public void SendMsg2EachPageDefault()
        {
            CommonUtil.sendMsgWithoutData("DspPage", Common.MY_WM_COPY, 588, 0);
            CommonUtil.sendMsgWithoutData("GainPage", Common.MY_WM_COPY, 588, 0);
            CommonUtil.sendMsgWithoutData("DuckerPage", Common.MY_WM_COPY, 588, 0);
            CommonUtil.sendMsgWithoutData("FbcPage", Common.MY_WM_COPY, 588, 0);
            CommonUtil.sendMsgWithoutData("AutoMixerPage", Common.MY_WM_COPY, 588, 0);
            CommonUtil.sendMsgWithoutData("SystemPage", Common.MY_WM_COPY, 588, 0);
            CommonUtil.sendMsgWithoutData("MatrixPage", Common.MY_WM_COPY, 588, 0);
        }

        /// <summary>
        /// Same flow as resetBtn_Click but with CMD_FAC; outside modes 0 and 1 it runs the same
        /// local ResetDemoDefault as the default reset.
        /// </summary>
        private void resetFatoryBtn_Click(object sender, RoutedEventArgs e)
        {

            if (MessageBox.Show("All the presets will reset to factory! Are you sure to reset factory setting  ?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                CommonUtil.sendMsgWithoutData("SaveLoadCopyPage", Common.MY_WM_COPY, 585, 0);
                if (LanleVio.bean.Conn.mode == 0)
                {
                    if (connect.conn)
                    {
                        SendDefFactoryDevice(Conn.mode, CMD_FAC);
                    }
                    else
                    {

                    }

                }
                else if (LanleVio.bean.Conn.mode == 1)
                {
                    SendDefFactoryDevice(Conn.mode, CMD_FAC);
                }
                else
                {
                    recConverter.ResetDemoDefault(device);
                    SendMsg2EachPageDefault();
                }
            }
        }
        #endregion Func_Btn_Event

        public void SendDefFactoryDevice(int mode, int resetType)
        {

            // Any resetType other than 0 shows the factory text.
            string stringMsg = resetType == 0 ? STR_DEF : STR_FAC;

            // loadMsg is set before the two COMMON_LOAD messages go to MainWindow.
            chManager.loadMsg = stringMsg;

            CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 2);
            CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 1);

            // Sending and the resend check run in a thread-pool task, off the UI thread. The first
            // branch tests the mode argument; the second reads Conn.mode.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                if (mode == 0)
                {

                    // The ack lock is set before the command is queued; CheckResend gets id 18 and
                    // 17000 ms for both reset types, with the command built by a separate call
                    // each time.
                    connect.FreshAckLock(true);
                    if (resetType == CMD_DEF)
                    {
                        connect.NotifySendThread(command.CMD_Restore_Def_Set());
                        connect.CheckResend(18, command.CMD_Restore_Def_Set(), 17000);
                    }
                    else
                    {
                        connect.NotifySendThread(command.CMD_RESET_FACTORY());
                        connect.CheckResend(18, command.CMD_RESET_FACTORY(), 17000);
                    }
                }
                else if (Conn.mode == 1)
                {

                    // Same sequence on DanteConn, using the multi-send queue for the first send.
                    danteConn.FreshAckLock(true);
                    if (resetType == CMD_DEF)
                    {
                        danteConn.NotifySendMulThread(command.CMD_Restore_Def_Set());
                        danteConn.CheckResend(18, command.CMD_Restore_Def_Set(), 17000);
                    }
                    else
                    {
                        danteConn.NotifySendMulThread(command.CMD_RESET_FACTORY());
                        danteConn.CheckResend(18, command.CMD_RESET_FACTORY(), 17000);
                    }
                }
            });


        }
        #region Page_Event
        private void btnDefault_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Are you sure to set the Device Default ?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                // The model's name is reset to devManager.devName in every mode before branching;
                // only the local mode redraws the label and notifies the config and info pages
                // here.
                device.DeviceName = devManager.devName;
                if (LanleVio.bean.Conn.mode == 0)
                {
                    if (connect.conn)
                    {
                        // The name is sent as the byte array returned by ConverStr2ByteArray.
                        byte[] temStr = CommonUtil.ConverStr2ByteArray(devManager.devName);
                        connect.NotifySendThread(command.CMD_CHANGE_DEV_NAME(temStr));
                    }
                    else
                    {

                    }

                }
                else if (LanleVio.bean.Conn.mode == 1)
                {
                    byte[] temStr = CommonUtil.ConverStr2ByteArray(devManager.devName);
                    danteConn.NotifySendMulThread(command.CMD_CHANGE_DEV_NAME(temStr));
                }
                else
                {
                    device.DeviceName = devManager.devName;
                    FreshDevName(devManager.devName);
                    CommonUtil.sendMsgWithoutData("DeviceConfigPage", Common.MY_WM_COPY, Common.RESET_DEV_NAME, 0);
                    CommonUtil.sendMsgWithoutData("DeviceInfoPage", Common.MY_WM_COPY, Common.RESET_DEV_NAME, 0);
                }
            }

        }

        private void PwdSetBtn_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is shown modally, so the page waits until it closes.
            PasswordWindow pdwindow = new PasswordWindow();

            pdwindow.ShowDialog();
        }

        private void LockSysBtn_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Do you want to lock the matrix system?", "Warning", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                if (LanleVio.bean.Conn.mode == 0)
                {
                    if (connect.conn)
                    {
                        // The lock command carries flag 0x01 and the device password converted to
                        // bytes; mode 0 sends it only while connected and shows no load prompt.
                        byte[] temByteArray = CommonUtil.ConverStr2ByteArray(device.password);
                        connect.NotifySendThread(command.CMD_Lock(0x01, temByteArray));
                    }

                }

                else if (LanleVio.bean.Conn.mode == 1)
                {
                    byte[] temByteArray = CommonUtil.ConverStr2ByteArray(device.password);

                    // loadMsg is set before MainWindow is asked to show the load prompt.
                    chManager.loadMsg = "Locking...";
                    CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 1);
                    danteConn.NotifySendThread(command.CMD_Lock(0x01, temByteArray));
                    // In mode 1 the lock is resent until it is acknowledged (id 8, 3000 ms). Demo
                    // mode only sets lockFlag and notifies the config page (REC_LOCK).
                    danteConn.CheckResend(8, command.CMD_Lock(0x01, temByteArray), 3000);
                }
                else
                {
                    device.lockFlag = 1;
                    CommonUtil.sendMsgWithoutData("DeviceConfigPage", Common.MY_WM_COPY, Common.REC_LOCK, 0);

                }
            }
        }

        private void Btn_Dev_Click(object sender, RoutedEventArgs e)
        {
            // Opens NameWindow with argument 0 as a modal dialog.
            NameWindow namewindow = new NameWindow(0);
            namewindow.ShowDialog();
        }
        #endregion Page_Event
        /// <summary>
        /// Runs when the page loads: fetches ChannelManager again, then fills every GPI control and
        /// the device name from the device field.
        /// </summary>
        private void System_Load(Object sender, RoutedEventArgs e)
        {
            chManager = ChannelManager.getInstance();

            UpdateAllGPIData();

            FreshDevName(device.DeviceName);
        }

        /// <summary>
        /// Unlike FreshALLGPI this also sets the input level and relay combos and the relay LEDs,
        /// but it does not change the section layout.
        /// </summary>
        public void UpdateAllGPIData()
        {
            bean.Gpi[] arrGpi = device.Gpi;
            for (int i = 0; i < 2; i++)
            {
                freshHoriSlider(i, arrGpi[i].inGain);
                // Stored ctrl goes through GetRealGPICtrl (e.g. 19 → 3) and relay through
                // GetRealRelay (e.g. 17 → 1); level and priority are used unchanged.
                tbGPIList[i].setSelectindex(GetRealGPICtrl(arrGpi[i].ctrl));
                ConsoleUtil.Log("update------gpictrl===" + arrGpi[i].ctrl + "========" + GetRealGPICtrl(arrGpi[i].ctrl));
                tbLevelList[i].setSelectindex(arrGpi[i].inLevel);
                tbPriorityList[i].setSelectindex(arrGpi[i].priority);
                tbRelayList[i].setSelectindex(i == 0 ? GetRealRelay(device.relayCtrl_1) : GetRealRelay(device.relayCtrl_2));

                for (int j = 0; j < 8; j++)
                {
                    // Output j of GPI 1 fills slider j and output j of GPI 2 fills slider j + 8,
                    // e.g. GPI 2 output 0 goes to slider 8.
                    int loc = i == GPI1 ? j : j + 8;
                    freshOptSliderGain(loc, arrGpi[i].outGains[j]);
                }
            }

            FreshGpiLed(device.Gpi[0].ctrl, device.Gpi[1].ctrl);
            FreshRelayLed(device.relayCtrl_1, device.relayCtrl_2);
        }

        private void Btn_Emg_Event(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // The button's Tag gives the GPI position passed to EmergencyWindow, which is shown
            // modally.
            int gpiPos = Convert.ToInt16(btn.Tag);
            EmergencyWindow emwindow = new EmergencyWindow(gpiPos);

            emwindow.ShowDialog();

        }



        private void TbNewPrioritySelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            TComboBox cb = sender as TComboBox;

            // iTg picks the GPI; the 0-based index is stored, so label "1" saves priority 0.
            int tg = cb.iTg;
            device.Gpi[tg].priority = cb.SelectedIndex;
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.CMD_GPI());
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.CMD_GPI());
            }
            else
            {

            }
        }
        #region Refresh_Relay_Led

        public void FreshRelayLed(int relay1, int relay2)
        {
            // Each relay button is lit when IsRelayLight accepts its value.
            bool light1 = IsRelayLight(relay1);
            bool light2 = IsRelayLight(relay2);

            ChangeRelayBtnLight(btnRelayI, light1);

            ChangeRelayBtnLight(btnRelayII, light2);
        }

        public void ChangeRelayBtnLight(Button btn, bool isLight)
        {
            // Lit uses brushes 2 and 0, unlit 5 and 4, the same pairs as the GPI LEDs.
            if (isLight)
            {
                btn.Background = BrushUtil.GetBrush(2);
                btn.Foreground = BrushUtil.GetBrush(0);
            }
            else
            {
                btn.Background = BrushUtil.GetBrush(5);
                btn.Foreground = BrushUtil.GetBrush(4);
            }
        }

        /// <summary>
        /// Only 16 through 24 light a relay: 16 and 24 give true; 8, 9 and 25 give false.
        /// </summary>
        public bool IsRelayLight(int value)
        {
            if (value == 9)
                return false;
            else if (value >= 16 && value <= 24)
            {
                return true;
            }
            else return false;
        }

        #endregion Refresh_Relay_Led

        public int GetRealGPICtrl(int ctrl)
        {
            // Values below 4 are returned as they are; 4 or more have 16 taken off, so 17 → 1 and
            // 19 → 3.
            if (ctrl < 4)
                return ctrl;
            else
                return ctrl - 16;
        }

        public int GetRealRelay(int relay)
        {
            // Takes the remainder after division by 16, so 17 → 1 and 3 → 3.
            return relay % 16;
        }

    }
}
