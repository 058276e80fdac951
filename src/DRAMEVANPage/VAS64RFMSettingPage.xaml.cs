/*
 * Shows and edits one paging module's settings: key function, message choice, priority, chime and
 * mic volume, maximum zone count and per-zone unit selections. These settings live in the shared
 * CVASData.mCVASData.m_RPMCover object, and the page moves them between that object, the device
 * and binary files. Controls write changes straight into m_RPMCover or into the temp key-function
 * and message arrays, and refreshZonePage and updateAllZoneData copy the selected zone's row back
 * into m_rowZone. Each device exchange sends one command at once, then resends it on a
 * DispatcherTimer until the shared timercount reaches five or a Messenger notification stops the
 * timers. "Show_Data_64RPM" also redraws the page and switches the progress banner to its finished
 * state, which progressTimer hides two seconds later. In offline mode, device traffic and the
 * banner are skipped.
 */
using LanleVio.AVSCLASS;
using LanleVio.Util;
using LanleVio.bean;
using LanleVio.common.Messenger;
using LanleVio.UICtrl;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.Threading;
using CommLibrary;
using CSFileIO;
using VAS3000.Adapter;
using Lib.Controls;
using Microsoft.Win32;

namespace LanleVio.DRAMEVANPage
{
    /// <summary>
    /// VAS64RFMSettingPage.xaml 的交互逻辑
    /// </summary>
    public partial class VAS64RFMSettingPage : Page
    {
        /// <summary>
        /// Set in Window_Loaded from devManager.curSubDevice and passed with AppID to every send,
        /// recall and default command.
        /// </summary>
        public int DeviceID;
        /// <summary>
        /// AppID decides which key-function labels and file filter are used and whether the
        /// talk-key setting is read and written, so it must be correct before reload or any file or
        /// device operation.
        /// </summary>
        public int AppID = (int)AppDefine.AppID.AppID_SPM64RPM;               //20180817 - 模組類型 預設RPM
        /// <summary>
        /// Count of zone units Filter_selected_SelectionChanged walks: it reads indexes 0 to 49 of
        /// the selected m_rpmData row and of m_rowZone.zoneUnits.Children, so both must hold at
        /// least this many entries.
        /// </summary>
        public int show_column = 50; //display channel num 
        /// <summary>
        /// Static, so one counter is shared by all three resend timers and every page instance.
        /// Each operation resets it to 0 and each tick adds one, stopping the ticking timer at 5.
        /// For example, a load sends once at once and then at 5, 10, 15, 20 and 25 s, six sends in
        /// all, unless a notification stops it first.
        /// </summary>
        public static int timercount = 0;
        /// <summary>
        /// Picks the finished banner text in Show_Data_64RPM: true shows "Page_SE", false shows
        /// "Page_LE". Only the save and load buttons change it.
        /// </summary>
        private bool isMode = false; //false loadfrom device //true save to device

        /// <summary>
        /// Taken in the constructor from the main device at devManager.curDevPos.
        /// </summary>
        private Device device;                  //设备
        private ObservableCollection<IPort> _InputPorts = new ObservableCollection<IPort>();
        private ObservableCollection<IPort> _OutputPorts = new ObservableCollection<IPort>();

        private DeviceManager devManager;
        /// <summary>
        /// Singleton used by saveToDevBtn_Click to build the CMD_CLEAR_BUFF command sent before the
        /// settings.
        /// </summary>
        private Command command = Command.getInstance();
        private int currentMaxDevice;

        /// <summary>
        /// Resend timers for save, load and factual default; InitUI sets their intervals to 15 s, 5
        /// s and 3 s and attaches Save_Tick, Load_Tick and Default_Tick.
        /// </summary>
        public DispatcherTimer SavetoD_senderTimer = new DispatcherTimer();
        public DispatcherTimer LoadfromD_senderTimer = new DispatcherTimer();
        public DispatcherTimer Default_senderTimer = new DispatcherTimer();
        public bool res = false;

        /// <summary>
        /// Label tables whose position matches the KeyFunction index stored as a zone's key
        /// function; reload and Language_Change add only the first two entries of whichever table
        /// applies.
        /// </summary>
        public string[] Str_Key_FunRFM = new string[] { "Zone Select", "Message Broadcast", "Failure Reset", "Failure Acknowledgment" };
        public string[] Str_Key_FunRFM_C = new string[] { "分区选择", "消息广播", "故障复位", "失败确认" };
        public string[] Str_Key_FunRPM = new string[] { "Zone Select", "Message Broadcast" };
        public string[] Str_Key_FunRPM_C = new string[] { "分区选择", "消息广播" };

        private SaveFileDialog saveDialog = new SaveFileDialog();
        /// <summary>
        /// Reused on every file load, so settings set on it in loadfromFileBtn_Click carry over
        /// between calls.
        /// </summary>
        private OpenFileDialog openDialog = new OpenFileDialog();
        /// <summary>
        /// Hides the progress banner two seconds after an operation finishes; progressTimer_Tick
        /// sets it to null, so setProgress makes a new one next time.
        /// </summary>
        private DispatcherTimer progressTimer = new DispatcherTimer();

