/*
 * Shows and edits one channel's DSP settings on the main device: the EQ bands and their curve, the
 * gate and compressor, delay, sensitivity, polarity, 48V and volume priority. Every edit handler
 * first writes the new value into device.m_ChanelEdit[chPos] and then, depending on Conn.mode and
 * connect.conn, either queues a command on connect or danteConn or redraws the affected controls
 * straight from the model. Window messages arriving through WindowMsg_receiverWndProc redraw the
 * same controls from the model after the unit answers or a recall finishes. The chPos field, set
 * only by freshAllData, picks the channel that all handlers read and write. The constructor must
 * run initData, initWidget and initEvent before initDefault, because the later steps index the
 * control lists and the drawer that the earlier ones build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Runtime.InteropServices;
using CommLibrary;
using LanleVio.bean;
using LanleVio.Util;
using LanleVio.common;
using FFT;
using Lib.Controls;
using EQParam = FFT.EQParam;


namespace LanleVio.page
{
    /// <summary>
    /// DspPage.xaml 的交互逻辑
    /// </summary>
    public partial class DspPage : Page
    {

        /// <summary>
        /// Used only by caculateDelayStr when flag is 1: the delay figure, already divided by 48,
        /// is multiplied by this value and divided by 1000 to give the second text, tbDelayM.
        /// </summary>
        public const double DELAY_CONST_M = 343.5;
        //U1:0-72dB,-80:-30dB  SD:-50~0dB
        public const int GATE = 0;
        /// <summary>
        /// GATE and COMP choose between gateExpData and dynLimitData in FreshAllGateComp,
        /// FlatGateCompData and the flat and bypass buttons, whose Tag is compared against them.
        /// </summary>
        public const int COMP = 1;
        /// <summary>
        /// Offsets that turn a threshold spinner index into decibels: index 0 is -80 dB for the
        /// gate and -30 dB for the compressor, and each step adds 1 dB (see getThreshText and the
        /// two threshold parsers).
        /// </summary>
        public const int GATE_THRES = -80;
        public const int COMP_THRES = -30;
        /// <summary>
        /// Largest raw delay value. It is the delay spinner's Maximum and the upper clamp in
        /// caculateDelayStr; 65342 / 48 = 1361.2916..., which is the upper bound Delay_onStrToValue
        /// applies to typed text.
        /// </summary>
        public const int DelayMax = 65342;
        /// <summary>
        /// Texts shown in place of a Q value when a band's TypeIndex is 1 (LSF) or 2 (HSF);
        /// initWidget also disables the Q spinner in those cases.
        /// </summary>
        public const String StrLSF = "LSF";
        public const String StrHSF = "HSF";
        //FFt图相关
        private const int EQNum = 8;//EQ的数量
        /// <summary>
        /// The drawer and the band loops handle CEQ_MAX bands per channel, while gain, Q and bypass
        /// controls are refreshed only for bands below EQNum (8); bands 8 and 9 get only frequency
        /// and filter-type updates.
        /// </summary>
        private const int CEQ_MAX = 10;//总EQ数量
        /// <summary>
        /// Control lists filled in initWidget in band order. A band whose named control is missing
        /// is skipped, so a list position matches the band index only while every earlier control
        /// of that kind exists.
        /// </summary>
        private List<SpinnerControl> spFreqList;
        private List<SpinnerControl> spQfactorList;
        private List<SpinnerControl> spGainList;
        private List<SpinnerControl> limiterList;//门限，前4个元素位上一页，后4个元素位下一页
        private List<TComboBox> filterLists;//选择LSF:0,HSF:1,Notch:2,
        private List<CheckBox> bypassLists;
        /// <summary>
        /// The labels lb_eq_6..8 and lb_led_6..8, added even when FindName returns null;
        /// ShowEqVisual toggles them by channel.
        /// </summary>
        private List<Label> hideEQLbs;
        private List<Label> hideEQLeds;
        /// <summary>
        /// Draws the EQ curve of the current channel into fftfrawer; built in initData with CEQ_MAX
        /// bands and used by drawEQ for full redraws and drawOneEQ for a single band.
        /// </summary>
        private DrawerFFT myfft;
        private ChannelManager chManager;
        private DeviceManager devManager;
        //通知类
        private MessageReceiver m_MsgRecver;
        /// <summary>
        /// connect serves Conn.mode 0 and is used only while connect.conn is true; danteConn serves
        /// Conn.mode 1.
        /// </summary>
        private DanteConn danteConn;
        private Connect connect;
        private Command command;
        private Device device;
        /// <summary>
        /// Channel that every edit handler reads and writes. It starts at 0 and changes only in
        /// freshAllData, so initWidget fills its controls from channel 0.
        /// </summary>
        private int chPos;
        //表示上页or下一页
        public DspPage()
        {
            ConsoleUtil.Log("創建了DspPage");
            // initWidget looks up the named XAML controls with FindName, so InitializeComponent
            // must run before init.
            InitializeComponent();
            // Builds the managers, lists and drawer, binds the controls, then hooks events;
            // initDefault below needs all of these.
            init();
            // GainPage's channel pick (501) finds no receiver before this page is built.
            initDefault();
        }

        /// <summary>
        /// Marks the mouse-button event handled so WPF stops routing it to other elements.
        /// </summary>
        private void PrekeyDowEventClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        #region  block数据改变事件
        //转换到内部数据  -80:20db~~20:100db --->0~100
        private bool Gate_Thresh_onStrToValue(out int value, String str)
        {
            double result;
            if (double.TryParse(str, out result))
            {
                // The typed dB value is clamped to -80..20 before the offset is removed, so the
                // result is always in 0..100.
                result = Math.Min(20, Math.Max(result, -80));
                // Subtracting GATE_THRES adds 80: "-40" gives 40, "20" gives 100, and "-40.7"
                // gives 39.3, which the int cast truncates to 39.
                value = (int)(result - GATE_THRES);
                return true;
            }
            else
            {
                value = 0;
                return false;
            }
        }
        #endregion

        #region  数据广播处理
        /// <summary>
        /// Handles messages from MessageReceiver. Common.MY_WM_COPY carries a COPYDATASTRUCT whose
        /// preWph chooses what to redraw from the model; message 501 triggers a full redraw of the
        /// device's current channel.
        /// </summary>
        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {
            if (e.Message == Common.MY_WM_COPY)
            {
                COPYDATASTRUCT copydata = new COPYDATASTRUCT();
                Type copyType = copydata.GetType();
                // Copies the structure that lParam points to into a managed COPYDATASTRUCT; preWph
                // and preWpl are read from this copy.
                copydata = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, copyType);
                switch (copydata.preWph)
                {
                    case Common.REC_EQ:
                        // Redraws the band named by device.feqPos on device.chPos, then the
                        // all-bypass state, since both can change with one EQ command.
                        FreshOneEQALL(device.chPos, device.feqPos);
                        UpdateAllBypass(device.chPos);
                        break;
                    case Common.REC_INGATE:
                        FreshAllGateComp(GATE);
                        break;
                    case Common.REC_COMP:
                        FreshAllGateComp(COMP);
                        break;
                    case Common.REC_DELAY:
                        UpdateDelayValueAndPass(chPos);
                        break;
                    case Common.REC_48V:
                        // The colour index is the inverse of DC48VFlag, the same mapping Fresh48V
                        // and Btn_48V_Click use.
                        BrushUtil.FreshBtnColor(dc48VBtn, device.m_ChanelEdit[chPos].DC48VFlag == 0 ? 1 : 0, 6);
                        break;
                    case Common.REC_SENSITIVE:
                        UpdateSensitivity(chPos);
                        break;
                    case Common.REC_INVERT:
                        FreshInvert(chPos);
                        break;
                    case Common.REC_EQFLAT:
                        UpdateAllEQFlat(chPos);
                        break;

                    case Common.FRESH_RECALL:
                        // A recall can select another main device, so the device reference is
                        // fetched again before redrawing; nothing happens while curDevPos is
                        // negative.
                        if (devManager.curDevPos >= 0)
                        {
                            device = devManager.GetMainDev(devManager.curDevPos);
                            ConsoleUtil.Log("DSP current scenen====" + device.DeviceId);
                            freshAllData(device.chPos);
                        }
                        break;
                    case 99:
                        // Refreshes only the compressor meter and the gate LED, not the parameter
                        // controls.
                        FreshCompMeter(device.chPos);
                        FreshGateLed(device.chPos);
                        break;
                    case 588:
                        freshAllData(device.chPos);
                        break;
                    case Common.REC_VOL_PRIORITY:
                        FreshVolPriority(device.VolPriority);
                        break;
                    case BaseConn.A8F_CUS_RESEND_ALL_SAVE_LOAD_RECALL_COPY:
                        break;
                    case 597:
                        // For message 597, preWpl carries the version handed to
                        // ShowPagePriorityVisual.
                        int curselectVersion = copydata.preWpl;
                        ConsoleUtil.Log("version====" + curselectVersion);
                        ShowPagePriorityVisual(curselectVersion);
                        break;

                }
            }
            else if (e.Message == 501)
            {
                // Redraws everything for device.chPos, which also copies it into the chPos field
                // through freshAllData, then resets visibility and the drawer flag for that
                // channel.
                int curChPos = device.chPos;
                freshAllData(curChPos);
                ShowEqVisual(curChPos);
                ShowOtherVisual(curChPos);
                ResetShowEQFlag(curChPos);
            }
        }

        /// <summary>
        /// 更新VolPriority按钮
        /// </summary>
        /// <param name="flag"></param>
        public void FreshVolPriority(int flag)
        {
            // A flag of 0 unchecks the box and dims the priority border to opacity 0.1; any other
            // value checks it at full opacity.
            cb_volume_priority.IsChecked = flag == 0 ? false : true;
            cb_bd_priority.Background = flag == 0 ? BrushUtil.GetBrush(4) : BrushUtil.GetBrush(2);
            cb_bd_priority.Opacity = flag == 0 ? 0.1d : 1;
            cb_tb_priority.Foreground = flag == 0 ? BrushUtil.GetBrush(4) : BrushUtil.GetBrush(0);
        }
        /// <summary>
        /// 重置一个标志，使用是否强制显示全101个点，这是为了解决当我在增益补偿页面想看到轮廓也看到补偿
        /// 与只看EQ的明细
        /// 重置了人为设置FFT强制显示全点的标志
        /// </summary>
        public void ResetShowEQFlag(int pos)
        {
            // Passes true for channels 0..11 and false for channel 12 and above.
            myfft.ResetShowLessEQ(pos < 12 ? true : false);
        }
        /// <summary>
        /// 刷新压限门数据表
        /// </summary>
        /// <param name="chPos"></param>
        public void FreshCompMeter(int chPos)
        {
            // Copies the compressor meter reading for the channel into the dynamic meter's
            // posvalue.
            dynMeter.posvalue = device.meter.compMeter[chPos];
        }
        /// <summary>
        /// 刷新压限门的灯状态
        /// </summary>
        /// <param name="chPos"></param>
        public void FreshGateLed(int chPos)
        {
            // Only channels below 12 have a gate section; for others the LED is left as it is.
            if (chPos < 12)
            {
                // A bypassed gate always shows brush 5, whatever the meters read.
                if (device.m_ChanelEdit[chPos].gateExpData.limit_bypas == 1)
                    expLed.Background = BrushUtil.GetBrush(5);
                else
                {
                    int compVar = device.meter.compMeter[chPos];
                    int gateVar = device.meter.gateMeter[chPos];
                    // Brush 1 only when the gate meter reads 1 and the compressor meter reads 0;
                    // every other combination gives brush 2.
                    if (gateVar == 1 && compVar == 0)
                        expLed.Background = BrushUtil.GetBrush(1);
                    else
                        expLed.Background = BrushUtil.GetBrush(2);
                }
            }
        }
        /// <summary>
        /// 刷新压缩门其它数据
        /// </summary>
        /// <param name="chPos"></param>
        public void ShowOtherVisual(int chPos)
        {
            // The gate/compressor block is shown for channels below 12; the sensitivity spinner
            // and the 48V button only for channels below 8.
            root_gd_gate.Visibility = chPos < 12 ? Visibility.Visible : Visibility.Hidden;
            sp_sensitive.Visibility = chPos < 8 ? Visibility.Visible : Visibility.Hidden;
            dc48VBtn.Visibility = chPos < 8 ? Visibility.Visible : Visibility.Hidden;
        }
        /// <summary>
        /// 更新延迟和延迟的bypass按钮数据信息
        /// </summary>
        /// <param name="chPos"></param>
        public void UpdateDelayValueAndPass(int chPos)
        {
            // Both delay value and delay bypass come from the same channel entry and the same
            // IN_DELAY command, so they are redrawn together.
            FreshDelay(chPos);
            UpdateDelayBypass(chPos);
        }
        #endregion

        #region 初始化数据
        //初始化数据
        public void initData()
        {
            // All managers and connections are singletons fetched here; the DrawerFFT is created
            // on fftfrawer, which must already exist from InitializeComponent.
            devManager = DeviceManager.getInstance();
            chManager = ChannelManager.getInstance();
            danteConn = DanteConn.getInstance();
            connect = Connect.getInstance();
            command = Command.getInstance();
            myfft = new DrawerFFT(CEQ_MAX, fftfrawer);
            spFreqList = new List<SpinnerControl>();
            spQfactorList = new List<SpinnerControl>();
            spGainList = new List<SpinnerControl>();
            filterLists = new List<TComboBox>();
            bypassLists = new List<CheckBox>();
            hideEQLbs = new List<Label>();
            hideEQLeds = new List<Label>();
            limiterList = new List<SpinnerControl>();
            // The main device at curDevPos; WindowMsg_receiverWndProc and Visibility_Change_Event
            // fetch it again later.
            device = devManager.GetMainDev(devManager.curDevPos);
        }
        public void init()
        {
            // The order matters: initWidget reads device and fills the lists that initEvent and
            // initDefault use.
            initData();
            initWidget();
            initEvent();
        }

        public void initDefault()
        {
            // Sets the drawer flag and control visibility first, then loads the device's current
            // channel; freshAllData also sets the chPos field.
            ResetShowEQFlag(device.chPos);
            ShowOtherVisual(device.chPos);
            ShowEqVisual(device.chPos);
            freshAllData(device.chPos);
        }

        public void initEvent()
        {
            // The receiver is kept in a field and its WndProc event routes window messages to
            // WindowMsg_receiverWndProc.
            m_MsgRecver = new MessageReceiver("DspPage", null);
            m_MsgRecver.WndProc += new EventHandler<MessageEventArgs>(WindowMsg_receiverWndProc);
            fftfrawer.onFFTMouseMoveEvent += new FFTDrawer.fftDrawMouseMove(onFFTMouseMoveEvent);
            //延时点击
            sensiSpin.onSpinValueClickChangeEvent += new SpinnerControl.spinValueClickChange(onSensitivityChange);
            delaySpin.onSpinValueClickChangeEvent += new SpinnerControl.spinValueClickChange(onDelaySpinnerValue);
            dynGSlider.OnKaCs_SliderValueChanged += new Cs_Slider.Cs_SliderValueChanged(dynGainValueChanged);

            //压限门改变值事件
            limit_spin_0.onStrToValue += Gate_Thresh_onStrToValue;
            // The eight limiter spinners share parsers by role: positions 0 and 4 use the gate and
            // compressor threshold parsers, 1 and 5 attack, 2 and 6 ratio, 3 and 7 release.
            limit_spin_1.onStrToValue += AtackSpin_onStrToValue;
            limit_spin_2.onStrToValue += RatioSpin_onStrToValue;
            limit_spin_3.onStrToValue += ReleaseSpin_onStrToValue;
            limit_spin_4.onStrToValue += Comp_Thresh_onStrToValue;
            limit_spin_5.onStrToValue += AtackSpin_onStrToValue;
            limit_spin_6.onStrToValue += RatioSpin_onStrToValue;
            limit_spin_7.onStrToValue += ReleaseSpin_onStrToValue;
            delaySpin.onStrToValue += Delay_onStrToValue;
            sensiSpin.onStrToValue += SensiSpin_onStrToValue;
            // The delay spinner works in raw units up to DelayMax; sensitivity is an index into
            // Tables.Sensitivity.
            delaySpin.Maximum = DelayMax;
            sensiSpin.Maximum = Tables.Sensitivity.Length - 1;
            // Each time the page becomes visible the main device is looked up again.
            this.IsVisibleChanged += Visibility_Change_Event;
        }

        public void ShowPagePriorityVisual(int version)
        {
        }

        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // Only the true transition does anything; hiding the page leaves device unchanged.
                device = devManager.GetMainDev(devManager.curDevPos);
                ShowPagePriorityVisual(device.Version);
            }
            else
            {

            }

        }

        private bool SensiSpin_onStrToValue(out int value, string str)
        {
            int number;
            if (int.TryParse(str, out number))
            {
                // Typed text must be an integer; it is mapped to an index of Tables.SensitivityInt
                // through CommonUtil.searchOpp, and text that does not parse yields 0 and false.
                value = CommonUtil.searchOpp(Tables.SensitivityInt, Tables.SensitivityInt.Length, (double)number);
                return true;
            }
            else
            {
                value = 0;
                return false;
            }
        }


        //延时转换 0-65342
        private bool Delay_onStrToValue(out int value, string str)
        {
            double result;
            if (double.TryParse(str, out result))
            {
                // Typed text is in the units caculateDelayStr shows (raw value divided by 48), so
                // it is bounded to 0..1361.2916, the DelayMax figure in those units.
                double clamped = CommonUtil.checkAvalibleInput(result, 0, 1361.2916);//防止超出范围
                // CDelayControl.decodeDelayvalue turns the clamped figure back into the raw value
                // the spinner and delayTime hold.
                value = Lib.Controls.CDelayControl.decodeDelayvalue(clamped);
                return true;
            }
            else
            {
                value = 0;
                return false;
            }
        }

        private bool Comp_Thresh_onStrToValue(out int value, string str)
        {
            double result;
            if (double.TryParse(str, out result))
            {
                // Same scheme as the gate parser with a -30 dB floor: input is clamped to -30..20,
                // so the index is 0..50.
                result = Math.Min(20, Math.Max(result, -30));
                // Subtracting COMP_THRES adds 30: "0" gives 30, "-30" gives 0, "20" gives 50.
                value = (int)(result - COMP_THRES);
                return true;
            }
            else
            {
                value = 0;
                return false;
            }
        }


        private bool ReleaseSpin_onStrToValue(out int value, string str)
        {
            double result;
            if (double.TryParse(str, out result))
            {
                // The typed release figure is turned into an index of
                // Tables.strNoiseReleseTableIndex by CommonUtil.search.
                value = CommonUtil.search(Tables.strNoiseReleseTableIndex, Tables.strNoiseReleseTableIndex.Length, result);
                return true;
            }
            else
            {
                value = 0;
                return false;
            }
        }

        private bool RatioSpin_onStrToValue(out int value, string str)
        {
            value = 0;
            double b;
            double d;
            double result;
            // Three accepted forms: "a:b", a plain number, or the word Limit; value is 0 whenever
            // false is returned.
            int index = str.IndexOf(":");
            if (index != -1)
            {
                string str1 = str.Substring(0, index);
                string str2 = str.Substring(index + 1, str.Length - index - 1);
                // Both sides must parse; "4:1" becomes 4 / 1 = 4.0 and "3:2" becomes 1.5 before
                // the table search.
                if (double.TryParse(str1, out b) && double.TryParse(str2, out d))
                {
                    value = CommonUtil.search(Tables.strNoiseRatioTableStrIndex, CNoiseGateAjustControl.strNoiseRatioTableStrIndex.Length, b / d);
                    return true;
                }
            }
            else
            {
                //当为数值类型时
                if (double.TryParse(str, out result))
                {
                    value = CommonUtil.search(CNoiseGateAjustControl.strNoiseRatioTableStrIndex, Tables.strNoiseRatioTableStrIndex.Length, result);
                    return true;
                }
                //当为limit类型时
                if (str.Trim() == "Limit")
                {
                    // Surrounding spaces are ignored for the comparison; "Limit" is searched as
                    // the number 11.
                    value = CommonUtil.search(Tables.strNoiseRatioTableStrIndex, Tables.strNoiseRatioTableStrIndex.Length, 11);
                    return true;
                }
            }
            // Reached for text such as "4:x" or "abc", leaving value at 0.
            return false;
        }
        /// <summary>
        /// Function: 获取相应the attackTime Value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="str"></param>
        /// <returns></returns>
        private bool AtackSpin_onStrToValue(out int value, string str)
        {
            double result;
            if (double.TryParse(str, out result))
            {
                // The typed attack figure is turned into an index of Tables.NoiseAttackTimeIndex
                // by CommonUtil.search.
                value = CommonUtil.search(Tables.NoiseAttackTimeIndex, Tables.NoiseAttackTimeIndex.Length, result);
                return true;
            }
            else
            {
                value = 0;
                return false;
            }
        }
        #endregion

        #region  延时相关
        /// <summary>
        /// 数据改变传输--延时
        /// </summary>
        private void onDelaySpinnerValue(object sender, int cvalue, EQFragType etype, int itg, EventArgs e)
        {
            // The model changes before any send, so the queued IN_DELAY command and any local
            // redraw both read the new value.
            device.m_ChanelEdit[chPos].delayTime = cvalue;
            // Conn.mode 0 sends through connect only while connect.conn is true and otherwise
            // redraws locally; mode 1 always sends through danteConn; any other mode redraws
            // locally. When a command is queued nothing is redrawn here, and the REC_DELAY branch
            // of WindowMsg_receiverWndProc redraws when that message arrives.
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.IN_DELAY(chPos));
                }
                else
                {
                    // With mode 0 and no connection the new delay stays only in the model and on
                    // screen.
                    FreshDelay(chPos);
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.IN_DELAY(chPos));
            }
            else
            {
                FreshDelay(chPos);
            }
        }
        /// <summary>
        /// 刷新延时
        /// </summary>
        public void FreshDelay(int chPos)
        {
            // The spinner gets the raw value; its text and tbDelayM get the two formatted forms
            // from caculateDelayStr.
            int xdelay = device.m_ChanelEdit[chPos].delayTime;
            delaySpin.Value = xdelay;
            delaySpin.valueTxt = caculateDelayStr(xdelay, 0);
            tbDelayM.Text = caculateDelayStr(xdelay, 1);
        }
        /// <summary>
        /// 计算延迟时间
        /// </summary>
        /// <param name="xdelay"></param>
        /// <returns></returns>
        public string caculateDelayStr(int xdelay, byte flag)
        {
            // The raw value is passed through CUlitity.limitValue with DelayMax and 0 before
            // conversion.
            int clampedDelay = Lib.Controls.CUlitity.limitValue(xdelay, DelayMax, 0);
            // Dividing by 48: a raw value of 4800 gives 100.0, and DelayMax 65342 gives
            // 1361.2916...
            double delayTime = (double)(clampedDelay) / 48.0;
            String DelayTxt = "";
            if (flag == 1)
            {
                // Flag 1 scales that figure by DELAY_CONST_M / 1000: 100.0 becomes 34.35.
                delayTime = delayTime * DELAY_CONST_M / 1000;
            }
            // Rounded to four places and always printed with four decimals, so 34.35 is shown as
            // "34.3500" and 4800 with flag 0 as "100.0000".
            DelayTxt = Lib.Controls.CUlitity.fRound(delayTime, 4).ToString("#0.0000");//小数点后面的位数
            return DelayTxt;
        }

        #endregion

        /// <summary>
        /// 增益补偿修改事件udp发送
        /// </summary>
        private void dynGainValueChanged(object sender, int value)
        {
            // Stored as a byte in the compressor data and sent with the whole COM_DYN block for
            // the channel.
            device.m_ChanelEdit[chPos].dynLimitData.limit_gain = (byte)value;
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.COM_DYN(device, chPos));
                }
                else
                {
                    updateDynGainSlider_fromData(chPos, value);
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendThread(command.COM_DYN(device, chPos));
            }
            else
            {
                updateDynGainSlider_fromData(chPos, value);
            }
        }
        /// <summary>
        /// 更新增益补偿滑动条从数据
        /// </summary>
        public void updateDynGainSlider_fromData(int chPos, int value)
        {
            dynGSlider.ValueNum = value;
            // The slider value must be a valid index of Tables.StrCompGainTable, since the text is
            // read from it directly.
            dynEdGain.Text = Tables.StrCompGainTable[value];
        }
        #region 压缩门改变事件
        /// <summary>
        /// 压缩门改变事件--发送udp事件
        /// </summary>
        private void onLimiterSpinnerValue(object sender, int cvalue, EQFragType etype, int itg, EventArgs e)
        {
            // The model is updated before the branch, so both the command and the local redraw use
            // the new value.
            FreshLimiterData(itg, cvalue);
            if (Conn.mode == 0)
            {

                if (connect.conn)
                {
                    // itg is the limiter position: 0..3 belong to the gate and send IN_GATE_EXP,
                    // 4..7 to the compressor and send COM_DYN.
                    if (itg < 4)
                        connect.NotifySendThread(command.IN_GATE_EXP(device, chPos));
                    else
                        connect.NotifySendThread(command.COM_DYN(device, chPos));
                }
                else
                {
                    FreshLimiterUi(itg, cvalue);
                }
            }
            else if (Conn.mode == 1)
            {

                if (itg < 4)
                    danteConn.NotifySendMulThread(command.IN_GATE_EXP(device, chPos));
                else
                    danteConn.NotifySendMulThread(command.COM_DYN(device, chPos));
            }
            else
            {
                FreshLimiterUi(itg, cvalue);
            }

        }
        /// <summary>
        /// 刷新压限门数据
        /// </summary>
        /// <param name="type"></param>
        public void FreshAllGateComp(int type)
        {
            // Reads the chosen block from the chPos channel and redraws its graph, bypass button,
            // enabled state and the four spinners of that block.
            LimitEdit d = type == GATE ? device.m_ChanelEdit[chPos].gateExpData : device.m_ChanelEdit[chPos].dynLimitData;
            if (type == GATE)
            {
                leftExpGateControl.setLimitData_fresh(d);
                //获取对应的limitEdit数据
                BrushUtil.FreshBtnColor(gateBypass, d.limit_bypas, 1);
                // A limit_bypas of 1 disables and dims the block's controls.
                freshEnable(gd_gate_ctrl, d.limit_bypas);
            }
            else
            {
                rightExpGateControl.setLimitData_fresh(d);
                BrushUtil.FreshBtnColor(compBypass, d.limit_bypas, 1);
                freshEnable(gd_comp_ctrl, d.limit_bypas);
                freshEnable(dynGSlider, d.limit_bypas);
                // Only the compressor block has the dynamic gain slider, fed from limit_gain.
                updateDynGainSlider_fromData(chPos, d.limit_gain);
            }
            //更新数值
            int tmpCount = type == GATE ? 4 : 8;
            int tmpIndex = type == GATE ? 0 : 4;
            // GATE loops over positions 0..3 and COMP over 4..7 of limiterList; within each block
            // the position sets the role: threshold, attack, ratio, release.
            for (int i = tmpIndex; i < tmpCount; i++)
            {
                // The threshold index becomes dB text through getThreshText, e.g. gate index 40
                // shows "-40dB".
                if (i == 0 || i == 4)
                {
                    limiterList[i].Value = (int)d.limit_threshold;
                    limiterList[i].valueTxt = getThreshText(i, d.limit_threshold);
                }
                else if (i == 1 || i == 5)
                {
                    limiterList[i].Value = d.limit_attack;
                    limiterList[i].valueTxt = Tables.StrAttackTable[d.limit_attack];
                }
                else if (i == 2 || i == 6)
                {
                    limiterList[i].Value = (int)d.limit_ratio;
                    // The gate ratio text comes from StrGRatioTable and the compressor ratio text
                    // from StrCRatioTable, both indexed by limit_ratio.
                    limiterList[i].valueTxt = i == 2 ? Tables.StrGRatioTable[(int)d.limit_ratio] : Tables.StrCRatioTable[(int)d.limit_ratio];//门限类型转换到字符串更新
                }
                else
                {
                    limiterList[i].Value = d.limit_release;
                    limiterList[i].valueTxt = Tables.StrReleaseTable[d.limit_release];
                }
            }
        }
        /// <summary>
        /// 刷新压缩门数据表
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="value"></param>
        public void FreshLimiterData(int pos, int value)
        {
            //根据选择的类型返回相应的LimitEdit类型
            LimitEdit limitData = null;
            // Positions below 4 write the gate block, the rest the compressor block; each field is
            // stored as a byte.
            limitData = pos < 4 ? device.m_ChanelEdit[chPos].gateExpData : device.m_ChanelEdit[chPos].dynLimitData;
            if (pos == 0 || pos == 4)
            {
                // Threshold indices reach 100 for the gate and 50 for the compressor, which fit in
                // a byte.
                limitData.limit_threshold = (byte)value;
            }
            else if (pos == 1 || pos == 5)
            {
                limitData.limit_attack = (byte)value;
            }
            else if (pos == 2 || pos == 6)
            {
                limitData.limit_ratio = (byte)value;
            }
            else if (pos == 3 || pos == 7)
            {
                limitData.limit_release = (byte)value;
            }
            leftExpGateControl.setLimitData_fresh(device.m_ChanelEdit[chPos].gateExpData);
        }
        /// <summary>
        /// 刷新数据控件UI，values是期值可直接指定
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="value"></param>
        public void FreshLimiterUi(int pos, int value)
        {
            // Updates one spinner from the given value without reading the model, picking its text
            // table by position.
            limiterList[pos].Value = value;
            if (pos == 0 || pos == 4)
            {
                limiterList[pos].valueTxt = getThreshText(pos, value);
            }
            else if (pos == 1 || pos == 5)
            {
                limiterList[pos].valueTxt = Tables.StrAttackTable[value];//根据指定情况选择压限门的那个阈值
            }
            else if (pos == 2 || pos == 6)
            {
                string[] strTxt = pos == 2 ? Tables.StrGRatioTable : Tables.StrCRatioTable;
                limiterList[pos].valueTxt = strTxt[value];
            }
            else
            {
                limiterList[pos].valueTxt = Tables.StrReleaseTable[value];
            }
            // Only threshold and ratio positions redraw the gate or compressor graph; attack and
            // release positions leave the graphs as they are.
            if (pos == 0 || pos == 2)
            {
                leftExpGateControl.setLimitData_fresh(device.m_ChanelEdit[chPos].gateExpData);
            }
            else if (pos == 4 || pos == 6)
            {
                rightExpGateControl.setLimitData_fresh(device.m_ChanelEdit[chPos].dynLimitData);
            }
        }
        /// <summary>
        /// 获取压限门门限范围，Exp:-80dB，Limit:-30dB
        /// </summary>
        public string getThreshText(int pos, int value)
        {
            // Positions below 4 use the gate offset: gate value 60 gives "-20dB", and compressor
            // value 30 at position 4 gives "0dB".
            int baseV = pos < 4 ? GATE_THRES : COMP_THRES;
            double db = baseV + value;
            return string.Format("{0}dB", db);
        }
        /// <summary>
        /// 清平坦数据
        /// </summary>
        /// <param name="type">压限门的类型0:gate,0x01:comp</param>
        public void FlatGateCompData(int type)
        {
            // Both blocks are cleared first and then get attack 8 and release 11; only the gate
            // also gets ratio 9, so the compressor ratio stays as clearData leaves it.
            if (type == GATE)
            {
                LimitEdit limitData = device.m_ChanelEdit[chPos].gateExpData;
                limitData.clearData();
                limitData.limit_attack = 8;
                limitData.limit_release = 11;
                limitData.limit_ratio = 9;
            }
            else
            {
                LimitEdit limitData = device.m_ChanelEdit[chPos].dynLimitData;
                limitData.clearData();
                limitData.limit_attack = 8;
                limitData.limit_release = 11;
            }
        }
        /// <summary>
        ///新增功能传入界面数据或者控件数据
        /// </summary>
        public void UpdateGateCompData()
        {

        }
        #endregion  压缩门改变事件

        #region  灵敏度LSTIn控制操作click事件
        private void onSensitivityChange(object sender, int cvalue, EQFragType etype, int itg, EventArgs e)
        {
            // Sensitivity is sent with CMD_Sensitive, which takes no channel argument; the index
            // is stored on the chPos channel first.
            device.m_ChanelEdit[chPos].sensitivityindex = cvalue;
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.CMD_Sensitive());
                }
                else
                {
                    UpdateSensitivity(chPos);
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.CMD_Sensitive());
            }
            else
            {
                UpdateSensitivity(chPos);
            }
        }

        public void UpdateSensitivity(int chPos)
        {
            int xpos = device.m_ChanelEdit[chPos].sensitivityindex;
            // An index outside Tables.Sensitivity leaves the spinner unchanged instead of
            // throwing.
            if (xpos < Tables.Sensitivity.Length)
            {
                sensiSpin.Value = xpos;
                sensiSpin.valueTxt = Tables.Sensitivity[xpos];
            }
        }
        #endregion


        #region 处理界面控件
        #region  界面控件初始化
        //绑定操作
        public void initWidget()
        {
            string spinfreqStr;
            // Collects the three extra label/LED pairs lb_eq_6..8 and lb_led_6..8 that
            // ShowEqVisual toggles.
            for (int z = 0; z < 3; z++)
            {
                spinfreqStr = string.Format("lb_eq_{0}", z + 6);
                Label lbView = this.FindName(spinfreqStr) as Label;
                hideEQLbs.Add(lbView);
                spinfreqStr = string.Format("lb_led_{0}", z + 6);
                Label lbLed = this.FindName(spinfreqStr) as Label;
                hideEQLeds.Add(lbLed);
            }
            // Binds each band's frequency, gain, bypass, filter type and Q controls by name and
            // fills them from the model.
            for (int i = 0; i < CEQ_MAX; i++)
            {
                // chPos is still 0 here, so initial values come from channel 0; freshAllData later
                // replaces them with the shown channel.
                EQParam eqBean = device.m_ChanelEdit[chPos].m_eqEdit[i];
                spinfreqStr = string.Format("spinFreq_{0}", i);
                SpinnerControl spinFreq = this.FindName(spinfreqStr) as SpinnerControl;
                // Missing controls are skipped, which shifts later positions in that list.
                if (spinFreq != null)
                {
                    spFreqList.Add(spinFreq);
                    spinFreq.Maximum = Tables.FreqTable.Length - 1;
                    spinFreq.Value = eqBean.FreqIndex;
                    spinFreq.onSpinValueClickChangeEvent += new SpinnerControl.spinValueClickChange(onSpinChangeHandle);
                    spinFreq.onStrToValue += SpinFreq_onStrToValue;
                }
                spinfreqStr = string.Format("spinGain_{0}", i);
                SpinnerControl spinGain = this.FindName(spinfreqStr) as SpinnerControl;
                if (spinGain != null)
                {
                    spGainList.Add(spinGain);
                    spinGain.Maximum = Tables.EqGain.Length - 1;
                    spinGain.Value = eqBean.GainIndex;
                    spinGain.valueTxt = Tables.strGainTable[eqBean.GainIndex];
                    spinGain.onSpinValueClickChangeEvent += new SpinnerControl.spinValueClickChange(onSpinChangeHandle);
                    spinGain.onStrToValue += spinGain_onStrToValue;
                }
                spinfreqStr = string.Format("ckbypas{0}", i);
                CheckBox ckbypas = this.FindName(spinfreqStr) as CheckBox;
                if (ckbypas != null)
                {
                    bypassLists.Add(ckbypas);
                    ckbypas.IsChecked = eqBean.ByPass > 0 ? true : false;
                    ckbypas.Click += new RoutedEventHandler(checkBypas_Click);
                }
                spinfreqStr = string.Format("cbxeqType{0}", i);
                TComboBox cbxeqType = this.FindName(spinfreqStr) as TComboBox;
                if (cbxeqType != null)
                {
                    filterLists.Add(cbxeqType);
                    // Bands 0..7 offer Tables.FILTERS and bands 8 and above CFinal.strHL_FILTER;
                    // every combo starts at index 0 here.
                    cbxeqType.ItemsSource = i < 8 ? (System.Collections.IEnumerable)Tables.FILTERS : CFinal.strHL_FILTER;
                    cbxeqType.setSelectindex(0);
                    cbxeqType.SelectionChanging += new SelectionChangingEventHandler(Eqcombox_SelectionChanging);
                }
                spinfreqStr = string.Format("spinQ_{0}", i);
                SpinnerControl spinQfactor = this.FindName(spinfreqStr) as SpinnerControl;
                if (spinQfactor != null)
                {
                    spQfactorList.Add(spinQfactor);
                    spinQfactor.Maximum = Tables.QVFactorTable.Length - 1;
                    int eqQIndex = eqBean.QIndex;
                    spinQfactor.Value = eqQIndex;
                    // TypeIndex 1 and 2 show LSF and HSF with the Q spinner disabled; every other
                    // type shows the Q table text and enables it.
                    int typeIndex = eqBean.TypeIndex;
                    //判断FILTER的类型，如果类型是LSF及HSF给出相应的值，并且使能为false
                    if (typeIndex == 1)
                    {
                        spinQfactor.valueTxt = StrLSF;
                        spinQfactor.IsEnabled = false;
                    }
                    else if (typeIndex == 2)
                    {
                        spinQfactor.valueTxt = StrHSF;
                        spinQfactor.IsEnabled = false;
                    }
                    else
                    {
                        spinQfactor.valueTxt = Tables.strQFactorTable[eqQIndex];
                        spinQfactor.IsEnabled = true;
                    }
                    spinQfactor.onSpinValueClickChangeEvent += new SpinnerControl.spinValueClickChange(onSpinChangeHandle);
                    spinQfactor.onStrToValue += SpinQ_onStrToValue;
                }
            }
            //压缩门绑定层
            for (int j = 0; j < 8; j++)
            {
                // limit_spin_0 to limit_spin_7 must all exist, since the result is used without a
                // null check; 0..3 form the gate block and 4..7 the compressor block.
                spinfreqStr = string.Format("limit_spin_{0}", j);
                SpinnerControl limit = this.FindName(spinfreqStr) as SpinnerControl;
                limiterList.Add(limit);
                // Thresholds are dB above GATE_THRES / COMP_THRES up to 20 dB; the rest index tables.
                if (j % 4 == 0)
                    limit.Maximum = j < 4 ? 20 - GATE_THRES : 20 - COMP_THRES;
                else if (j % 4 == 1)
                    limit.Maximum = Tables.StrAttackTable.Length - 1;
                else if (j % 4 == 2)
                    limit.Maximum = Tables.StrCRatioTable.Length - 1;
                else
                    limit.Maximum = Tables.StrReleaseTable.Length - 1;
                // All eight spinners share onLimiterSpinnerValue, which tells them apart by the
                // itg argument.
                limiterList[j].onSpinValueClickChangeEvent += new SpinnerControl.spinValueClickChange(onLimiterSpinnerValue);
            }
            // The volume-priority checkbox toggles the device flag rather than reading IsChecked.
            cb_volume_priority.Click += new RoutedEventHandler(volumeCheck_Click);

        }


        private void volumeCheck_Click(object sender, RoutedEventArgs e)
        {
            CheckBox ckbtn = sender as CheckBox;
            // Flips VolPriority between 0 and 1; any nonzero value counts as on and becomes 0.
            device.VolPriority = device.VolPriority != 0 ? 0 : 1;
            SendVolumePriority();
        }

        #region  发送相关处理
        public void SendVolumePriority()
        {
            // In mode 0 without a connection nothing is sent and the checkbox appearance is not
            // redrawn here; only modes other than 0 and 1 redraw locally.
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.CMD_VOL_PRIORITY(device.VolPriority));
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.CMD_VOL_PRIORITY(device.VolPriority));
            }
            else
            {
                // Redraws from device.VolPriority so the checkbox, border and text agree with the
                // model.
                FreshVolPriority(device.VolPriority);
            }
        }
        #endregion

        #endregion

        #region 输入参数控件的窗口控制种的代理函数
        /// <summary>
        /// 将输入的String值
        /// </summary>
        /// <param name="value"></param>
        /// <param name="str"></param>
        /// <returns></returns>
        private bool spinGain_onStrToValue(out int value, string str)
        {
            double result;
            if (double.TryParse(str, out result))
            {
                // Typed gain text is turned into an index of Tables.EqGain by CommonUtil.search;
                // bad text gives 0 and false.
                value = CommonUtil.search(Tables.EqGain, Tables.EqGain.Length, result);
                return true;
            }
            else
            {
                value = 0;
                return false;
            }

        }
        private bool SpinFreq_onStrToValue(out int value, string str)
        {
            double result;
            if (double.TryParse(str, out result))
            {
                // Typed frequency is turned into an index of Tables.FreqTable by
                // CommonUtil.search.
                value = CommonUtil.search(Tables.FreqTable, Tables.FreqTable.Length, result);
                return true;
            }
            else
            {
                value = 0;
                return false;
            }
        }

        private bool SpinQ_onStrToValue(out int value, string str)
        {
            double result;
            if (double.TryParse(str, out result))
            {
                // Typed Q is turned into an index of Tables.QVFactorTable by CommonUtil.search.
                value = CommonUtil.search(Tables.QVFactorTable, Tables.QVFactorTable.Length, result);
                return true;
            }
            else
            {
                value = 0;
                return false;
            }

        }
        #endregion
        #region  EQ相关FFT操作和控件UI操作
        /// <summary>
        /// 显示EQ界面
        /// </summary>
        public void ShowEqVisual(int chPos)
        {
            // Channels below 12 hide these controls; channel 12 and above show them.
            for (int i = 0; i < hideEQLbs.Count; i++)
            {
                // The three labels map to list positions 5, 6 and 7 of each EQ control list.
                int j = i + 5;
                hideEQLbs[i].Visibility = chPos < 12 ? Visibility.Hidden : Visibility.Visible;
                hideEQLeds[i].Visibility = chPos < 12 ? Visibility.Hidden : Visibility.Visible;
                spFreqList[j].Visibility = chPos < 12 ? Visibility.Hidden : Visibility.Visible;
                spQfactorList[j].Visibility = chPos < 12 ? Visibility.Hidden : Visibility.Visible;
                spGainList[j].Visibility = chPos < 12 ? Visibility.Hidden : Visibility.Visible;
                filterLists[j].Visibility = chPos < 12 ? Visibility.Hidden : Visibility.Visible;
                bypassLists[j].Visibility = chPos < 12 ? Visibility.Hidden : Visibility.Visible;
            }
        }
        /// <summary>
        /// 响应点击CheckBox ByPass
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBypas_Click(object sender, RoutedEventArgs e)
        {
            CheckBox ckbox = sender as CheckBox;
            // The checkbox Tag holds the band index; it is parsed as a 16-bit integer.
            int eqIndex = Convert.ToInt16(ckbox.Tag);//操作的eq_index--0~1
            ConsoleUtil.Log("eqIndex==========" + eqIndex);
            // A null IsChecked, possible on a three-state checkbox, changes nothing and sends
            // nothing.
            if (ckbox.IsChecked != null)
            {
                // Checked stores ByPass 1, unchecked 0; onFFTMouseMoveEvent ignores drags on bands
                // with ByPass 1.
                device.m_ChanelEdit[chPos].m_eqEdit[eqIndex].ByPass = (byte)((bool)ckbox.IsChecked ? 1 : 0);
                EQParam eqBean = device.m_ChanelEdit[chPos].m_eqEdit[eqIndex];
                if (Conn.mode == 0)
                {
                    if (connect.conn)
                    {
                        connect.NotifySendThread(command.EQ_DSP(eqBean, chPos, eqIndex));
                    }
                    else
                    {
                        myfft.drawOneEQ(device, chPos, eqIndex, true);
                    }
                }
                else if (Conn.mode == 1)
                {
                    danteConn.NotifySendMulThread(command.EQ_DSP(eqBean, chPos, eqIndex));
                }
                else
                {
                    myfft.drawOneEQ(device, chPos, eqIndex, true);
                }
            }
        }
        /// <summary>
        /// 点击选项改变触发事件,选中项..!选中index
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Eqcombox_SelectionChanging(object sender, SelectionChangingEventArgs e)
        {
            // The cancelled change stays shown in the combo but reaches no SelectionChanged
            // handler. The model and the device are updated from cb.SelectedIndex; the unit's echo
            // (503) redraws the curve and spinners.
            e.Cancel = true;
            TComboBox cb = sender as TComboBox;
            // iTg holds the band index of this combo, set outside this class.
            int eqPos = cb.iTg;//返回itag索引
            int selectFilterPos = cb.SelectedIndex;
            // The selected index is stored directly as the band's TypeIndex.
            device.m_ChanelEdit[chPos].m_eqEdit[eqPos].TypeIndex = selectFilterPos;
            if (eqPos < 8)
            {
                SpinnerControl spqfactor = spQfactorList[eqPos];
                // For bands 0..7 any type above 0 disables the Q spinner and type 0 enables it;
                // bands 8 and 9 have no Q handling here.
                if (cb.SelectedIndex > 0)
                {
                    if (spqfactor != null)
                        spqfactor.IsEnabled = false;
                }
                else
                {
                    if (spqfactor != null)
                        spqfactor.IsEnabled = true;
                }
            }
            // The band is read back after the change, so EQ_DSP carries the new type.
            EQParam eqBean = device.m_ChanelEdit[chPos].m_eqEdit[eqPos];
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.EQ_DSP(eqBean, chPos, eqPos));
                }
                else
                {
                    myfft.drawOneEQ(device, chPos, eqPos, true);
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.EQ_DSP(eqBean, chPos, eqPos));
            }
            else
            {
                myfft.drawOneEQ(device, chPos, eqPos, true);
            }
        }


        private void onSpinChangeHandle(object sender, int fvalue, EQFragType etpe, int itg, EventArgs e)
        {
            SpinnerControl sp = sender as SpinnerControl;
            // The spinner Tag selects the field: 0 frequency, 1 Q, 2 gain; itg is the band index.
            // Any other Tag changes nothing yet still sends or redraws the band.
            int type = Convert.ToInt16(sp.Tag);
            int eqPos = itg;//对应的EQPost
            EQParam bean = device.m_ChanelEdit[chPos].m_eqEdit[eqPos];
            switch (type)
            {
                case 1:
                    bean.QIndex = fvalue;
                    break;

                case 2:
                    bean.GainIndex = fvalue;
                    break;

                case 0:
                    bean.FreqIndex = fvalue;
                    break;
            }
            // Same routing as the other handlers; when offline, the curve is redrawn first and
            // then only the spinner that changed.
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.EQ_DSP(bean, chPos, eqPos));
                }
                else
                {
                    myfft.drawOneEQ(device, chPos, eqPos, true);//刷新一个EQ点
                    freshOneEQFromBot(eqPos, type);
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.EQ_DSP(bean, chPos, eqPos));
            }
            else
            {
                myfft.drawOneEQ(device, chPos, eqPos, true);//刷新一个EQ点
                freshOneEQFromBot(eqPos, type);
            }
        }

        public void freshOneEQFromBot(int eqPos, int type)
        {
            // Type 0 refreshes frequency, 2 gain and 1 Q for the chPos channel; any other type
            // refreshes nothing.
            EQParam bean = device.m_ChanelEdit[chPos].m_eqEdit[eqPos];
            ConsoleUtil.Log("TYPE=====" + type);
            if (type == 0)
            {
                spFreqList[eqPos].Value = bean.FreqIndex;
                spFreqList[eqPos].valueTxt = Tables.strFreqTable[bean.FreqIndex];
            }
            else if (type == 2)
            {
                spGainList[eqPos].Value = bean.GainIndex;
                spGainList[eqPos].valueTxt = Tables.strGainTable[bean.GainIndex];
            }
            else if (type == 1)
            {
                spQfactorList[eqPos].Value = bean.QIndex;
                spQfactorList[eqPos].valueTxt = Tables.strQFactorTable[bean.QIndex];
            }
        }

        /// <summary>
        /// 点击FFT控件回调，调整EQ并刷新数据
        /// </summary>
        ///  freqindex：表示频率索引
        ///  gaindex：表示增益索引
        ///  qindex 表示Q的索引，区分--QIndex=-101表示是为了和freqindex、gain区分--QIndex
        /// 根据localType判断EQ的类型，if(localtype==1时，不能操作QIndex)
        /// pkindex:分辨是操作哪一个EQ值，根据Index索引区分
        private void onFFTMouseMoveEvent(int freqindex, int gaindex, int qindex, int pkindex, MouseEventArgs e)
        {
            // pkindex is the band the drawer reports as dragged on the chPos channel.
            EQParam bean = device.m_ChanelEdit[chPos].m_eqEdit[pkindex];
            // Drags on a bypassed band are dropped before any change or send.
            if (bean.ByPass==1)
                return;
            // The drawer marks Q-only drags with freqindex -101 and frequency/gain drags with
            // qindex -100. Q is changed only when TypeIndex is 0; any other combination still
            // sends the unchanged band.
            if (freqindex == -101 && qindex != -100 && bean.TypeIndex == 0)
            {
                bean.QIndex = qindex;
            }
            else if (freqindex != -101 && qindex == -100)
            {
                bean.FreqIndex = freqindex;
                bean.GainIndex = gaindex;
            }
            // As with spinner edits, mode 0 without a connection and modes other than 0 and 1
            // redraw the band and its spinners locally through FreshOneEQALL.
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.EQ_DSP(bean, chPos, pkindex));
                }
                else
                {
                    FreshOneEQALL(chPos, pkindex);
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendThread(command.EQ_DSP(bean, chPos, pkindex));
            }
            else
            {
                FreshOneEQALL(chPos, pkindex);
            }

        }

        //根据FFT刷新一个EQ的所有的值
        public void FreshOneEQALL(int chPos, int eqPos)
        {
            // Redraws the band's curve from the given device and channel, then its spinners.
            myfft.drawOneEQ(device, chPos, eqPos, true);
            freshOneEQFromFFT(device, eqPos);
        }

        /// <summary>
        /// 刷新EQ数据由FFT控件查看
        /// </summary>
        ///<param  name="device">操作的对象不知那个device</param>
        /// <param name="eqPos">控件操作的eqPos是那个EQ对应的</param>
        public void freshOneEQFromFFT(Device device, int eqPos)
        {
            // The band is read from the passed device but at the page's chPos field, not at a
            // passed channel.
            EQParam bean = device.m_ChanelEdit[chPos].m_eqEdit[eqPos];
            // Out-of-range bands and empty lists are ignored, so this is harmless before
            // initWidget has run.
            if (eqPos < CEQ_MAX)
            {
                if (spFreqList.Count > 0 && spGainList.Count > 0 && spQfactorList.Count > 0)
                {
                    spFreqList[eqPos].Value = bean.FreqIndex;
                    spFreqList[eqPos].valueTxt = Tables.strFreqTable[bean.FreqIndex];
                    // Bands 8 and 9 get only their frequency spinner updated.
                    if (eqPos < EQNum)
                    {
                        spGainList[eqPos].Value = bean.GainIndex;
                        spGainList[eqPos].valueTxt = Tables.strGainTable[bean.GainIndex];
                        spQfactorList[eqPos].Value = bean.QIndex;
                        spQfactorList[eqPos].valueTxt = Tables.strQFactorTable[bean.QIndex];
                    }
                }
            }

        }
        //flat按钮操作
        /// <summary>
        /// 平坦所有的按钮操作
        /// </summary>
        public void freshAllEQBotFlat(int chPos)
        {
            // Differs from FreshAllEQBotForCh only in setting every filter combo back to index 0
            // instead of the band's TypeIndex. Both index all ten entries of spFreqList and
            // filterLists, so those lists need CEQ_MAX entries.
            for (int i = 0; i < CEQ_MAX; i++)
            {
                EQParam bean = device.m_ChanelEdit[chPos].m_eqEdit[i];
                spFreqList[i].Value = bean.FreqIndex;
                spFreqList[i].valueTxt = Tables.strFreqTable[bean.FreqIndex];
                if (i < 8)
                {
                    spGainList[i].Value = bean.GainIndex;
                    spGainList[i].valueTxt = Tables.strGainTable[bean.GainIndex];
                    spQfactorList[i].Value = bean.QIndex;
                    spQfactorList[i].valueTxt = Tables.strQFactorTable[bean.QIndex];
                    bypassLists[i].IsChecked = bean.ByPass > 0 ? true : false;
                }
                // Resetting the combo selection here only touches the UI; the model's TypeIndex is
                // whatever setUser_EQFlat left.
                filterLists[i].setSelectindex(0);
            }
        }
        /// <summary>
        /// 刷新所有的滤波器类型
        /// </summary>
        public void FreshAllEQBotForCh(int chPos)
        {
            // Loads all bands of chPos into their spinners, bypass boxes and filter combos.
            for (int i = 0; i < CEQ_MAX; i++)
            {
                EQParam bean = device.m_ChanelEdit[chPos].m_eqEdit[i];
                spFreqList[i].Value = bean.FreqIndex;
                spFreqList[i].valueTxt = Tables.strFreqTable[bean.FreqIndex];
                if (i < 8)
                {
                    spGainList[i].Value = bean.GainIndex;
                    spGainList[i].valueTxt = Tables.strGainTable[bean.GainIndex];
                    spQfactorList[i].Value = bean.QIndex;
                    spQfactorList[i].valueTxt = Tables.strQFactorTable[bean.QIndex];
                    bypassLists[i].IsChecked = bean.ByPass > 0 ? true : false;
                }
                // Sets the combo to the stored TypeIndex.
                filterLists[i].setSelectindex(bean.TypeIndex);
            }
        }
        #endregion
        #endregion

        #region 响应界面的绑定操作


        private void eq_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }


        private void PloarityBtn_Click(object sender, RoutedEventArgs e)
        {
            // Toggles between 0 and 1; a value other than 0 becomes 0.
            device.m_ChanelEdit[chPos].invert = device.m_ChanelEdit[chPos].invert == 0 ? 1 : 0;
            int invert = device.m_ChanelEdit[chPos].invert;
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.CMD_Invert(device, chPos));
                }
                else
                {
                    FreshInvert(chPos);
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.CMD_Invert(device, chPos));
            }
            else
            {
                FreshInvert(chPos);
            }
        }
        /// <summary>
        /// 刷新反向器
        /// </summary>
        public void FreshInvert(int chPos)
        {
            int invert = device.m_ChanelEdit[chPos].invert;
            BrushUtil.FreshBtnColor(btnInvert, invert, 6);
            // Invert 0 shows "0°"; every other value shows "180°".
            txtInvert.Text = invert == 0 ? "0°" : "180°";
        }

        /// <summary>
        /// 48VBtn按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_48V_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the flag; only 1 turns off, any other value becomes 1. DC48V is sent with
            // the whole device rather than a channel.
            device.m_ChanelEdit[chPos].DC48VFlag = device.m_ChanelEdit[chPos].DC48VFlag == 1 ? 0 : 1;
            int DC48VFlag = device.m_ChanelEdit[chPos].DC48VFlag;
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.DC48V(device));
                }
                else
                {
                    BrushUtil.FreshBtnColor(dc48VBtn, DC48VFlag == 0 ? 1 : 0, 6);
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.DC48V(device));
            }
            else
            {
                BrushUtil.FreshBtnColor(dc48VBtn, DC48VFlag == 0 ? 1 : 0, 6);
            }
        }
        /// <summary>
        /// 刷新所有的数据
        /// </summary>
        /// <param name="chPos"></param>
        public void freshAllData(int chPos)
        {
            // Must come first: every later refresh, and every later edit handler, uses the chPos
            // field.
            this.chPos = chPos;
            // Draws all bands for the channel before the spinners are filled from the same model.
            myfft.drawEQ(device, chPos);
            FreshAllEQBotForCh(chPos);
            Fresh48V(chPos);
            UpdateSensitivity(chPos);
            FreshInvert(chPos);
            UpdateAllBypass(chPos);
            UpdateDelayValueAndPass(chPos);
            // Both limiter blocks are redrawn, gate then compressor.
            FreshAllGateComp(GATE);
            FreshAllGateComp(COMP);
        }

        /// <summary>
        /// 刷新48V数据
        /// </summary>
        public void Fresh48V(int chPos)
        {
            int DC48VFlag = device.m_ChanelEdit[chPos].DC48VFlag;
            // The colour index is the inverse of the flag, matching the REC_48V branch.
            BrushUtil.FreshBtnColor(dc48VBtn, DC48VFlag == 0 ? 1 : 0, 6);
        }

        /// <summary>
        /// 平坦处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Flat_Click(object sender, RoutedEventArgs e)
        {
            // setUser_EQFlat changes the model before sending, so EQ_FLAT and the local redraw
            // both see the flattened bands.
            device.setUser_EQFlat(chPos);//按钮用
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.EQ_FLAT(chPos));
                }
                else
                {
                    UpdateAllEQFlat(chPos);
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.EQ_FLAT(chPos));
            }
            else
            {
                UpdateAllEQFlat(chPos);
            }
        }
        private void Dsp_Load(object sender, RoutedEventArgs e)
        {
            ConsoleUtil.Log("Dsp_Load...chPos======="+device.chPos);
            chManager = ChannelManager.getInstance();
            // Reruns initDefault, so the controls reflect device.chPos each time this handler
            // runs.
            initDefault();
        }
        public void UpdateAllEQFlat(int chPos)
        {
            // Redraws the whole curve and then resets every band control, including filter combos
            // to index 0.
            myfft.drawEQ(device, chPos);
            freshAllEQBotFlat(chPos);
        }
        /// <summary>
        /// 压限门的平坦点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Gate_Comp_Flat(object sender, RoutedEventArgs e)
        {
            Button tbt = sender as Button;
            int type = Convert.ToInt16(tbt.Tag);
            // The button Tag chooses the block: GATE (0) flattens the gate and any other value the
            // compressor, before the send or local redraw.
            FlatGateCompData(type);
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    if (type == GATE)
                        connect.NotifySendThread(command.IN_GATE_EXP(device, chPos));
                    else
                        connect.NotifySendThread(command.COM_DYN(device, chPos));
                }
                else
                {
                    FreshAllGateComp(type);
                }
            }
            else if (Conn.mode == 1)
            {
                if (type == GATE)
                    danteConn.NotifySendMulThread(command.IN_GATE_EXP(device, chPos));
                else
                    danteConn.NotifySendMulThread(command.COM_DYN(device, chPos));
            }
            else
            {
                FreshAllGateComp(type);
            }
        }
        //压限门的bypass按钮
        private void Gate_Comp_Bypass_Click(object sender, RoutedEventArgs e)
        {
            Button tbt = sender as Button;
            int type = Convert.ToInt16(tbt.Tag);
            // The Tag picks the block; limit_bypas toggles between 0 and 1, with any nonzero value
            // becoming 0.
            LimitEdit limitData = type == GATE ? device.m_ChanelEdit[chPos].gateExpData : device.m_ChanelEdit[chPos].dynLimitData;
            limitData.limit_bypas = limitData.limit_bypas == 0 ? (byte)1 : (byte)0;
            int limitBypasVar = limitData.limit_bypas;
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    if (type == GATE)
                        connect.NotifySendThread(command.IN_GATE_EXP(device, chPos));
                    else
                        connect.NotifySendThread(command.COM_DYN(device, chPos));
                }
                else
                {
                    if (type == GATE)
                    {
                        BrushUtil.FreshBtnColor(gateBypass, limitBypasVar, 1);
                        freshEnable(gd_gate_ctrl, limitBypasVar);
                    }
                    else
                    {
                        BrushUtil.FreshBtnColor(compBypass, limitBypasVar, 1);
                        freshEnable(gd_comp_ctrl, limitBypasVar);
                        freshEnable(dynGSlider, limitBypasVar);
                    }
                }
            }
            else if (Conn.mode == 1)
            {
                if (type == GATE)
                    danteConn.NotifySendMulThread(command.IN_GATE_EXP(device, chPos));
                else
                    danteConn.NotifySendMulThread(command.COM_DYN(device, chPos));
            }
            else
            {
                if (type == GATE)
                {
                    BrushUtil.FreshBtnColor(gateBypass, limitBypasVar, 1);
                    freshEnable(gd_gate_ctrl, limitBypasVar);
                }
                else
                {
                    BrushUtil.FreshBtnColor(compBypass, limitBypasVar, 1);
                    freshEnable(gd_comp_ctrl, limitBypasVar);
                    freshEnable(dynGSlider, limitBypasVar);
                }
            }

        }
        ///延迟bypass按钮
        private void Delay_Bypass_Click(object sender, RoutedEventArgs e)
        {
            // delayPower toggles between 0 and 1 and is sent through the same IN_DELAY command as
            // the delay value.
            device.m_ChanelEdit[chPos].delayPower = device.m_ChanelEdit[chPos].delayPower == 0 ? 1 : 0;
            int delaybypasVar = device.m_ChanelEdit[chPos].delayPower;
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.IN_DELAY(chPos));
                }
                else
                {
                    UpdateDelayBypass(chPos);
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.IN_DELAY(chPos));
            }
            else
            {
                UpdateDelayBypass(chPos);
            }
        }
        /// <summary>
        /// 刷新延迟的界面
        /// </summary>
        /// <param name="chPos"></param>
        public void UpdateDelayBypass(int chPos)
        {
            int bypas = device.m_ChanelEdit[chPos].delayPower;
            BrushUtil.FreshBtnColor(delayByPassBtn, bypas, 1);
            freshEnable(st_delay, bypas);
        }
        /// <summary>
        /// 点击所有的ByPass
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void All_Bypass_Click(object sender, RoutedEventArgs e)
        {
            // eqAll_bypas toggles between 0 and 1 for the chPos channel.
            device.m_ChanelEdit[chPos].eqAll_bypas = device.m_ChanelEdit[chPos].eqAll_bypas == 0 ? 1 : 0;
            int eqAlbypassVar = device.m_ChanelEdit[chPos].eqAll_bypas;
            EQParam eqBean = device.m_ChanelEdit[chPos].m_eqEdit[0];
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    // The all-bypass change goes out inside an EQ_DSP command built from band 0 of
                    // this channel.
                    connect.NotifySendThread(command.EQ_DSP(eqBean, chPos, 0));//最后一个参数前端是没用的参数
                }
                else
                {
                    UpdateAllBypass(chPos);
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.EQ_DSP(eqBean, chPos, 0));//最后一个参数前端是没用的参数
            }
            else
            {
                UpdateAllBypass(chPos);
            }
        }
        /// <summary>
        /// 更新所有的bypass按钮和相对应的ui
        /// </summary>
        /// <param name="chPos"></param>
        public void UpdateAllBypass(int chPos)
        {
            // A value of 1 colours the all-bypass button and disables the curve and every EQ
            // control.
            int alabypassVar = device.m_ChanelEdit[chPos].eqAll_bypas;
            BrushUtil.FreshBtnColor(allByPassBtn, alabypassVar, 1);
            FreshAllbypassStatus(alabypassVar);
        }
        public void FreshAllbypassStatus(int allBypass)
        {
            // The filter area, the EQ grid and the FFT drawer are disabled together, so no band
            // can be edited while all-bypass is on.
            freshEnable(this.gd_hlp, allBypass);
            freshEnable(Sp_GridEQ, allBypass);
            freshEnable(fftfrawer, allBypass);
        }
        public void freshEnable(FrameworkElement obj, int flag)
        {
            // Only a flag of exactly 1 disables and dims the element to opacity 0.7; every other
            // value enables it at full opacity.
            obj.IsEnabled = flag == 1 ? false : true;
            obj.Opacity = flag == 1 ? 0.7 : 1;
        }
        #endregion
    }
}
