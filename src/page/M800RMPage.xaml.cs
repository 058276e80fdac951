using CommLibrary;
using Microsoft.Win32;
using MultiNetworkInterfaceLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using Lib.Controls;
using LanleVio.bean;
using LanleVio.page;
using LanleVio.Util;
using System.Threading;
using Lib.Dialog;
using LanleVio.Widget;
using System.Runtime.InteropServices;
using MahApps.Metro.Controls.Dialogs;
using MahApps.Metro.Controls;
using CSFileIO;

namespace LanleVio.page
{
    /// <summary>
    /// M800RMPage.xaml 的交互逻辑
    /// </summary>
    public partial class M800RMPage : Page
    {
        /// <summary>
        /// Model names returned by GetrpmName for each logo value.
        /// </summary>
        public string MELDARIA_RPM200 = "M-800RM";
        public string HI_MUSIC_RPM200 = "DZ-MICDESK";
        public string FOX_RPM200 = "MPX-400MIC";
        /// <summary>
        /// Current model name, set by FreshStrLogo and written back as the device name whenever
        /// settings are reset to defaults.
        /// </summary>
        public string rpmName;
        /// <summary>
        /// Repeat count passed to DanteConn.NotifySendMulThread when a recall goes out over Dante.
        /// </summary>
        public int MAX_SEND = 2;
        /// <summary>
        /// Progress texts placed in chManager.loadMsg just before the matching send starts.
        /// </summary>
        public const string LOCKING = "Locking...";
        public const string SAVE = "Saving...";
        public const string UNLOCK = "Unlock...";
        public const string NEW_PASS = "Password Setting...";
        public const string LOADING = "Loading...";
        public const string DEF = "Reset Default...";

        /// <summary>
        /// These three start out for the first model and are rebuilt by FreshStrLogo for the model
        /// the logo selects; the folder lies under the application base directory and is created by
        /// initDirectory.
        /// </summary>
        public string Def_RPM200 = "M-800RM";
        public string RPM200_Filter = "M-800RM File(*.MRM)|*.MRM";
        public string RPM200_Path = AppDomain.CurrentDomain.BaseDirectory + "M800RM";
        /// <summary>
        /// Holds the values 1 to 64, filled by the static constructor; its length is the spinner
        /// maximum, and it is the table typed zone counts are looked up in.
        /// </summary>
        public static int[] ZONE_MAX_INT;

        /// <summary>
        /// Created once in initData and reused by Btn_Button_Click: the save dialog for export (Tag
        /// 3), the open dialog for import (Tag 4).
        /// </summary>
        private SaveFileDialog saveDialog;
        private OpenFileDialog openDialog;

        /// <summary>
        /// Shared instances fetched in initData; `device` is the sub device being edited and is
        /// replaced on CMD_WND_SEL, SendCommRecall and ResetDefault.
        /// </summary>
        ChannelManager chManager;
        DeviceManager devManager;
        TaskExecute taskExecute;
        Command command;
        Connect connect;
        DanteConn danteConn;
        Device device;
        CommLibrary.MessageReceiver m_MsgRecver;
        int[] status = new int[12];

        /// <summary>
        /// Positions 0 to 5 in the same order as tbList and RmParams; initWidget gives position 4
        /// the time list and position 5 the Normal/Emergency list.
        /// </summary>
        public const int MIC_VOL = 0;
        public const int CH_VOL = 1;
        public const int MASTER_VOL = 2;
        public const int Priority = 3;
        public const int CH_TIME = 4;
        public const int MODE_SEL = 5;

        /// <summary>
        /// listZone is bound to lb_zone, listBtn holds btn_0..btn_11 with Tag equal to their index,
        /// and tbList holds tb_0..tb_5.
        /// </summary>
        public List<ZoneItem> listZone;
        public List<Button> listBtn;
        public List<TComboBox> tbList;
        public List<int> numList;
        /// <summary>
        /// Selected index of tb_matrix, used as the second index of Rm800Out; it starts at 0 and
        /// changes only in Matrix_Select_Change.
        /// </summary>
        private int mainDevPos;

        public M800RMPage()
        {
            InitializeComponent();
            // init uses FindName and the named controls, so it has to follow InitializeComponent.
            init();
        }
        /// <summary>
        /// Rebuilds the model-dependent strings from devManager.logo. For example, FOX gives the
        /// name "MPX-400MIC", the filter "MPX-400MIC File(*.MRM)|*.MRM" and a folder of that name
        /// under the base directory.
        /// </summary>
        public void FreshStrLogo(int logo)
        {
            rpmName= GetrpmName(devManager.logo);
            Def_RPM200 = rpmName;
            RPM200_Filter = rpmName + " File(*.MRM)|*.MRM";
            RPM200_Path = AppDomain.CurrentDomain.BaseDirectory + rpmName;
        }
        public string GetrpmName(int logo)
        {
            // Any logo other than the three listed falls back to the first model name.
            if (logo == DeviceManager.MELDARIA)
                return MELDARIA_RPM200;
            else if (logo == DeviceManager.BRIDEFEN)
                return HI_MUSIC_RPM200;
            else if (logo == DeviceManager.FOX)
                return FOX_RPM200;
            else
                return MELDARIA_RPM200;
        }
        static M800RMPage()
        {
            // Produces 1..64 (ZONE_MAX_INT[0] is 1 and ZONE_MAX_INT[63] is 64), so zone counts
            // start at one.
            ZONE_MAX_INT = new int[64];
            for (int i = 0; i < ZONE_MAX_INT.Length; i++)
            {
                ZONE_MAX_INT[i] = i + 1;
            }
        }
        /// <summary>
        /// Creates the lists and fetches the shared instances; initWidget fills the lists, so this
        /// has to run first.
        /// </summary>
        public void initData()
        {
            saveDialog = new SaveFileDialog();
            openDialog = new OpenFileDialog();
            listBtn = new List<Button>();
            listZone = new List<ZoneItem>();
            tbList = new List<TComboBox>();
            taskExecute = TaskExecute.getInstance();
            command = Command.getInstance();
            connect = Connect.getInstance();
            danteConn = DanteConn.getInstance();
            devManager = DeviceManager.getInstance();
            chManager = ChannelManager.getInstance();

            // "M800RMPage" is the name this page's receiver is created under, the same kind of
            // name the page itself uses to address "MainWindow", "DeviceConfigPage" and
            // "DeviceInfoPage".
            m_MsgRecver = new CommLibrary.MessageReceiver("M800RMPage");

            numList = new List<int>();
        }


