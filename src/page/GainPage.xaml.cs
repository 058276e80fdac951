/*
 * Runs a 24-channel gain page with 12 input strips and 12 output strips, each having a name
 * button, a mute button, a level meter, a fader and a dB text box. Controls are found by XAML name
 * and kept in lists and arrays indexed by channel. Construction must run initPage, which fetches
 * the manager singletons, before initData, because initData uses the device manager to pick the
 * current device. Gain and mute edits are written into the current device's channel edit table,
 * then either sent as a command over the active connection mode or, when nothing is sent, drawn
 * straight onto the control. Window messages received under the name GainPage, and the page's load
 * and visibility events, pull device state back into the controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using CommLibrary;
using Lib.Controls;
using LanleVio.bean;
using LanleVio.Util;

namespace LanleVio.page
{
    /// <summary>
    /// GainPage.xaml 的交互逻辑
    /// </summary>
    public partial class GainPage : System.Windows.Controls.Page
    {
        /// <summary>
        /// Direction codes passed to CMD_Gain; channel indexes below 12 map to IN and the rest to
        /// OUT.
        /// </summary>
        public const Int32 IN = 0;
        public const Int32 OUT = 1;

        private PageManager pageManager;
        private ChannelManager chManager;
        private Connect connect;
        private DanteConn danteConn;
        private Command command;

        /// <summary>
        /// Twelve input strips (indexes 0 to 11) followed by twelve output strips (12 to 23); every
        /// per-channel list and array here is sized or filled to this count.
        /// </summary>
        public const Int32 MAX_CHANNEL = 24;
        /// <summary>
        /// initChannelBarData fills the name-button, mute-button and meter lists in channel order,
        /// so a list index equals a channel index.
        /// </summary>
        List<System.Windows.Controls.Button> btnLists;
        List<System.Windows.Controls.Button> muteLists;
        Int32[] muteFlags;
        /// <summary>
        /// initialFaderSlider fills the slider and text-box arrays by channel index; a slider slot
        /// stays null if no control of that name is found.
        /// </summary>
        Cs_Slider[] sliders;
        List<CMeter> sigMeters;
        TextBox[] ch_TextBox;
        /// <summary>
        /// Receives window messages under the name GainPage; WindowMsg_receiverWndProc is attached
        /// to it in initData.
        /// </summary>
        private MessageReceiver m_MsgRecver;
        private DeviceManager devManager;
        private Device device;

        public GainPage()
        {
            InitializeComponent();
            init();
        }
        /// <summary>
        /// Order matters: initData reads devManager, which initPage sets, and the control lists
        /// must be filled before FreshAllSigMeters and FreshBtnBg read them; channel 0 starts
        /// highlighted.
        /// </summary>
        public void init()
        {
            initPage();
            initData();
            initChannelBarData();
            initialFaderSlider();
            FreshAllSigMeters();
            FreshBtnBg(btnLists, 0);
        }

        //  初始化变量数据
        public void initData()
        {
            // The working device is the main device at the manager's current position; later
            // handlers replace this reference.
            device = devManager.GetMainDev(devManager.curDevPos);
            btnLists = new List<System.Windows.Controls.Button>();
            muteLists = new List<System.Windows.Controls.Button>();
            sigMeters = new List<CMeter>();
            muteFlags = new Int32[MAX_CHANNEL];
            sliders = new Cs_Slider[MAX_CHANNEL];
            ch_TextBox = new TextBox[MAX_CHANNEL];
            m_MsgRecver = new MessageReceiver("GainPage");
            m_MsgRecver.WndProc += WindowMsg_receiverWndProc;

            IsVisibleChanged += Visibility_Change_Event;
        }
        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is true when the page becomes visible; the device is re-read so names
            // reflect a device chosen while the page was hidden.
            if ((Boolean)(e.NewValue))
            {
                ConsoleUtil.Log("gain 可见");
                device = devManager.GetMainDev(devManager.curDevPos);
                UpdateAllChNames();
            }
        }

        //  页面重绘初始化
        public void initDefault()
        {
            // Redraws mute colours, faders with their dB text, and channel names from the current
            // device; Gain_Load calls this once the page is loaded.
            ConsoleUtil.Log("-------gain page initDefault------");
            FreshAllMute();
            UpdateAllSliderGain();
            UpdateAllChNames();

        }
        public void UpdateDevice(Device device)
        {
            // Only swaps the device reference; controls show the new device after the next
            // refresh.
            this.device = device;
        }

        //  更新所有通道名称
        public void UpdateAllChNames()
        {
            // Assumes the device's strChNames has at least 24 entries; the name goes into both the
            // button text and its tooltip.
            for (Int32 i = 0; i < MAX_CHANNEL; i++)
            {
                btnLists[i].Content = device.strChNames[i];
                btnLists[i].ToolTip = device.strChNames[i];
            }
        }

        //用于初始化控件,变量,页面总体接口,再添加更多页面后，需要放到对应页面中
        public void initPage()
        {
            pageManager = PageManager.getInstance();
            devManager = DeviceManager.getInstance();
            chManager = ChannelManager.getInstance();
            connect = Connect.getInstance();
            command = Command.getInstance();
            danteConn = DanteConn.getInstance();
        }

        private void WindowMsg_receiverWndProc(Object sender, MessageEventArgs e)
        {
            // Both message ids carry a COPYDATASTRUCT in lParam. preWph picks the refresh, and
            // preWpl is the channel index for RESET_CH_NAME.
            if (e.Message == Common.MY_WM_COPY)
            {
                COPYDATASTRUCT cd = new COPYDATASTRUCT();
                // Copies the structure out of unmanaged memory at lParam, so the pointer must be
                // valid while this handler runs.
                cd = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, cd.GetType());
                switch (cd.preWph)
                {
                    case Common.REC_MUTE:
                        FreshAllMute();
                        break;
                    case Common.REC_GAIN:
                        UpdateAllSliderGain();
                        break;

                    case Common.RESET_CH_NAME:
                        Int32 pos = cd.preWpl;
                        UpdateChName(pos);
                        break;
                    case Common.FRESH_RECALL:
                    case 588:
                        // Runs only when a device position is selected (non-negative); it then
                        // switches to devManager.curDevice and redraws mute, gain and names
                        // together.
                        if (devManager.curDevPos >= 0)
                        {
                            device = devManager.curDevice;
                            FreshAllMute();
                            UpdateAllSliderGain();
                            UpdateAllChNames();
                        }
                        break;
                    case 99:
                        FreshAllSigMeters();
                        break;
                    case 190:
                        // Only replaces the device reference; no control is redrawn for this
                        // message.
                        UpdateDevice(devManager.GetMainDev(devManager.curDevPos));
                        break;
                }
            }
            else if (e.Message == 502)
            {
                COPYDATASTRUCT cd = new COPYDATASTRUCT();
                cd = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, cd.GetType());
                Int32 wph = cd.preWph;
                switch (wph)
                {
                    // Under this message id only wph 509 is handled, refreshing mute and fader
                    // state but not channel names.
                    case 509:
                        FreshAllMute();
                        UpdateAllSliderGain();
                        break;
                }
            }
        }

        // 更新所有音量表
        public void FreshAllSigMeters()
        {
            // There are 24 meters after initChannelBarData, each taking the device's sigMeter
            // value at the same index.
            for (Int32 i = 0; i < sigMeters.Count; i++)
            {
                sigMeters[i].posvalue = device.meter.sigMeter[i];
            }
        }

        public void UpdateChName(Int32 pos)
        {
            // Guards against an unfilled list but not the range; pos, taken from preWpl, must be 0
            // to 23.
            if (btnLists!=null)
            {
                btnLists[pos].Content = device.strChNames[pos];
                btnLists[pos].ToolTip = device.strChNames[pos];
            }
        }

        //  初始化通道bar
        public void initChannelBarData()
        {
            String btnStr = "";
            String muteStr = "";
            String sigMeterStr;
            CMeter c = null;
            Button chBtn = null;
            Button muteBtn = null;

            for (Int32 i = 0; i < MAX_CHANNEL; i++)
            {
                btnStr = String.Format("ichbtn_{0}", i);
                muteStr = String.Format("imute_{0}", i);
                sigMeterStr = String.Format("iMeter_{0}", i);
                // Controls are looked up by naming pattern, for example ichbtn_3, imute_3 and
                // iMeter_3 for channel 3.
                chBtn = (Button)this.FindName(btnStr);
                muteBtn = (Button)this.FindName(muteStr);
                c = (CMeter)this.FindName(sigMeterStr);

                btnLists.Add(chBtn);
                muteLists.Add(muteBtn);
                sigMeters.Add(c);

                // Labels follow the channel index: i = 4 gives IN05, and i = 15 gives pos 4 and
                // OUT04. The ternaries yield i + 1 and i − 11 for every index, including 0 and 12.
                if (i < 12)
                {
                    String prefix = "IN";
                    Int32 pos = (i == 0) ? 1 : i + 1;
                    chBtn.Content = ConvertText(prefix, pos);
                }
                else
                {
                    String prefix = "OUT";
                    Int32 pos = (i == 12) ? 1 : i - 12 + 1;
                    chBtn.Content = ConvertText(prefix, pos);
                }
            }
        }

        private void ichbtn_Click(object sender, RoutedEventArgs e)
        {
            Button chBtn = sender as Button;
            // The button Tag is the channel index. It becomes the device's chPos, the button is
            // highlighted and the label updated, then message 501 is sent with zero parameters to
            // the receiver named DspPage.
            Int32 pos = System.Convert.ToInt16(chBtn.Tag);
            device.chPos = pos;
            FreshBtnBg(btnLists, pos);
            UpdateLbChannel(pos);

            CommonUtil.sendMsgWithoutData("DspPage", 501, 0, 0);
        }

        public void UpdateLbChannel(Int32 pos)
        {
            // This uses the fixed Tables.CH_NAMES, not the device's strChNames, so renamed channels
            // still show their table name here.
            lb_ch.Content = Tables.CH_NAMES[pos];
        }

        //channel 按钮  改名
        private void ichbtn_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            //实例化 NameWindow 窗口
            NameWindow nw = new NameWindow(1);
            // Opens the rename window modally, so this handler blocks until it closes; the page
            // redraws nothing itself afterward.
            nw.ShowDialog();
        }

        private void ichEd_LostFocus(object sender, RoutedEventArgs e)
        {
            // Whatever was typed, leaving the box rewrites it from the stored gain, so text not
            // committed with Enter, or that failed to parse, is replaced by the current value.
            TextBox textBox = sender as TextBox;
            Int32 pos = System.Convert.ToInt16(textBox.Tag);
            textBox.Background = Brushes.Transparent;
            textBox.Foreground = Brushes.Black;
            textBox.IsReadOnly = true;

            textBox.Text = GetGainValue(device.m_ChanelEdit[pos].chGain);
        }

        private void ichEd_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                System.Windows.Controls.TextBox textBox = sender as System.Windows.Controls.TextBox;
                Int32 pos = System.Convert.ToInt16(textBox.Tag);

                Double value = 0;
                String text = textBox.Text.Trim();
                if (Double.TryParse(text, out value))
                {
                    // Input is bounded by -80 and 15 dB, then turned into half-dB steps above -80.
                    // For example, -10 dB gives (−10 + 80) × 2 = 140 and 15 dB gives 190. The int
                    // cast drops fractions, so -10.3 dB gives 139.
                    Double fvalue = CommonUtil.checkAvalibleInput(value, -80, 15);
                    //转化成通讯规定的数值
                    int ivalue = (int)((fvalue + 80) * 2);
                    device.m_ChanelEdit[pos].chGain = ivalue;

                    // Indexes 0 to 11 send an input gain command and 12 to 23 an output one.
                    Int32 inOut = (pos < 12) ? IN : OUT;

                    //发送数据
                    if (Conn.mode == 0)
                    {
                        // In mode 0 the command goes through connect only when connected;
                        // otherwise, as in any mode other than 0 or 1, the fader and text are
                        // updated locally. Mode 1 always sends over danteConn with no local
                        // update.
                        if (connect.conn)
                        {
                            connect.NotifySendThread(command.CMD_Gain(inOut));
                        }
                        else
                        {
                            updateSingleSlider(pos, ivalue);
                        }
                    }
                    else if (Conn.mode == 1)
                    {
                        danteConn.NotifySendMulThread(command.CMD_Gain(inOut));
                    }
                    else
                    {
                        updateSingleSlider(pos, ivalue);
                    }
                }


                // The box returns to its read-only display look even when parsing failed and
                // nothing was stored.
                textBox.IsReadOnly = true;
                textBox.Background = Brushes.Transparent;
                textBox.Foreground = Brushes.Black;
            }
        }

        //ICHmute mute切换函数
        private void imute_Click(object sender, RoutedEventArgs e)
        {
            Button imute = sender as Button;
            int pos = System.Convert.ToInt16(imute.Tag);

            // Toggles the stored mute: 0 becomes 1, and any other value becomes 0.
            device.m_ChanelEdit[pos].chMute = (device.m_ChanelEdit[pos].chMute == 0) ? 1 : 0;

            //发送数据
            if (Conn.mode == 0)
            {
                // Same send pattern as gain: the button colour is repainted locally only when no
                // command is sent.
                if (connect.conn)
                {
                    connect.NotifySendThread(command.CMD_Mute());
                }
                else
                {
                    FreshMuteBg(muteLists, pos);
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.CMD_Mute());
            }
            else
            {
                FreshMuteBg(muteLists, pos);
            }
        }

        //ED 小框文本框 的双击 用户输入
        private void edChanelDoubleClick(object sender, MouseButtonEventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            // Clears the box and makes it editable; Enter or losing focus locks it again.
            txtBox.Clear();
            txtBox.IsReadOnly = false;
            txtBox.Foreground = Brushes.Black;
            txtBox.Background = Brushes.White;
            txtBox.Focus();  //获取焦点
        }
        private void Button_Scroll(object sender, RoutedEventArgs e)
        {
            Button scrolBtn = sender as Button;
            // The button Tag, 0 to 3, selects which half of the input or output strips is shown.
            Int32 pos = System.Convert.ToInt16(scrolBtn.Tag);
            ShowGainBarVisual(pos);

        }

        //根据按钮切换显示的通道组,0、1切换输入通道的前后两组,
        //2、3切换输出通道的前后两组
        public void ShowGainBarVisual(Int32 pos)
        {
            // Each case touches only its own pair of panels, so the input and output halves switch
            // independently; other values change nothing.
            if (pos == 0)
            {
                stack_left_1.Visibility = Visibility.Visible;
                stack_left_2.Visibility = Visibility.Hidden;
            }
            else if (pos == 1)
            {
                stack_left_1.Visibility = Visibility.Hidden;
                stack_left_2.Visibility = Visibility.Visible;
            }
            else if (pos == 2)
            {
                stack_right_1.Visibility = Visibility.Visible;
                stack_right_2.Visibility = Visibility.Hidden;
            }
            else if (pos == 3)
            {
                stack_right_1.Visibility = Visibility.Hidden;
                stack_right_2.Visibility = Visibility.Visible;
            }
        }

        //  部分方法
        public String ConvertText(String name, Int32 pos)
        {
            // Pads to two digits: ConvertText("OUT", 7) gives OUT07, while ConvertText("IN", 12)
            // gives IN12.
            if (pos < 10)
                return name + "0" + pos;
            else
                return name + pos;
        }

        //  更新通道背景色
        public void FreshBtnBg(List<Button> btnLists, Int32 pos)
        {
            if (btnLists != null)
            {
                for (Int32 i = 0; i < btnLists.Count; i++)
                {
                    // Brush 6 marks the selected channel and brush 5 all others; a pos outside the
                    // list leaves every button on brush 5.
                    btnLists[i].Background = (i == pos) ? BrushUtil.GetBrush(6) : BrushUtil.GetBrush(5);
                }
            }
        }

        // 刷新单个mute按钮
        public void FreshMuteBg(List<Button> muteLists, Int32 pos)
        {
            // The stored mute value and colour mode 1 go to BrushUtil.FreshBtnColor for the one
            // button at pos.
            Int32 curMute = device.m_ChanelEdit[pos].chMute;
            if (muteLists != null && muteLists.Count > 0)
            {
                BrushUtil.FreshBtnColor(muteLists[pos], curMute, 1);
            }
        }

        // 刷新所有mute按钮
        public void FreshAllMute()
        {
            if (muteLists != null && muteLists.Count > 0)
            {
                for (Int32 i = 0; i < muteLists.Count; i++)
                {
                    // Assumes m_ChanelEdit has at least as many entries as there are mute buttons.
                    int curMute = device.m_ChanelEdit[i].chMute;
                    BrushUtil.FreshBtnColor(muteLists[i], curMute, 1);
                }
            }
        }

        //  初始化 控件 增益表 //
        private void initialFaderSlider()
        {
            String sliderStr = null;
            String chStr = null;
            Cs_Slider slider = null;
            TextBox txtBox = null;

            for (Int32 i = 0; i < MAX_CHANNEL; i++)
            {
                sliderStr = String.Format("islider_{0}", i);
                slider = (Cs_Slider)this.FindName(sliderStr);

                if (slider != null)
                {
                    // Only a found slider gets the value-changed handler, which routes user moves
                    // to ChanelSliderValue.
                    sliders[i] = slider;
                    slider.OnKaCs_SliderValueChanged += ChanelSliderValue;
                }

                chStr = String.Format("ichEd_{0}", i);
                txtBox = (TextBox)this.FindName(chStr);
                // The Tag holds the channel index, which ichEd_LostFocus and ichEd_KeyDown read
                // back to find the channel.
                txtBox.Tag = i;
                if (txtBox != null)
                {
                    ch_TextBox[i] = txtBox;
                }
            }
        }

        //增益 // 通道
        private void ChanelSliderValue(object sender, Int32 value)
        {
            Cs_Slider slider = sender as Cs_Slider;
            // The channel index comes from the slider's own iTag, not from its slot in the sliders
            // array.
            Int32 index = slider.iTag;
            // The raw slider value is stored unchanged, on the same half-dB scale that
            // GetGainValue converts back.
            device.m_ChanelEdit[index].chGain = value;

            Int32 inOut = (index < 12) ? IN : OUT;

            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.CMD_Gain(inOut));
                }
                else
                {
                    updateSingleSlider(index, value);
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.CMD_Gain(inOut));
            }
            else
            {
                updateSingleSlider(index, value);
            }
        }

        //更新单个增益
        public void updateSingleSlider(int chindex, int gain)
        {
            Cs_Slider s = sliders[chindex];
            s.ValueNum = gain;

            // Inverse of the Enter conversion: gain 140 gives 0.5 × 140 − 80 = −10 and text -10dB,
            // while 161 gives 0.5dB.
            double dvalue = 0.5 * gain - 80;
            String str1 = String.Format("{0}dB", dvalue);
            TextBox textBox = ch_TextBox[chindex];
            textBox.Text = str1;
        }

        // 窗体 初始化load
        private void Gain_Load(object sender, RoutedEventArgs e)
        {
            // Re-fetches the channel manager, then redraws all strips from the current device.
            chManager = ChannelManager.getInstance();
            initDefault();
        }

        private void ichbtn_Click(object sender, MouseButtonEventArgs e)
        {
        }

        public String GetGainValue(Int32 gain)
        {
            // Odd gains give half-dB text: 1 gives -79.5dB and 0 gives -80dB.
            Double dvalue = 0.5 * gain - 80;
            return String.Format("{0}dB", dvalue);
        }

        //更新 对应的所有 增益表
        public void UpdateAllSliderGain()
        {
            // After initData the sliders array always has 24 slots, so every channel's fader and
            // its text box at the same index are refreshed.
            if (sliders != null && sliders.Count() > 0)
            {
                for (Int32 i = 0; i < sliders.Count(); i++)
                {
                    Int32 curGain = device.m_ChanelEdit[i].chGain;

                    sliders[i].ValueNum = curGain;
                    ch_TextBox[i].Text = GetGainValue(curGain);
                }
            }
        }
    }
}
