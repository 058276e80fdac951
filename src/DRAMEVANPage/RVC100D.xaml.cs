/*
 * Drives a WPF page that shows and edits one device's channel names, flags and settings, and
 * exchanges them with the device through the shared mCVASData structures. Two layouts share
 * MainGrid. UpdateUI adds two title blocks, then one horizontal panel per left channel and then
 * per right channel, and the helpers for channel i rely on that order by indexing
 * MainGrid.Children[i + 2]. UpdateUI_30600ex instead hosts a single RVC100D_3606oEX control and
 * sets total to zero, so those channel loops do nothing. Button handlers copy the UI into the
 * data, send a save, recall or default command, then start a DispatcherTimer that repeats it each
 * tick until EndRecall stops all timers.
 */
#define DEBUG
using CommLibrary;
using CSFileIO;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using static LanleVio.AVSCLASS.CVASData;
using LanleVio.bean;
using VAS3000.common;
using LanleVio.common.Messenger;
using VAS3000.Adapter;
using LanleVio.Util;
using System.Windows.Media;
using LanleVio.UICtrl;

namespace LanleVio.DRAMEVANPage
{
    /// <summary>
    /// RVC100D.xaml 的交互逻辑
    /// </summary>
    public partial class RVC100D : Page
    {

        private bool islock = false;

        /// <summary>
        /// Device address sent with every command; the constructor builds it from the high and low
        /// id bytes, e.g. HDevId 1 and LDevId 5 give 1 * 256 + 5 = 261.
        /// </summary>
        public int DeviceID { get; internal set; }
        internal int AppID;

        private int total;//最大通道总数
        private int left;//左侧通道数量
        private int right;//右侧通道数量

        private Connect connect;
        private DanteConn danteConn;
        private Command  command;
        private LanleVio.bean.Device device;
        private DeviceManager devManager;

        private string[] defaultpassword = new string[] { "<password>" };

        private DispatcherTimer recallListenTimer = new DispatcherTimer();
        private DispatcherTimer DataSenderTimer = new DispatcherTimer();
        private DispatcherTimer Data_Default_SenderTimer = new DispatcherTimer();

        List<string> rvcDevList = new List<string>();

        /// <summary>
        /// The RVC100D_3606oEX control most recently built by UpdateUI_30600ex; the save and load
        /// handlers read its selected index and channel checks when it is not null.
        /// </summary>
        public LanleVio.UICtrl.RVC100D_3606oEX RVC100D_3606OEX;
        /// <summary>
        /// Selected index of the hosted control, kept across rebuilds: the save and load handlers
        /// read it back before the grid is rebuilt, UpdateUI_30600ex passes it to the new control,
        /// and Default_Click resets it to 0.
        /// </summary>
        public int Current_Index = 0;
        public RVC100D()
        {
            InitializeComponent();
            InitTimer();
            Unloaded += RVC100DPage_Unloaded;
            connect = LanleVio.Util.Connect.getInstance();
            danteConn = LanleVio.Util.DanteConn.getInstance();
            command = LanleVio.Util.Command.getInstance();
            devManager = DeviceManager.getInstance();
            // AppID and DeviceID are taken from the current sub-device once here; ReLoad later
            // overwrites them, using DeviceId directly instead of the high and low bytes.
            device = devManager.curSubDevice;
            AppID = device.AppId;
            DeviceID = ((device.HDevId) * 256) + device.LDevId;
            // Both refresh callbacks queue their UI work through Dispatcher.BeginInvoke, so they
            // can be triggered from the messenger without touching controls directly.
            Messenger_Comm.Register("Refersh_RVC_100DPage_A6", new Action(fresh_rvc100d_3060oex));
            Messenger_Comm.Register("Refersh_RVC_100DPage", new Action(RefreshPage));

            // The page starts in the hosted-control layout, so total is 0 until RefreshPage reads
            // channel counts.
            fresh_rvc100d_3060oex();
        }
        /// <summary>
        /// 页面unload动作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RVC100DPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops every repeating timer so no save, recall or default command keeps being resent
            // after the page is gone.
            EndRecall();
        }
        private void InitTimer()
        {
            if (recallListenTimer == null) recallListenTimer = new DispatcherTimer();
            // Each tick of this timer resends the recall command every 5 seconds until EndRecall
            // stops it.
            recallListenTimer.Interval = new TimeSpan(0, 0, 0, 5, 0);
            recallListenTimer.Tick += recallListenTimer_Tick;

            if (DataSenderTimer == null) DataSenderTimer = new DispatcherTimer();
            // Each tick resends the save-scene command every 5 seconds until EndRecall stops it.
            DataSenderTimer.Interval = new TimeSpan(0, 0, 0, 5, 0);
            DataSenderTimer.Tick += DataSenderTimer_Tick;

            if (Data_Default_SenderTimer == null) Data_Default_SenderTimer = new DispatcherTimer();
            // The default command is repeated on a longer 10-second period.
            Data_Default_SenderTimer.Interval = new TimeSpan(0, 0, 0, 10, 0);
            Data_Default_SenderTimer.Tick += Data_Default_SenderTimer_Tick;
        }