        public void initDirectory()
        {
            // A failure to create the folder is only logged; the file dialogs still point at
            // RPM200_Path.
            try
            {
                if (!Directory.Exists(RPM200_Path))
                {
                    Directory.CreateDirectory(RPM200_Path);
                }
            }catch(Exception e1)
            {
                ConsoleUtil.Log("RPM200_Path異常=="+RPM200_Path);
            }
          
        }
        /// <summary>
        /// Redraws everything from `device`, so `device` must be set and its arrays sized for the
        /// current zone and matrix positions.
        /// </summary>
        public void UpdateAllDatas()
        {
            UpdateBasicData();
            UpdateZone1_2Data();
        }
        public void UpdateBasicData()
        {
            // The spinner and zone list are rebuilt before the combo boxes, screen saver, name and
            // lock state are pushed; the output buttons are left to UpdateZone1_2Data.
            FreshSpZoneValue(device.MaxZone);
            UpdateZoneItem(device.MaxZone);
            FreshAllTbSelect();
            FreshScreenSaver(device.ScreenSaver);
            FreshDevName(device.DeviceName);
            changeLockStatus(device.lockFlag);
        }
        public void UpdateZone1_2Data()
        {
            // Picks the twelve output flags of the selected zone for the selected matrix device.
            int[] datas = device.Rm800Out[device.zonePos][mainDevPos];
            FreshAllSelectCheck(datas);
            FreshAllBtn(datas);
        }
        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {
            // Only the copy-data message is handled: lParam points to a COPYDATASTRUCT whose
            // preWph picks the action and whose preWpl carries its argument.
            if (e.Message == Common.MY_WM_COPY)
            {
                COPYDATASTRUCT mystr = new COPYDATASTRUCT();
                Type mytype = mystr.GetType();
                mystr = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, mytype);
                switch (mystr.preWph)
                {
                    case ConstString.CMD_WND_SEL:
                        // preWpl is the device id, looked up under RPM200_ID; storing it in
                        // curSubDevice lets SendCommRecall and ResetDefault pick up the same
                        // device later.
                        int deviceID = mystr.preWpl;
                        device= devManager.GetDevFromAppID(DeviceManager.RPM200_ID,deviceID);
                        devManager.curSubDevice = device;
                        ConsoleUtil.Log("deviceid===="+device.StrDevId+"===lockFlag======="+device.lockFlag);
                        // Only basic data is drawn here; the output buttons follow when
                        // CMD_WND_SELECT_GET_M800PRE arrives.
                        UpdateBasicData();
                        break;
                    case ConstString.CMD_WND_SELECT_GET_M800PRE:
                        ConsoleUtil.Log("开始成功F_RM800_ZONE_2");
                        UpdateZone1_2Data();
                        break;
                    case ConstString.CMD_WND_LOAD_EDIT_NAME:
                        // preWpl 0 means the device name was edited; any other value means the
                        // zone at tempZonePos was renamed.
                        if (mystr.preWpl == 0)
                        {
                            // In mode 2 the new name is committed locally and the config and info
                            // pages are asked to reload.
                            if (Conn.mode == 2)
                            {
                                device.DeviceName = device.TempDevName;
                                CommonUtil.sendMsgWithoutData("DeviceConfigPage",ConstString.CMD_WM_DEVQUERY_CALLBACK,ConstString.CMD_WND_ETHER_GETDATA, 0);
                                CommonUtil.sendMsgWithoutData("DeviceInfoPage", ConstString.CMD_WM_DEVQUERY_CALLBACK, ConstString.CMD_WND_ETHER_GETDATA, 0);
                            }
                            FreshDevName(device.TempDevName);
                        }
                        else {
                            FreshOneZoneName(device.tempZonePos);
                        }                       
                        break;
                    case ConstString.CMD_WND_BTN_UNLOCK_M800PRE:
                        // Connected modes send the basic block, built from the current device
                        // state, under the Unlock text; otherwise the lock is cleared and the
                        // pending password adopted locally.
                        if (Conn.mode == Conn.CONN_DIRECT)
                        {
                            SendBasicData(UNLOCK);
                        }
                        else if (Conn.mode == Conn.CONN_DANTE)
                        {
                            SendDanteBasic(UNLOCK);
                        }
                        else
                        {
                            device.lockFlag = 0;
                            device.password = device.tempPassword;
                            changeLockStatus(0);
                        }
                        break;
                    case ConstString.CMD_WND_BTN_PWD_M800PRE:
                        // Same three-way split as unlock: connected modes send the basic block,
                        // and any other mode only stores tempPassword as the password.
                        if (Conn.mode == Conn.CONN_DIRECT)
                        {
                            SendBasicData(NEW_PASS);
                        }
                        else if (Conn.mode == Conn.CONN_DANTE)
                        {
                            SendDanteBasic(NEW_PASS);
                        }
                        else
                        {
                            device.password = device.tempPassword;
                        }
                        break;
                    case ConstString.CMD_WND_CONN_M800PRE:
                        // Repaints the LED from device.Online.
                        FreshConnLed(device.Online);
                        break;
                    case ConstString.CMD_WND_QUERY_M800PRE:
                        ConsoleUtil.Log("Comm sub recall");
                        // Reloads the current device's data from the hardware, or only redraws it
                        // when neither direct nor Dante mode is active.
                        SendCommRecall();
                        break;
                    case ConstString.CMD_WND_RES_MIGRATION:
                        // After 3000 ms MainWindow is sent the same message with flag 0 that ends
                        // the send routines.
                        taskExecute.DelayExecute(3000, () =>
                        {
                            ConsoleUtil.Log("开始成功延迟");
                            CommonUtil.sendMsgWithoutData("MainWindow", ConstString.CMD_WM_DEVQUERY, ConstString.CMD_WND_DEV_MAINWND,0);
                        });
                        break;
                    default:
                        break;

                }

            }

        }
        /// <summary>
        /// Same as FreshZoneDatas plus combo boxes and screen saver; unlike UpdateBasicData it
        /// leaves the zone list and spinner alone.
        /// </summary>
        public void FreshAllDatas()
        {
            int[] datas = device.Rm800Out[device.zonePos][mainDevPos];
            FreshAllSelectCheck(datas);
            FreshAllBtn(datas);
            FreshAllTbSelect();
            FreshScreenSaver(device.ScreenSaver);
        }
        public void FreshZoneDatas()
        {
            int[] datas = device.Rm800Out[device.zonePos][mainDevPos];
            FreshAllSelectCheck(datas);
            FreshAllBtn(datas);
        }


