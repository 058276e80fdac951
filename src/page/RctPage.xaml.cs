/*
 * Runs a WPF page for editing a device's selection flags, channel names, page-enable flags, screen
 * saver and lock state, and sends that state to the device over one of two connections or applies
 * it locally. Startup wires the XAML buttons into index-based lists, picks a file name and folder
 * from the logo, and asks the device for its state. Replies and requests from other windows arrive
 * as window messages whose code selects an action, most often a full redraw from the shared Device
 * object. Every read and write goes through the `device` field, so it must be set before any click
 * handler runs. `Conn.mode` chooses the path: 0 uses `connect`, 1 uses `danteConn`, and any other
 * value only updates the local model and notifies the config and info pages.
 */
using CommLibrary;
using CSFileIO;
using LanleVio.bean;
using LanleVio.Util;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace LanleVio.page
{
    /// <summary>
    /// RctPage.xaml 的互動邏輯
    /// </summary>
    public partial class RctPage : Page
    {
        /// <summary>
        /// Prefix written into the title text block on every full refresh.
        /// </summary>
        public static string str_conn = " Connect Status : " ;
        /// <summary>
        /// Fallback file-name stem, also returned by GetRctName for an unknown logo.
        /// </summary>
        public string MELDARIA_RCT = "M-800RCT" ;
        public string BRIDEFEN_RCT = "DZ-PAD" ;
        public string FOX_RCT = "MPX-460P" ;
        /// <summary>
        /// Stem chosen by FreshStrLogo from the logo; used for the save folder, the dialog filter,
        /// and the default device name on reset.
        /// </summary>
        public string rctName;

        public string Def_Rct = "M-800RCT" ;
        /// <summary>
        /// Initial values here are overwritten by FreshStrLogo during init, before initDirectory
        /// uses Rct_Path.
        /// </summary>
        public string Rct_Path = System.AppDomain.CurrentDomain.BaseDirectory + "M800RCT" ;
        public string rctFilter = "M-800RCT File(*.RCT)|*.RCT" ;

        public const String LOCKING = "Locking..." ;
        public const String SAVE = "Saving..." ;
        public const String UNLOCK = "Unlock..." ;
        public const String NEW_PASS = "Password Setting..." ;
        public const string LOADING = "Loading..." ;
        public const String DEF = "Reset Default..." ;
        DeviceManager devManager;
        ChannelManager chManager;
        TaskExecute taskExecute;
        Command command;
        Connect connect;
        DanteConn danteConn;
        Device device;

        /// <summary>
        /// Named receiver whose WndProc event delivers the window messages handled in
        /// WindowMsg_receiverWndProc.
        /// </summary>
        CommLibrary.MessageReceiver m_MsgRecver;

        /// <summary>
        /// 52 selection buttons indexed by their Tag: 0–11 map to RctVolIn, 12–23 to RctVolOut,
        /// 24–35 to RctRoutIn, and 36–51 to RctNetIn[0–15].
        /// </summary>
        List<Button> checkList;

        /// <summary>
        /// Three page-enable buttons, one per RctPageEnable entry.
        /// </summary>
        List<Button> pageCheckList;

        /// <summary>
        /// 24 channel-name buttons whose captions come from devManager.strChNames.
        /// </summary>
        List<Button> btnList;

        /// <summary>
        /// Three "select all" checkboxes: group 0 covers indices 0–11, group 1 covers 12–23, and
        /// group 2 covers 24–51.
        /// </summary>
        List<CheckBox> allSelectList;

        /// <summary>
        /// Sixteen labels for the net inputs; their visibility follows the same rule as checkList
        /// entries 36–51.
        /// </summary>
        List<Label> lbNameList;

        /// <summary>
        /// Dialogs are created once and reused, so their last folder and file settings carry over
        /// between uses.
        /// </summary>
        SaveFileDialog saveDialog;
        OpenFileDialog openDialog;

        /// <summary>
        /// 初始化頁面
        /// </summary>
        public RctPage()
        {
            InitializeComponent();
            // init needs InitializeComponent to have run first, because initWidget looks up the
            // XAML elements by name.
            init();
        }

        public void init()
        {
            // Order matters: initData creates the lists and singletons that initWidget and
            // FreshStrLogo use, FreshStrLogo sets Rct_Path before initDirectory creates it, and
            // the message handler is attached before the recall request goes out.
            initData();
            initWidget();
            FreshStrLogo(devManager.logo);
            initEvent();
            initDirectory();
            SendCommRecall() ;
        }

        public void FreshStrLogo( int logo )
        {
            // Derives all three file settings from one stem; for example, a stem of "DZ-PAD" gives
            // the path BaseDirectory + "DZ-PAD" and the filter "DZ-PAD File(*.RCT)|*.RCT".
            rctName = GetRctName(logo);
            Def_Rct = rctName;
            Rct_Path = AppDomain.CurrentDomain.BaseDirectory + rctName;
            rctFilter = rctName + " File(*.RCT)|*.RCT";
        }

        public string GetRctName( int logo )
        {
            if( logo == DeviceManager.MELDARIA )
                return MELDARIA_RCT;
            else if( logo == DeviceManager.BRIDEFEN )
                return BRIDEFEN_RCT;
            else if( logo == DeviceManager.FOX )
                return FOX_RCT;
            // Any logo other than the three known constants falls back to the first stem.
            return MELDARIA_RCT;
        }

        public void SendCommRecall()
        {
            // Takes whatever device the manager currently points at; the device branch and mode 1
            // read `device` without a null check, so a current sub-device must already be
            // selected.
            device = devManager.curSubDevice;
            if (device != null)
            {
                // A device that exists gets its LED and the command builder's device refreshed
                // even if no request is sent.
                FreshConnLed(device.Online);
                command.FreshDevice(device);
            }

            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    // A device with VerLock set gets no recall request and no loading indicator in
                    // either connected mode.
                    if (!device.VerLock)
                    {
                        Task t1 = new Task(() =>
                        {
                            chManager.loadMsg = LOADING;
                            CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 1);
                            Thread.Sleep(3000);
                        });
                        t1.Start();
                        Task.WhenAll(t1).ContinueWith(t => CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 0));
                        connect.NotifySendThread(command.CMD_RECALL());

                    }
                }
            }
            else if (Conn.mode == 1)
            {
                if (!device.VerLock)
                {
                    chManager.loadMsg = LOADING;
                    CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 1);
                    Task.Factory.StartNew(() =>
                     {
                         try
                         {
                             Thread.Sleep(1000);
                             CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.CONFIG_METER_STAT, 0);
                             Thread.Sleep(1500);
                             danteConn.NotifySendThread(command.CMD_RECALL());
                             danteConn.CheckResend(1, command.CMD_RECALL(), 5000);
                         }
                         catch (Exception e)
                         {
                             ConsoleUtil.Log(e.StackTrace.ToString());
                         }
                     });
                }

            }
            else {
                // With no connection, the page redraws from the locally held data of the current
                // device.
                FreshAllDatas( device.DeviceId );
            }
        }

        /// <summary>
        /// Zeros every net-input flag of the current device; does nothing when no device is set.
        /// </summary>
        public void ResetDanteParamDef()
        {
            if( device != null )
            {
                for( int i = 0 ; i < device.RctNetIn.Length; i ++ )
                {
                    device.RctNetIn[i] = 0 ;
                }
            }
        }

        /// <summary>
        /// 初始化數據
        /// </summary>
        public void initData() {
            // Each list must exist before initWidget fills it; the manager, command and connection
            // objects are shared singletons, so other pages see the same state.
            lbNameList = new List<Label>();

            allSelectList = new List<CheckBox>();
            btnList = new List<Button>();
            checkList = new List<Button>();
            pageCheckList = new List<Button>();
            chManager = ChannelManager.getInstance();
            command = Command.getInstance();

            connect = Connect.getInstance();
            danteConn = DanteConn.getInstance();
            taskExecute = TaskExecute.getInstance();

            devManager = DeviceManager.getInstance();
            m_MsgRecver = new MessageReceiver("RctPage", null);

            saveDialog = new SaveFileDialog();
            openDialog = new OpenFileDialog();
        }
        public void initWidget()
        {
            // One pass fills four lists with different lengths: i covers 0–51 for cb_, 0–23 for
            // btn_, 0–15 for lb_dan_ (named from 1, so lb_dan_1 to lb_dan_16), and 0–2 for
            // page_cb_. Every named element must exist in the XAML, or the cast result is null and
            // setting Tag throws.
            for (int i = 0; i < 52; i++)
            {
                string name = string.Format("cb_{0}", (i));
                Button curCheck = (Button)FindName(name);
                // The Tag stores the list index, which the click handlers convert back with
                // Convert.ToInt16 to find the matching flag.
                curCheck.Tag = i;
                curCheck.Click += Check_Click;
                checkList.Add(curCheck);

                if (i < 24)
                {
                    name = string.Format("btn_{0}", i);
                    Button curBtn = (Button)FindName(name);
                    curBtn.Tag = i;
                    curBtn.Click += Btn_Click_Event;
                    btnList.Add(curBtn);
                }

                if (i < 16)
                {
                    name = string.Format("lb_dan_{0}", (i + 1));
                    Label lb = (Label)FindName(name);
                    lbNameList.Add(lb);
                }

                if (i < 3)
                {
                    name = string.Format("page_cb_{0}", i);
                    Button pageCheck = (Button)FindName(name);
                    pageCheck.Tag = i;
                    pageCheckList.Add(pageCheck);
                }
            }


            // Select-all checkboxes cb_all_0 to cb_all_2 are tagged with their group number 0–2.
            for (int i = 0; i < 3; i++)
            {
                string name = string.Format("cb_all_{0}", (i));
                CheckBox allCheck = (CheckBox)FindName(name);
                allCheck.Tag = i;
                allCheck.Click += All_Check_Click;
                allSelectList.Add(allCheck);
            }
        }

        private void All_Check_Click(object sender, RoutedEventArgs e)
        {
            CheckBox item = sender as CheckBox;
            int pos = Convert.ToInt16(item.Tag);
            // IsChecked is a nullable bool, so only a true value becomes 1; both false and null
            // become 0.
            int selAll = item.IsChecked == true ? 1 : 0;
            // The model is updated first, so the repaint on the next line reads the new flags.
            FreshAllSelectCheckBox(pos, selAll);
            FreshAllBtnSelect(pos);
           
        }

        /// <summary>
        /// Repaints only the buttons of one group from the model. Group 0 paints indices 0–11 and
        /// stops; group 1 skips to 12–23 and stops at 24; group 2 paints 24–51. For example, index
        /// 40 in group 2 reads RctNetIn[4].
        /// </summary>
        public void FreshAllBtnSelect( int pos )
        {
            if (device != null)
            {
                for (int i = 0; i < checkList.Count; i++)
                {
                    if (pos == 0)
                    {
                        if (i < 12)
                        {
                            BrushUtil.FreshBtnColor(checkList[i], device.RctVolIn[i], 6);
                        }
                        else break;
                    }
                    else if (pos == 1)
                    {
                        if (!(i < 12))
                        {
                            if (i < 24)
                            {
                                BrushUtil.FreshBtnColor(checkList[i], device.RctVolOut[i - 12], 6);
                            }
                            else break;
                        }
                    }
                    else if (pos == 2)
                    {
                        if (!(i < 24))
                        {
                            if (i < 36)
                                BrushUtil.FreshBtnColor(checkList[i], device.RctRoutIn[i - 24], 6);
                            else
                                BrushUtil.FreshBtnColor(checkList[i], device.RctNetIn[i - 36], 6);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Start of a group's index range in checkList; any group other than 0 or 1 starts at 24.
        /// </summary>
        public int getStart( int pos )
        {
            if (pos == 0)
                return 0;
            else if( pos == 1 )
                return 12;
            return 24;
        }

        /// <summary>
        /// End (exclusive) of a group's index range; any group other than 0 or 1 ends at 52,
        /// covering RctRoutIn and RctNetIn together.
        /// </summary>
        public int getEnd( int pos )
        {
            if( pos == 0 )
                return 12;
            else if( pos == 1 )
                return 24;
            return 52;
        }

        /// <summary>
        /// Returns the live array held by the device, not a copy, so writes to it change the model
        /// directly; 3 and any other value above 2 select RctNetIn; returns null when no device is
        /// set.
        /// </summary>
        public int[] getIntArray( int pos )
        {
            if( device != null )
            {
                if( pos == 0 )
                    return device.RctVolIn;
                else if( pos == 1 )
                    return device.RctVolOut;
                else if( pos == 2 )
                    return device.RctRoutIn;
                else
                    return device.RctNetIn;
            }
            return null;
        }

        /// <summary>
        /// Puts an array back into the model; with a null array nothing changes. It reads `device`
        /// without a check, so callers must make sure it is set.
        /// </summary>
        public void resetIntArray( int pos, int[] temp )
        {
            if( temp != null )
            {
                if( pos == 0 )
                    device.RctVolIn = temp;
                else if( pos == 1 )
                    device.RctVolOut = temp;
                else if( pos == 2 )
                    device.RctRoutIn = temp;
                else
                    device.RctNetIn = temp;
            }
        }

        /// <summary>
        /// 將指定 checkbox 選擇和不選擇
        /// </summary>
        public void FreshAllSelectCheckBox( int pos, int selAll)
        {
            if (device != null)
            {
                int[] temp = null;
                int[] temp1 = null;
                int count = 0;
                int countEnd = 0;

                count = getStart( pos );
                countEnd = getEnd( pos );

                // Every element of the group's live array is overwritten, so the fill changes the
                // device even before resetIntArray assigns the same reference back.
                temp = getIntArray( pos ); //取出原本array
                for (int i = 0; i < temp.Length; i++)
                {
                    temp[i] = selAll;
                }

                resetIntArray( pos, temp ); //重新再set回去

                // Group 2 also spans the net inputs, so getIntArray(3) fills RctNetIn as well;
                // checking cb_all_2 sets all twelve RctRoutIn flags and all RctNetIn flags to 1.
                if (pos == 2)
                {
                    temp1 = getIntArray( pos + 1 );
                    for (int i = 0; i < temp1.Length; i++)
                    {
                        temp1[i] = selAll;
                    }
                    resetIntArray( pos + 1, temp1 );
                }
               
            }
        }

        /// <summary>
        /// 打入input 或 output 更改名稱 btn click事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Click_Event(object sender, RoutedEventArgs e)
        {
            Button item = sender as Button;
            // Remembers which channel is being renamed; the message handler for code 581 with a
            // nonzero flag reads tempChPos to refresh that one button after the modal
            // SubNameWindow(1) closes.
            int pos = Convert.ToInt16(item.Tag);
            devManager.tempChPos = pos;
            SubNameWindow sub = new SubNameWindow(1);
            sub.ShowDialog();
        }

        public void initEvent()
        {
            m_MsgRecver.WndProc += new EventHandler<MessageEventArgs>(WindowMsg_receiverWndProc);
            // Visibility is checked again each time the page is shown, because Conn.mode can
            // change while the page is hidden.
            this.IsVisibleChanged += Visibility_Change_Event;
        }

        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)
        {
            if( (bool)e.NewValue )
            {
                ShowDanteVisual(Conn.mode);
                
            }
        }

        public void ShowDanteVisual( int mode )
        {
            ShowCheckClickVisual( mode );
            ShowLabelVisual( mode );
        }

        /// <summary>
        /// Mode 0 hides all 16 net-input labels, mode 1 shows them, mode 2 shows them only when
        /// Conn.IsDante is true, and any other mode leaves them unchanged.
        /// </summary>
        public void ShowLabelVisual( int mode )
        {
            if (lbNameList != null) {
                for (int i = 0; i < lbNameList.Count; i++) {
                    if (mode == 0)
                    {
                        lbNameList[i].Visibility = Visibility.Hidden;
                    }
                    else if (mode == 1)
                    {
                        lbNameList[i].Visibility = Visibility.Visible;
                    }
                    else if( mode == 2 )
                    {
                        if( Conn.IsDante )
                        {
                            lbNameList[i].Visibility = Visibility.Visible;
                        }
                        else
                        {
                            lbNameList[i].Visibility = Visibility.Hidden;
                        }
                    }
                }
            }
        }

        public void ShowCheckClickVisual( int mode )
        {
            if (checkList != null) {
                for (int i = 0; i < checkList.Count; i++)
                {
                    // Only the net-input buttons 36–51 depend on the connection type; buttons 0–35
                    // are never touched here.
                    if (i >= 36 && i < 52)
                    {
                        if (mode == 0)
                        {
                            checkList[i].Visibility = Visibility.Hidden;
                        }
                        else if (mode == 1)
                        {
                            checkList[i].Visibility = Visibility.Visible;
                        }
                        else if( mode == 2 )
                        {
                            if( Conn.IsDante )
                            {
                                checkList[i].Visibility = Visibility.Visible;
                            }
                            else
                            {
                                checkList[i].Visibility = Visibility.Hidden;
                            }
                        }
                    }
                }
            }
        }

        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {
            if (e.Message == Common.MY_WM_COPY)
            {
                COPYDATASTRUCT t = new COPYDATASTRUCT();
                Type type = t.GetType();
                // The message's lParam points to a COPYDATASTRUCT; preWph selects the action below
                // and preWpl carries its argument (a flag or a device id).
                t = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, type);
                switch (t.preWph)
                {
                    case 581:
                        // Flag 0 means the device name changed and refreshes the device button;
                        // any other value refreshes the channel button stored in tempChPos.
                        int flag = t.preWpl;
                        if (flag == 0)
                        {
                            this.btnDevice.Content = device.TempDevName;
                            // With no connection nothing will confirm the new name, so it is
                            // committed to DeviceName here and both other pages are told with code
                            // 3.
                            if( Conn.mode == 2 )
                            {
                                device.DeviceName = device.TempDevName;
                                CommonUtil.sendMsgWithoutData("DeviceConfigPage", Common.MY_WM_COPY, 3, 0);
                                CommonUtil.sendMsgWithoutData("DeviceInfoPage", Common.MY_WM_COPY, 3, 0);
                            }
                        }
                        else
                        {
                            FreshBtnChName(devManager.tempChPos);
                        }
                        break;
                    case 102:
                        SendCommRecall();
                        break;
                    case Common.REC_CUR_SCENE:
                        ConsoleUtil.Log("進入RCT Current scen");
                        // preWpl carries the device id to redraw; the redraw and the
                        // CONFIG_METER_STAT 1 message only happen when a device position is
                        // selected (curDevPos ≥ 0).
                        int devId = t.preWpl;
                        if (devManager.curDevPos >= 0)
                        {
                            CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.CONFIG_METER_STAT, 1);
                            FreshAllDatas(devId);
                        }

                        break;
                    case 104:
                        // Unlock is sent using the device's current model; in offline mode 2 no
                        // reply will come, so the unlock, the new password and the enabled
                        // controls are applied locally.
                        SendCmdToDevice( UNLOCK );
                        if( Conn.mode == 2 )
                        {
                            device.lockFlag = 0;
                            device.password = device.tempPassword;
                            changeLockStatus(0);
                        }
                        break;
                    case 103:
                        // Same pattern as unlock: send through the active connection, and in mode
                        // 2 commit tempPassword directly.
                        SendCmdToDevice( NEW_PASS );
                        if (Conn.mode == 2)
                        {
                            device.password = device.tempPassword;
                        }
                        break;
                    case Common.FRESH_ONLINE_STATUS:
                        FreshConnLed( device.Online );
                        break;
                    case 590:
                        // Waits 6000 ms on taskExecute before sending a recall over danteConn and
                        // arming a resend check with a 3000 ms interval.
                        taskExecute.DelayExecute(6000, () => {
                            ConsoleUtil.Log("COMM_CUT_SUC recall");
                            danteConn.NotifySendThread(command.CMD_RECALL());
                            danteConn.CheckResend(1, command.CMD_RECALL(), 3000);
                        });
                        break;
                }
            }
        }

        public void FreshConnLed( int flag )
        {
            // Flag 0 picks brush 5 and any nonzero online state picks brush 2.
            tb_led.Background = flag == 0 ? BrushUtil.GetBrush(5) : BrushUtil.GetBrush(2);
        }



        /// <summary>
        /// 更新所有button的名稱及選擇狀態
        /// </summary>
        public void FreshAllDatas(int devId)
        {
            // Looks up the device by app id RVC100D_ID and the given id, and makes it the shared
            // current sub-device, so later handlers and other pages use the same object. The rest
            // of the method reads it without a null check.
            device = devManager.GetDevFromAppID(DeviceManager.RVC100D_ID, devId);
            devManager.curSubDevice = device;

            // Index ranges as in checkList: for example, i = 30 reads RctRoutIn[6] and i = 51
            // reads RctNetIn[15].
            for (int i = 0; i < checkList.Count; i++)
            {
                int flag = 0;
                if (i < 12)
                {
                    flag = device.RctVolIn[i];
                }
                else if (i >= 12 && i < 24)
                {
                    flag = device.RctVolOut[i-12];
                }
                else if (i >= 24 && i < 36)
                {
                    flag = device.RctRoutIn[i-24];
                }
                else
                {
                    flag = device.RctNetIn[i-36];
                }
                BrushUtil.FreshBtnColor(checkList[i], flag, 6);
            }

            for (int i = 0; i < 24; i++)
            {
                // Channel captions come from the manager's shared name array, not from the device,
                // so the first 24 entries must exist.
                btnList[i].Content = devManager.strChNames[i];
            }

            for (int i = 0; i < 3; i++)
            {
                BrushUtil.FreshBtnColor(pageCheckList[i], device.RctPageEnable[i], 6);
            }

            btnDevice.Content = device.DeviceName;

            tb_title_name.Text = str_conn ;

            this.cb_screen_saver.IsChecked = device.ScreenSaver == 0 ? false : true;

            // Lock state is applied after the values are set, and the group checkboxes are
            // recomputed last so that they reflect the flags just painted.
            changeLockStatus(device.lockFlag);

            ChangeAllSelectStatus();
        }

        /// <summary>
        /// Nonzero lockFlag dims these controls to 0.7 opacity and disables them; btnLock stays
        /// enabled, and its caption switches to "Unlock" so the user can leave the locked state.
        /// </summary>
        public void changeLockStatus(int lockFlag)
        {
            this.btnLock.Content = lockFlag == 0 ? "Lock" : "Unlock";
            this.gd_sel.Opacity = lockFlag == 0 ? 1 : 0.7;
            this.sp_button.Opacity = lockFlag == 0 ? 1 : 0.7;
            this.tb_dev_title.Opacity = lockFlag == 0 ? 1 : 0.7;
            this.btnDevice.Opacity = lockFlag == 0 ? 1 : 0.7;
            this.cb_screen_saver.Opacity = lockFlag == 0 ? 1 : 0.7;
            this.btnPwd.Opacity = lockFlag == 0 ? 1 : 0.7;

            this.gd_sel.IsEnabled = lockFlag == 0;
            this.sp_button.IsEnabled = lockFlag == 0;
            this.tb_dev_title.IsEnabled = lockFlag == 0;
            this.btnDevice.IsEnabled = lockFlag == 0;
            this.cb_screen_saver.IsEnabled = lockFlag == 0;
            this.btnPwd.IsEnabled = lockFlag == 0;
        }

        /// <summary>
        /// 更改按鈕標題
        /// </summary>
        /// <param name="pos"></param>
        public void FreshBtnChName( int pos )
        {
            // Re-reads the current device first, in case the manager switched devices since the
            // last refresh.
            device = devManager.curSubDevice;
            btnList[pos].Content = devManager.strChNames[pos];
        }

        private void Check_Click(object sender, RoutedEventArgs e)
        {
                Button item = sender as Button;
                int pos = Convert.ToInt16(item.Tag);

                int flag = 0;

                if( pos < 12 )
                {
                    // Toggle rule: 0 becomes 1 and any nonzero value becomes 0, so a stray value
                    // such as 2 is cleared on the first click.
                    device.RctVolIn[pos] = device.RctVolIn[pos] == 0 ? 1 : 0;
                    flag = device.RctVolIn[pos];
                }
                else if( pos >= 12 && pos < 24 )
                {
                    int newPos = pos - 12;
                    device.RctVolOut[newPos] = device.RctVolOut[newPos] == 0 ? 1 : 0;
                    flag = device.RctVolOut[newPos];
                }
                else if( pos >= 24 && pos < 36 )
                {
                    int newPos = pos - 24;
                    device.RctRoutIn[newPos] = device.RctRoutIn[newPos] == 0 ? 1 : 0;
                    flag = device.RctRoutIn[newPos];
                }
                else
                {
                    int newPos = pos - 36;
                    device.RctNetIn[newPos] = device.RctNetIn[newPos] == 0 ? 1 : 0;
                    flag = device.RctNetIn[newPos];
                }

                //更新button選擇狀態
                FreshBtnSelect(checkList, pos, flag);
                // After a single toggle, the group's select-all checkbox is recomputed so it shows
                // checked only while every flag in that group is set.
                ChangeOneAllSelectStatus( pos );

        }

        public void ChangeOneAllSelectStatus( int pos )
        {
            if (allSelectList != null)
            {
                int checkPos = getCheckPos( pos );
                allSelectList[checkPos].IsChecked = CheckArray(getCheckArray( checkPos )) == 1 ? true : false;
            }
        }

        /// <summary>
        /// Any index of 24 or more, including the net inputs, belongs to group 2.
        /// </summary>
        public int getCheckPos( int pos ) 
        {
            if( pos >= 0 && pos < 12 )
                return 0;
            else if( pos >= 12 && pos < 24 )
                return 1;
            return 2;
         }

        /// <summary>
        /// 更新 checkbox 按鈕的狀態
        /// </summary>
        /// <param name="list">所有按鈕集合</param>
        /// <param name="pos">內部數值改變</param>
        /// <param name="flag">開或關</param>
        public void FreshBtnSelect(List<Button> list, int pos, int flag)
        {
            BrushUtil.FreshBtnColor(list[pos], flag, 6);
        }

        public void ChangeAllSelectStatus()
        {
            for (int i = 0; i < allSelectList.Count; i++)
            {

                allSelectList[i].IsChecked = CheckArray(getCheckArray(i)) ==  1 ? true : false;

            }
        }

        /// <summary>
        /// Groups 0 and 1 return the live arrays. Group 2 builds a new array: in mode 0 it holds
        /// only RctRoutIn, because the net inputs are hidden there. In any other mode it holds
        /// RctRoutIn followed by RctNetIn; with 12 and 16 entries that gives 28, and temp[15] is
        /// RctNetIn[3]. The split at 12 assumes RctRoutIn has twelve entries.
        /// </summary>
        public int[] getCheckArray( int pos )
        {
            int[] temp = null;
            if (pos == 0)
                return device.RctVolIn;
            else if( pos == 1 )
                return device.RctVolOut;
            else
            {
                if( Conn.mode == 0 )
                {
                    temp = new int[device.RctRoutIn.Length];
                }
                else
                {
                    temp = new int[device.RctRoutIn.Length + device.RctNetIn.Length];
                }

                for( int i = 0; i < temp.Length; i ++ )
                {
                    if( i < 12 )
                        temp[i] = device.RctRoutIn[i];
                    else
                        temp[i] = device.RctNetIn[i-12];
                }
                return temp;
            }
        }

        /// <summary>
        /// Returns 1 only if every element is nonzero; it stops at the first 0. For example,
        /// [1,1,0] returns 0 at i = 2, [1,1,1] returns 1 at i = 2, and an empty array falls through
        /// to 0.
        /// </summary>
        public int CheckArray( int[] arry )
        {
            for( int i = 0; i < arry.Length; i ++ )
            {
                if( arry[i] == 0 )
                    return 0;
                else
                {
                    if( i == (arry.Length - 1) )
                        return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Used to validate a save: it needs at least one of the first 12 RctVolIn entries and at
        /// least one of the first 12 RctVolOut entries to equal exactly 1.
        /// </summary>
        public bool CalculateCheckCount()
        {
            bool anyVolIn = false;
            bool anyVolOut = false;
            int length = 12;
            for( int i = 0; i < length; i ++ )
            {
                if( device.RctVolIn[i] == 1 )
                {
                    anyVolIn = true;
                    break;
                }
            }

            for( int i = 0; i < length; i ++ )
            {
                if( device.RctVolOut[i] == 1 )
                {
                    anyVolOut = true;
                    break;
                }
            }

            if (anyVolIn && anyVolOut)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Load按鈕,loada出RCT檔
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Load_Click(object sender, RoutedEventArgs e)
        {
            SendRecallToDevice(LOADING);
           
        }

        /// <summary>
        /// Default按鈕，reset數值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Default_Click(object sender, RoutedEventArgs e)
        {
            // The local model is reset first, so the command built inside SendCmdToDevice carries
            // the default values.
            ResetData();
            SendCmdToDevice(DEF);
            if( Conn.mode == 2 )
            {
                // ResetData only sets TempDevName; offline, the name is committed here, the page
                // is redrawn, and the other two pages are notified with code 3.
                device.DeviceName = rctName;
                FreshAllDatas( device.DeviceId );
                CommonUtil.sendMsgWithoutData("DeviceConfigPage", Common.MY_WM_COPY, 3, 0);
                CommonUtil.sendMsgWithoutData("DeviceInfoPage", Common.MY_WM_COPY, 3, 0);
            }
        }

        public void ResetData()
        {
            for (int i = 0; i < 24; i++)
            {
                // Channel names are restored from the device's own default table into the shared
                // manager array.
                devManager.strChNames[i] = device.RCT_CH_NAMES[i];

                if (i < 16) {
                    // Net-input defaults depend on the connection: mode 0 clears the first 16,
                    // mode 1 sets them, and mode 2 leaves them unchanged.
                    if (Conn.mode == 0)
                        device.RctNetIn[i] = 0;
                    else if (Conn.mode == 1)
                        device.RctNetIn[i] = 1;
                }

                if (i < 12)
                {
                    device.RctVolOut[i] = 1;
                    device.RctRoutIn[i] = 1;
                    device.RctVolIn[i] = 1;
                }

                if (i < 3)
                    device.RctPageEnable[i] = 1;
            }
            // Only TempDevName changes; DeviceName is left unchanged here, and Btn_Default_Click
            // sets it in mode 2.
            device.TempDevName = rctName;
            device.ScreenSaver = 1;
        }

        private void Btn_Dev_Click(object sender, RoutedEventArgs e)
        {
            SubNameWindow sub = new SubNameWindow(0);
            sub.ShowDialog();
        }

        private void Check_Page_Click(object sender, RoutedEventArgs e)
        {
                Button item = sender as Button;
                int pos = Convert.ToInt16(item.Tag);

                device.RctPageEnable[pos] = device.RctPageEnable[pos] == 0 ? 1 : 0;

                FreshBtnSelect(pageCheckList, pos, device.RctPageEnable[pos]);
        }

        private void Check_Screen_Saver_Click(object sender, RoutedEventArgs e) {
            // Toggles the model from its own value rather than from the checkbox's IsChecked, so
            // the two stay in step only if they started in step.
            device.ScreenSaver = device.ScreenSaver == 0 ? 1 : 0;
        }

        private void Btn_Save_Click(object sender, RoutedEventArgs e)
        {
            // Saving to the device is blocked until at least one input and one output flag are
            // set.
            if( CalculateCheckCount() )
            {
                SendCmdToDevice( SAVE );
            }
            else
            {
                MessageBox.Show( "At least one Input and Output checkbox should be choosed !" );
            }
        }

        private void Btn_Save_Pc_Click(object sender, RoutedEventArgs e)
        {
            saveDialog.InitialDirectory = Rct_Path;
            saveDialog.Filter = rctFilter;
            saveDialog.DefaultExt = Def_Rct ;
            saveDialog.RestoreDirectory = true;

            if ((bool)saveDialog.ShowDialog())
            {
                string FileName = saveDialog.FileName;
                // The snapshot holds references to the device's arrays and the shared name array;
                // it is written to disk right away, before any of them can change.
                SubSerializable deTemp = CopyToSubSerializable(this.device);

                // save file
                FileIOUtility.WriteToBinaryFile<SubSerializable>(FileName, deTemp, false);
            }
        }

        private void Btn_Pwd_Click(object sender, RoutedEventArgs e) {
            SubPasswordWindow sub = new SubPasswordWindow();
            sub.ShowDialog();
        }

        private void Btn_lock_Click(object sender, RoutedEventArgs e) {
            // Locking is sent at once using tempLockFlag = 1; unlocking instead opens
            // SubLockWindow. In mode 2 the lock is applied locally because no reply will arrive.
            if (device.lockFlag == 0)
            {
                device.tempLockFlag = 1;
                SendCmdToDevice( LOCKING );
                if (Conn.mode == 2)
                {
                    device.lockFlag = 1;
                    changeLockStatus(1);
                }
            }
            else {
                SubLockWindow sub = new SubLockWindow();
                sub.ShowDialog();
            }
        }


        private void Net_In_Click(object sender, RoutedEventArgs e)
        {
            CheckBox item = sender as CheckBox;
            int pos = Convert.ToInt16(item.Tag);
            // Toggles one net-input flag by its tag without repainting the buttons or updating the
            // group checkbox.
            device.RctNetIn[pos] = device.RctNetIn[pos] == 0 ? 1 : 0;
        }

        private void Btn_Open_Pc_Click(object sender, RoutedEventArgs e)
        {
            openDialog.InitialDirectory = Rct_Path;
            openDialog.Filter = rctFilter;
            if ((bool)openDialog.ShowDialog())
            {
                String FileName = openDialog.FileName;
                // The file is read and copied into the current device before anything is sent, so
                // the load command built next uses the file's values.
                if (System.IO.File.Exists(FileName))
                {
                    SubSerializable temp = FileIOUtility.ReadFromBinaryFile<SubSerializable>(FileName);
                    CopyToCurrentDevice(temp);

                    if (Conn.mode == 0)
                    {
                        // In mode 0 the file is only sent while the connection is up; otherwise it
                        // stays in the model without a redraw.
                        if (connect.conn)
                        {
                            SendCmdToDevice( LOADING );
                        }
                    }
                    else if (Conn.mode == 1)
                    {
                        SendCmdToDevice(LOADING);
                    }
                    else {
                        // Offline, the loaded values are shown at once and the other two pages are
                        // told with code 3.
                        FreshAllDatas( device.DeviceId);

                        CommonUtil.sendMsgWithoutData("DeviceConfigPage", Common.MY_WM_COPY, 3, 0);
                        CommonUtil.sendMsgWithoutData("DeviceInfoPage", Common.MY_WM_COPY, 3, 0);
                    }
                }

            }

        }

        /// <summary>
        /// Replaces the device's arrays with the deserialized ones and overwrites the manager's
        /// channel names, which every page shares; TempDevName and DeviceName both take the file's
        /// name.
        /// </summary>
        public void CopyToCurrentDevice(SubSerializable sub)
        {
            device.TempDevName = sub.DeviceName;
            device.DeviceName = device.TempDevName;
            device.RctVolIn = sub.RctVolIn;
            device.RctVolOut = sub.RctVolOut;
            device.RctRoutIn = sub.RctRoutIn;
            device.RctNetIn = sub.RctNetIn;
            device.RctPageEnable = sub.RctPageEnable;
            devManager.strChNames = sub.RctChNames;
            device.ScreenSaver = sub.ScreenSaver;
        }

        public SubSerializable CopyToSubSerializable( Device device )
        {
            SubSerializable sub = new SubSerializable();
            sub.DeviceName = device.DeviceName;
            sub.RctVolIn = device.RctVolIn;
            sub.RctVolOut = device.RctVolOut;
            sub.RctRoutIn = device.RctRoutIn;
            sub.RctNetIn = device.RctNetIn;
            sub.RctPageEnable = device.RctPageEnable;
            sub.RctChNames = devManager.strChNames;
            sub.ScreenSaver = device.ScreenSaver;
            return sub;
        }

        /// <summary>
        /// 預設路徑，於程式特定目錄下建立目錄， 存放PC存檔案
        /// </summary>
        public void initDirectory()
        {
            // A failure to create the folder is only logged; the dialogs still use Rct_Path as
            // their starting folder.
            try
            {
                // 不存在則創建一個
                if (!System.IO.Directory.Exists(Rct_Path))
                {
                    System.IO.Directory.CreateDirectory(Rct_Path);
                }

            }
            catch (Exception)
            {
                ConsoleUtil.Log("M800_RCTPath異常==" + Rct_Path);
            }
        }

        //////////////////////////////////////////////////TCP發送數據////////////////////
        public void sendTcpDefaultNetIn()
        {
            if( device != null )
            {
                for( int i = 0; i < device.RctNetIn.Length; i ++ )
                {
                    device.RctNetIn[i] = 0;
                }
            }
        }

        /// <summary>
        /// Content only sets the loading caption; the same load command, built from the current
        /// device object, is sent for save, lock, unlock, password and reset. In any mode other
        /// than 0 or 1 nothing is sent.
        /// </summary>
        public void SendCmdToDevice( string content )
        {
            if( Conn.mode == 0 )
            {
                // Mode 0 sequence on taskExecute: show the overlay, send the load, wait 3 s,
                // request a recall so the page is refreshed from the device, wait 7 s, then hide
                // the overlay, about 10 s in total.
                taskExecute.Execute(() =>
                {
                    chManager.loadMsg = content;
                    this.sendTcpDefaultNetIn();
                    CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 1);
                    connect.NotifySendThread(command.CMD_LOAD_RCTPage(device));
                    Thread.Sleep(3000);
                    connect.NotifySendThread(command.CMD_RECALL());
                    Thread.Sleep(7000);
                    CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 0);
                });
            }
            else if( Conn.mode == 1 )
            {
                // Mode 1 sends the load payload as two cut pieces (index 0 and 1) tagged 155,
                // queued with AddCmd after changeBool(10, true), and after a 1.5 s pause
                // executeMulTimer(155) starts sending them.
                Task.Factory.StartNew(() =>
                {
                    chManager.loadMsg = content;
                    CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 1);
                    danteConn.changeBool(10, true);
                    byte[] temp = command.CMD_LOAD_RCTPage(device);
                    for (int i = 0; i < 2; i++)
                    {
                        danteConn.AddCmd(command.GetCutSendData(device, 155, temp, i));
                    }
                    CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.CONFIG_METER_STAT, 0);
                    Thread.Sleep(1500);

                    danteConn.executeMulTimer( 155 );

                });

            }
        }

        /// <summary>
        /// Asks the device for its current state; mode 0 sends it only while connected and checks
        /// for a resend after 2500 ms, while mode 1 always sends it and checks after 5000 ms.
        /// </summary>
        public void SendRecallToDevice( string content )
        {
            if( Conn.mode == 0 )
            {
                if (connect.conn)
                {
                    chManager.loadMsg = LOADING;
                    CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 1);
                    connect.NotifySendThread(command.CMD_RECALL());
                    connect.CheckResend(1, command.CMD_RECALL(), 2500);
                }
            }
            else if( Conn.mode == 1 )
            {
                chManager.loadMsg = LOADING;
                CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 1);
                danteConn.NotifySendThread(command.CMD_RECALL());
                danteConn.CheckResend(1, command.CMD_RECALL(), 5000);
            }
        }

    }
}
