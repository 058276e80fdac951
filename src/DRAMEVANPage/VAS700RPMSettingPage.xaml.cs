/*
 * Hosts the settings page for one paging device whose whole configuration lives in the shared
 * CVASData.mCVASData.m_700RPMCover object. Every editor on the page writes straight into that
 * object. Whole-device operations (load, save, reset to defaults, file import) send commands
 * through CVASData and then track progress through setProgress and step reports that arrive as
 * window messages. On load, the page checks the device lock and password state first, and only
 * then calls reload. Reload closes the broadcast with control value 0, asks for the configuration,
 * and arms the recall watchers; the data that comes back is pushed into the controls by Show_Data.
 * The page has two layouts chosen by indexOfPanelFlag: 0 shows the zone/key command editor, 1
 * shows the 16-entry message list. Most data and recall commands branch on that flag. After the
 * final step of a transfer, a 6-second timer sends the broadcast-close command, and unloading the
 * page sends broadcast control 1.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CSFileIO;
using CommLibrary;
using Lib.Controls;
using LanleVio.AVSCLASS;
using LanleVio.bean;
using LanleVio.common.Messenger;
using LanleVio.UICtrl;
using LanleVio.Util;
using VAS3000.Adapter;
using System.Windows.Threading;
using MaterialDesignThemes.Wpf;

namespace LanleVio.DRAMEVANPage
{
    /// <summary>
    /// VAS700RPMSettingPage.xaml 的交互逻辑
    /// </summary>
    public partial class VAS700RPMSettingPage : Page
    {
        /// <summary>
        /// AppID and DeviceID are copied from the current sub-device in Window_Loaded and passed to
        /// every send and recall call made by this page; before Window_Loaded runs they are 0.
        /// </summary>
        public int AppID;
        public int DeviceID;
        /// <summary>
        /// Static, so shared by every instance of this page; reset to 0 before each load, save,
        /// default or message recall, and incremented on each Default_Tick.
        /// </summary>
        public static int timercount = 0;
        private ObservableCollection<IPort> _InputPorts = new ObservableCollection<IPort>();
        private ObservableCollection<IPort> _OutputPorts = new ObservableCollection<IPort>();
        /// <summary>
        /// Listens for window messages addressed to the class name in CDefine.VRPM700GUIClass;
        /// WindowMsg_recevierWndProc decodes them into step reports, finished notices and the
        /// broadcast reply.
        /// </summary>
        private MessageReceiver m_MsgRecver;
        Device device;
        DeviceManager devManager;
        /// <summary>
        /// Fires every 3 seconds (set in InitUI) and resends the default-set command; Show_Data
        /// stops it once device data has been shown.
        /// </summary>
        public DispatcherTimer Default_senderTimer = new DispatcherTimer();
        public bool res = false;
        /// <summary>
        /// True while a save to the device or a file import is running, false for a load, reset or
        /// recall; Show_Data passes it to setProgress so the completion text matches the operation.
        /// </summary>
        public bool isMode = false;
        /// <summary>
        /// Selected key page, taken from the page button's iTag; page n covers entries n*10..n*10+9
        /// of a zone's m_keyStatus and n*80*24 onward in m_keyName, so page 1 starts at status 10
        /// and name 1920.
        /// </summary>
        public int currentPageindex = 0;
        /// <summary>
        /// Set when a load had to wait for a password read or an unlock; the RPM900_UnLock callback
        /// checks it and then runs WLoad.
        /// </summary>
        bool Is_Reload_After_Enter_PassWord = false;
        /// <summary>
        /// Passed to m_rowZone.setDeviceCount on every zone-page refresh.
        /// </summary>
        int currentMaxDevice;
        public string[] Str_Key_FunRFM = new string[] { "Zone Select", "Message Broadcast", "Failure Reset", "Failure Acknowledgment" };
        public string[] Str_Key_FunRPM = new string[] { "Zone Select", "Message Broadcast" };
        Microsoft.Win32.SaveFileDialog saveDialog = new Microsoft.Win32.SaveFileDialog();
        Microsoft.Win32.OpenFileDialog openDialog = new Microsoft.Win32.OpenFileDialog();
        /// <summary>
        /// Hides the progress overlay 3 seconds after a finished state; its tick sets the field to
        /// null, and setProgress creates a new one when needed.
        /// </summary>
        DispatcherTimer progressTimer = new DispatcherTimer();
        /// <summary>
        /// Started when the last transfer step is reported; after 6 seconds it sends the
        /// broadcast-close command unless a 0x499 reply, WLoad, Window_Loaded or Page_Unloaded
        /// stops it first.
        /// </summary>
        public DispatcherTimer m_saveCloseBroacast_wathTimer = new DispatcherTimer();

        /// <summary>
        /// InitUI runs first so control events are wired before any data arrives; the device is
        /// then taken from the main-device position, and the messenger keys are registered last.
        /// </summary>
        public VAS700RPMSettingPage()
        {
            InitializeComponent();
            InitUI();
            devManager = DeviceManager.getInstance();
            device = devManager.GetMainDev(DeviceManager.getInstance().curDevPos);
            initMsgPanel();
            if (Default_senderTimer == null)
                Default_senderTimer = new DispatcherTimer();
            if (m_MsgRecver == null)
                m_MsgRecver = new MessageReceiver(VAS3000.Adapter.CDefine.VRPM700GUIClass);
            // Hooked once per page instance; the handler runs for every message this receiver
            // gets, but acts only on code 0x0801.
            m_MsgRecver.WndProc += WindowMsg_recevierWndProc;
            // Show_Data pushes the cover into the controls; the second key reruns WLoad, which
            // checks the lock state again before reloading.
            Messenger_Comm.Register("Show_Data_RPM900", Show_Data);
            Messenger_Comm.Register("Show_Data_RPM900_Load", WLoad);



            // Clears the lock on the device object and hides the overlay; if a load was deferred,
            // WLoad now sees lockFlag 0 and reloads.
            Messenger_Comm.Register("RPM900_UnLock", () =>
            {
                device.lockFlag = 0;
                Lock_Grid.Visibility = Visibility.Collapsed;
                if (Is_Reload_After_Enter_PassWord)
                {

                    WLoad();
                }
            });



        }

        /// <summary>
        /// Queued with BeginInvoke so the control updates run on the page's dispatcher thread; it
        /// copies the device lock state, refreshes every control from the cover, stops the default
        /// resend timer and shows the finished state.
        /// </summary>
        private void Show_Data()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // lockFlag 1 means locked; any other value counts as unlocked.
                CVASData.mCVASData.loackFlag = device.lockFlag == 1 ? true : false;
                if (!CVASData.mCVASData.loackFlag)
                {
                    Lock_Grid.Visibility = Visibility.Collapsed;
                }
                updateAllZoneData();
                Default_senderTimer.Stop();
                setProgress(isMode, true);
            }));
        }

        #region  ReceiveMessage
        /// <summary>
        /// Reads lParam as a COPYDATASTRUCT only for message 0x0801 and switches on preWph; all
        /// other messages and codes are ignored.
        /// </summary>
        private void WindowMsg_recevierWndProc(object sender, MessageEventArgs e)
        {
            if (e.Message == 0x0801)
            {
                COPYDATASTRUCT cpdata = new COPYDATASTRUCT();
                Type t = cpdata.GetType();
                cpdata = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, t);
                switch (cpdata.preWph)
                {
                    // Carries a step report; updateSetp ignores the payload unless it is exactly
                    // two bytes long.
                    case 0x53:
                        {
                            updateSetp(cpdata.getBitAry());
                        }
                        break;
                    // Shows the save-finished state directly, whatever isMode holds.
                    case 0x56:
                        {
                            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                            {
                                setProgress(true, true);
                            }));
                        }
                        break;
                    // Stops the close-broadcast countdown so the delayed close is not sent, then
                    // reopens the broadcast.
                    case 0x499:
                        {
                            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                            {
                                m_saveCloseBroacast_wathTimer.Stop();
                                CVASData.mCVASData.sendCMD_BrocadCastOpen();
                            }));

                        }
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion


        /// <summary>
        /// for 切换 Zone分页选择键
        /// </summary>
        /// <param name="index"></param>
        private void switchZonePage_withindex(int index)
        {
            // Only indexes 0 to 9 are accepted; every btn_page0..btn_page9 found by name is
            // deselected, then the one for index is selected, and missing buttons are skipped.
            if (index < 0 || index >= 10)
                return;
            CSwitcher target = null;
            string name = string.Empty;
            for (int iix = 0; iix < 10; iix++)
            {
                name = string.Format("btn_page{0}", iix);
                target = (CSwitcher)this.FindName(name);
                if (target != null)
                {
                    target.IsSelected = false;
                }
            }

            name = string.Format("btn_page{0}", index);
            target = (CSwitcher)this.FindName(name);
            if (target != null)
            {
                target.IsSelected = true;
            }
        }

        public void refreshRPM700_CurrentPageZone_KeyName(int zoneindex, int zonPageindex)
        {
        }


        public void refreshRPM700_CurrentPageZone_keyStatus(int zoneindex, int zonPageindex)
        {
        }

        /// <summary>
        /// Wires control events and fills the default values; it must run before the constructor
        /// registers messenger callbacks, which rely on these controls.
        /// </summary>
        public void InitUI()
        {
            // A minimum of 1 keeps the max-zone count at least 1, so tvalue in onSpinChangeHandle
            // never goes below 0 when set from the spinner.
            MaxZoneSetSpin.Minimum = 1;
            MaxZoneSetSpin.onSpinValueClickChangeEvent += onSpinChangeHandle;

            m_zonGroup.m_ZoneGroupClickEvent += m_zonGroup_m_ZoneGroupClickEvent;
            m_rowZone.m_OnPageZoneClickEvent += m_rowZone_m_OnPageZoneClickEvent;
            cbDevLang.SelectionChanged += DevLanguage_SelectionChanged;

            if (Default_senderTimer == null)
                Default_senderTimer = new DispatcherTimer();
            Default_senderTimer.Interval = new TimeSpan(0, 0, 3);
            Default_senderTimer.Tick += Default_Tick;


            // Shown values run from "1" to "128", but the stored priority is the SelectedIndex, so
            // the first entry "1" is stored as 0.
            string[] data = new string[128];

            for (int ii = 0; ii < 128; ii++)
            {
                data[ii] = (ii + 1).ToString();
            }

            Priority.ItemsSource = data;
            Priority.SelectedIndex = 0;
            ChimeVol.onSpinValueClickChangeEvent += onMySpinChangeHandle;
            MicVol.onSpinValueClickChangeEvent += onMySpinChangeHandle;
            cbxTalk.SelectionChanged += talkKeyFun_selectionCHanged;
            Priority.SelectionChanged += priority_selectionChanged;

            // Placeholder text only; setOtherDatasfromDevice replaces it with the dB text once
            // data arrives.
            ChimeVol.valueTxt = "0";
            MicVol.valueTxt = "0";
        }

        #region 语言设置
        /// <summary>
        /// The SelectedIndex is stored as devLanguageMode; updateAllMsgName_fromData limits it to
        /// at most 1 when reading it back.
        /// </summary>
        void DevLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cb = sender as ComboBox;
            int indexer = cb.SelectedIndex;
            CVASData.mCVASData.m_700RPMCover.devLanguageMode = (byte)indexer;
        }

        #endregion

        /// <summary>
        /// 此Timer 内部是 设置当前设备的0号 zone 数据
        /// 比如用户一直都用当前设备的 0 号zone 数据就可以
        /// 其它地方不用设置数据
        /// </summary>
        #region Default_senderTimer 用于反复发送默认zone数据

        void Save_Tick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Resends the default-set command for this page's AppID and DeviceID and counts each
        /// resend in timercount.
        /// </summary>
        void Default_Tick(object sender, EventArgs e)
        {
            CVASData.mCVASData.sendCMD_DefaultSetRPFM_series(AppID, DeviceID);
            timercount++;
        }

        #endregion

        #region onCombox

        /// <summary>
        /// Stores the index, not the shown text: selecting "5" stores 4; nothing is written while
        /// the cover is null.
        /// </summary>
        void priority_selectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CVASData.mCVASData.m_700RPMCover != null)
                CVASData.mCVASData.m_700RPMCover.mPriority = (byte)(sender as TComboBox).SelectedIndex;
        }

        /// <summary>
        /// 外呼功能切换刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void talkKeyFun_selectionCHanged(object sender, SelectionChangedEventArgs e)
        {
            // When read back, setOtherDatasfromDevice shows stored values of 2 or more as the
            // first entry.
            CVASData.mCVASData.m_700RPMCover.mTalkFunKey = (byte)(sender as ComboBox).SelectedIndex;
        }



        /// <summary>
        /// Chooses the field by the spinner's iTag: 0 priority, 1 chime volume, 2 mic volume. For
        /// example, chime set to 7 stores 7 and shows "-3dB". An unknown tag writes nothing and
        /// leaves the spinner text empty.
        /// </summary>
        void onMySpinChangeHandle(object sender, int cvalue, EQFragType_DRAMEVAN etype, int itg, EventArgs e)
        {
            SpinnerControl_DRAMEVAN sel = (SpinnerControl_DRAMEVAN)sender;
            string valueText = string.Empty;
            switch (sel.iTag)
            {
                case 0:
                    {
                        valueText = cvalue.ToString();
                        CVASData.mCVASData.m_700RPMCover.mPriority = (byte)cvalue;
                    }
                    break;
                case 1:
                    {
                        valueText = gFunVol(cvalue);
                        CVASData.mCVASData.m_700RPMCover.m_chimeVolume = (byte)cvalue;
                    }
                    break;
                case 2:
                    {
                        valueText = gFunVol(cvalue);
                        CVASData.mCVASData.m_700RPMCover.mMicVolume = (byte)cvalue;
                    }
                    break;
                default:
                    break;
            }
            sel.valueTxt = valueText;
        }

        /// <summary>
        /// Raw value minus 10, shown in dB: 0 becomes "-10dB", 10 becomes "0dB", 15 becomes "5dB".
        /// </summary>
        public string gFunVol(int index)
        {
            return ((index - 10) + "dB");
        }

        #endregion


        /// <summary>
        /// 通过发进来的消息处理页面转换
        /// </summary>
        private void WLoad()
        {
            // Looks up the main device at curDevPos again, so a device change since the last load
            // is seen; unlocked devices reload at once, locked ones show the overlay and wait for
            // the unlock callback.
            device = devManager.GetMainDev(DeviceManager.getInstance().curDevPos);
            if (device.lockFlag == 0)
            {

                Is_Reload_After_Enter_PassWord = false;

                CVASData.mCVASData.loackFlag = false;
                this.Lock_Grid.Visibility = Visibility.Collapsed;
                reload();
                // Cancels any close-broadcast countdown from an earlier transfer so it cannot fire
                // during the new load.
                m_saveCloseBroacast_wathTimer.Stop();
            }
            else
            {
                Is_Reload_After_Enter_PassWord = true;

                CVASData.mCVASData.loackFlag = true;
                this.Lock_Grid.Visibility = Visibility.Visible;
            }

        }

        /// <summary>
        /// Uses curSubDevice, unlike the constructor and WLoad. In connection modes 0 and 1, a
        /// device that needs its password fetched first only sends the password read and defers the
        /// load.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            device = devManager.curSubDevice;
            AppID = device.AppId;
            DeviceID = device.DeviceId;
            if (device.Is_Get_PassWord && (bean.Conn.mode == 1 || bean.Conn.mode == 0))
            {
                Is_Reload_After_Enter_PassWord = true;
                CVASData.mCVASData.readPassword(AppID, DeviceID);
                return;
            }
            if (device.lockFlag == 0)
            {
                CVASData.mCVASData.loackFlag = false;
                this.Lock_Grid.Visibility = Visibility.Collapsed;
                // Only connection modes 0 and 1 reload from the device; in other modes the page
                // just unlocks and shows the data it already has.
                if (bean.Conn.mode == 1 || bean.Conn.mode == 0)
                    reload();
                m_saveCloseBroacast_wathTimer.Stop();

            }
            else
            {
                // Outside modes 0 and 1 no reload is remembered, so unlocking later only hides the
                // overlay.
                if (bean.Conn.mode == 1 || bean.Conn.mode == 0)
                    Is_Reload_After_Enter_PassWord = true;

                CVASData.mCVASData.loackFlag = true;
                this.Lock_Grid.Visibility = Visibility.Visible;
            }

        }

        /// <summary>
        /// 从设备里读取数据
        /// </summary>
        public void reload()
        {
            // Order matters: progress is shown first, the broadcast is closed (control 0), then
            // the configuration recall is sent, with 100 ms pauses between them. Thread.Sleep
            // blocks the calling thread for these 200 ms.
            timercount = 0;
            setProgress(false, false);

            CVASData.mCVASData.sendCMD_BroadCastControl(0, DeviceID);
            Thread.Sleep(100);
            CVASData.mCVASData.sendCMD_recallRPM700_Data(AppID, DeviceID, 0);
            Thread.Sleep(100);

            // The config watcher gets its IDs and is started; the initial watcher only gets its
            // IDs here and is started by defaultBtn_Click.
            CVASData.mCVASData.rpm700ConfiRecallWatcher.appID = AppID;
            CVASData.mCVASData.rpm700ConfiRecallWatcher.devID = DeviceID;
            CVASData.mCVASData.rpm700ConfiRecallWatcher.startWatcher();
            CVASData.mCVASData.rpm700InitialWatcher.appID = AppID;
            CVASData.mCVASData.rpm700InitialWatcher.devID = DeviceID;
            // Rebuilds the zone page and panel layout from the data held now; the fresh device
            // data is shown later through Show_Data.
            checkRowZoneTurn(false);

            switchRPMPangel();
        }

        /// <summary>
        /// spin按键改变后的响应[Maxzonz]
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="cvalue"></param>
        private void onSpinChangeHandle(object sender, int cvalue, EQFragType_DRAMEVAN etype, int itg, EventArgs e)
        {
            // Stores the new max-zone count. If the selected zone is at or past the new last index
            // (count minus 1), the selection moves to that last zone. For example, count 4 with
            // zone 6 selected moves to zone 3, while count 8 with zone 6 selected leaves it alone.
            CVASData.mCVASData.m_700RPMCover.m_maxZoneSetting = cvalue;
            MaxZoneSetSpin.valueTxt = cvalue.ToString();

            int tvalue = cvalue - 1;


            if (tvalue >= 0)
            {
                if (tvalue <= m_zonGroup.selRPM700ZoneIndex)
                {
                    m_zonGroup.setSelectWithindex(tvalue);
                }
            }


            checkRowZoneTurn(false);


        }



        /// <summary>
        /// 这两个提出来的函数，一个是刷新行数据，一个是做Zone的分页选择的
        /// </summary>
        public void checkRowZoneTurn(bool isTempRefresh)
        {
            // Pushes m_maxZoneSetting into the zone group, then redraws the key page of the
            // selected zone.
            int zonTurn = CVASData.mCVASData.m_700RPMCover.m_maxZoneSetting;

            m_zonGroup.setRowZoneShare(zonTurn);
            refreshZonePage(isTempRefresh);
        }



        #region 行域 的一些变量或参数

        /// <summary>
        /// Copies the row control's edits back into the cover at the current page offsets. Page 2
        /// is a half page, so it takes 5 status entries and 80*12 names; other pages take 10 and
        /// 80*24. On page 1 this writes status 10..19 of the selected zone and names from 1920.
        /// </summary>
        private void m_rowZone_m_OnPageZoneClickEvent(int devindex, ushort[] mdata, byte[,] mKeyname, RoutedEventArgs e)
        {
            int sIndex = m_zonGroup.selRPM700ZoneIndex;
            if (currentPageindex < 0)
                currentPageindex = 0;

            if (currentPageindex == 2)
            {
                Array.Copy(mdata, 0, CVASData.mCVASData.m_700RPMCover.m_keyStatus[sIndex], currentPageindex * 10, 5);
                // Array.Copy treats the two-dimensional mKeyname as one flat run of elements, so
                // the offsets count single bytes.
                Array.Copy(mKeyname, 0, CVASData.mCVASData.m_700RPMCover.m_keyName, currentPageindex * 80 * 24, 80 * 12);
            }
            else
            {
                Array.Copy(mdata, 0, CVASData.mCVASData.m_700RPMCover.m_keyStatus[sIndex], currentPageindex * 10, 10);
                Array.Copy(mKeyname, 0, CVASData.mCVASData.m_700RPMCover.m_keyName, currentPageindex * 80 * 24, 80 * 24);
            }

        }

        /// <summary>
        /// Clicking a zone only redraws the key page for the new zone; nothing is written to the
        /// cover.
        /// </summary>
        private void m_zonGroup_m_ZoneGroupClickEvent(int index, MouseButtonEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("mgroup outside clickzone item index is " + index);

            refreshZonePage(true);
        }

        /// <summary>
        /// Copies the 10 status entries of the current page for the selected zone into the row
        /// control. For example, zone 3 on page 2 copies entries 20..29. The redraw is then queued
        /// on the dispatcher.
        /// </summary>
        private void refreshZonePage(bool isTempRefresh=false)
        {
            int zoneindex = m_zonGroup.selRPM700ZoneIndex;

            Array.Copy(CVASData.mCVASData.m_700RPMCover.m_keyStatus[zoneindex], 10 * currentPageindex, m_rowZone.m_singleZoneByte, 0, 10);
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {
                m_rowZone.setDeviceCount(currentMaxDevice);
                m_rowZone.refreshAllKeyPort_AndKeyNames();
            }));
        }

        #endregion





        #region 事件
        /// <summary>
        /// Clears every key status of the selected zone in the cover, not just the visible page,
        /// then recopies and redraws the current page slice.
        /// </summary>
        private void btnClearAll_Click(object sender, RoutedEventArgs e)
        {
            int zoneindex = m_zonGroup.selRPM700ZoneIndex;
            System.Diagnostics.Debug.WriteLine("will refresh page tab is : " + zoneindex);
            CVASData.mCVASData.m_700RPMCover.clearAllKeyStatus(zoneindex);

            Array.Copy(CVASData.mCVASData.m_700RPMCover.m_keyStatus[zoneindex], 10 * currentPageindex, m_rowZone.m_singleZoneByte, 0, 10);
            m_rowZone.refreshAllKeyPort_AndKeyNames();
        }

        /// <summary>
        /// Mirror of btnClearAll_Click: marks every key status of the selected zone, then refreshes
        /// the visible page slice.
        /// </summary>
        private void btnSelAll_Click(object sender, RoutedEventArgs e)
        {
            int zoneindex = m_zonGroup.selRPM700ZoneIndex;
            System.Diagnostics.Debug.WriteLine("will refresh page tab is : " + zoneindex);
            CVASData.mCVASData.m_700RPMCover.selectAllKeyStatus(zoneindex);
            Array.Copy(CVASData.mCVASData.m_700RPMCover.m_keyStatus[zoneindex], 10 * currentPageindex, m_rowZone.m_singleZoneByte, 0, 10);
            m_rowZone.refreshAllKeyPort_AndKeyNames();
        }

        private void loadBtn_Click(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// 整体进度条 的 显示控制
        /// 初始化的时候 isFinished = false
        /// 有数据改变的时候isFinished = false
        /// 数据设置完成后 isFinished == true
        /// </summary>
        public void setProgress(bool isSaveMode, bool isFinished)
        {
            // Queued at Background priority, so it runs after work already queued at higher
            // priority. Not finished shows the busy state with the save or load text. Finished
            // shows the done text, starts the 3-second hide timer and re-enables the editors.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(delegate
            {
                if (progressTimer == null)
                    progressTimer = new DispatcherTimer();

                if (m_saveCloseBroacast_wathTimer == null)
                    m_saveCloseBroacast_wathTimer = new DispatcherTimer();

                m_saveCloseBroacast_wathTimer.Interval = new TimeSpan(0, 0, 6);
                // Removing before adding keeps exactly one subscription however often setProgress
                // runs.
                m_saveCloseBroacast_wathTimer.Tick -= M_saveCloseBroacast_wathTimer_Tick;
                m_saveCloseBroacast_wathTimer.Tick += M_saveCloseBroacast_wathTimer_Tick;
                // Every progress change cancels a pending close-broadcast countdown; only the last
                // step in setUpdateStep starts it again.
                m_saveCloseBroacast_wathTimer.Stop();
                if (isFinished)
                {
                    progresses.Visibility = Visibility.Visible;
                    finished.Visibility = Visibility.Visible;
                    progressing.Visibility = Visibility.Collapsed;
                    WarningMSG.Text = isSaveMode ? LocalizationXamManager.GetString("Page_SE") : LocalizationXamManager.GetString("Page_LE");
                    progressTimer.Interval = new TimeSpan(0, 0, 3);
                    progressTimer.Tick += progressTimer_Tick;
                    progressTimer.Start();

                    disableGUI(false);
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
        /// Sends the broadcast-close command once the 6-second wait after the last reported step
        /// runs out.
        /// </summary>
        private void M_saveCloseBroacast_wathTimer_Tick(object sender, EventArgs e)
        {
            CVASData.mCVASData.sendCMD_BroadCastControl_close();
        }

        /// <summary>
        /// 公布进度条
        /// </summary>
        /// <param name="obj"></param>
        public void updateSetp(byte[] obj)
        {
            // Expects [step index, total step count]; payloads of any other length are dropped.
            if (obj != null && obj.Length == 2)
            {
                setUpdateStep(obj[0], obj[1]);
            }
        }

        #region
        /// <summary>
        /// Percent of steps done, counting index as zero-based: index 0 of 4 gives 1/4 = 0.25,
        /// rounded to two places, times 100, shown as "25%".
        /// </summary>
        public string roundPercent(int index, int total)
        {
            double v = (double)(index + 1) / total;
            v = Math.Round(v, 2) * 100;
            return string.Format("{0}%", v);
        }

        /// <summary>
        /// The text is computed on the calling thread and set on the dispatcher; when index is
        /// total minus 1 the label is cleared and the 6-second close countdown starts.
        /// </summary>
        public void setUpdateStep(int index, int totoal)
        {
            var s = roundPercent(index, totoal);
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                lbStep.Text = s;
                if (index == totoal - 1)
                {
                    lbStep.Text = "";
                    m_saveCloseBroacast_wathTimer.Start();
                }

            }));
        }
        #endregion

        /// <summary>
        /// Hides the overlay rather than collapsing it, re-enables the editors, and drops the timer
        /// so setProgress makes a new one.
        /// </summary>
        void progressTimer_Tick(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(delegate
            {
                progresses.Visibility = Visibility.Hidden;
                disableGUI(false);
            }));

            // The null check covers the case where the timer was already dropped by an earlier
            // tick.
            if (progressTimer != null)
                progressTimer.Stop();
            progressTimer = null;
        }
        #endregion

        #region 页面更新函数
        /// <summary>
        /// 将全局数据反应到界面上
        /// </summary>
        public void updateAllZoneName()
        {

            // The device name is decoded from the first 16 bytes of m_DeviceName.
            string devName = UtilCover.bytesToString(CVASData.mCVASData.m_700RPMCover.m_DeviceName, 16);
            DeviceName.Text = devName;

            m_zonGroup.CopytoAllZoneName(CVASData.mCVASData.m_700RPMCover.m_zoneName);
            m_zonGroup.refreshAllZoneName();

        }

        /// <summary>
        /// Order: current key page and message names, device and zone names, the other settings,
        /// the max-zone count and page, a final key redraw, and last a snapshot of key-function and
        /// message selections into the temp store.
        /// </summary>
        public void updateAllZoneData()
        {
            refreshCurrentPageGUI();
            updateAllZoneName();
            setOtherDatasfromDevice();
            checkRowZoneTurn(false);
            m_rowZone.refreshAllKeyPort_AndKeyNames();
            CVASData.mCVASData.loadKeyFunc_MsgSel_toTempSave();
        }
        #endregion

        /// <summary>
        /// 针对信息选择键 的
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        #region MSG Select
        private void MsgSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stores the chosen message per zone, keyed by the currently selected zone index.
            int indexer = (sender as ComboBox).SelectedIndex;
            int sIndex = m_zonGroup.selRPM700ZoneIndex;
            CVASData.mCVASData.m_tempMsgSelindex[sIndex] = (byte)indexer;
        }
        #endregion

        #region 对于 zone 功能的 选择

        /// <summary>
        /// Indexes 0 and 1 keep the zone grid and the bulk select/clear buttons enabled, while 2
        /// and above disable them; upColor is hidden only for index 0.
        /// </summary>
        private void KeyFunction_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //如果设置的是 MessageBroadcast or  Silent Message Boradcast公告模式
            int indexer = (sender as ComboBox).SelectedIndex;
            if (indexer < 2)
            {
                zonScrol.IsEnabled = true;
                btnClearAll.IsEnabled = true;
                btnSelAll.IsEnabled = true;
            }
            else
            {

                zonScrol.IsEnabled = false;
                btnClearAll.IsEnabled = false;
                btnSelAll.IsEnabled = false;
            }

            if (indexer == 0)
                upColor.Visibility = Visibility.Collapsed;
            else
                upColor.Visibility = Visibility.Visible;

        }
        #endregion

        #region 将备选按键数据刷新到 设备中 900只需要一个备选公告即可
        /// <summary>
        /// Reverse of setOtherDatasfromDevice: reads the control values back into the cover, and
        /// handles the talk key only when AppID is 56.
        /// </summary>
        public void getOtherBytes_toData()
        {
            CVASData.mCVASData.m_700RPMCover.mPriority = (byte)Priority.SelectedIndex;
            CVASData.mCVASData.m_700RPMCover.m_chimeVolume = (byte)ChimeVol.Value;
            CVASData.mCVASData.m_700RPMCover.mMicVolume = (byte)MicVol.Value;
            // The spinner value is cast to byte, so only its low 8 bits are kept.
            CVASData.mCVASData.m_700RPMCover.m_maxZoneSetting = (byte)MaxZoneSetSpin.Value;

            if (AppID == 56)
            {
                CVASData.mCVASData.m_700RPMCover.mTalkFunKey = (byte)cbxTalk.SelectedIndex;
            }

        }

        /// <summary>
        /// 将备选按键数据刷新到 界面中
        /// </summary>
        public void setOtherDatasfromDevice()
        {
            // Shows the cover's settings; both volumes go through gFunVol, so the raw values show
            // as offsets from -10 dB.
            Priority.SelectedIndex = CVASData.mCVASData.m_700RPMCover.mPriority;
            ChimeVol.Value = CVASData.mCVASData.m_700RPMCover.m_chimeVolume;
            ChimeVol.valueTxt = gFunVol(ChimeVol.Value);
            MicVol.Value = CVASData.mCVASData.m_700RPMCover.mMicVolume;
            MicVol.valueTxt = gFunVol(MicVol.Value);
            MaxZoneSetSpin.Value = CVASData.mCVASData.m_700RPMCover.m_maxZoneSetting;
            MaxZoneSetSpin.valueTxt = CVASData.mCVASData.m_700RPMCover.m_maxZoneSetting + "";
            DeviceName.Text = CVASData.mCVASData.m_700RPMCover.nameofDevice();

            if (AppID == 56)
            {
                int selindex = CVASData.mCVASData.m_700RPMCover.mTalkFunKey;
                // Talk key values of 2 or more are shown as the first entry.
                cbxTalk.SelectedIndex = (selindex >= 2) ? 0 : selindex;
            }
        }
        #endregion

        #region 保存数据 详细流程见说明
        /// <summary>
        /// Refuses an empty or all-space device name, then asks for confirmation. It locks the
        /// editors and shows save progress. In command mode it closes the broadcast, waits 200 ms,
        /// writes the name and zone names into the cover, and sends the configuration; in message
        /// mode only the message data is sent.
        /// </summary>
        private void saveToDevBtn_Click(object sender, RoutedEventArgs e)
        {
            if (DeviceName.Text.ToString().Trim().Length < 1)
            {
                MessageBox.Show(LocalizationXamManager.GetString("MSGBOX_EDN"));
                return;
            }
            timercount = 0;
            if (MessageBox.Show(LocalizationXamManager.GetString("MSGLoadData"), "Warning", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
            {
                return;
            }



            disableGUI(true);

            setProgress(true, false);

            isMode = true;
            //如果是命令的话，前发广播关闭命令
            if (CVASData.mCVASData.m_700RPMCover.indexOfPanelFlag == 0)
            {
                // Set before the device name and zone names are written into the cover for this
                // send.
                CVASData.mCVASData.m_700RPMCover_Send_Data = CVASData.mCVASData.m_700RPMCover;
                CVASData.mCVASData.sendCMD_BroadCastControl(0, DeviceID);
                Thread.Sleep(200);
                //1.后续数据处理

                CVASData.mCVASData.m_700RPMCover.setDevName(DeviceName.Text);
                // The zone group rebuilds its zone-name bytes from its items before they are
                // copied into the cover.
                m_zonGroup.calcAllZoneNameB_ytes_fromAllItems_toGroups();
                CVASData.mCVASData.m_700RPMCover.copyAllZoneName(m_zonGroup.m_ZoneName);

                DanteConn danteconn = DanteConn.getInstance();
                // FreshAckLock(true) is called before each bulk send or recall started from this
                // page.
                danteconn.FreshAckLock(true);
                CVASData.mCVASData.send_RPM700_Data_toDevice(AppID, DeviceID, 0);
            }
            else
            {
                CVASData.mCVASData.send_RPM700Msg_Data_toDevice(AppID, DeviceID);
            }
        }

        private void saveToDev2Btn_Click(object sender, RoutedEventArgs e)
        {
            setProgress(true, false);
        }



        /// <summary>
        /// 
        /// </summary>
        /// <param name="isNeed"> isNeed=false,enable panel,true = disable panel</param>
        public void disableGUI(bool isNeed)
        {
            // true locks the editing panels and shows the leftMakrView mask, false unlocks them;
            // in message mode the mask always stays collapsed.
            this.msgPanel.IsEnabled = !isNeed;
            this.m_rowZone.IsEnabled = !isNeed;
            this.MaxZoneSetSpin.IsEnabled = !isNeed;
            this.cbDevLang.IsEnabled = !isNeed;
            this.rightTopBtnGroup.IsEnabled = !isNeed;
            this.leftMakrView.Visibility = isNeed ? Visibility.Visible : Visibility.Collapsed;
            if (CVASData.mCVASData.m_700RPMCover.indexOfPanelFlag == 1)
                this.leftMakrView.Visibility = Visibility.Collapsed;
            this.properPanel.IsEnabled = !isNeed;
            this.chimePanel.IsEnabled = !isNeed;
            this.micVolPanel.IsEnabled = !isNeed;
            this.stkpanTalk.IsEnabled = !isNeed;
        }


        #endregion

        #region loadFromDevButton
        /// <summary>
        /// Asks for confirmation, then shows load progress. In command mode it closes the
        /// broadcast, waits 500 ms, recalls the configuration and starts the watcher; in message
        /// mode it only recalls the message data.
        /// </summary>
        private void loadFromDevBtn_Click(object sender, RoutedEventArgs e)
        {
            timercount = 0;
            if (MessageBox.Show(LocalizationXamManager.GetString("MSGDanteData"), "Warning", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
            {
                return;
            }
            setProgress(false, false);
            CVASData.mCVASData.rpm700ConfiRecallWatcher.appID = AppID;
            CVASData.mCVASData.rpm700ConfiRecallWatcher.devID = DeviceID;
            isMode = false;
            DanteConn danteconn = DanteConn.getInstance();
            danteconn.FreshAckLock(true);
            if (CVASData.mCVASData.m_700RPMCover.indexOfPanelFlag == 0)
            {
                CVASData.mCVASData.sendCMD_BroadCastControl(0, DeviceID);
                Thread.Sleep(500);


                CVASData.mCVASData.sendCMD_recallRPM700_Data(AppID, DeviceID, 0);
                CVASData.mCVASData.rpm700ConfiRecallWatcher.startWatcher();
            }
            else
                CVASData.mCVASData.sendCMD_RecallRPM700_MsgData(AppID, DeviceID);



        }
        #endregion

        #region 数据的保存与读取
        private void savetoFileBtn_Click(object sender, RoutedEventArgs e)
        {

            string filter = String.Empty;
            string defExt = "RPM7";
            // Only AppID 56 gets a file filter; other IDs keep the "RPM7" extension with an empty
            // filter.
            if (AppID == 56)
            {
                filter = "RPM700 File|*.RPM7";
                defExt = "RPM7";
            }

            Microsoft.Win32.SaveFileDialog savefiledialog = new Microsoft.Win32.SaveFileDialog();
            string BaseDirStr = AppDomain.CurrentDomain.BaseDirectory;
            savefiledialog.InitialDirectory = BaseDirStr;
            savefiledialog.Filter = filter;
            savefiledialog.DefaultExt = defExt;
            savefiledialog.RestoreDirectory = true;
            if (savefiledialog.ShowDialog() == true)
            {
                string fileName = savefiledialog.FileName;
                // The whole cover object is written to the chosen file as binary data.
                FileIOUtility.WriteToBinaryFile<IORPM700>(fileName, CVASData.mCVASData.m_700RPMCover);
                MessageBox.Show(LocalizationXamManager.GetString("MSGBOX_STS"));
            }
        }

        /// <summary>
        /// After a Yes, the cover is first reset locally with initialConfigure. Command mode then
        /// starts the loop send timer, closes the broadcast, waits 200 ms, sends the default
        /// configuration and starts the initial watcher; message mode sends the message default
        /// only.
        /// </summary>
        private void defaultBtn_Click(object sender, RoutedEventArgs e)
        {

            timercount = 0;
            if (MessageBox.Show(LocalizationXamManager.GetString("MSGBOX_PAGE_RESET_C"),
                LocalizationXamManager.GetString("MSGBOX_PAGE_RESET_T"),
                MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {

                setProgress(false, false);
                CVASData.mCVASData.rpm700InitialWatcher.appID = AppID;
                CVASData.mCVASData.rpm700InitialWatcher.devID = DeviceID;

                CVASData.mCVASData.m_700RPMCover.initialConfigure();
                isMode = false;


                if (CVASData.mCVASData.m_700RPMCover.indexOfPanelFlag == 0)
                {
                    CVASData.mCVASData.DefaultSetLoopSendTimer.Start();
                    CVASData.mCVASData.sendCMD_BroadCastControl(0, DeviceID);
                    Thread.Sleep(200);
                    CVASData.mCVASData.sendCMD_DefaultSetRPFM700_config(AppID, DeviceID, 0);
                    CVASData.mCVASData.rpm700InitialWatcher.startWatcher();
                }
                else
                {
                    CVASData.mCVASData.sendCMD_DefaultSetRPFM700_message(AppID, DeviceID);


                }

            }

        }

        private void loadfromFileBtn_Click(object sender, RoutedEventArgs e)
        {
            // Reuses the openDialog field, so a later open starts from the folder last set here.
            openDialog.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string filter = "";

            filter = "RPM700 File|*.RPM7";
            openDialog.Filter = filter;
            openDialog.CheckFileExists = true;
            openDialog.RestoreDirectory = true;
            if (openDialog.ShowDialog() == true)
            {
                string fileName = openDialog.FileName;
                // The confirmation comes after the file is chosen; cancelling leaves the cover
                // unchanged.
                if (MessageBox.Show(LocalizationXamManager.GetString("MSGDanteData"), "Warning", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                {
                    return;
                }
                // The file is read into a separate object and copied into the cover, then sent
                // like a save with a 500 ms wait. Unlike saveToDevBtn_Click, it does not take the
                // name or zone names from the controls and does not lock the editors.
                IORPM700 temp_data = FileIOUtility.ReadFromBinaryFile<IORPM700>(fileName);
                CVASData.mCVASData.m_700RPMCover.copyFrom(temp_data);
                setProgress(true, false);
                isMode = true;
                if (CVASData.mCVASData.m_700RPMCover.indexOfPanelFlag == 0)
                {
                    CVASData.mCVASData.m_700RPMCover_Send_Data = CVASData.mCVASData.m_700RPMCover;
                    DanteConn danteconn = DanteConn.getInstance();
                    danteconn.FreshAckLock(true);
                    CVASData.mCVASData.sendCMD_BroadCastControl(0, DeviceID);
                    Thread.Sleep(500);
                    CVASData.mCVASData.send_RPM700_Data_toDevice(AppID, DeviceID, 0);
                }
                else
                {
                    CVASData.mCVASData.send_RPM700Msg_Data_toDevice(AppID, DeviceID);
                }
            }
        }
        #endregion

        #region  限定LineEdit 输入的字符不大于128
        /// <summary>
        /// Each typed piece of text that fails CDefine.InputCheck is blocked before it reaches the
        /// box.
        /// </summary>
        private void PortName_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            CDefine _adapter = new CDefine();
            if (_adapter.InputCheck(e.Text))
            {
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Text that fails the check on focus is cleared and a warning is shown; PortName_LostFocus
        /// clears it the same way without a warning.
        /// </summary>
        private void PortName_GotFocus(object sender, RoutedEventArgs e)
        {
            var tb = (TextBox)sender;
            CDefine _adapter = new CDefine();
            string item = tb.Text;
            if (_adapter.InputCheck(item))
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
            var tb = (TextBox)sender;
            CDefine _adapter = new CDefine();
            string item = tb.Text;
            if (_adapter.InputCheck(item))
            {
            }
            else
            {
                tb.Text = "";
            }
        }
        #endregion





        private void DeviceName_PreviewKeyDown(object sender, KeyEventArgs e)
        {

        }

        #region 切页按键



        /// <summary>
        /// The page comes from the button's iTag. Page 2 collapses the second half of the row (5,
        /// 5) and copies a half page of 5 statuses and 80*12 names; other pages restore every
        /// control and copy 10 and 80*24.
        /// </summary>
        private void btn_page1_Click(object sender, RoutedEventArgs e)
        {
            CSwitcher target = (sender as CSwitcher);
            int index = currentPageindex = target.iTag;

            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {

                if (index == 2)
                {
                    m_rowZone.Collapsed_SingleZone(5, 5);
                }
                else
                    //直接调用他的恢复函数
                    m_rowZone.Show_All_Ctrl();
                switchZonePage_withindex(index);

                //这里特殊处理
                int zoneindex = m_zonGroup.selRPM700ZoneIndex;
                //恢复控件的状态
                if (index == 2)
                {
                    Array.Copy(CVASData.mCVASData.m_700RPMCover.m_keyStatus[zoneindex], (index) * 10, m_rowZone.m_singleZoneByte, 0, 5);
                    Array.Copy(CVASData.mCVASData.m_700RPMCover.m_keyName, (index) * 80 * 24, m_rowZone.m_keyNameArray, 0, 80 * 12);
                }
                else
                {
                    Array.Copy(CVASData.mCVASData.m_700RPMCover.m_keyStatus[zoneindex], (index) * 10, m_rowZone.m_singleZoneByte, 0, 10);
                    Array.Copy(CVASData.mCVASData.m_700RPMCover.m_keyName, (index) * 80 * 24, m_rowZone.m_keyNameArray, 0, 80 * 24);
                }


                m_rowZone.refreshAllKeyPort_AndKeyNames();

                // Lets pending dispatcher work run before the queued page switch returns.
                DispatcherHelper.DoEvents();
            }));

        }

        /// <summary>
        /// 此方法是  刷新回来的时候用的
        /// </summary>
        public void refreshCurrentPageGUI()
        {
            int pageIndex = currentPageindex;
            int zoneindex = m_zonGroup.selRPM700ZoneIndex;
            //恢复控件的状态
            Array.Copy(CVASData.mCVASData.m_700RPMCover.m_keyStatus[zoneindex], (pageIndex) * 10, m_rowZone.m_singleZoneByte, 0, 10);
            //设置行控件数据
            Array.Copy(CVASData.mCVASData.m_700RPMCover.m_keyName, (pageIndex) * 80 * 24, m_rowZone.m_keyNameArray, 0, 80 * 24);
            m_rowZone.refreshAllKeyPort_AndKeyNames();
            updateAllMsgName_fromData();
        }

        #region 分割线
        #endregion

        #endregion



        private void DeviceName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Checks the device name on every text change with LConst.inputCheckValid32.
            VAS3000.Adapter.LConst.inputCheckValid32(sender as TextBox);
        }


        /// <summary>
        /// Flag 0 shows the command layout and hides the message panel; any other value shows the
        /// message layout and writes the flag back as 1. Controls for the inactive mode are Hidden,
        /// so they keep their layout space.
        /// </summary>
        public void switchRPMPangel()
        {
            if (CVASData.mCVASData.m_700RPMCover.indexOfPanelFlag == 0)
            {
                //Command
                btnMsgList.IsSelected = false;
                btnPageZone.IsSelected = true;

                msgPanel.Visibility = Visibility.Collapsed;
                zonScrol.Visibility = Visibility.Visible;
                CVASData.mCVASData.m_700RPMCover.indexOfPanelFlag = 0;
                btnClearAll.Visibility = btnSelAll.Visibility = Visibility.Visible;

                m_zonGroup.Visibility = Visibility.Visible;

                lbLanguage.Visibility = Visibility.Visible;
                cbDevLang.Visibility = Visibility.Visible;

                segBtnAray.Visibility = Visibility.Visible;
                maxzoneSetpanel.Visibility = Visibility.Visible;

                properPanel.Visibility = Visibility.Visible;
                chimePanel.Visibility = Visibility.Visible;
                micVolPanel.Visibility = Visibility.Visible;

                stkpanTalk.Visibility = Visibility.Visible;

            }
            else
            {
                lbLanguage.Visibility = Visibility.Hidden;
                cbDevLang.Visibility = Visibility.Hidden;
                //Massage 
                btnMsgList.IsSelected = true;
                btnPageZone.IsSelected = false;

                msgPanel.Visibility = Visibility.Visible;
                zonScrol.Visibility = Visibility.Collapsed;
                CVASData.mCVASData.m_700RPMCover.indexOfPanelFlag = 1;
                btnClearAll.Visibility = btnSelAll.Visibility = Visibility.Hidden;

                m_zonGroup.Visibility = Visibility.Hidden;

                segBtnAray.Visibility = Visibility.Hidden;
                maxzoneSetpanel.Visibility = Visibility.Hidden;

                properPanel.Visibility = Visibility.Hidden;
                chimePanel.Visibility = Visibility.Hidden;
                micVolPanel.Visibility = Visibility.Hidden;

                stkpanTalk.Visibility = Visibility.Hidden;

            }
        }

        #region 用于公告信息面板的切换和信息面板的 设置逻辑
        private void PageMessage_switchClick(object sender, RoutedEventArgs e)
        {
            CSwitcher target = sender as CSwitcher;
            // The switch is refused while the overlay is visible; progressTimer_Tick hides it 3
            // seconds after a finished state.
            if (progresses.Visibility == Visibility.Visible)
            {
                MessageBox.Show(LocalizationXamManager.GetString("Program_is_busy_now_Please_wait_a_moment"));
                return;
            }
            // The flag is set from the tab's iTag before the layout switch, since switchRPMPangel
            // reads it.
            CVASData.mCVASData.m_700RPMCover.indexOfPanelFlag = (byte)target.iTag;

            switchRPMPangel();
            //Command 还是 message 模式
            if (target.iTag == 1)
            {
                //Message Broadcast
                timercount = 0;
                // Only the message tab starts a recall; going back to command mode only changes
                // the layout.
                setProgress(false, false);

                CVASData.mCVASData.sendCMD_RecallRPM700_MsgData(AppID, DeviceID);
            }
        }
        #endregion


        #region message  界面 数据事件设置
        /// <summary>
        /// Hooks the text and click handlers of edMsg_0..edMsg_15, skipping names with no matching
        /// control.
        /// </summary>
        void initMsgPanel()
        {
            int iIndex = 0;
            for (iIndex = 0; iIndex < 16; iIndex++)
            {
                var name = string.Format("edMsg_{0}", iIndex);
                TextBox target = (TextBox)this.FindName(name);
                if (target != null)
                {

                    target.TextChanged += MSGName_0_TextChanged;
                    target.PreviewMouseLeftButtonDown += edMsg_0_PreviewMouseLeftButtonDown;
                }
            }
        }

        /// <summary>
        /// 把数据中的 16 个公告名称刷新到界面中
        /// </summary>
        public void updateAllMsgName_fromData()
        {
            // Fills each message box from the cover; the language index is capped at 1 before it
            // is selected.
            int iIndex = 0;
            for (iIndex = 0; iIndex < 16; iIndex++)
            {
                var name = string.Format("edMsg_{0}", iIndex);
                TextBox target = (TextBox)this.FindName(name);
                if (target != null)
                {
                    target.Text = CVASData.mCVASData.m_700RPMCover.nameOfMessage(iIndex);
                }
            }

            byte item = CVASData.mCVASData.m_700RPMCover.devLanguageMode;
            if (item < 0)
                item = 0;
            else if (item > 1)
                item = 1;
            cbDevLang.SelectedIndex = item;
        }

        /// <summary>
        /// Acts only while the box has focus, so text set from code in updateAllMsgName_fromData is
        /// not written back. The index is read from the name after its 6-character prefix:
        /// "edMsg_12" gives 12.
        /// </summary>
        private void MSGName_0_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox target = sender as TextBox;
            //不可以中文
            if (target.IsFocused)
            {
                VAS3000.Adapter.LConst.inputCheckUTF8Valid32(target);
                //获得当前编辑的textbox 的 item 编辑 
                int index = int.Parse(target.Name.Substring(6));
                System.Diagnostics.Debug.WriteLine("text box index is  " + index);
                CVASData.mCVASData.m_700RPMCover.setMessageName(index, target.Text.Trim());
            }
        }


        private void edMsg_0_TextInput(object sender, TextCompositionEventArgs e)
        {

        }

        private void edMsg_0_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        private void cbDevLang_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Trims the text, puts the caret at the end and focuses the box before the click is
        /// handled.
        /// </summary>
        private void edMsg_0_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("left mosue enter now.......................");
            TextBox target = sender as TextBox;

            target.Text = target.Text.Trim();
            target.SelectionStart = target.Text.Length;
            target.Focus();
        }
        #endregion

        #region  private
        /// <summary>
        /// Stops the close countdown, sends broadcast control 1 and blocks the thread for 500 ms.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            m_saveCloseBroacast_wathTimer.Stop();
            CVASData.mCVASData.sendCMD_BroadCastControl(1, DeviceID);
            Thread.Sleep(500);
        }
        #endregion

        /// <summary>
        /// Edits the stored password in a dialog; the new value is written to the device only when
        /// the dialog returns true.
        /// </summary>
        private void Password_set(object sender, RoutedEventArgs e)
        {
            PasswordWindow_DRAMEVAN passwordwindow = new PasswordWindow_DRAMEVAN();
            passwordwindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            passwordwindow.IsChangePSWMode1 = true;
            passwordwindow.password = CVASData.mCVASData.password;
            if (passwordwindow.ShowDialog() == true)
            {
                CVASData.mCVASData.password = passwordwindow.password;
                CVASData.mCVASData.writePassword(AppID, DeviceID);
            }


        }

        /// <summary>
        /// After confirmation, marks the page and device locked and shows the overlay; the password
        /// is written to the device only in connection modes 0 and 1.
        /// </summary>
        private void lock_dev(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(LocalizationXamManager.GetString("MSGBOX_LTD_C"),
                LocalizationXamManager.GetString("MSGBOX_LTD_T"),
                MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                Thread.Sleep(100);
                CVASData.mCVASData.loackFlag = true;
                device.lockFlag = 1;
                this.Lock_Grid.Visibility = Visibility.Visible;
                if (bean.Conn.mode == 1 || bean.Conn.mode == 0)
                    CVASData.mCVASData.writePassword(AppID, DeviceID);
            }

        }

        /// <summary>
        /// A sender Tag of "NoSend" sets IS_Send_Unlock to false. The dialog result is not read
        /// here; hiding Lock_Grid is done by the RPM900_UnLock callback registered in the
        /// constructor.
        /// </summary>
        private void Unlock_dev(object sender, RoutedEventArgs e)
        {
            CSwitcher CS = sender as CSwitcher;
            PasswordWindow_DRAMEVAN passwordwindow = new PasswordWindow_DRAMEVAN();
            passwordwindow.IS_Send_Unlock = (string)CS.Tag != "NoSend";
            passwordwindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            passwordwindow.IsChangePSWMode1 = false;
            passwordwindow.password = CVASData.mCVASData.password;
            var item = passwordwindow.ShowDialog();
        }

    }
}