        private void Check_Screen_Saver_Click(object sender,RoutedEventArgs e)
        {
           // Any value other than 0 becomes 0, and 0 becomes 1.
           device.ScreenSaver = device.ScreenSaver==0 ? 1 : 0;
        }
        public void FreshScreenSaver(int flag)
        {
            // Only the value 1 checks the box.
            cb_screen_saver.IsChecked = flag==1? true : false;
        }
        public void init()
        {
            // Widgets need the lists from initData, and initDirectory needs the path FreshStrLogo
            // builds, hence this order.
            initData();
            initWidget();
            FreshStrLogo(devManager.logo);
            initEvent();
            initDirectory();
        }
        public void initEvent()
        {
            m_MsgRecver.WndProc += new EventHandler<MessageEventArgs>(
               WindowMsg_receiverWndProc);
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(
                  Visibility_Change_Event);
        }


        private void Btn_lock_Click(object sender,RoutedEventArgs e)
        {
            // Lock request when unlocked: tempLockFlag marks the wanted state for the send. In
            // direct mode nothing is sent unless connect.conn is set. Outside direct and Dante
            // mode, the lock is applied at once.
            if (device.lockFlag == 0)
            {
                device.tempLockFlag = 1;
                if (Conn.mode == Conn.CONN_DIRECT)
                {
                    if (connect.conn)
                    {
                        SendBasicData(LOCKING);
                    }
                }
                else if (Conn.mode == Conn.CONN_DANTE)
                {
                    SendDanteBasic(LOCKING);
                }
                else
                {
                    device.lockFlag = 1;
                    changeLockStatus(1);
                }
            }
            else {
                // When already locked the button opens the unlock dialog modally instead.
                SubLockWindow subLockWindow = new SubLockWindow();
                subLockWindow.ShowDialog();
            }
        }


        private void Btn_Pwd_Click(object sender, RoutedEventArgs e)
        {
           
            SubPasswordWindow passwordWindow = new SubPasswordWindow();
            passwordWindow.ShowDialog();
        }

        public void initWidget()
        {
            string name;
            for(int i = 0; i < 12; i++)
            {
                // Twelve zones with default names Zone01..Zone12 are built first; UpdateZoneItem
                // later replaces them with the device's names.
                ZoneItem item = new ZoneItem("" + (i + 1), GetZoneNameFromIndex(i + 1));
                listZone.Add(item);
                name = string.Format("btn_{0}", i);
                Button btn = ((Button)FindName(name));
                // The index in Tag is what Btn_Output_Click uses as the output position.
                btn.Tag = i;
                btn.Click += Btn_Output_Click;
                listBtn.Add(btn);
            }
            lb_zone.ItemsSource = listZone;
            lb_zone.SelectedIndex = 0;
            for (int i = 0; i < 6; i++)
            {
                name = string.Format("tb_{0}", i);
                TComboBox tb = (TComboBox)FindName(name);
                tbList.Add(tb);
                if (i == 4)
                {
                    // Adds 0.1f per step until time reaches 12.0, giving 120 entries
                    // "0.1s".."12s". Entry k shows (k+1)/10 seconds, so the default index 39 shows
                    // "4s". The float step is slightly above 0.1, so the loop stops right after
                    // "12s".
                    List<string> listTime = new List<string>();
                    double time = 0;
                    while (time < 12.0)
                    {
                        time += 0.1f;
                        string str = time.ToString("0.#") + "s";
                        listTime.Add(str);
                    }
                    tb.ItemsSource = listTime;
                }
                else
                {
                    if (i == 0 || i == 1 || i == 2 || i == 3)
                    {
                        // Positions 0 to 2 list 0..32 (33 entries), position 3 lists 1..16. Only
                        // the selected index is stored, so on position 3 index k stands for k+1.
                        int count = 33;
                        if (i == 3)
                            count = 16;
                        List<int> tempData = new List<int>();
                        for (int j = 0; j < count; j++)
                        {
                            int value = j;
                            if (i == 3)
                                value = j + 1;
                            tempData.Add(value);
                        }
                        tb.ItemsSource = tempData;
                    }
                    else if (i == 5)
                    {
                        string[] datas = { "Normal", "Emergency" };
                        tb.ItemsSource = datas;
                    }
                }
                // Each box starts on its first entry until FreshAllTbSelect applies RmParams. The
                // handler stores the index under the box's Tag, so each Tag must equal its
                // RmParams position.
                tb.setSelectindex(0);
                tb.SelectionChanging += TComboBox_SelectionChanging;
            }
            sp_zone_set.onSpinValueClickChangeEvent += new SpinnerControl.spinValueClickChange(onSpinChangeHandle);
            sp_zone_set.onStrToValue += ZoneChange_onStrToValue;
            // Caps the spinner at 64, the length of ZONE_MAX_INT.
            sp_zone_set.Maximum = ZONE_MAX_INT.Length;

            // One entry per main device; the selection becomes mainDevPos through
            // Matrix_Select_Change.
            tb_matrix.ItemsSource = devManager.GetMainDevAndIDNames();
            tb_matrix.setSelectindex(0);
        }

