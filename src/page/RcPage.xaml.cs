/*
 * Drives a WPF page that edits one sub-device's 36 on/off routing flags, its 24 channel names, its
 * device name, its screen-saver flag and its lock state, and sends them to the device or saves
 * them to disk. The flags sit in three groups of 12 in `Rva200_Status`: indices 0–11, 12–23
 * (called outputs in the prompts) and 24–35, where each index i in 24–35 may only be on when index
 * i−12 is on. Clicks change the shared `Device` object first, then the page redraws the buttons
 * and the three group checkboxes from that array. `SendCmdToDevice` and `SendCommRecall` push or
 * reload data over `connect` or `danteConn` depending on `Conn.mode`; in mode 2 nothing is sent
 * and the page updates itself. Window messages arriving through `m_MsgRecver` from other pages and
 * dialogs drive reloads, renames and lock or password results.
 */
using CommLibrary;
using CSFileIO;
using LanleVio.bean;
using LanleVio.Util;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace LanleVio.page
{
    /// <summary>
    /// RcPage.xaml 的交互逻辑
    /// </summary>
    public partial class RcPage : Page
    {
        /// <summary>
        /// Busy-overlay captions, written to `chManager.loadMsg` before the main window is told to
        /// show its loading display.
        /// </summary>
        public const string LOCKING = "Locking...";
        public const string SAVE = "Saving...";
        public const string UNLOCK = "Unlock...";
        public const string NEW_PASS = "Password Setting...";
        public const string LOADING = "Loading...";
        public const string DEF = "Reset Default...";

        /// <summary>
        /// Prefix shown in the title text block whenever device details are refreshed.
        /// </summary>
        public static string str_conn = " Connect Status : ";

        public const int RC800 = 9;
        public const int RC802 = 10;

        /// <summary>
        /// Name sets per logo; `GetRva200Name`, `GetRvc1000Name` and `GetDefaultSettingDevName`
        /// choose among them, and the first two also shape the file filters and folder names.
        /// </summary>
        public string MELDARIA_RVA200 = "M-802RC";
        public string BRIDEFEN_RVA200 = "DZ-CTL2OUT";
        public string FOX_RVA200 = "MPX-430VS";

        public string MELDARIA_RVC1000 = "M-800RC";
        public string BRIDEFEN_RVC1000 = "DZ-CTL";
        public string FOX_RVC1000 = "MPX-420V";


        /// <summary>
        /// Start values only; `FreshStrLogo` overwrites these and the four filter and path fields
        /// below during `init`.
        /// </summary>
        public string Def_RVA200 = "M-800RC";
        public string Def_RVC1000 = "M-802RC";

        /// <summary>
        /// File-dialog filters use the "description|pattern" form, so the part after the bar
        /// decides which files are listed.
        /// </summary>
        public string RVC1000_Filter = "M-800RC File(*.RC)|*.RC";
        public string RVA200_Filter = "M-802RC File(*.RC2)|*.RC2";
        public string RVC1000_Path = AppDomain.CurrentDomain.BaseDirectory + "M800RC";
        public string RVA200_Path = AppDomain.CurrentDomain.BaseDirectory + "M802RC";
        public int devID;
        public int appID = 0;
        /// <summary>
        /// Firmware version threshold: `HiddenBtnNames` shows the 24 channel-name buttons only when
        /// `device.Version &gt;= VER`.
        /// </summary>
        public int VER = 29;
        /// <summary>
        /// Index of the channel-name button last clicked; the rename reply (message 601) reads it
        /// to know which button to relabel.
        /// </summary>
        public int chPos = 0;
        private SaveFileDialog saveDialog;
        private OpenFileDialog openDialog;

        private DeviceManager devManager;
        private ChannelManager chManager;
        private Command command;
        private Connect connect;
        private DanteConn danteConn;
        private Device device;
        private MessageReceiver m_MsgRecver;
        /// <summary>
        /// `checkList` holds the 36 flag buttons, so its index matches the `Rva200_Status` index.
        /// `btnList` holds the 24 channel-name buttons, and `allSelectList` holds one select-all
        /// checkbox per group of 12.
        /// </summary>
        private List<Button> checkList;
        private List<Button> btnList;
        private List<CheckBox> allSelectList;


        public RcPage()
        {
            this.InitializeComponent();
            this.init();
        }

        /// <summary>
        /// Derives the default names, dialog filters and storage folders from the logo. For
        /// example, for logo `DeviceManager.BRIDEFEN` the two names are "DZ-CTL2OUT" and "DZ-CTL",
        /// giving the filter "DZ-CTL File(*.RC)|*.RC" and the folder BaseDirectory + "DZ-CTL".
        /// </summary>
        public void FreshStrLogo(int logo)
        {
            string rva200Str = GetRva200Name(logo);
            string rvc1000Str = GetRvc1000Name(logo);

            Def_RVA200 = rva200Str;
            Def_RVC1000 = rvc1000Str;
            RVC1000_Filter = rvc1000Str + " File(*.RC)|*.RC";
            RVA200_Filter = rva200Str + " File(*.RC2)|*.RC2";
            RVC1000_Path = AppDomain.CurrentDomain.BaseDirectory + rvc1000Str;
            RVA200_Path = AppDomain.CurrentDomain.BaseDirectory + rva200Str;

        }
        public string GetRva200Name(int logo)
        {
            if (logo == DeviceManager.MELDARIA)
                return MELDARIA_RVA200;
            else if (logo == DeviceManager.BRIDEFEN)
                return BRIDEFEN_RVA200;
            else if (logo == DeviceManager.FOX)
                return FOX_RVA200;

            // Any logo value not matched above falls back to the first name set.
            return MELDARIA_RVA200;
        }
        public string GetRvc1000Name(int logo)
        {
            if (logo == DeviceManager.MELDARIA)
                return MELDARIA_RVC1000;
            else if (logo == DeviceManager.BRIDEFEN)
                return BRIDEFEN_RVC1000;
            else if (logo == DeviceManager.FOX)
                return FOX_RVC1000;

            return MELDARIA_RVC1000;
        }
        /// <summary>
        /// Order matters. `initData` creates the lists and singletons that `initWidget` and
        /// `FreshStrLogo` use. The paths must be set from the logo before `initDirectory` creates
        /// folders for them. `initParam` shows the device before the recall is sent.
        /// </summary>
        public void init()
        {
            this.initData();
            this.initWidget();
            this.FreshStrLogo(devManager.logo);
            this.initEvent();
            this.initDirectory();
            this.initParam();
            this.SendCommRecall();
        }

        public void VersionLock(bool flag)
        {
            gdMain.IsEnabled = !flag;
            gdMain.Opacity = flag ? 0.7 : 1;
        }

        /// <summary>
        /// Returns true for any version below 100.
        /// </summary>
        public bool CheckVersion(Device device)
        {
            if (device.Version < 100)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Subscribes the window-message handler and the visibility handler; each call adds another
        /// subscription, so this runs once from `init`.
        /// </summary>
        public void initEvent()
        {
            this.m_MsgRecver.WndProc += WindowMsg_receiverWndProc;
            this.IsVisibleChanged += Visibility_Change_Event;
        }
        public void initDirectory()
        {
            // Creates the two storage folders if missing. Any exception is only logged, so later
            // file dialogs may open with a folder that does not exist.
            try
            {
                if (!System.IO.Directory.Exists(this.RVC1000_Path))
                {
                    System.IO.Directory.CreateDirectory(this.RVC1000_Path);
                }
                if (!System.IO.Directory.Exists(this.RVA200_Path))
                {
                    System.IO.Directory.CreateDirectory(this.RVA200_Path);
                }
            }
            catch (Exception)
            {
                ConsoleUtil.Log("RVC1000_Path異常==" + this.RVC1000_Path);
            }
        }
        /// <summary>
        /// Dispatches notifications sent to the "RcPage" receiver. Message `MY_WM_COPY` carries a
        /// `COPYDATASTRUCT` behind `lParam`, and its `preWph` selects the action. Message 601 is
        /// the reply from the name dialog.
        /// </summary>
        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {
            if (e.Message == Common.MY_WM_COPY)
            {
                COPYDATASTRUCT mystr = new COPYDATASTRUCT();
                Type mytype = mystr.GetType();
                // Copies the unmanaged structure at `lParam` into a managed `COPYDATASTRUCT` so
                // its `preWph` and `preWpl` fields can be read.
                mystr = (COPYDATASTRUCT)System.Runtime.InteropServices.Marshal.PtrToStructure(e.lParam, mytype);
                switch (mystr.preWph)
                {
                    case 82:
                        break;
                    case Common.REC_CUR_SCENE:
                        // The current-scene case redraws everything from the device, applies the
                        // version-based visibility of the name buttons, and then sends
                        // `CONFIG_METER_STAT` with value 1 to the main window.
                        this.FreshAllDatas();
                        this.HiddenBtnNames(device);
                        CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.CONFIG_METER_STAT, 1);
                        break;
                    case 102:
                        // Re-reads `curSubDevice` and then asks the device for its data again.
                        this.initParam();
                        this.SendCommRecall();
                        break;
                    case 104:
                        // Clears the pending lock flag and sends the page data with the
                        // "Unlock..." caption. Only in mode 2, where nothing is sent, is the lock
                        // cleared locally and the controls enabled at once.
                        this.device.tempLockFlag = 0;
                        this.SendCmdToDevice(UNLOCK);
                        if (Conn.mode == 2)
                        {
                            this.device.lockFlag = 0;
                            this.changeLockStatus(0);
                        }
                        break;
                    case 103:
                        // Sends the page data with the new-password caption. In mode 2 the
                        // temporary password is committed directly, because no device round trip
                        // takes place.
                        this.SendCmdToDevice(NEW_PASS);
                        if (Conn.mode == 2)
                        {
                            this.device.password = device.tempPassword;
                        }
                        break;
                    case Common.FRESH_ONLINE_STATUS:
                        this.FreshConnLed(device.Online);
                        break;
                    case Common.RESET_CH_NAME:
                        // This local `chPos` comes from the message's `preWpl` and hides the field
                        // of the same name, so the stored click position is left untouched.
                        int chPos = mystr.preWpl;
                        this.FreshBtnChNames(chPos);
                        break;
                    case BaseConn.A8F_CUS_RESEND_ALL_SAVE_LOAD_RECALL_COPY:
                        this.SendCommRecall();
                        break;
                }
            }
            else if (e.Message == 601)
            {
                COPYDATASTRUCT mystr = new COPYDATASTRUCT();
                Type mytype = mystr.GetType();
                mystr = (COPYDATASTRUCT)System.Runtime.InteropServices.Marshal.PtrToStructure(e.lParam, mytype);
                // A `preWph` of 0 means the device name was edited, and any other value means a
                // channel name. In mode 2 the new device name is also announced to the config and
                // info pages with code 3.
                if (Conn.mode == 2)
                {
                    if (mystr.preWph == 0)
                    {
                        this.device.DeviceName = this.device.TempDevName;
                        CommonUtil.sendMsgWithoutData("DeviceConfigPage", Common.MY_WM_COPY, 3, 0);
                        CommonUtil.sendMsgWithoutData("DeviceInfoPage", Common.MY_WM_COPY, 3, 0);
                        btnDevice.Content = device.TempDevName;
                    }
                    else
                    {
                        // Relabels the button remembered by `ChangName_Click` through
                        // `this.chPos`, using the name the dialog stored in
                        // `devManager.strChNames`.
                        btnList[chPos].Content = devManager.strChNames[chPos];
                    }
                }
                else
                {
                    if (mystr.preWph == 0)
                    {
                        device.DeviceName = this.device.TempDevName;
                        btnDevice.Content = device.TempDevName;
                    }
                    else
                    {
                        btnList[chPos].Content = devManager.strChNames[chPos];
                    }
                }
            }
        }
        /// <summary>
        /// When the page is hidden, the main window gets `CONFIG_METER_STAT` with value 1, the same
        /// notice sent after a scene refresh.
        /// </summary>
        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == false)
            {
                CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.CONFIG_METER_STAT, 1);
            }
        }
        /// <summary>
        /// Sets each group checkbox from the status array. Group i covers indices i*12 to i*12+11;
        /// for example, group 2 checks indices 24–35. The group number is passed to `checkArray` as
        /// `selPos`, so groups 0 and 1 use the all-on rule and group 2 uses the dependency rule.
        /// </summary>
        public void ChangeAllCheckboxSelect(Device device)
        {
            if (device != null)
            {
                for (int i = 0; i < allSelectList.Count; i++)
                {
                    int start = i * 12;
                    int end = start + 12;
                    allSelectList[i].IsChecked = (checkArray(device, i, start, end) == 0) ? false : true;
                }
            }
        }

        /// <summary>
        /// Recomputes only the group checkbox that holds `pos`. For example, pos 30 gives start 24,
        /// end 36 and group 2. The raw `pos` goes to `checkArray`, so any pos of 2 or more takes
        /// the dependency rule there.
        /// </summary>
        public void ChangeOneCheckboxSelect(Device device, int pos)
        {
            if (device != null)
            {
                int start = 0;
                int end = 0;
                int group = 0;
                //1-0
                //2-12
                //end 24
                if (pos < 12)
                {
                    start = 0;
                    group = 0;
                }
                else if (pos >= 12 && pos < 24)
                {
                    start = 12;
                    group = 1;
                }
                else
                {
                    start = 24;
                    group = 2;
                }
                end = start + 12;
                allSelectList[group].IsChecked = (checkArray(device, pos, start, end) == 0) ? false : true;
            }
        }

        /// <summary>
        /// Returns 1 when the range [start, end) satisfies its group's rule and 0 otherwise. For
        /// `selPos` 0 or 1, every entry in the range must be 1. For other values, at least one
        /// entry in 12–23 must be on, and every entry i whose partner i−12 is on must be on too;
        /// entries whose partner is off are ignored. For example, if only 12 and 13 are on, then 24
        /// and 25 on gives 1, and 24 on with 25 off gives 0.
        /// </summary>
        public int checkArray(Device device, int selPos, int start, int end)
        {
            ConsoleUtil.Log("start======" + start + "===end====" + end);
            for (int i = start; i < end; i++)
            {
                if (selPos == 0 || selPos == 1)
                    if (device.Rva200_Status[i] == 0)
                        return 0;
                    else
                    {
                        //if index is the last one,it is the final loop
                        if (i == end - 1)
                            return 1;
                    }
                else
                {
                    if (this.IsOutputNoneSelect())
                    {
                        return 0;
                    }
                    int input = i - 12;
                    // if Output is at work,then at least one Input must be at work;
                    if (device.Rva200_Status[i] == 0 && device.Rva200_Status[input] == 1)
                        return 0;
                    else
                    {
                        //if index is the last one,it is the final loop
                        if (i == end - 1)
                            return 1;
                    }
                }

            }

            return 0;
        }
        /// <summary>
        /// Returns true only when all of indices 12–23 are 0; the first 1 found returns false.
        /// </summary>
        public bool IsOutputNoneSelect()
        {
            for (int i = 12; i < 24; i++)
            {
                if (device.Rva200_Status[i] == 1)
                {
                    return false;
                }
                else
                {
                    if (i == 23)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public void FreshConnLed(int flag)
        {
            // Online status 0 gets brush 5, and any other value gets brush 2.
            tb_led.Background = flag == 0 ? BrushUtil.GetBrush(5) : BrushUtil.GetBrush(2);
        }

        /// <summary>
        /// Takes the current sub-device from the device manager and fills the header fields.
        /// Nothing happens when no sub-device is selected.
        /// </summary>
        public void initParam()
        {
            device = devManager.curSubDevice;
            if (device != null)
            {
                btnDevice.Content = device.DeviceName;
                tb_title_name.Text = str_conn;
                tb_devid_value.Text = device.StrDevId;
                tb_appid_value.Text = device.AppId + "";
                this.command.FreshDevice(device);
                this.FreshConnLed(device.Online);
            }

        }

        /// <summary>
        /// Asks the device for its current data. Mode 0 needs an open connection, a selected device
        /// and no version lock: a task shows the loading display, sends the recall, waits 3 s and
        /// then hides the display. Mode 1 shows the display, waits 1 s on a background task, sends
        /// the recall and calls `CheckResend` with 2, the command and 3000. Any other mode just
        /// redraws from the in-memory device.
        /// </summary>
        public void SendCommRecall()
        {
            device = devManager.curSubDevice;
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    if (device != null)
                    {
                        if (!device.VerLock)
                        {
                            Task t1 = new Task(() =>
                            {
                                this.chManager.loadMsg = LOADING;
                                CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 1);
                                // Checked again inside the task because the connection can drop
                                // between scheduling and running.
                                if (connect.conn)
                                {
                                    connect.NotifySendThread(this.command.CMD_RECALL());
                                }
                                System.Threading.Thread.Sleep(3000);
                            });
                            t1.Start();
                            Task.WhenAll(t1).ContinueWith(Task =>
                            {
                                // The continuation runs only after the 3 s wait, so the loading
                                // display stays up at least that long.
                                CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 0);
                            });

                        }
                    }
                }
            }
            else if (Conn.mode == 1)
            {
                if (device != null)
                {
                    if (!device.VerLock)
                    {
                        this.chManager.loadMsg = LOADING;
                        CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 1);
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                System.Threading.Thread.Sleep(1000);
                                danteConn.NotifySendThread(this.command.CMD_RECALL());
                                danteConn.CheckResend(2, this.command.CMD_RECALL(), 3000);
                            }
                            catch (Exception e)
                            {
                                ConsoleUtil.Log(e.StackTrace.ToString());
                            }
                        });
                    }
                }

            }
            else
                this.FreshAllDatas();

        }

        /// <summary>
        /// Redraws every control from `curSubDevice`. The device must be non-null here, because its
        /// name, ids and flags are read directly.
        /// </summary>
        public void FreshAllDatas()
        {
            device = devManager.curSubDevice;
            int[] Rva200_Status = device.Rva200_Status;

            this.FreshAllBtnSelect(device);
            this.ChangeAllCheckboxSelect(device);
            this.FreshAllBtnChNames();

            btnDevice.Content = device.DeviceName;
            tb_title_name.Text = str_conn;
            tb_devid_value.Text = device.StrDevId;
            tb_appid_value.Text = device.AppId + "";
            ConsoleUtil.Log("lock====" + device.lockFlag + "===devicename==" + device.DeviceName);

            cb_screen_saver.IsChecked = (device.ScreenSaver == 0) ? false : true;
            // Applied last so the lock state can disable the controls that were just filled.
            this.changeLockStatus(device.lockFlag);
        }

        public void FreshScreenSaver()
        {
            if (device != null)
            {
                cb_screen_saver.IsChecked = (device.ScreenSaver == 0) ? false : true;
            }
        }

        /// <summary>
        /// Copies names by matching index, so `strChNames` needs at least as many entries as
        /// `btnList` (24).
        /// </summary>
        public void FreshAllBtnChNames()
        {
            for (int i = 0; i < btnList.Count(); i++)
            {
                btnList[i].Content = devManager.strChNames[i];
            }
        }

        public void FreshBtnChNames(int chPos)
        {
            // Guards against a call arriving before `initWidget` has filled the list; `chPos`
            // itself must be in the range 0–23.
            if (btnList != null && btnList.Count > 0)
            {
                btnList[chPos].Content = devManager.strChNames[chPos];
            }
        }

        public void initData()
        {
            this.allSelectList = new List<CheckBox>();
            this.btnList = new List<Button>();
            this.checkList = new List<Button>();

            // Shared singletons; the device and channel data are read and written through them
            // rather than owned by the page.
            chManager = ChannelManager.getInstance();
            command = Command.getInstance();
            connect = Connect.getInstance();
            danteConn = DanteConn.getInstance();
            devManager = DeviceManager.getInstance();
            // Registers a message receiver under the name "RcPage", the name other windows use
            // with `sendMsgWithoutData` to reach this page.
            m_MsgRecver = new MessageReceiver("RcPage", null);
            this.saveDialog = new Microsoft.Win32.SaveFileDialog();
            this.openDialog = new Microsoft.Win32.OpenFileDialog();
        }

        /// <summary>
        /// Looks up the XAML controls by name (cb_0–cb_35, btn_0–btn_23, cb_all_0–cb_all_2) and
        /// stores each index in `Tag` for the click handlers. A missing name would make the cast
        /// fail at start-up.
        /// </summary>
        public void initWidget()
        {
            for (int i = 0; i < 36; i++)
            {
                String id = String.Format("cb_{0}", i);
                Button btn = (Button)FindName(id);
                btn.Tag = i;
                btn.Click += Check_Click;
                checkList.Add(btn);
            }

            for (int i = 0; i < 24; i++)
            {
                String id = String.Format("btn_{0}", i);
                Button btn = (Button)FindName(id);
                btn.Tag = i;
                btn.Click += ChangName_Click;
                btnList.Add(btn);
            }
            for (int i = 0; i < 3; i++)
            {
                String id = String.Format("cb_all_{0}", i);
                CheckBox btn = (CheckBox)FindName(id);
                btn.Tag = i;
                btn.Click += All_Check_Click;
                allSelectList.Add(btn);
            }
        }
        /// <summary>
        /// Applies a group checkbox to its 12 flags, then redraws all buttons and recomputes all
        /// three checkboxes from the result. Group 2 cannot be turned on while no flag in 12–23 is
        /// on; the box is reset and a message is shown.
        /// </summary>
        private void All_Check_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkbox = sender as CheckBox;
            int pos = Convert.ToInt16(checkbox.Tag);

            if (pos == 2)
            {
                if (this.IsOutputNoneSelect())
                {
                    checkbox.IsChecked = false;
                    MessageBox.Show("Please select at least one output channel first ! ");
                    return;
                }
            }


            int selAll = (checkbox.IsChecked == true) ? 1 : 0;
            FreshAllSelectCheckBox(pos, selAll);
            this.FreshAllBtnSelect(device);
            ChangeAllCheckboxSelect(device);

        }

        /// <summary>
        /// Writes one group's flags. Group 0 sets 0–11. Group 1 sets 12–23, and on clearing also
        /// clears the dependent entries 24–35. For group 2, clearing sets 24–35 to 0, while setting
        /// copies each partner: if only 12 and 15 are on, selecting all turns on just 24 and 27.
        /// </summary>
        public void FreshAllSelectCheckBox(int pos, int selAll)
        {
            if (device != null)
            {
                int index = pos * 12;
                for (int i = index; i < (index + 12); i++)
                {
                    if (pos == 0)
                    {
                        device.Rva200_Status[i] = selAll;
                    }
                    else if (pos == 1)
                    {
                        int outputPos = i + 12;
                        device.Rva200_Status[i] = selAll;
                        if (selAll == 0)
                            device.Rva200_Status[outputPos] = selAll;
                    }
                    else
                    {
                        if (selAll == 0)
                            device.Rva200_Status[i] = selAll;
                        else
                        {
                            int inputPos = i - 12;
                            if (device.Rva200_Status[inputPos] == 1)
                            {
                                device.Rva200_Status[i] = 1;
                            }
                            else
                            {
                                device.Rva200_Status[i] = 0;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the 24 name buttons only when the firmware version is at least `VER` (29);
        /// otherwise they collapse.
        /// </summary>
        public void HiddenBtnNames(Device device)
        {
            if (device != null)
            {
                for (int i = 0; i < 24; i++)
                {
                    btnList[i].Visibility = (device.Version >= VER) ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }


        /// <summary>
        /// Records the clicked channel in the page and in `devManager.tempChPos`, then opens the
        /// rename dialog in mode 1. The dialog's reply comes back as message 601.
        /// </summary>
        private void ChangName_Click(object sender, RoutedEventArgs e)
        {
            Button buttonChangeName = sender as Button;
            this.chPos = Convert.ToInt16(buttonChangeName.Tag.ToString());
            this.devManager.tempChPos = chPos;
            SubNameWindow subNameWindow = new SubNameWindow(1);
            subNameWindow.ShowDialog();

        }

        /// <summary>
        /// Toggles one flag and keeps the dependency rule. A flag in 0–11 simply toggles. Turning a
        /// flag in 12–23 off also turns off its dependent at pos+12 (for example 14 clears 26). A
        /// flag in 24–35 may only toggle while its partner at pos−12 is on; otherwise the user is
        /// warned and nothing changes.
        /// </summary>
        private void Check_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            int pos = Convert.ToInt16(button.Tag);

            if (pos >= 0 && pos < 12)
            {//Select the Input port
                device.Rva200_Status[pos] = device.Rva200_Status[pos] == 0 ? 1 : 0;
            }
            else if (pos >= 12 && pos < 24)
            {//Select the output port
                int posRction = pos + 12;
                device.Rva200_Status[pos] = device.Rva200_Status[pos] == 0 ? 1 : 0;

                if (device.Rva200_Status[pos] == 0)
                {//Deselecting the output port need change Corresponding Input port
                    device.Rva200_Status[posRction] = 0;
                    FreshBtnSelect(posRction, device.Rva200_Status[posRction]);
                    ChangeOneCheckboxSelect(device, posRction);
                }
            }
            else
            {//Input Port
                int posInput = pos - 12;
                if (device.Rva200_Status[posInput] == 1)
                {//request the parent status is select
                    device.Rva200_Status[pos] = device.Rva200_Status[pos] == 0 ? 1 : 0;
                }
                else
                {
                    MessageBox.Show("Please select the output channel first !");
                    return;
                }
            }
            // Redraws the clicked button, then recomputes all three group checkboxes, since one
            // change can affect two groups.
            FreshBtnSelect(pos, device.Rva200_Status[pos]);
            ChangeAllCheckboxSelect(device);
        }
        /// <summary>
        /// Reports whether a flag may be changed: indices 24–35 need their partner at pos−12 on,
        /// and every other index is always allowed.
        /// </summary>
        public bool IsFuntionCanSelect(int pos)
        {
            if (pos >= 24 && pos < 36)
            {
                int posInput = pos - 12;
                if (device.Rva200_Status[posInput] == 1)
                {//request the parent status is select
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        public void FreshBtnSelect(int pos, int flag)
        {

            // Colours the button with style 6 according to the 0/1 flag.
            BrushUtil.FreshBtnColor(checkList[pos], flag, 6);
        }

        public void FreshAllBtnSelect(Device device)
        {
            if (device != null)
            {
                // Indexes `checkList` with status indices, so the status array must not be longer
                // than the 36 buttons.
                for (int i = 0; i < device.Rva200_Status.Length; i++)
                {
                    BrushUtil.FreshBtnColor(checkList[i], device.Rva200_Status[i], 6);
                }
            }
        }

        public void FreshAllBtnSelect(int pos, int flag)
        {
            BrushUtil.FreshBtnColor(checkList[pos], flag, 6);
        }

        /// <summary>
        /// Sends to the device only when `CalculateCheckCount` finds at least one flag on in 0–11
        /// and one in 12–23.
        /// </summary>
        private void Btn_Save_Click(object sender, RoutedEventArgs e)
        {
            if (this.CalculateCheckCount())
            {
                this.SendCmdToDevice(SAVE);
            }
            else
            {
                MessageBox.Show("At least one Input and Output checkbox should be choosed !");
            }
        }

        private void Btn_Load_Click(object sender, RoutedEventArgs e)
        {
            this.SendCommRecall();
        }

        /// <summary>
        /// Restores the defaults in memory and sends them. In mode 2 the default name is applied
        /// and shown straight away, and the other pages are notified, because no device reply will
        /// follow.
        /// </summary>
        private void Btn_Def_Click(object sender, RoutedEventArgs e)
        {
            this.ResetData();
            SendCmdToDevice(DEF);
            if (Conn.mode == 2)
            {
                this.device.DeviceName = this.GetDefaultSettingDevName(device.AppId, devManager.logo);
                this.FreshAllDatas();
                CommonUtil.sendMsgWithoutData("DeviceConfigPage", Common.MY_WM_COPY, 3, 0);
                CommonUtil.sendMsgWithoutData("DeviceInfoPage", Common.MY_WM_COPY, 3, 0);
            }
        }

        /// <summary>
        /// Turns every flag on, restores the 24 channel names from `STR_CH`, turns the screen saver
        /// on, and puts the default name in `TempDevName`. The real `DeviceName` changes only
        /// through a later confirmation or the mode-2 branch of `Btn_Def_Click`.
        /// </summary>
        public void ResetData()
        {
            //set default settings
            for (int i = 0; i < device.Rva200_Status.Length; i++)
            {
                device.Rva200_Status[i] = 1;
            }
            for (int i = 0; i < btnList.Count(); i++)
            {
                devManager.strChNames[i] = devManager.STR_CH[i];
            }
            device.TempDevName = GetDefaultSettingDevName(device.AppId, devManager.logo);
            device.ScreenSaver = 1;
        }

        /// <summary>
        /// Picks the name set by app id and then by logo. Unlike `GetRva200Name`, an unmatched logo
        /// falls to the third constant of each set.
        /// </summary>
        public string GetDefaultSettingDevName(int appId, int logo)
        {

            if (appId == DeviceManager.RVA_200_ID)
            {
                if (logo == DeviceManager.MELDARIA)
                    return this.MELDARIA_RVA200;
                else if (logo == DeviceManager.FOX)
                    return this.FOX_RVA200;
                else
                    return this.BRIDEFEN_RVA200;
            }
            else
            {
                if (logo == DeviceManager.MELDARIA)
                    return this.MELDARIA_RVC1000;
                else if (logo == DeviceManager.FOX)
                    return this.FOX_RVC1000;
                else
                    return this.BRIDEFEN_RVC1000;
            }
        }

        /// <summary>
        /// Returns true only when both 0–11 and 12–23 contain at least one flag set to 1; each loop
        /// stops at its first hit.
        /// </summary>
        public bool CalculateCheckCount()
        {
            int max = 12;
            bool check1 = false;
            bool check2 = false;
            for (int i = 0; i < max; i++)
            {
                if (device.Rva200_Status[i] == 1)
                {
                    check1 = true;
                    break;
                }
            }
            for (int pos = 12; pos < 2 * max; pos++)
            {
                if (device.Rva200_Status[pos] == 1)
                {
                    check2 = true;
                    break;
                }
            }
            if (check1 && check2)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Writes the channel names, device name, flags and screen saver of the current device to a
        /// binary file. The folder and filter are chosen by app id, so each device type keeps its
        /// own files.
        /// </summary>
        private void Btn_Save_Pc_Click(object sender, RoutedEventArgs e)
        {
            this.saveDialog.Reset();

            if (device.AppId == DeviceManager.RVA_200_ID)
            {
                saveDialog.InitialDirectory = this.RVA200_Path;
                saveDialog.Filter = this.RVA200_Filter;
                saveDialog.DefaultExt = this.Def_RVA200;
                ConsoleUtil.Log("RVA200 save");
            }
            else
            {
                saveDialog.InitialDirectory = this.RVC1000_Path;
                saveDialog.Filter = this.RVC1000_Filter;
                saveDialog.DefaultExt = this.Def_RVC1000;
                ConsoleUtil.Log("RVC1000 save");
            }
            bool? dig = saveDialog.ShowDialog();
            if (dig == true)
            {
                string fileName = saveDialog.FileName;
                SubSerializable sub = CopyToSubSerializable(this.device);
                FileIOUtility.WriteToBinaryFile<SubSerializable>(fileName, sub, false);
            }

        }

        private void Check_Screen_Save_Click(object sender, RoutedEventArgs e)
        {
            // Changes only the in-memory value; it reaches the device with the next send.
            device.ScreenSaver = device.ScreenSaver == 0 ? 1 : 0;
        }

        /// <summary>
        /// Loads a saved file into the current device and then sends it with the "Loading..."
        /// caption. In mode 2 the page and the other pages are refreshed locally instead.
        /// </summary>
        private void Btn_Open_Pc_Click(object sender, RoutedEventArgs e)
        {
            if (device.AppId == DeviceManager.RVA_200_ID)
            {
                openDialog.InitialDirectory = this.RVA200_Path;
                openDialog.Filter = this.RVA200_Filter;
            }
            else
            {
                openDialog.InitialDirectory = this.RVC1000_Path;
                openDialog.Filter = this.RVC1000_Filter;
            }
            bool? dig = openDialog.ShowDialog();
            if (dig == true)
            {
                string fileName = openDialog.FileName;
                if (System.IO.File.Exists(fileName))
                {
                    SubSerializable sub = FileIOUtility.ReadFromBinaryFile<SubSerializable>(fileName);
                    // Replaces the channel-name collection and status array wholesale with the
                    // file's contents, so their sizes come from the file.
                    CopyToCurrentDevice(sub);
                    this.SendCmdToDevice(LOADING);
                    if (Conn.mode == 2)
                    {
                        this.FreshAllDatas();
                        CommonUtil.sendMsgWithoutData("DeviceConfigPage", Common.MY_WM_COPY, 3, 0);
                        CommonUtil.sendMsgWithoutData("DeviceInfoPage", Common.MY_WM_COPY, 3, 0);
                    }

                }
            }
        }

        /// <summary>
        /// When unlocked, marks the pending lock and sends it; in mode 2 it locks locally at once.
        /// When locked, it opens the unlock dialog instead.
        /// </summary>
        private void Btn_lock_Click(object sender, RoutedEventArgs e)
        {
            if (device.lockFlag == 0)
            {
                if (Conn.mode == 2)
                {
                    device.lockFlag = 1;
                    changeLockStatus(1);
                }
                device.tempLockFlag = 1;
                SendCmdToDevice(LOCKING);
            }
            else
            {
                SubLockWindow subLockWindow = new SubLockWindow();
                subLockWindow.ShowDialog();
            }
        }

        private void GdRoot_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Sends the page's data in a way that depends on the mode. Mode 0 shows the loading
        /// display, sends `CMD_LOAD_RcPage`, waits 1.5 s, sends a recall so the page is refreshed
        /// from the device, waits 1.5 s and then hides the display. Mode 1 splits the load command
        /// into two pieces with `GetCutSendData`, queues them, and starts `executeMulTimer(93)`
        /// after 1 s. In any other mode nothing is sent.
        /// </summary>
        public void SendCmdToDevice(string content)
        {
            if (Conn.mode == 0)
            {
                Task t1 = new Task(() =>
                {
                    this.chManager.loadMsg = content;
                    CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 1);
                    connect.NotifySendThread(this.command.CMD_LOAD_RcPage(device));
                    System.Threading.Thread.Sleep(1500);
                    connect.NotifySendThread(this.command.CMD_RECALL());
                    System.Threading.Thread.Sleep(1500);
                });
                t1.Start();
                Task.WhenAll(t1).ContinueWith(Task =>
                {
                    CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 0);
                });

            }
            else if (Conn.mode == 1)
            {
                Task.Factory.StartNew(() =>
                {
                    this.chManager.loadMsg = content;
                    CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 1);
                    // Sets flag 14 on `danteConn` before the pieces are queued, then sends the
                    // main window `CONFIG_METER_STAT` with value 0.
                    danteConn.changeBool(14, true);
                    byte[] data = this.command.CMD_LOAD_RcPage(device);
                    for (int i = 0; i < 2; i++)
                    {
                        danteConn.AddCmd(this.command.GetCutSendData(device, 93, data, i));
                    }
                    CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.CONFIG_METER_STAT, 0);
                    System.Threading.Thread.Sleep(1000);
                    danteConn.executeMulTimer(93);
                });
            }
        }
        /// <summary>
        /// Sends a recall over whichever connection the mode selects and keeps the loading display
        /// up for 2 s; in other modes the display is shown and hidden without sending anything.
        /// </summary>
        public void SendRecallToDevice(string content)
        {
            Task t1 = new Task(() =>
            {
                this.chManager.loadMsg = content;
                CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 1);
                if (Conn.mode == 0)
                {
                    this.connect.NotifySendThread(this.command.CMD_RECALL());
                }
                else if (Conn.mode == 1)
                {
                    this.danteConn.NotifySendThread(this.command.CMD_RECALL());
                }
                System.Threading.Thread.Sleep(2000);
            });
            t1.Start();
            Task.WhenAll(t1).ContinueWith(Task =>
            {
                CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 0);
            });
        }
        private void Btn_Pwd_Click(object sender, RoutedEventArgs e)
        {
            SubPasswordWindow subLockWindow = new SubPasswordWindow();
            subLockWindow.ShowDialog();
        }

        private void Btn_Dev_Click(object sender, RoutedEventArgs e)
        {
            SubNameWindow subNameWindow = new SubNameWindow(0);
            subNameWindow.ShowDialog();
        }

        /// <summary>
        /// A nonzero lock flag disables the editing controls and dims them to 0.7 opacity, and the
        /// button then offers "Unlock".
        /// </summary>
        public void changeLockStatus(int lockFlag)
        {
            btnLock.Content = lockFlag == 0 ? "Lock" : "Unlock";

            gd_sel.Opacity = lockFlag == 0 ? 1 : 0.7;
            sp_button.Opacity = lockFlag == 0 ? 1 : 0.7;
            tb_dev_title.Opacity = lockFlag == 0 ? 1 : 0.7;
            btnDevice.Opacity = lockFlag == 0 ? 1 : 0.7;
            cb_screen_saver.Opacity = lockFlag == 0 ? 1 : 0.7;
            btnPwd.Opacity = lockFlag == 0 ? 1 : 0.7;

            gd_sel.IsEnabled = lockFlag == 0 ? true : false;
            sp_button.IsEnabled = lockFlag == 0 ? true : false;
            tb_dev_title.IsEnabled = lockFlag == 0 ? true : false;
            btnDevice.IsEnabled = lockFlag == 0 ? true : false;
            cb_screen_saver.IsEnabled = lockFlag == 0 ? true : false;
            btnPwd.IsEnabled = lockFlag == 0 ? true : false;
        }

        /// <summary>
        /// Builds the record that gets saved. The status array and name collection are assigned,
        /// not copied, so the record shares them with the live device and manager.
        /// </summary>
        public SubSerializable CopyToSubSerializable(Device device)
        {
            SubSerializable sub = new SubSerializable();
            sub.RcChNames = devManager.strChNames;
            sub.DeviceName = device.DeviceName;
            sub.Rva200_Status = device.Rva200_Status;
            sub.ScreenSaver = device.ScreenSaver;
            return sub;
        }
        /// <summary>
        /// Sets both `TempDevName` and `DeviceName`, so the loaded name shows at once and is also
        /// the value sent with the load.
        /// </summary>
        public void CopyToCurrentDevice(SubSerializable sub)
        {
            devManager.strChNames = sub.RcChNames;
            device.Rva200_Status = sub.Rva200_Status;
            device.ScreenSaver = sub.ScreenSaver;
            device.TempDevName = sub.DeviceName;
            device.DeviceName = sub.DeviceName;
        }
    }
}