        /// <summary>
        /// InitUI must run before the messenger handlers are registered, because those handlers
        /// touch the timers and controls it sets up. The cover is then reset with Data_Res and
        /// drawn; Show_Data_64RPM only queues its work, so the drawing happens after the
        /// constructor returns.
        /// </summary>
        public VAS64RFMSettingPage() 
        {
            InitializeComponent();
            InitUI();
            // These messenger names are how other code tells the page that a device reply arrived
            // (redraw) or that resending must end (stop the timers only).
            Messenger_Comm.Register("Show_Data_64RPM", Show_Data_64RPM);
            Messenger_Comm.Register("Stop_Loader_Timer_64RPM", Stop_Loader_Timer_64RPM);
            Messenger_Comm.Register("Stop_Resend_Load_From_PC", () => { Stop_Loader_Timer_64RPM(); });

            devManager = DeviceManager.getInstance();

            device = devManager.GetMainDev(devManager.curDevPos);

            // The same Data_Res call is what defaultBtn_Click uses to reset the data in offline
            // mode.
            CVASData.mCVASData.m_RPMCover.Data_Res();
            Show_Data_64RPM();

        }

        /// <summary>
        /// Stops whichever resend timer is running; the progress banner is left as it is.
        /// </summary>
        private void Stop_Loader_Timer_64RPM()
        {
            SavetoD_senderTimer.Stop();
            LoadfromD_senderTimer.Stop();
            Default_senderTimer.Stop();
        }
        /// <summary>
        /// 更新UI
        /// </summary>
        private void Show_Data_64RPM()
        {
            // Queued through the Dispatcher so the redraw and timer stops run on the UI thread,
            // whichever thread raised the notification.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                updateAllZoneData();
                SavetoD_senderTimer.Stop();
                LoadfromD_senderTimer.Stop();
                Default_senderTimer.Stop();

                // Shows the finished message for the last save or load, chosen by isMode, and
                // starts the two-second hide timer.
                setProgress(isMode, true);
            }));
        }
        ////////////////////////////////////////////////////////////////
        #region Init UI

        public void InitUI()
        {
            // A minimum of 1 keeps selZoneIndex = cvalue - 1 in onSpinChangeHandle at 0 or above.
            MaxZoneSetSpin.Minimum = 1;
            MaxZoneSetSpin.onSpinValueClickChangeEvent += onSpinChangeHandle;

            m_zonGroup.m_ZoneGroupClickEvent += m_zonGroup_m_ZoneGroupClickEvent;
            m_rowZone.m_OnPageZoneClickEvent += m_rowZone_m_OnPageZoneClickEvent;

            KeyFunction.SelectionChanged += KeyFunction_SelectionChanged;
            MsgSelect.SelectionChanged += MsgSelect_SelectionChanged;

            // The timers are created where the fields are declared, so these null checks only
            // matter if a timer field was set to null earlier.
            if (SavetoD_senderTimer == null) SavetoD_senderTimer = new DispatcherTimer();
            SavetoD_senderTimer.Interval = new TimeSpan(0, 0, 15);
            SavetoD_senderTimer.Tick += new EventHandler(Save_Tick);

            if (LoadfromD_senderTimer == null) LoadfromD_senderTimer = new DispatcherTimer();
            LoadfromD_senderTimer.Interval = new TimeSpan(0, 0, 5);
            LoadfromD_senderTimer.Tick += new EventHandler(Load_Tick);

            if (Default_senderTimer == null) Default_senderTimer = new DispatcherTimer();
            Default_senderTimer.Interval = new TimeSpan(0, 0, 3);
            Default_senderTimer.Tick += new EventHandler(Default_Tick);

            // Entries read "1" to "128", but the handler stores SelectedIndex, so the saved byte
            // is one less than the text: choosing "5" stores 4.
            string[] prioritys = new string[128];
            for (int ch = 0; ch < 128; ch++)
            {
                prioritys[ch] = (ch + 1).ToString();
            }
            this.Priority.ItemsSource = prioritys;
            this.Priority.SelectedIndex = 0;

            ChimeVol.onSpinValueClickChangeEvent += onMySpinChangeHandle;
            MicVol.onSpinValueClickChangeEvent += onMySpinChangeHandle;

            cbxTalk.SelectionChanged += talkKeyFun_selectionCHanged;
            Priority.SelectionChanged += priority_selectionChanged;
            string[] toneNum = new string[16];
            for (int i = 1; i <= 16; i++)
            {
                toneNum[i - 1] = "Tone" + i;
            }

            string[] message_T = new string[71];
            for (int i = 0; i < message_T.Length; i++)
            {
                message_T[i] = (0.1 * i + 1) + "s";
            }

            string[] volume_num = new string[21];
            for (int i = 0; i < volume_num.Length; i++)
            {
                volume_num[i] = "" + (i - 10);
            }
            // Thirty-two localized "User_Message n" entries, numbered from 1; the selected index,
            // from 0, is stored per zone in messageSelectIndex.
            string[] messages = new string[32];
            for (int i = 0; i < 32; i++)
            {
                messages[i] = LocalizationXamManager.GetString("User_Message") + " " + (i + 1);
            }
            MsgSelect.ItemsSource = messages;

            // Placeholder text until setOtherDatasfromDevice fills the spinners with the stored
            // values.
            ChimeVol.valueTxt = "0";
            MicVol.valueTxt = "0";
            // Index 0 shows every zone unit and index 1 shows only units whose byte in the
            // selected zone is non-zero; Filter_selected_SelectionChanged depends on this order.
            if (LocalizationXamManager.Language == "zh-CN")
                this.filter_selected.ItemsSource = new string[] { "全部", "显示已选择" };
            else
                this.filter_selected.ItemsSource = new string[] { "Show All", "Show Selected" };
            this.filter_selected.SelectedIndex = 0;

            // Index 0 or 1 is stored as m_talkFunKey; setOtherDatasfromDevice shows any stored
            // value of 2 or more as index 0.
            cbxTalk.ItemsSource = new string[] { "PPT", "Lock" };
            cbxTalk.setSelectindex(0);
        }

        /// <summary>
        /// Resends the whole RPM data set every 15 s and stops on the fifth tick, unless a
        /// "Show_Data_64RPM" or stop notification ends it sooner.
        /// </summary>
        private void Save_Tick(object sender, EventArgs e)
        {
            CVASData.mCVASData.send_RPM_Data_toDevice(AppID, DeviceID, 0);
            timercount++;
            if (timercount >= 5)
            {
                SavetoD_senderTimer.Stop();
            }
        }
        /// <summary>
        /// Resends the recall request every 5 s until five ticks or a reply notification stops it.
        /// </summary>
        private void Load_Tick(object sender, EventArgs e)
        {
            CVASData.mCVASData.sendCMD_recallRPM_Data(AppID, DeviceID);
            timercount++;
            if (timercount >= 5)
            {
                LoadfromD_senderTimer.Stop();
            }
        }
        /// <summary>
        /// Resends the factory-default command every 3 s, with the same five-tick limit as the
        /// other timers.
        /// </summary>
        private void Default_Tick(object sender, EventArgs e)
        {
            CVASData.mCVASData.sendCMD_DefaultSetRPM(AppID, DeviceID);
            timercount++;
            if (timercount >= 5)
            {
                Default_senderTimer.Stop();
            }
        }

        #region IDS 相關
        /// <summary>
        /// An empty selection gives SelectedIndex -1, which the unchecked byte cast stores as 255.
        /// </summary>
        void priority_selectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(CVASData.mCVASData.m_RPMCover!=null)
                CVASData.mCVASData.m_RPMCover.m_priority = (byte)(sender as TComboBox).SelectedIndex;
        }

        /// <summary>
        /// Stores the PPT/Lock index as the talk key for the RPM variant.
        /// </summary>
        void talkKeyFun_selectionCHanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            CVASData.mCVASData.m_RPMCover.m_talkFunKey = (byte)(sender as System.Windows.Controls.ComboBox).SelectedIndex;
        }

        /// <summary>
        /// The sending spinner's iTag picks the field: 0 sets priority and shows the raw number, 1
        /// sets chime volume and 2 sets mic volume, both shown as dB. Any other tag changes no data
        /// and blanks the spinner text.
        /// </summary>
        private void onMySpinChangeHandle(object sender, int cvalue, EQFragType_DRAMEVAN etype, int itg, EventArgs e)
        {
            SpinnerControl_DRAMEVAN so = (SpinnerControl_DRAMEVAN)sender;
            string cvalueStr = string.Empty;

            switch (so.iTag)
            {
                case 0:
                    cvalueStr = cvalue.ToString();
                    CVASData.mCVASData.m_RPMCover.m_priority = (byte)cvalue;
                    break;
                case 1:
                    cvalueStr = gFunVol(cvalue);
                    CVASData.mCVASData.m_RPMCover.m_chimeVolume = (byte)cvalue;
                    break;
                case 2:
                    cvalueStr = gFunVol(cvalue);
                    CVASData.mCVASData.m_RPMCover.m_micVolume = (byte)cvalue;
                    break;
            }
            so.valueTxt = cvalueStr;
        }

        /// <summary>
        /// Turns a 0-based volume step into dB text with 10 as the zero point: 0 gives "-10dB", 10
        /// gives "0dB", 20 gives "10dB".
        /// </summary>
        public string gFunVol(int index)
        {
            return (index - 10).ToString() + "dB";

        }
        #endregion

        /// <summary>
        /// Passes the unit range and visibility straight to m_rowZone.
        /// </summary>
        public void set_visiblity(int min_num, int max_num, Visibility visibility)
        {
            m_rowZone.set_visiblity(min_num, max_num, visibility);
        }

        #endregion


        /// <summary>
        /// The current sub-device's AppID replaces the RPM default set on the field. A device
        /// reload starts only when connected; offline, the page keeps the data drawn by the
        /// constructor.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Device d = devManager.curSubDevice;
            this.AppID = d.AppId;
            this.DeviceID = d.DeviceId;


            if (Conn.mode != (int)Conn.modeDef.Offline)
            {
                reload();
            }
        }

        /// <summary>
        /// Resets the resend counter, shows the loading banner, rebuilds the key-function list for
        /// the module type, then sends the recall and starts the 5 s resend timer. The zones are
        /// redrawn at once from the cover's current values, and redrawn again when the reply
        /// triggers Show_Data_64RPM.
        /// </summary>
        public void reload()
        {
            timercount = 0;
            setProgress(false, false);
           // Cleared first so repeated reloads do not add the labels twice.
           KeyFunction.Items.Clear();
            if (AppID == (int)AppDefine.AppID.AppID_SPM64RFM)
            {
                for (int i = 0; i < 2; i++)
                {
                    if (LocalizationXamManager.Language == "zh-CN")
                        KeyFunction.Items.Add(Str_Key_FunRFM_C[i]);
                    else
                        KeyFunction.Items.Add(Str_Key_FunRFM[i]);
                }
                // The talk-key panel is hidden for the RFM variant, matching getOtherBytes_toData,
                // which writes m_talkFunKey only for RPM.
                stkpanTalk.Visibility = Visibility.Hidden;
            }
            else
            {
                for (int i = 0; i < 2; i++)
                {
                    if (LocalizationXamManager.Language == "zh-CN")
                        KeyFunction.Items.Add(Str_Key_FunRPM_C[i]);
                    else
                        KeyFunction.Items.Add(Str_Key_FunRPM[i]);
                }

                stkpanTalk.Visibility = Visibility.Visible;
            }

            // One request goes out at once; the timer only handles resends.
            CVASData.mCVASData.sendCMD_recallRPM_Data(AppID, DeviceID);
            LoadfromD_senderTimer.Start();
            checkRowZoneTurn(false);
        }


        /// <summary>
        /// Stores the new maximum zone count and selects the last zone it allows: a value of 8
        /// selects zone index 7. The zone group and zone page are then redrawn from the cover's
        /// stored key functions.
        /// </summary>
        private void onSpinChangeHandle(object sender, int cvalue, EQFragType_DRAMEVAN etype, int itg, EventArgs e)
        {
            CVASData.mCVASData.m_RPMCover.m_maxZoneSetting = (byte)cvalue;
            MaxZoneSetSpin.valueTxt = cvalue.ToString();
            m_zonGroup.selZoneIndex = cvalue - 1;
            checkRowZoneTurn(false);
        }


        /// <summary>
        /// Gives the zone group the stored maximum zone count, then redraws the selected zone.
        /// isTempRefresh picks the temp arrays instead of the cover arrays.
        /// </summary>
        public void checkRowZoneTurn(bool isTempRefresh)
        {
            int ishow = CVASData.mCVASData.m_RPMCover.m_maxZoneSetting;

            m_zonGroup.setRowZoneShare(ishow);
            refreshZonePage(isTempRefresh);
        }

        /// <summary>
        /// Replaces the selected zone's row with the clicked row control's bytes. The row is
        /// cleared first, then 50 bytes are copied, so both mdata and the zone row must hold at
        /// least 50 bytes or Array.Copy throws.
        /// </summary>
        private void m_rowZone_m_OnPageZoneClickEvent(int devindex, byte[] mdata, RoutedEventArgs e)
        {
            int zoneindex = m_zonGroup.selZoneIndex;
            CVASData.mCVASData.ClearZonedataWithIndex(zoneindex);
            Array.Copy(mdata, 0, CVASData.mCVASData.m_RPMCover.m_rpmData[zoneindex], 0, 50);
        }


        /// <summary>
        /// Zone-group clicks redraw from the temp arrays, so a key function picked for a zone but
        /// not yet saved still shows when the user returns to it.
        /// </summary>
        private void m_zonGroup_m_ZoneGroupClickEvent(int index, MouseButtonEventArgs e)
        {
            refreshZonePage(true);
        }

        /// <summary>
        /// Redraws the selected zone's controls. The key function and message index come from the
        /// cover, or from the temp arrays when isTempRefresh is true. A key function below 2
        /// enables the zone grid and the select-all and clear buttons; 0 hides upColor; only 1
        /// enables MsgSelect. The zone's 50 bytes are copied into m_rowZone before the queued work
        /// redraws the ports and reapplies the filter.
        /// </summary>
        private void refreshZonePage(bool isTempRefresh=false)
        {
            int selindex = this.m_zonGroup.selZoneIndex;
            byte functionIndex = CVASData.mCVASData.m_RPMCover.keyFunction[selindex];
            if (isTempRefresh)
            {
                functionIndex = CVASData.mCVASData.m_tempRPMKeyFun[selindex];
                // Temp values above 10 are shown as function 0; the temp array itself is left
                // unchanged.
                if (functionIndex > 10) functionIndex = 0;
            }
            KeyFunction.setSelectindex(functionIndex);
            if (functionIndex < 2)
            {
                this.zonScrol.IsEnabled = true;
                btnClearAll.IsEnabled = true;
                btnSelAll.IsEnabled = true;
            }
            else
            {
                this.zonScrol.IsEnabled = false;
                btnClearAll.IsEnabled = false;
                btnSelAll.IsEnabled = false;
            }
            // Copied before the queued block so refreshAllSingPorts inside it draws the selected
            // zone's row.
            Array.Copy(CVASData.mCVASData.m_RPMCover.m_rpmData[selindex], m_rowZone.m_singleZoneByte, 50);
            // Queued at Normal priority, so it runs after the current UI work finishes.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate ()
            {
                if (functionIndex == 0)
                    upColor.Visibility = Visibility.Collapsed;
                else
                    upColor.Visibility = Visibility.Visible;

                if(MsgSelect!=null)
                    MsgSelect.IsEnabled = functionIndex == 1;

                int msgindex = CVASData.mCVASData.m_RPMCover.messageSelectIndex[selindex];
                if (isTempRefresh)
                {
                    msgindex = CVASData.mCVASData.m_tempMsgSelindex[selindex];
                }
                MsgSelect.setSelectindex(msgindex);
                m_rowZone.setDeviceCount(currentMaxDevice);

                m_rowZone.refreshAllSingPorts();

                // Reapplies the current filter choice so units hidden by "Show Selected" match the
                // newly copied row.
                Filter_selected_SelectionChanged(filter_selected, null);

            }));

        }

        /// <summary>
        /// Clears the selected zone's row in the cover first, then copies it into the row control
        /// and redraws, so the control never shows stale bytes.
        /// </summary>
        private void btnClearAll_Click(object sender, RoutedEventArgs e)
        {
            int selindex = this.m_zonGroup.selZoneIndex;
            CVASData.mCVASData.ClearZonedataWithIndex(selindex);

            Array.Copy(CVASData.mCVASData.m_RPMCover.m_rpmData[selindex], m_rowZone.m_singleZoneByte, 50);
            m_rowZone.refreshAllSingPorts();
        }

        /// <summary>
        /// Same order as btnClearAll_Click, but SetAllZonedataWithIndex fills the row before it is
        /// copied and drawn.
        /// </summary>
        private void btnSelAll_Click(object sender, RoutedEventArgs e)
        {
            int selindex = this.m_zonGroup.selZoneIndex;
            CVASData.mCVASData.SetAllZonedataWithIndex(selindex);

            Array.Copy(CVASData.mCVASData.m_RPMCover.m_rpmData[selindex], m_rowZone.m_singleZoneByte, 50);
            m_rowZone.refreshAllSingPorts();
        }

        private void loadBtn_Click(object sender, RoutedEventArgs e)
        {
        }

       

        /// <summary>
        /// Does nothing offline. Otherwise it queues a banner update: unfinished shows the spinner
        /// with the localized save or load text, and finished shows the done state with "Page_SE"
        /// or "Page_LE" and starts the two-second hide timer.
        /// </summary>
        public void setProgress(bool isSaveMode,bool isFinished)
        {
            if (Conn.mode == (int)Conn.modeDef.Offline) return;
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate ()
            {
                if (isFinished)
                {
                    progresses.Visibility = Visibility.Visible;
                    finished.Visibility = Visibility.Visible;
                    progressing.Visibility = Visibility.Collapsed;
                    if (isSaveMode)
                        WarningMSG.Text = LocalizationXamManager.GetString("Page_SE");
                    else
                        WarningMSG.Text = LocalizationXamManager.GetString("Page_LE");

                    if (progressTimer == null) progressTimer = new DispatcherTimer();
                    progressTimer.Interval = new TimeSpan(0, 0, 2);
                    // A tick handler is attached here each time this branch runs on the current
                    // progressTimer.
                    progressTimer.Tick += new EventHandler(progressTimer_Tick);
                    progressTimer.Start();
                }
                else
                {
                    progresses.Visibility = Visibility.Visible;
                    progressing.Visibility = Visibility.Visible;
                    finished.Visibility = Visibility.Collapsed;
                    WarningMSG.Text = isSaveMode ? LocalizationXamManager.GetString("Page_save") : LocalizationXamManager.GetString("Page_load");
                }
            }));
        }

        /// <summary>
        /// Hides the banner on the UI thread, then stops and drops the timer so the next finished
        /// state builds a new one.
        /// </summary>
        private void progressTimer_Tick(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate ()
            {
                progresses.Visibility = Visibility.Hidden;
            }));

            if (progressTimer != null) progressTimer.Stop();
            progressTimer = null;
        }


        /////////////////////////////////////////////////////////////
        public void updateAllZoneName()
        {
            // The device name is read from 16 bytes of m_DeviceName and trimmed. The title shows
            // DeviceID as two hex digits: an ID of 10 appears as "0A".
            string curname = UtilCover.bytesToString(CVASData.mCVASData.m_RPMCover.m_DeviceName, 16);
            DeviceName.Text = curname.Trim();

            Title.Text = " Device Name :" + curname.Trim() + "  Device ID :" + this.DeviceID.ToString("X2");
            Title_Name.Text = DeviceName.Text;
            Title_ID.Text = this.DeviceID.ToString("X2");


            // Zone names are copied into the group control before it redraws them.
            m_zonGroup.CopytoAllZoneName(CVASData.mCVASData.m_RPMCover.m_zoneName);
            m_zonGroup.refreshAllZoneName();
        }
        /////////////////////////////////////////////////////////////
        public void updateAllZoneData()
        {
            int selindex = this.m_zonGroup.selZoneIndex;

            // Copies only the first 16 bytes of the row here; checkRowZoneTurn below copies the
            // full 50 bytes for the same zone.
            Array.Copy(CVASData.mCVASData.m_RPMCover.m_rpmData[selindex], m_rowZone.m_singleZoneByte, 16);

            int iacIndex = CVASData.mCVASData.m_RPMCover.keyFunction[selindex];
            if (iacIndex > 10)
            {
                CVASData.mCVASData.m_RPMCover.keyFunction[selindex] = (byte)0;
                iacIndex = 0;
            }
            KeyFunction.setSelectindex(iacIndex);

            setOtherDatasfromDevice();
            checkRowZoneTurn(false);
            m_rowZone.refreshAllSingPorts();
            CVASData.mCVASData.loadKeyFunc_MsgSel_toTempSave();


            if (iacIndex == 0)
                upColor.Visibility = Visibility.Collapsed;
            else
                upColor.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Writes the chosen message index for the selected zone into both the cover and the temp
        /// array, so cover and temp redraws agree. An empty selection stores 255.
        /// </summary>
        private void MsgSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int msgindex = (sender as ComboBox).SelectedIndex;
            int selindex = this.m_zonGroup.selZoneIndex;
            CVASData.mCVASData.m_RPMCover.messageSelectIndex[selindex] = (byte)msgindex;
            CVASData.mCVASData.m_tempMsgSelindex[selindex] = (byte)msgindex;
        }

        /// <summary>
        /// Updates control enabling the same way refreshZonePage does. The chosen key function goes
        /// only into the temp array for the selected zone, not into the cover's keyFunction.
        /// MsgSelect is then reset to the cover's stored message index for that zone.
        /// </summary>
        private void KeyFunction_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int keyindex = (sender as ComboBox).SelectedIndex;
            if (keyindex < 2)
            {
                this.zonScrol.IsEnabled = true;
                btnClearAll.IsEnabled = true;
                btnSelAll.IsEnabled = true;
            }
            else
            {
                this.zonScrol.IsEnabled = false;
                btnClearAll.IsEnabled = false;
                btnSelAll.IsEnabled = false;
            }
            if (keyindex == 0)
                this.upColor.Visibility = Visibility.Collapsed;
            else
                this.upColor.Visibility = Visibility.Visible;

            if(MsgSelect!=null)
                 this.MsgSelect.IsEnabled =keyindex ==1;


            int selindex = this.m_zonGroup.selZoneIndex;
            CVASData.mCVASData.m_tempRPMKeyFun[selindex] = (byte)keyindex; 
            IPProces.printAryByte("key data ", CVASData.mCVASData.m_RPMCover.keyFunction);
            int msgindex = CVASData.mCVASData.m_RPMCover.messageSelectIndex[selindex];
            MsgSelect.setSelectindex(msgindex);
        }

        /// <summary>
        /// Copies the control values into the cover; the talk key is copied only for the RPM
        /// variant.
        /// </summary>
        public void getOtherBytes_toData()
        {
            CVASData.mCVASData.m_RPMCover.m_priority = (byte)Priority.SelectedIndex;
            CVASData.mCVASData.m_RPMCover.m_chimeVolume = (byte)ChimeVol.Value;
            CVASData.mCVASData.m_RPMCover.m_micVolume = (byte)MicVol.Value;
            CVASData.mCVASData.m_RPMCover.m_maxZoneSetting =(byte)MaxZoneSetSpin.Value;


            if (AppID == (int)AppDefine.AppID.AppID_SPM64RPM)
            {
                CVASData.mCVASData.m_RPMCover.m_talkFunKey = (byte)cbxTalk.SelectedIndex;
            }
        }

        /// <summary>
        /// Reverse of getOtherBytes_toData: fills the controls from the cover, with volume text
        /// built by gFunVol. A stored talk key of 2 or more shows as index 0, so 3 shows "PPT".
        /// </summary>
        public void setOtherDatasfromDevice()
        {
            Priority.SelectedIndex = CVASData.mCVASData.m_RPMCover.m_priority;
            ChimeVol.Value = CVASData.mCVASData.m_RPMCover.m_chimeVolume;
            ChimeVol.valueTxt = gFunVol(ChimeVol.Value);

            MicVol.Value = CVASData.mCVASData.m_RPMCover.m_micVolume;
            MicVol.valueTxt = gFunVol(MicVol.Value);

            MaxZoneSetSpin.Value = CVASData.mCVASData.m_RPMCover.m_maxZoneSetting;
            MaxZoneSetSpin.valueTxt = CVASData.mCVASData.m_RPMCover.m_maxZoneSetting.ToString();

            if (AppID == (int)AppDefine.AppID.AppID_SPM64RPM)
            {
                int talkkeyindex = CVASData.mCVASData.m_RPMCover.m_talkFunKey;
                cbxTalk.setSelectindex(talkkeyindex<2?talkkeyindex:0);
            }

            DeviceName.Text = CVASData.mCVASData.m_RPMCover.nameofDevice().Trim();

        }
        ////////////////////////////////////////////////////////////
        /// <summary>
        /// 更新本地数据并上传至设备
        /// </summary>
        private void saveToDevBtn_Click(object sender, RoutedEventArgs e) //Save To Device
        {
            if (Conn.mode == (int)Conn.modeDef.Offline) return;
            isMode = true;

            timercount = 0;
            if (System.Windows.MessageBox.Show(LocalizationXamManager.GetString("MSGLoadData"), "Warning", MessageBoxButton.OKCancel) == System.Windows.MessageBoxResult.OK)
            {
                setProgress(true,false);
                CVASData.mCVASData.m_RPMCover.setDevName(DeviceName.Text);
                m_zonGroup.calcAllZoneNameB_ytes_fromAllItems_toGroups();

                CVASData.mCVASData.saveKeyFunc_Msgsel();

                CVASData.mCVASData.m_RPMCover.copyAllZoneName(m_zonGroup.m_ZoneName);
                CVASData.mCVASData.RPMCover = CVASData.mCVASData.m_RPMCover;

                DanteConn conn = DanteConn.getInstance();
                Device dev = DeviceManager.getInstance().GetMainDev(DeviceManager.getInstance().curDevPos);
                conn.NotifySendMulThread(command.CMD_CLEAR_BUFF(dev));
                conn.FreshAckLock(true);
                // Blocks the UI thread for one second between the buffer-clear command and the
                // data send.
                Thread.Sleep(1000);
                CVASData.mCVASData.send_RPM_Data_toDevice(AppID, DeviceID, 0);

                SavetoD_senderTimer.Start();
            }
        }

        /// <summary>
        /// Only shows the saving banner; nothing is sent to the device.
        /// </summary>
        private void saveToDev2Btn_Click(object sender, RoutedEventArgs e)
        {
            //动画，显示传送进度
            setProgress(true,false);
        }
        ///////////////////////////////////////////////////////
        /// <summary>
        /// 从设备读取内容到本地
        /// </summary>
        private void loadFromDevBtn_Click(object sender, RoutedEventArgs e)
        {
            if (Conn.mode == (int)Conn.modeDef.Offline) return;
            isMode = false;
            timercount = 0;
            if (System.Windows.MessageBox.Show(LocalizationXamManager.GetString("MSGDanteData"), "Warning", MessageBoxButton.OKCancel) == System.Windows.MessageBoxResult.OK)
            {
                setProgress(false,false);
                CVASData.mCVASData.sendCMD_recallRPM_Data(AppID, DeviceID);
                LoadfromD_senderTimer.Start();
            }
        }

        ///////////////////////////////////////////////////////
        /// <summary>
        /// 将本地内容保存到外部文件
        /// </summary>
        private void savetoFileBtn_Click(object sender, RoutedEventArgs e)//Save To File
        {
                // Any AppID other than RFM or RPM leaves the filter empty with default extension
                // RFM.
                string ShowFilter = string.Empty;
                string ShowDefaultExt = "RFM";
                if (AppID == (int)AppDefine.AppID.AppID_SPM64RFM)
                {
                    ShowFilter = "RFM File|*.RFM";
                    ShowDefaultExt = "RFM";
                }
                else if (AppID == (int)AppDefine.AppID.AppID_SPM64RPM)
                {
                    ShowFilter = "RPM File|*.RPM";
                    ShowDefaultExt = "RPM";
                }
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                string _mCurrentFilePath = AppDomain.CurrentDomain.BaseDirectory;
                saveFileDialog.InitialDirectory = _mCurrentFilePath;
                saveFileDialog.Filter = ShowFilter;
                saveFileDialog.DefaultExt = ShowDefaultExt;
                saveFileDialog.RestoreDirectory = true;
                bool? b = saveFileDialog.ShowDialog();
                if (b == true)
                {
                    string FilePath = saveFileDialog.FileName;
                    // The whole cover object is written in binary form, including changes not yet
                    // sent to the device.
                    FileIOUtility.WriteToBinaryFile<VAS3000.PagesLevelII.IORFM>(FilePath, CVASData.mCVASData.m_RPMCover,false);
                    MessageBox.Show(LocalizationXamManager.GetString("MSGBOX_STS"));
                }
        }


        /// <summary>
        /// 重置到出厂设置
        /// </summary>
        private void defaultBtn_Click(object sender, RoutedEventArgs e)
        {
            // Counter reset before asking, so resends start from zero. isMode is not changed here,
            // so the finished banner shows the text of the last save or load.
            timercount = 0;
            if (System.Windows.MessageBox.Show(LocalizationXamManager.GetString("MSGBOX_PAGE_RESET_C"), LocalizationXamManager.GetString("MSGBOX_PAGE_RESET_T"), MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.No)
            {
                return;
            }

            // Offline, the cover is reset locally and redrawn through the same notification a
            // device reply would raise.
            if (Conn.mode == (int)Conn.modeDef.Offline)
            {
                CVASData.mCVASData.m_RPMCover.Data_Res();
                Messenger_Comm.Notify("Show_Data_64RPM");
            }
            else
            {
                setProgress(false, false);
                // Online, the device performs the reset; its reply raises "Show_Data_64RPM", which
                // stops the 3 s resend timer and redraws.
                CVASData.mCVASData.sendCMD_DefaultSetRPM(AppID, DeviceID);
                Default_senderTimer.Start();
            }
        }


        /// <summary>
        /// Reads a saved cover from disk after confirmation and copies it into the live cover.
        /// Offline, the page is simply redrawn. Online, the loaded settings are sent to the device
        /// with the 15 s save resend timer, and the save banner is shown.
        /// </summary>
        private void loadfromFileBtn_Click(object sender, RoutedEventArgs e)
        {
            
            openDialog.InitialDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
            string filter = "";
            if (AppID == (int)AppDefine.AppID.AppID_SPM64RFM)
                filter = "RFM File|*.RFM";
            else if (AppID == (int)AppDefine.AppID.AppID_SPM64RPM)
                filter = "RPM File|*.RPM";

            openDialog.Filter = filter;
            openDialog.CheckFileExists = true;
            openDialog.RestoreDirectory = true;
            if (openDialog.ShowDialog() == true)
            {

                string filepath = openDialog.FileName;

                if (System.Windows.MessageBox.Show(LocalizationXamManager.GetString("MSGDanteData"), "Warning", MessageBoxButton.OKCancel) == System.Windows.MessageBoxResult.OK)
                {
                    VAS3000.PagesLevelII.IORFM ioppm = FileIOUtility.ReadFromBinaryFile<VAS3000.PagesLevelII.IORFM>(filepath);
                    CVASData.mCVASData.m_RPMCover.copyFrom(ioppm);
                    // Offline, setProgress returns at once, so no banner appears.
                    setProgress(true, false);
                    CVASData.mCVASData.RPMCover = CVASData.mCVASData.m_RPMCover;
                    if (Conn.mode == (int)Conn.modeDef.Offline)
                    {
                        Messenger_Comm.Notify("Show_Data_64RPM");
                    }
                    else
                    {
                        CVASData.mCVASData.send_RPM_Data_toDevice(AppID, DeviceID, 0);
                        SavetoD_senderTimer.Start();
                    }
                }


            }
        }



        /////////////////////////////////////////////////////////////////
        /// <summary>
        /// 設備名稱限制輸入
        /// </summary>
        private void PortName_PreviewTextInput(object sender, TextCompositionEventArgs e)//設備名稱
        {
            // Rejects typed text that fails CDefine.InputCheck by marking the input handled, so it
            // never reaches the box.
            if (new CDefine().InputCheck(e.Text))
            {
            }
            else
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// 檢查設備名稱是否為有效字符
        /// </summary>
        private void PortName_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            // Text already in the box that fails the check is cleared, and a warning is shown,
            // when the box gains focus.
            if (new CDefine().InputCheck(tb.Text))
            {
            }
            else
            {
                tb.Text = "";
                MessageBox.Show(LocalizationXamManager.GetString("MSGBOX_IVC"));
            }
        }

        private void PortName_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = (TextBox)sender;

            // Same check as on focus, but the invalid text is cleared without a message.
            if (new CDefine().InputCheck(tb.Text))
            {
            }
            else
            {
                tb.Text = "";
            }
        }

        /// <summary>
        /// 設備名稱獲得焦點時,不可輸入大寫字母
        /// </summary>
        private void DeviceName_PreviewKeyDown(object sender, KeyEventArgs e)//名稱
        {
            // Any key pressed with Shift is blocked.
            bool isshift = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
            if (isshift)
            {
                e.Handled = true;
            }
            else
            {
                // Without Shift, only digits, keypad digits, letters A to Z, Delete, Backspace,
                // Tab and Enter get through; every other key, space included, is blocked.
                if ((e.Key >= Key.D0 && e.Key <= Key.D9)
                   || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
                    || (e.Key >= Key.A && e.Key <= Key.Z)
                    || (e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Tab)
                    || (e.Key == Key.Return))
                {
                }
                else
                {
                    e.Handled = true;
                }
            }
        }

        #region

        /// <summary>
        /// Index 0 makes all show_column units visible. Otherwise unit i is collapsed when byte i
        /// of the selected zone's row is 0 and shown when it is non-zero. refreshZonePage calls
        /// this with filter_selected as sender and null arguments.
        /// </summary>
        private void Filter_selected_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox select = sender as ComboBox;
            if (select.SelectedIndex == 0)
            {
                for (int i = 0; i < show_column; i++)
                {
                    this.m_rowZone.zoneUnits.Children[i].Visibility = Visibility.Visible;
                }
            }
            else
            {
                for (int i = 0; i < show_column; i++)
                {
                    if (CVASData.mCVASData.m_RPMCover.m_rpmData[m_zonGroup.selZoneIndex][i] == 0)
                        this.m_rowZone.zoneUnits.Children[i].Visibility = Visibility.Collapsed;
                    else
                        this.m_rowZone.zoneUnits.Children[i].Visibility = Visibility.Visible;
                }
            }
        }

        #endregion

        #region languageChange

        /// <summary>
        /// Rebuilds the key-function, message and filter lists in the current language, putting
        /// back each list's previous selected index after its items are replaced.
        /// </summary>
        private void Language_Change()
        {
            //改言語
            int iLang;
            #region Key_Function
            iLang = this.KeyFunction.SelectedIndex;
            KeyFunction.Items.Clear();
            if (AppID == (int)AppDefine.AppID.AppID_SPM64RFM)
            {
                for (int i = 0; i < 2; i++)
                {
                    if (LocalizationXamManager.Language == "zh-CN")
                        KeyFunction.Items.Add(Str_Key_FunRFM_C[i]);
                    else
                        KeyFunction.Items.Add(Str_Key_FunRFM[i]);
                }
                stkpanTalk.Visibility = Visibility.Hidden;
            }
            else
            {
                for (int i = 0; i < 2; i++)
                {
                    if (LocalizationXamManager.Language == "zh-CN")
                        KeyFunction.Items.Add(Str_Key_FunRPM_C[i]);
                    else
                        KeyFunction.Items.Add(Str_Key_FunRPM[i]);
                }

                stkpanTalk.Visibility = Visibility.Visible;
            }

            // Setting the index raises KeyFunction_SelectionChanged, which writes it into the temp
            // key-function array for the selected zone.
            KeyFunction.SelectedIndex = iLang;
            #endregion
            #region MsgSelect

            string[] messages = new string[32];
            iLang = this.MsgSelect.SelectedIndex;
            for (int i = 0; i < 32; i++)
            {
                messages[i] = LocalizationXamManager.GetString("User_Message") + " " + (i + 1);
            }
            MsgSelect.ItemsSource = messages;
            // Setting the index raises MsgSelect_SelectionChanged, which writes it into both the
            // cover and the temp message arrays for the selected zone.
            MsgSelect.SelectedIndex = iLang;
            #endregion
            #region filter_selected
            iLang = this.filter_selected.SelectedIndex;
            if (LocalizationXamManager.Language == "zh-CN")
                this.filter_selected.ItemsSource = new string[] { "全部", "显示已选择" };
            else
                this.filter_selected.ItemsSource = new string[] { "Show All", "Show Selected" };
            this.filter_selected.SelectedIndex = iLang;
            #endregion
        }
        #endregion

    }
}