        private bool ZoneChange_onStrToValue(out int value, string str) 
        {
            int val;         
            // For numeric text, returns the ZONE_MAX_INT entry at the position CommonUtil.search
            // gives for the number. Non-numeric text returns false with value 0.
            if(int.TryParse(str,out val))
            {
                int pos = CommonUtil.search(ZONE_MAX_INT, ZONE_MAX_INT.Length, val);
                value = ZONE_MAX_INT[pos];
                ConsoleUtil.Log("val========" + val + "=====value==="+ value);
                return true;
            }
            else {
                value = 0;
                return false;
            }          
        }

        private void Btn_Output_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;

            int pos = Convert.ToInt16(btn.Tag);
            if (device != null)
            {
                // Toggles this output for the current zone and matrix: 0 becomes 1, any other
                // value becomes 0. The select-all box is then rechecked against the new row.
                device.Rm800Out[device.zonePos][mainDevPos][pos] = device.Rm800Out[device.zonePos][mainDevPos][pos]==0 ? 1: 0;
                int data = device.Rm800Out[device.zonePos][mainDevPos][pos];
                FreshOneBtn(pos, data);
                FreshAllSelectCheck(device.Rm800Out[device.zonePos][mainDevPos]);
            }
        }
        private void onSpinChangeHandle(object sender, int cvalue, EQFragType etype, int itg, EventArgs e)
        {
            // Counts below 1 are ignored. Otherwise MaxZone is set and the zone list is rebuilt
            // with that many entries from RmZoneNames.
            if (cvalue >= 1)
            {
                device.MaxZone = cvalue;
                FreshSpZoneValue(cvalue);
                UpdateZoneItem(cvalue);
            }
        }
        public void FreshSpZoneValue(int value)
        {
            // Both the numeric value and the displayed text are set so they agree.
            sp_zone_set.Value = value;
            sp_zone_set.valueTxt = ""+value;
        }
        public void FreshOneZoneName(int pos)
        {
            // Copies the edited name from the device into the list item; Items.Refresh redraws the
            // list with it.
            listZone[pos].ZoneName = device.RmZoneNames[pos];
            lb_zone.Items.Refresh();
        }

        
        private void Item_Select_Change(object sender, SelectionChangedEventArgs e)
        {
            // A valid index updates both zonePos and tempZonePos and shows that zone's outputs.
            int zonePos = lb_zone.SelectedIndex;
            if (zonePos >= 0 && device != null)
            {
                device.tempZonePos = zonePos;
                device.zonePos = zonePos;
                int[] datas = device.Rm800Out[zonePos][mainDevPos];
                FreshAllBtn(datas);
                FreshAllSelectCheck(datas);
            }
            else {
                // Index -1, as after UpdateZoneItem clears the list, restores the device's zone
                // clamped to the last item. Example: zonePos 8 with the list cut to 4 zones
                // selects index 3, which re-enters this handler and sets zonePos to 3.
                if (device != null) {
                    if (device.zonePos > listZone.Count - 1)
                    {
                        lb_zone.SelectedIndex = listZone.Count - 1;
                    }
                    else {
                        lb_zone.SelectedIndex = device.zonePos;
                    }
                }
            }
        }

        public void UpdateAllSelectCheckBtn(bool? flag)
        {
            // A null or false state counts as 0, so every button is painted off.
            int tag = flag == true ? 1 : 0;
            for (int i = 0; i < listBtn.Count; i++)
            {
                BrushUtil.FreshBtnColor(listBtn[i], tag, ConstString.SEND_RM);
            }
        }
        public void FreshAllSelectCheck(int[] datas)
        {
            // Checked only if every entry is 1. Any 0 before the last entry breaks out early, and
            // the last entry decides otherwise. [1,1,0,...] gives false at index 2; an empty array
            // gives false.
            bool allSelected = false;
            for(int i = 0; i < datas.Length; i++)
            {
                if (i == (datas.Length - 1))
                {
                    if (datas[i] == 1)
                        allSelected = true;
                    else
                        allSelected = false;
                }
                else {
                    if (datas[i] == 1)
                        continue;
                    else
                    {
                        allSelected = false;
                        break;
                    }
                }
            }
            cb_sel_all.IsChecked = allSelected;
        }

        public void FreshAllBtn(int[] flags)
        {
            // flags needs at least as many entries as listBtn, which is twelve.
            for (int i = 0; i < listBtn.Count; i++)
            {
                BrushUtil.FreshBtnColor(listBtn[i], flags[i], ConstString.SEND_RM);
            }
        }
        public void FreshOneBtn(int pos, int flag)
        {
            BrushUtil.FreshBtnColor(listBtn[pos], flag, ConstString.SEND_RM);
        }

        private void MouseDouble_Click(object sender, MouseButtonEventArgs e)
        {
            {
                // The index is kept in tempZonePos, which the CMD_WND_LOAD_EDIT_NAME handler reads
                // to refresh that zone's name.
                int index = lb_zone.SelectedIndex;
                device.tempZonePos = index;
                SubNameWindow zoneNameWindow = new SubNameWindow(ConstString.WINDOW_NAME_ZONE);
                zoneNameWindow.ShowDialog();
            }
        }

        private void All_Out_Select_Click(object sender, RoutedEventArgs e)
        {
            // The model is written before the buttons are repainted from the same checkbox state.
            FreshAllDataFromSelectCheck(cb_sel_all.IsChecked);
            UpdateAllSelectCheckBtn(cb_sel_all.IsChecked);
        }
        public void FreshAllDataFromSelectCheck(bool? flag)
        {
            for (int i = 0; i < 12; i++)
            {
                // Covers outputs 0..11 of the selected zone for the selected matrix device only.
                device.Rm800Out[device.zonePos][mainDevPos][i] = flag == true ? 1 : 0;
            }
        }
        public void UpdateZoneItem(int Max)
        {
            listZone.Clear();
            for (int i = 0; i < Max; i++)
            {
                // RmZoneNames needs at least Max entries; ResetDefData fills 64.
                ZoneItem item = new ZoneItem("" + (i + 1), device.RmZoneNames[i]);
                listZone.Add(item);
            }
            lb_zone.Items.Refresh();
        }
        public void ResetDefault()
        {
            // Works on curSubDevice rather than the field, so it also serves as the point where
            // `device` is taken up again.
            device = devManager.curSubDevice;
            if (device != null)
            {
                // The list is cleared because ResetZoneDataDef appends the 12 default items;
                // UpdateAllDatas then rebuilds it from RmZoneNames.
                listZone.Clear();
                device.zonePos = 0;
                device.MaxZone = 12;
                devManager.tempName = rpmName;
                device.DeviceName = rpmName;
                ResetZoneDataDef();
                ResetParams(device);
                ResetDefData();
                UpdateAllDatas();
                lb_zone.Items.Refresh();
            }
                          
        }
        /// <summary>
        /// Defaults by position: 32, 32, 24, 0, 39, and 0 for the rest. With the lists from
        /// initWidget these show 32, 32, 24, 1, "4s" and Normal.
        /// </summary>
        public void ResetParams(Device device)
        {
            for (int i = 0; i < device.RmParams.Count(); i++)
            {
                if (i == 0)
                    device.RmParams[i] = 32;
                else if (i == 1)
                    device.RmParams[i] = 32;
                else if (i == 2)
                    device.RmParams[i] = 24;
                else if (i == 3)
                    device.RmParams[i] = 0;
                else if (i == 4)
                    device.RmParams[i] = 39;
                else
                    device.RmParams[i] = 0;
            }
        }
        /// <summary>
        /// Default routing: each of the first twelve zones sends only to the output with its own
        /// number (zone index 3 gives [0,0,0,1,0,...]), and zones 12..63 send nowhere. Only the
        /// current mainDevPos is touched.
        /// </summary>
        public void ResetZoneSelectDataDef()
        {
            for (int i = 0; i < 64; i++) {
                for (int j = 0; j < 12; j++) {
                    if (i<12 && j == i)
                    {
                        device.Rm800Out[i][mainDevPos][j] = 1;
                    }
                    else {
                        device.Rm800Out[i][mainDevPos][j] = 0;
                    }
                }
            }
        }
        /// <summary>
        /// Same routing reset as ResetZoneSelectDataDef, and it also appends default ZoneItems for
        /// the first twelve zones to listZone.
        /// </summary>
        public void ResetZoneDataDef()
        {
            for (int i = 0; i < 64; i++)
            {
                for (int j = 0; j < 12; j++)
                {
                    if (i<12 && j == i)
                    {
                        device.Rm800Out[i][mainDevPos][j] = 1;
                    }
                    else {
                        device.Rm800Out[i][mainDevPos][j] = 0;
                    }
                }
                if (i < 12)
                {
                    ZoneItem item = new ZoneItem("" + (i + 1), GetZoneNameFromIndex(i + 1));
                    listZone.Add(item);
                }
            }
        }
        /// <summary>
        /// Resets only the model (zone, count, names, screen saver, routing, parameters); callers
        /// redraw or send afterwards.
        /// </summary>
        public void ResetDefData() {
            device.zonePos = 0;
            device.MaxZone = 12;
            device.TempDevName = rpmName;
            device.ScreenSaver = 1;
            for (int i = 0; i < 64; i++)
            {
                for (int j = 0; j < 12; j++)
                {
                    if (i<12 && j == i)
                    {
                        device.Rm800Out[i][mainDevPos][j] = 1;
                    }
                    else {
                        device.Rm800Out[i][mainDevPos][j] = 0;
                    }
                }
                device.RmZoneNames[i] = GetZoneNameFromIndex(i + 1);
            }
            ResetParams(device);
        }
    
        public string GetZoneNameFromIndex(int index)
        {
            // Pads single digits: 5 gives "Zone05", 12 gives "Zone12".
            if(index < 10)
                return "Zone0" + index;
            return "Zone" + index;
        }
        private void TComboBox_SelectionChanging(object sender, SelectionChangingEventArgs e)
        {
            TComboBox tb = sender as TComboBox;
            int pos = Convert.ToInt16(tb.Tag);
            // Writes the box's SelectedIndex into RmParams at its Tag position; `device` must
            // already be set.
            device.RmParams[pos] = tb.SelectedIndex;
        }

        private void Matrix_Select_Change(object sender, SelectionChangedEventArgs e)
        {
            TComboBox tb = sender as TComboBox;
            int pos = tb.SelectedIndex;
            // Ignores -1, so clearing the matrix list does not change mainDevPos.
            if (pos >= 0)
            {
                mainDevPos = pos;
                FreshZoneDatas();
            }
        }
        public void FreshAllTbSelect()
        {
            for(int i = 0; i < tbList.Count; i++)
            {
                // RmParams needs at least six entries, one per box.
                tbList[i].setSelectindex(device.RmParams[i]);
                ConsoleUtil.Log("-----params======="+device.RmParams[i]);
            }
        }

        private void Btn_Dev_Click(object sender, RoutedEventArgs e)
        {
            // Opens the name dialog with 0 instead of WINDOW_NAME_ZONE for the device name.
            SubNameWindow zoneNameWindow = new SubNameWindow(0);
            zoneNameWindow.ShowDialog();
        }

        private void Btn_Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // Tag picks the action: 0 save, 1 recall, 2 reset to defaults, 3 export to file, 4
            // import from file.
            int pos = Convert.ToInt16(btn.Tag);
            if (pos == 0)
            {
                // Saving only sends in direct mode with a live link or in Dante mode; other modes
                // do nothing.
                if (Conn.mode == Conn.CONN_DIRECT)
                {
                    if (connect.conn)
                    {
                        SendSaveToDevice(SAVE);
                    }   
                }
                else if (Conn.mode == Conn.CONN_DANTE)
                {
                    SendDanteSave(SAVE);
                }
                else {

                }
            }
            else if (pos == 1)
            {
                SendCommRecall();
            }
            else if (pos == 2)
            {

                // Reset: connected direct or Dante mode resets the model and sends it under DEF.
                // Disconnected direct mode runs ResetDefault, which also redraws. Other modes
                // reset locally and ask the config and info pages to reload.
                if (Conn.mode == Conn.CONN_DIRECT)
                {
                    if (connect.conn)
                    {
                        ResetDefData();
                        SendSaveToDevice(DEF);
                    }
                    else {
                        ResetDefault();
                    }
                }
                else if (Conn.mode == Conn.CONN_DANTE){
                    ResetDefData();
                    SendDanteSave(DEF);                   
                }
                else
                {
                    device.DeviceName = rpmName;
                    ResetDefData();
                    UpdateAllDatas();
                    CommonUtil.sendMsgWithoutData("DeviceConfigPage", ConstString.CMD_WM_DEVQUERY_CALLBACK, ConstString.CMD_WND_ETHER_GETDATA, 0);
                    CommonUtil.sendMsgWithoutData("DeviceInfoPage", ConstString.CMD_WM_DEVQUERY_CALLBACK, ConstString.CMD_WND_ETHER_GETDATA, 0);
                }

            }
            else if (pos == 3)
            {
                // Exports the device snapshot from CopyToSubSerializable with the binary file
                // writer, starting in the model's folder.
                saveDialog.InitialDirectory = RPM200_Path;
                saveDialog.Filter = RPM200_Filter;
                saveDialog.DefaultExt = Def_RPM200;
                saveDialog.RestoreDirectory = true;
                if (saveDialog.ShowDialog() == true)
                {
                    String path = saveDialog.FileName;
                    SubSerializable subSave = CopyToSubSerializable(device);
                    FileIOUtility.WriteToBinaryFile<SubSerializable>(path, subSave);
                }
            }
            else if (pos == 4)
            {
                openDialog.InitialDirectory = RPM200_Path;
                openDialog.Filter = RPM200_Filter;
                if (openDialog.ShowDialog() == true)
                {
                    // The chosen file is checked to exist again before reading. The loaded values
                    // replace the device's, then they are sent or, outside direct and Dante mode,
                    // only drawn.
                    String path = openDialog.FileName;
                    if(File.Exists(path))
                    {
                        SubSerializable subSave = FileIOUtility.ReadFromBinaryFile<LanleVio.bean.SubSerializable>(path);
                        CopyToCurrentDevice(subSave);
                        if (Conn.mode == Conn.CONN_DIRECT)
                        {
                            if (connect.conn)
                            {
                                SendSaveToDevice(LOADING);
                            }                           
                        }
                        else if (Conn.mode == Conn.CONN_DANTE)
                        {
                            SendDanteSave(LOADING);
                        }
                        else 
                        {
                            UpdateAllDatas();
                            CommonUtil.sendMsgWithoutData("DeviceConfigPage", ConstString.CMD_WM_DEVQUERY_CALLBACK, ConstString.CMD_WND_ETHER_GETDATA, 0);
                            CommonUtil.sendMsgWithoutData("DeviceInfoPage", ConstString.CMD_WM_DEVQUERY_CALLBACK, ConstString.CMD_WND_ETHER_GETDATA, 0);
                        }
                    }
                }
            }
        }
 
        public void CopyToCurrentDevice(SubSerializable sub)
        {
            // The loaded name goes into both DeviceName and TempDevName.
            device.MaxZone = sub.MaxZone;
            device.DeviceName = sub.DeviceName;
            device.TempDevName = sub.DeviceName;
            device.Rm800Out = sub.Rm800Out;
            device.RmParams = sub.RmParams;
            device.RmZoneNames = sub.RmZoneNames;
            device.ScreenSaver = sub.ScreenSaver;
        }
  
        public SubSerializable CopyToSubSerializable(Device device)
        {
            // Holds name, zone count, routing, parameters, zone names and screen saver; zone
            // position, lock and password are not part of it.
            SubSerializable sSave = new SubSerializable();
            sSave.DeviceName = device.DeviceName;
            sSave.MaxZone = device.MaxZone;
            sSave.Rm800Out = device.Rm800Out;
            sSave.RmParams = device.RmParams;
            sSave.RmZoneNames = device.RmZoneNames;
            sSave.ScreenSaver = device.ScreenSaver;
            return sSave;
        }


        public void FreshDevName(string name)
        {
            btnDevice.Content = name;
        }

        public void SendBasicData(string content)
        {
            // Runs on a worker task: sets the progress text, sends MainWindow flag 1, queues the
            // basic block, then holds for 2 s before the continuation sends flag 0.
            Task t1 = new Task(() =>
            {
                chManager.loadMsg = content;
                CommonUtil.sendMsgWithoutData("MainWindow", ConstString.CMD_WM_DEVQUERY, ConstString.CMD_WND_DEV_MAINWND, 1);
                connect.NotifySendThread(command.CMD_RM_BASIC(device));
                Thread.Sleep(2000);
            });
            t1.Start();
            Task.WhenAll(new Task[] { t1 }).ContinueWith((t) =>
           {
               CommonUtil.sendMsgWithoutData("MainWindow",ConstString.CMD_WM_DEVQUERY,ConstString.CMD_WND_DEV_MAINWND,0);
           });
        }

        public void SendRecallToDevice(string content)
        {
            // Same pattern as SendBasicData with the recall command. Dante mode sends it MAX_SEND
            // times through NotifySendMulThread, and other modes send nothing but still show the
            // text for 2 s.
            Task t1 = new Task(() =>
            {
                chManager.loadMsg = content;
                CommonUtil.sendMsgWithoutData("MainWindow", ConstString.CMD_WM_DEVQUERY, ConstString.CMD_WND_DEV_MAINWND, 1);
                if (Conn.mode == Conn.CONN_DIRECT)
                {
                    connect.NotifySendThread(command.CMD_RECALL());
                }
                else if (Conn.mode == Conn.CONN_DANTE)
                {
                    danteConn.NotifySendMulThread(command.CMD_RECALL(), MAX_SEND);
                }
                else { 
                }
                Thread.Sleep(2000);
            });
            t1.Start();
            Task.WhenAll(new Task[] { t1 }).ContinueWith((t) =>
            {
                CommonUtil.sendMsgWithoutData("MainWindow", ConstString.CMD_WM_DEVQUERY, ConstString.CMD_WND_DEV_MAINWND, 0);
            });
        }

        public void SendSaveToDevice(string content)
        {
            // Sends the basic block and then the zone block tagged for saving, 1.5 s apart. The
            // continuation then sends the zone block tagged CMD_WND_SELECT_GET_M800PRE and waits 3
            // s before flag 0, about 6 s in all.
            Task t1 = new Task(() =>
            {
                chManager.loadMsg = content;
                CommonUtil.sendMsgWithoutData("MainWindow", ConstString.CMD_WM_DEVQUERY, ConstString.CMD_WND_DEV_MAINWND, 1);
                connect.NotifySendThread(command.CMD_RM_BASIC(device));
                Thread.Sleep(1500);
                connect.NotifySendThread(command.CMD_RM_ZONE(device, 
                    ConstString.CMD_WND_BTN_SAVE_M800PRE));
                Thread.Sleep(1500);
            });
            t1.Start();
            Task.WhenAll(new Task[] { t1 }).ContinueWith((t) =>
             {
                 connect.NotifySendThread(command.CMD_RM_ZONE(device,
                     ConstString.CMD_WND_SELECT_GET_M800PRE));
                 Thread.Sleep(3000);
                 CommonUtil.sendMsgWithoutData("MainWindow",
                     ConstString.CMD_WM_DEVQUERY,
                     ConstString.CMD_WND_DEV_MAINWND, 0);
             });
        }
        public void SendDanteBasic(string content)
        {
            // Runs on the calling thread: the basic block is split into pieces 0..2 by
            // GetCutSendData and queued, then executeMulTimer starts sending them.
            danteConn.changeBool(16, true);
            chManager.loadMsg = content;
            CommonUtil.sendMsgWithoutData("MainWindow", ConstString.CMD_WM_DEVQUERY, ConstString.CMD_WND_DEV_MAINWND, 1);
            byte[] cmds = command.CMD_RM_BASIC(device);
            for (int i = 0; i < 3; i++)
            {
                danteConn.AddCmd(command.GetCutSendData(device, ConstString.CMD_WND_BTN_BASIC_M800PRE, 
                    cmds, i));
            }
            danteConn.executeMulTimer(ConstString.CMD_WND_BTN_BASIC_M800PRE);
        }
        public void SendDanteSave(string content)
        {
          // Queues nine pieces in order, three each for the basic block, the save zone block and
          // the zone block tagged CMD_WND_SELECT_GET_M800PRE. It then tells MainWindow
          // CMD_WND_RESEND with 0, waits 1 s and starts the timer.
          taskExecute.Execute(()=>
           {
               chManager.loadMsg = content;
               CommonUtil.sendMsgWithoutData("MainWindow", ConstString.CMD_WM_DEVQUERY, ConstString.CMD_WND_DEV_MAINWND, 1);
               byte[] cmds = command.CMD_RM_BASIC(device);
               byte[] cmds1 = command.CMD_RM_ZONE(device, (byte)ConstString.CMD_WND_BTN_SAVE_M800PRE);
               byte[] cmds2 = command.CMD_RM_ZONE(device, (byte)ConstString.CMD_WND_SELECT_GET_M800PRE);
               for (int i = 0; i < 3; i++)
               {
                   danteConn.AddCmd(command.GetCutSendData(device, ConstString.CMD_WND_BTN_BASIC_M800PRE, cmds, i));
               }

               for (int i = 0; i < 3; i++)
               {
                       danteConn.AddCmd(command.GetCutSendData(device, ConstString.CMD_WND_BTN_SAVE_M800PRE, cmds1, i));
               }

               for (int i = 0; i < 3; i++)
               {
                   danteConn.AddCmd(command.GetCutSendData(device, ConstString.CMD_WND_SELECT_GET_M800PRE, cmds2, i));
               }
               CommonUtil.sendMsgWithoutData("MainWindow", ConstString.CMD_WM_DEVQUERY, ConstString.CMD_WND_RESEND, 0);
               Thread.Sleep(1000);
               danteConn.executeMulTimer(ConstString.CMD_WND_BTN_BASIC_M800PRE);
           });          
        }
        public void SendCommRecall()
        {
            // Takes up curSubDevice again and passes it to command before the LED is redrawn and
            // anything is sent.
            device = devManager.curSubDevice;
            if (device != null)
            {
                command.FreshDevice(device);
                FreshConnLed(device.Online);
                if (Conn.mode == Conn.CONN_DIRECT)
                {
                    // A set VerLock skips the recall in both connected modes.
                    if (!device.VerLock)
                    {
                        // The loading text is shown for 3 s on a task, while the recall is queued
                        // at once without waiting for it.
                        Task t1 = new Task(() =>
                        {
                            chManager.loadMsg = LOADING;
                            CommonUtil.sendMsgWithoutData("MainWindow", ConstString.CMD_WM_DEVQUERY, ConstString.CMD_WND_DEV_MAINWND, 1);
                            Thread.Sleep(3000);
                        });
                        t1.Start();
                        Task.WhenAll(new Task[] { t1 }).ContinueWith((t) =>
                        {
                            CommonUtil.sendMsgWithoutData("MainWindow", ConstString.CMD_WM_DEVQUERY, ConstString.CMD_WND_DEV_MAINWND, 0);
                        });
                        connect.NotifySendThread(command.CMD_RECALL());
                    }

                }
                else if (Conn.mode == Conn.CONN_DANTE)
                {
                    if (!device.VerLock)
                    {
                        chManager.loadMsg = LOADING;
                        CommonUtil.sendMsgWithoutData("MainWindow", ConstString.CMD_WM_DEVQUERY, ConstString.CMD_WND_DEV_MAINWND, 1);
                        // After 2 s the recall is queued once, and CheckResend is given a count of
                        // 3 and 6000 for further tries; exceptions are only logged.
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                Thread.Sleep(2000);
                                Device device = devManager.GetMainDev(devManager.curDevPos);
                                CommonUtil.sendMsgWithoutData("MainWindow", ConstString.CMD_WM_DEVQUERY, ConstString.CMD_WND_RESEND, 0);
                                danteConn.NotifySendThread(command.CMD_RECALL());
                                danteConn.CheckResend(3, command.CMD_RECALL(), 6000);
                            }
                            catch (Exception e2)
                            {
                                ConsoleUtil.Log(e2.StackTrace.ToString());
                            }
                        });
                    }

                }
                else { 
                    // Outside direct and Dante mode the stored values are only redrawn.
                    UpdateAllDatas();
                }
            }
        }

        public void changeLockStatus(int lockFlag)
        {
            // lockFlag 0 enables the controls at full opacity; any other value disables them and
            // dims them to 0.7.
            btnLock.Content = lockFlag == 0 ? "Lock" : "Unlock";
            gd_ctrl.Opacity= lockFlag==0? 1: 0.7;
            sp_bot_btn.Opacity = lockFlag == 0 ? 1 : 0.7;
            tb_dev_title.Opacity = lockFlag == 0 ? 1 : 0.7;
            btnDevice.Opacity = lockFlag == 0 ? 1 : 0.7;
            cb_screen_saver.Opacity = lockFlag == 0 ? 1 : 0.7;
            btnPwd.Opacity = lockFlag == 0 ? 1 : 0.7;
            gd_ctrl.IsEnabled = lockFlag == 0;
            sp_bot_btn.IsEnabled = lockFlag == 0;
            tb_dev_title.IsEnabled = lockFlag == 0;
            btnDevice.IsEnabled = lockFlag == 0;
            cb_screen_saver.IsEnabled = lockFlag == 0;
            btnPwd.IsEnabled = lockFlag == 0;
        }
        public void FreshConnLed(int flag)
        {
            // 0 shows the off brush; any other value shows the full brush.
            tb_led.Background = flag == 0 ? BrushUtil.GetBrush(ConstString.SEND_OFF) : BrushUtil.GetBrush(ConstString.SEND_MAX);
        }

        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Becoming visible does nothing; when the page is hidden MainWindow is sent
            // CMD_WND_RESEND with 1.
            if ((bool)e.NewValue == true)
            {
            }
            else
            {
                Device device = devManager.GetMainDev(devManager.curDevPos);
                CommonUtil.sendMsgWithoutData("MainWindow", ConstString.CMD_WM_DEVQUERY, ConstString.CMD_WND_RESEND, 1);
            }
        }
    }
}