        public void RefreshPage()
        {
            // Runs on the page's dispatcher: reads the left/right channel counts from the data,
            // rebuilds the channel panels, fills their texts and checks from the stored bytes,
            // then stops the timers and the spinner. total must be set before the fill loops,
            // because they walk total panels.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                left = mCVASData.m_RVC100D.left;
                right = mCVASData.m_RVC100D.right;
                total = left + right;
                UpdateUI();
                updateAllChanelText();
                updateAllChanelCheck();
                showDevInfo();
                EndRecall();
                setRotateStatus(false);
            }));
        }
        /// <summary>
        /// Rebuilds the hosted-control layout on the dispatcher and stops the timers there; the
        /// three reset-name messages to other pages are sent right away, without waiting for the
        /// queued UI update.
        /// </summary>
        public void fresh_rvc100d_3060oex()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                UpdateUI_30600ex();
                EndRecall();
                setRotateStatus(false);
            }));
            CommonUtil.sendMsgWithoutData("SystemPage", Common.MY_WM_COPY, Common.RESET_DEV_NAME,0);
            CommonUtil.sendMsgWithoutData("DeviceConfigPage", Common.MY_WM_COPY, Common.RESET_DEV_NAME, 0);
            CommonUtil.sendMsgWithoutData("DeviceInfoPage", Common.MY_WM_COPY, Common.RESET_DEV_NAME, 0);
        }
        public void UpdateUI_30600ex()
        {
            // The device name is read from a 16-byte field and trimmed for display.
            eDevName.Text = UtilCover.bytesToString(mCVASData.rVC100D_data_3606oex.m_DeviceName, 16).Trim();
            MainGrid.Children.Clear();
            // With total at 0, the save and fill loops over channel panels skip the grid, which
            // now holds only the hosted control.
            total = 0;
            mCVASData.rVC100D_data_3606oex.CDevice_appid = mCVASData.RVC100D_cdev_appid = devManager.curDevice.AppId;

            RVC100D_3606oEX newpage = new RVC100D_3606oEX();
            // The control spans rows 1 to 7 and columns 0 to 3 of MainGrid.
            newpage.SetValue(Grid.RowProperty, 1);
            newpage.SetValue(Grid.RowSpanProperty, 7);
            newpage.SetValue(Grid.ColumnProperty, 0);
            newpage.SetValue(Grid.ColumnSpanProperty, 4);
            // Restores the selection the user had before the rebuild.
            newpage.Set_Show_SelectedIndex(Current_Index);
            RVC100D_3606OEX = newpage;
            MainGrid.Children.Add(newpage);


            Screensaver_CB.IsChecked = mCVASData.rVC100D_data_3606oex.Screensaver_ACT;
            // Only app ids 60, 61, 57 and 58 set the label; any other id leaves CAID showing its
            // previous content.
            switch (mCVASData.rVC100D_data_3606oex.CDevice_appid)
            {
                case 60:
                    CAID.Content = "DRAMEVAN-966";
                    break;
                case 61:
                    CAID.Content = "DRAMEVAN-966EX";
                    break;
                case 57:
                    CAID.Content = "MATRIX A6";
                    break;
                case 58:
                    CAID.Content = "MATRIX A12";
                    break;
            }
        }
        public void UpdateUI()
        {
            // Children are added in a fixed order (two titles, left panels, right panels) so that
            // MainGrid.Children[i + 2] is channel i, matching m_ChanControlName[i] and
            // m_ChanControlFlag[i].
            MainGrid.Children.Clear();

            TextBlock BGMTitle = new TextBlock();
            BGMTitle.SetResourceReference(TextBlock.TextProperty, "RVC_BGMsources");
            BGMTitle.Foreground = new SolidColorBrush(Colors.White);
            BGMTitle.FontSize = 16;
            BGMTitle.Margin = new Thickness(5, 20, 5, 5);
            BGMTitle.SetValue(Grid.RowProperty, 1);
            BGMTitle.SetValue(Grid.ColumnProperty, 0);

            TextBlock ZoneTitle = new TextBlock();
            // The right-hand title text is set only for ConnectDevice 60 or 49; for other devices
            // it stays empty.
            if (mCVASData.m_RVC100D.ConnectDevice == 60) ZoneTitle.SetResourceReference(TextBlock.TextProperty, "RVC_zone");
            if (mCVASData.m_RVC100D.ConnectDevice == 49) ZoneTitle.SetResourceReference(TextBlock.TextProperty, "RVC_Gain");
            ZoneTitle.Foreground = new SolidColorBrush(Colors.White);
            ZoneTitle.FontSize = 16;
            ZoneTitle.Margin = new Thickness(5, 20, 5, 5);
            ZoneTitle.SetValue(Grid.RowProperty, 1);
            ZoneTitle.SetValue(Grid.ColumnProperty, 2);

            MainGrid.Children.Add(BGMTitle);
            MainGrid.Children.Add(ZoneTitle);

            // Left panels get rows 2 onward in column 0, right panels the same rows in column 2,
            // so row count depends on the larger of left and right.
            for (int i = 0; i < left; i++)
            {
                MainGrid.Children.Add(SourcesUI(i));
            }

            for (int i = 0; i < right; i++)
            {
                MainGrid.Children.Add(ZoneUI(i));
            }

            switch (mCVASData.m_RVC100D.ConnectDevice)
            {
                case 60: CAID.Content = "DRAMEVAN-966"; break;
                case 61: CAID.Content = "DRAMEVAN-966EX"; break;
                case 49: CAID.Content = "DRAMEVAN 40D"; break;
                case 54: CAID.Content = "PX-60"; break;
                case 57: CAID.Content = "MATRIX A6"; break;
                case 58: CAID.Content = "MATRIX A12"; break;
                default:
                    break;
            }

        }

        /// <summary>
        /// 动态生成左侧选项
        /// </summary>
        /// <returns></returns>
        public StackPanel SourcesUI(int index)
        {
            // Builds one horizontal row for source channel index: a resource-bound caption, a
            // number label, a read-only 20-character text box and a check box, placed at grid row
            // index + 2, column 0.
            StackPanel panel = new StackPanel();
            Label label = new Label();
            label.SetResourceReference(Label.ContentProperty, "RVC_CH_sources");
            label.Foreground = new SolidColorBrush(Colors.White);
            label.VerticalAlignment = VerticalAlignment.Center;
            panel.Children.Add(label);

            Label label2 = new Label();
            // The number is a literal "0" followed by index + 1, e.g. index 0 gives "01" and index
            // 9 gives "010".
            label2.Content = string.Format("0{0}", index + 1);
            label2.Foreground = new SolidColorBrush(Colors.White);
            label2.VerticalAlignment = VerticalAlignment.Center;
            panel.Children.Add(label2);

            TextBox tb = new TextBox();
            tb.SetResourceReference(StyleProperty, "TextBoxStyle");
            tb.Name = "textBox" + index;
            tb.IsReadOnly = true;
            tb.Height = 25;
            tb.Width = 120;
            tb.MaxLength = 20;
            tb.FontSize = 12;
            tb.VerticalAlignment = VerticalAlignment.Center;
            panel.Children.Add(tb);

            CheckBox mycBox = new CheckBox();
            mycBox.Name = "checkBox" + index;
            mycBox.SetResourceReference(CheckBox.ContentProperty, "RVC_cbox");
            mycBox.Margin = new Thickness(10, 0, 0, 0);
            panel.Children.Add(mycBox);

            panel.SetValue(Grid.RowProperty, index + 2);
            panel.SetValue(Grid.ColumnProperty, 0);
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);

            return panel;
        }
        /// <summary>
        /// 动态生成右侧选项
        /// </summary>
        /// <returns></returns>
        public StackPanel ZoneUI(int index)
        {
            // Same layout as SourcesUI but in column 2; the caption depends on ConnectDevice (60
            // or 49), and any other value leaves it empty.
            StackPanel panel = new StackPanel();
            Label label = new Label();
            if (mCVASData.m_RVC100D.ConnectDevice == 60)
            {
                label.SetResourceReference(Label.ContentProperty, "RVC_CH_zone");
            }
            if (mCVASData.m_RVC100D.ConnectDevice == 49)
            {
                label.SetResourceReference(Label.ContentProperty, "RVC_CH_Gain");
            }
            label.Foreground = new SolidColorBrush(Colors.White);
            label.VerticalAlignment = VerticalAlignment.Center;
            panel.Children.Add(label);

            Label label2 = new Label();
            label2.Content = string.Format("0{0}", index + 1);
            label2.Foreground = new SolidColorBrush(Colors.White);
            label2.VerticalAlignment = VerticalAlignment.Center;
            panel.Children.Add(label2);


            TextBox tb = new TextBox();
            tb.SetResourceReference(StyleProperty, "TextBoxStyle");
            // Names are offset by left so they stay unique across both sides, e.g. with left = 4,
            // right index 0 becomes textBox4.
            tb.Name = "textBox" + (index + left);
            tb.IsReadOnly = true;
            tb.Height = 25;
            tb.Width = 120;
            tb.MaxLength = 20;
            tb.FontSize = 12;
            tb.VerticalAlignment = VerticalAlignment.Center;
            panel.Children.Add(tb);

            CheckBox mycBox = new CheckBox();
            mycBox.Name = "checkBox" + (index + left);
            mycBox.SetResourceReference(CheckBox.ContentProperty, "RVC_cbox");
            mycBox.Margin = new Thickness(10, 0, 0, 0);
            panel.Children.Add(mycBox);

            panel.SetValue(Grid.RowProperty, index + 2);
            panel.SetValue(Grid.ColumnProperty, 2);
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);

            return panel;
        }

        public void updateAllChanelText()
        {
            // For each channel panel, the last TextBox child is picked; mTextBox starts as a new
            // TextBox, so it is never null even when a panel has none.
            for (int i = 0; i < total; i++)
            {
                TextBox mTextBox = new TextBox();
                StackPanel mStackPanel = (StackPanel)MainGrid.Children[i + 2];//since it starts at 2
                for (int j = 0; j < mStackPanel.Children.Count; j++)
                {
                    if (mStackPanel.Children[j].GetType() == mTextBox.GetType()) mTextBox = (TextBox)mStackPanel.Children[j];
                }
                if (mTextBox != null)
                {
                    // Decodes the stored bytes, collapses the tail from the first nul to one
                    // space, and pads with spaces to 20 characters, e.g. "Mic\0\0..." becomes "Mic
                    // " followed by 16 more spaces.
                    mTextBox.Text = AddStringLenth(StringRemoveLine(Encoding.Default.GetString(mCVASData.m_RVC100D.m_ChanControlName[i])), 20);
                }
            }
        }

        public void updateAllChanelCheck()
        {
            for (int i = 0; i < total; i++)
            {
                setCheckboxData(i);
            }
        }

        public void showDevInfo()
        {
            showConLed();
            UpdateDevName();
            ShowAppId_DeviceId();
        }

        public void UpdateDevName(string name = null)
        {
            // A null name falls back to the name held in the device data; the result is written
            // both to the device object and to the name box.
            string n = name ?? mCVASData.m_RVC100D.nameofDevice().Trim();
            if (device != null) device.DeviceName = n;
            eDevName.Text = n;
        }

        public void ShowAppId_DeviceId()
        {
        }
        
        public void showConLed()
        {
        }

        private void UpdateLock()
        {
        }

        public void EndRecall()
        {
            // Each timer is stopped only if it is running, so this can be called repeatedly,
            // including when nothing was started.
            setRotateStatus(false);
            if (recallListenTimer.IsEnabled) recallListenTimer.Stop();
            if (DataSenderTimer.IsEnabled) DataSenderTimer.Stop();
            if (Data_Default_SenderTimer.IsEnabled) Data_Default_SenderTimer.Stop();
        }

        private void StartRecall()
        {
            setRotateStatus(true);
            recallListenTimer.Start();
        }

        private void StartSend()
        {
            setRotateStatus(true);
            DataSenderTimer.Start();
        }

        public void setRotateStatus(bool sts)
        {
            // The spinner is turned on while a command is pending and off again when the page
            // refreshes or timers end.
            rotateSpin.IsIndeterminate = sts;
        }

        public void update(int CMD)
        {
            Debug.WriteLine("更新RVC100DPage界面....................." + CMD);
            // Command 0x59 only refreshes device info; 0xD4 and 0xD5 rebuild the whole channel
            // page; any other code is ignored.
            switch (CMD)
            {
                case 0x59:
                    showDevInfo();
                    break;
                case 0xD4:
                case 0xD5:
                    Debug.WriteLine("rvc msg current sence receive now.....................");
                    RefreshPage();
                    break;
            }
        }

        public void setTitle(string strt)
        {
            this.Title = strt;
        }

        private static bool IsTextAllowed(string text)
        {
            // Matches any run of characters other than digits, '.' and '-', so "-1.5" is allowed,
            // "1a" is not, and an empty string is allowed.
            Regex regex = new Regex("[^0-9.-]+");
            return !regex.IsMatch(text);
        }

      
        #region Send/receive/save from device routines

        private void recallListenTimer_Tick(object sender, EventArgs e)
        {
            mCVASData.sendCMD_RecallCurrentScene(AppID, DeviceID);
        }
        private void DataSenderTimer_Tick(object sender, EventArgs e)
        {
            mCVASData.send_CMD_Save_RVC100DSence(AppID, DeviceID);
        }
        private void Data_Default_SenderTimer_Tick(object sender, EventArgs e)
        {
            mCVASData.Set_Dev_Default(AppID, DeviceID);
        }

        #endregion

        private void inouttextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox mytextbox = sender as TextBox;
            // The sender's Tag holds the channel index used to pick the name buffer.
            int tag = int.Parse(mytextbox.Tag.ToString());
            // Names are limited by encoded byte length: over 11 bytes the box reverts to the
            // stored name, exactly 11 bytes are copied as-is, and shorter text is space-padded to
            // 10 characters.
            if (Encoding.Default.GetBytes(mytextbox.Text).Length > 11)
            {
                mytextbox.Text = StringRemoveLine(Encoding.Default.GetString(mCVASData.m_RVC100D.m_ChanControlName[tag]).Trim()).Trim();
            }
            else if (Encoding.Default.GetBytes(mytextbox.Text).Length == 11)
            {
                byte[] temp = Encoding.Default.GetBytes(AddStringLenth(mytextbox.Text.Trim(), 11));
                for (int i = 0; i < 11; i++)
                {
                    mCVASData.m_RVC100D.m_ChanControlName[tag][i] = temp[i];
                }
            }
            else
            {
                byte[] temp = Encoding.Default.GetBytes(AddStringLenth(mytextbox.Text.Trim(), 10));
                // Before a short name is written, the whole 20-byte buffer is zeroed so no bytes
                // of a longer previous name remain after byte 10.
                Array.Clear(mCVASData.m_RVC100D.m_ChanControlName[tag], 0, 20);
                for (int i = 0; i < 10; i++)
                {
                    mCVASData.m_RVC100D.m_ChanControlName[tag][i] = temp[i];
                }
            }
        }

        /// <summary>
        /// 从界面上面获取每个通道的文本输入框中的文本数据
        /// </summary>
        /// <param name="index"></param>
        private void getTextData(int index)
        {
            TextBox mTextBox = new TextBox();
            // Relies on the UpdateUI ordering, so it is only valid while total panels from
            // UpdateUI are in the grid.
            StackPanel mStackPanel = (StackPanel)MainGrid.Children[index + 2];//the first two children are the titles
            for (int j = 1; j < mStackPanel.Children.Count; j++)//start at 1, 0 index is Label, not TextBox
            {
                if (mStackPanel.Children[j].GetType() == mTextBox.GetType()) mTextBox = (TextBox)mStackPanel.Children[j];
            }

            // The name is padded with nul characters to 20 before encoding, giving the fixed-width
            // field, e.g. "Zone" becomes "Zone" plus 16 nul characters.
            byte[] nameBytes = Encoding.Default.GetBytes(mTextBox.Text.Trim().PadRight(20, '\0'));
            mCVASData.m_RVC100D.m_ChanControlName[index] = nameBytes;
        }
        /// <summary>
        /// 从界面上面获取每个通道的复选框数据
        /// </summary>
        /// <param name="index"></param>
        private void getCheckboxData(int index)
        {
            CheckBox mCheckBox = new CheckBox();
            StackPanel mStackPanel = (StackPanel)MainGrid.Children[index + 2];//the first two children are the titles
            for (int j = 1; j < mStackPanel.Children.Count; j++)
            {
                if (mStackPanel.Children[j].GetType() == mCheckBox.GetType()) mCheckBox = (CheckBox)mStackPanel.Children[j];
            }
            // The flag is 1 only when the box is checked; unchecked or indeterminate both store 0.
            mCVASData.m_RVC100D.m_ChanControlFlag[index] = (byte)((mCheckBox.IsChecked == true) ? 1 : 0);
        }

        private void getDeviceName()
        {
            TextBox DeviceName = (TextBox)FindName("eDevName");
            // The device name is nul-padded to 16 characters; both data structures are then given
            // the same byte array.
            byte[] nameBytes = Encoding.Default.GetBytes(DeviceName.Text.Trim().PadRight(16, '\0'));
            mCVASData.m_RVC100D.m_DeviceName = nameBytes;
            mCVASData.rVC100D_data_3606oex.m_DeviceName = nameBytes;
        }


        /// <summary>
        /// 设置当前的checkbox状态
        /// </summary>
        /// <param name="index"></param>
        private void setCheckboxData(int index)
        {
            CheckBox mCheckBox = new CheckBox();
            StackPanel mStackPanel = (StackPanel)MainGrid.Children[index + 2];//the first two children are the titles
            for (int j = 1; j < mStackPanel.Children.Count; j++)
            {
                if (mStackPanel.Children[j].GetType() == mCheckBox.GetType()) mCheckBox = (CheckBox)mStackPanel.Children[j];
            }
            // Only a stored value of exactly 1 checks the box; every other byte value clears it.
            mCheckBox.IsChecked = (mCVASData.m_RVC100D.m_ChanControlFlag[index] == 1) ? true : false;
        }

        private void setDeviceName()
        {
            TextBox DeviceName = (TextBox)FindName("eDevName");
            DeviceName.Text = UtilCover.StringRemoveLine(Encoding.Default.GetString(mCVASData.m_DeviceName));

        }
        /// <summary>
        /// 将字符串中第一个'\0'及其后的内容替换为一个空格
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string StringRemoveLine(string str)
        {
            // Everything from the first nul onward becomes one space, e.g. "AB\0\0" gives "AB "; a
            // string with no nul is returned unchanged.
            int index = str.IndexOf('\0');
            if (index == -1)
            {

                return str;
            }
            else
            {
                return str.Replace(str.Substring(index, str.Length - index), " ");
            }
        }
        /// <summary>
        /// 字符串不足指定长度时补足空格
        /// </summary>
        /// <param name="sourceStr"></param>
        /// <param name="maxlenth"></param>
        /// <returns></returns>
        public static string AddStringLenth(string sourceStr, int maxlenth)
        {
            String outStr = sourceStr;
            // Appends spaces until the string reaches maxlenth characters, e.g. ("ab", 5) gives
            // "ab   "; a string already that long or longer is returned unchanged.
            for (int index = 0; index < maxlenth - sourceStr.Length; index++)
            {
                outStr += " ";
            }
            return outStr;
        }

        #region button handlers

        private void btnSaveToDevice_Click(object sender, RoutedEventArgs e)
        {
            // Mode 2 does nothing here; only modes 0 and 1 send to the device.
            if (Conn.mode == 2) return;
            // Copies every channel's name and flag from the UI into the data before the hosted
            // control's own checks and the device name are gathered.
            for (int i = 0; i < total; i++)
            {
                getTextData(i);
                getCheckboxData(i);
            }
            if (RVC100D_3606OEX != null)
            {
                RVC100D_3606OEX.write_channel_check();
                Current_Index = RVC100D_3606OEX.Get_Show_SelectedIndex();
            }
            getDeviceName();
            mCVASData.rVC100D_data_3606oex.Screensaver_ACT = (bool)Screensaver_CB.IsChecked;


            if (Conn.mode == 0 || Conn.mode == 1)
            {
                setRotateStatus(true);
                Messenger_Comm.Notify("Control_Meter", 0x00);
                mCVASData.RVC100D_Send_data = mCVASData.rVC100D_data_3606oex;
                // The save command is sent once now and then repeated every 5 seconds by StartSend
                // until a refresh or unload calls EndRecall.
                mCVASData.send_CMD_Save_RVC100DSence(AppID, DeviceID);
                StartSend();
            }
        }

        /// <summary>
        /// Gathers the same UI state as the save button but sends nothing; used before writing the
        /// data to a file.
        /// </summary>
        private void Save_Data()
        {
            for (int i = 0; i < total; i++)
            {
                getTextData(i);
                getCheckboxData(i);
            }
            if (RVC100D_3606OEX != null)
            {
                RVC100D_3606OEX.write_channel_check();
                Current_Index = RVC100D_3606OEX.Get_Show_SelectedIndex();
            }
            getDeviceName();
        }
        private void btnLoadFromDevice_Click(object sender, RoutedEventArgs e)
        {
            if (Conn.mode == 2) return;
            if (RVC100D_3606OEX != null)
            {
                // The selection is remembered so the control rebuilt after the recall shows the
                // same index.
                Current_Index = RVC100D_3606OEX.Get_Show_SelectedIndex();
            }
            if (Conn.mode == 0 || Conn.mode == 1)
            {
                Messenger_Comm.Notify("Control_Meter", 0x00);
                setRotateStatus(true);
                // The recall is sent once immediately and the timer resends it every 5 seconds
                // until EndRecall runs.
                recallListenTimer.Start();
                mCVASData.sendCMD_RecallCurrentScene(AppID, DeviceID);
            }
        }

        /// <summary>
        /// Called when the page loads; in modes 0 and 1 it reloads the ids from the current
        /// sub-device and requests the current scene.
        /// </summary>
        public void ReLoad() {

            if (Conn.mode == 0 || Conn.mode == 1)
            {
                AppID = devManager.curSubDevice.AppId;
                DeviceID = devManager.curSubDevice.DeviceId;
                Messenger_Comm.Notify("Control_Meter", 0x00);
                setRotateStatus(true);
                recallListenTimer.Start();
                mCVASData.sendCMD_RecallCurrentScene(AppID, DeviceID);
            }
        }

        private void btnLoadPreFromLocal_Click(object sender, RoutedEventArgs e) //Method to load the RVC100D from a local file.  It loads the file, displays the data.
        {

            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            string currentPath = System.AppDomain.CurrentDomain.BaseDirectory;//Windows检索文件的根目录.
            dialog.InitialDirectory = currentPath;
            dialog.Filter = VAS3000.PagesLevelII.IORVC100D.FileFilter;
            dialog.DefaultExt = VAS3000.PagesLevelII.IORVC100D.FileExeName;
            dialog.RestoreDirectory = true;
            bool? result = dialog.ShowDialog();

            if (result == true)
            {
                string strFileName = dialog.FileName;
                if (File.Exists(strFileName) == true)
                {
                    // The file is read into a new RVC100D_data_3606oex and copied into the shared
                    // data, then the hosted-control layout is rebuilt from it.
                    RVC100D_data_3606oex rVC100D_Data_3606OEX = FileIOUtility.ReadFromBinaryFile<RVC100D_data_3606oex>(strFileName);
                    mCVASData.rVC100D_data_3606oex.Copy(rVC100D_Data_3606OEX);
                    fresh_rvc100d_3060oex();
                    // In modes 0 and 1 the loaded settings are also pushed to the device with the
                    // repeating save command.
                    if (Conn.mode == 0 || Conn.mode == 1)
                    {
                        Messenger_Comm.Notify("Control_Meter", 0x00);
                        setRotateStatus(true);
                        mCVASData.RVC100D_Send_data = mCVASData.rVC100D_data_3606oex;
                        mCVASData.send_CMD_Save_RVC100DSence(AppID, DeviceID);
                        StartSend();
                    }
                }
                else
                {
                    // Shown when the chosen path no longer exists.
                    MessageBox.Show(WPFLocalization.LocalizationManager.ResourceManager.GetString("MSGInvalidFilePreset"));
                }

            }
        }

        private void btnSavePresetToLocal_Click(object sender, RoutedEventArgs e)//Method to save the RVC100D to a local file.
        {

            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            string currentPath = System.AppDomain.CurrentDomain.BaseDirectory;
            dialog.InitialDirectory = currentPath;
            dialog.Filter = VAS3000.PagesLevelII.IORVC100D.FileFilter;
            dialog.DefaultExt = VAS3000.PagesLevelII.IORVC100D.FileExeName;
            dialog.RestoreDirectory = true;
            bool? result = dialog.ShowDialog();

            if (result == true)
            {
                string strFileName = dialog.FileName;
                // UI state is gathered into the data before it is written, so the file matches
                // what is on screen.
                Save_Data();
                mCVASData.rVC100D_data_3606oex.Screensaver_ACT = (bool)Screensaver_CB.IsChecked;
                FileIOUtility.WriteToBinaryFile<RVC100D_data_3606oex>(strFileName, mCVASData.rVC100D_data_3606oex, false);// get the RVC100D structure, and convert it to binary for writing to a file
            }
        }      

        private void Default_Click(object sender, RoutedEventArgs e)//Method to set the device back to defaults
        {
            // The selection returns to the first index for the rebuilt control.
            Current_Index = 0;
            // Mode 2 resets only the local data with Res and redraws; modes 0 and 1 send the
            // default command and repeat it every 10 seconds.
            if (Conn.mode == 2)
            {
                mCVASData.rVC100D_data_3606oex.Res();
                fresh_rvc100d_3060oex();
            }
            else if (Conn.mode == 0 || Conn.mode == 1)
            {
                setRotateStatus(true);
                Messenger_Comm.Notify("Control_Meter", 0x00);
                mCVASData.Set_Dev_Default(AppID, DeviceID);
                Start_Default();
            }

        }
        private void Start_Default()
        {
            setRotateStatus(true);
            Data_Default_SenderTimer.Start();
        }
        #endregion


        #region textbox的输入验证
        /// <summary>
        /// 阻止textbox输入非法字符
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextName_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled drops the typed text whenever CDefine.InputCheck rejects
            // it.
            CDefine cinfo = new CDefine();
            if (cinfo.InputCheck(e.Text))
            {
            }
            else { e.Handled = true; }
        }
        /// <summary>
        /// 提示textbox内容不符合规范
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextName_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tbx = (TextBox)sender;
            CDefine cinfo = new CDefine();
            string str = tbx.Text;
            // On focus, text that fails the check is cleared first and then the warning is shown;
            // the lost-focus handler shows the warning before clearing.
            if (!cinfo.InputCheck(str))
            {
                tbx.Text = "";
                MessageBox.Show(Lib.Controls.LocalizationXamManager.GetString("MSGBOX_IVC"));
            }
        }
        /// <summary>
        /// 清除textbox内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextName_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tbx = (TextBox)sender;
            CDefine cinfo = new CDefine();
            string str = tbx.Text;
            if (!cinfo.InputCheck(str))
            {
                MessageBox.Show(Lib.Controls.LocalizationXamManager.GetString("MSGBOX_IVC"));
                tbx.Text = "";
            }
        }

        #endregion

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Loading the page triggers a device recall through ReLoad.
            ReLoad();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Rebuilds the hosted-control layout from the current data without sending anything.
            UpdateUI_30600ex();
        }
    }
}
