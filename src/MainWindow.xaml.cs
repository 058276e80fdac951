/*
 * Runs the main window of a device-control app: it builds the shared singletons (TCP link
 * `connect`, multi-link `danteConn`, UDP scanner, device manager, reply converters), then reacts
 * to three inputs. The first is copy-data window messages posted by this and other pages. The
 * second is raw TCP bytes that it frames and routes by command type to converters and pages. The
 * third is scan results that open one FastTcpUtil per found IP. Long sequences (scan, refresh,
 * recall, load-all, reconnect) run on background tasks paced with Thread.Sleep, and they report
 * back by posting messages such as MAIN_BTN_CHANGE. Most handlers share devManager.curDevPos,
 * where -1 means no main device is selected, and branch on Conn.mode: 0 is single TCP, 1 is the
 * danteConn path, and anything else is demo.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using CommLibrary;
using Microsoft.Win32;
using LanleVio.Util;
using LanleVio.bean;
using FFT;
using MahApps.Metro.Controls;
using CSFileIO;

namespace LanleVio
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        public double ratio = 0;
        /// <summary>
        /// Shown as the Yes/No prompt in Sync_Stop_Meter_Click when a button other than tag 0 is
        /// pressed; answering Yes posts CONFIG_METER_STAT 0.
        /// </summary>
        public String hint_accelerate = "The acceleration mode will temporarily turn off the meter, but when you adjust the machine parameters, it will improve the communication performance between the machine and the PC. If you want to restore the meter, please click the Sync Meter button.";
        /// <summary>
        /// Mode values for StartScanDevice; the INIT_START_SCAN message passes one of them in
        /// preWpl.
        /// </summary>
        public const int SCAN = 0;
        public const int SUB_FIND = 1;

        /// <summary>
        /// Folder created by initDirectory and used as the save dialog's start folder.
        /// </summary>
        public string presetAllPath = AppDomain.CurrentDomain.BaseDirectory + "all";
        /// <summary>
        /// Start folder for the open dialog; it resolves to the same folder as presetAllPath.
        /// </summary>
        public string presetPath = AppDomain.CurrentDomain.BaseDirectory + "all";      


        public const int OPEN = 1;
        public const int STOP = 0;
        /// <summary>
        /// Bytes of the TCP frame being assembled by RecByte across OnReceiveEvent calls; it is
        /// emptied when a header byte mismatches or when a frame reaches its declared length.
        /// </summary>
        private List<byte> m_recCmd = new List<byte>();
        /// <summary>
        /// Shown as the current preset name after a scan starts, before any recall result arrives.
        /// </summary>
        public const string PRE_EMP = "----------------";
        /// <summary>
        /// Prefix for the communication-mode label written by FreshLabelMode.
        /// </summary>
        public string PRE_MODE = "Communication-mode : ";

        /// <summary>
        /// Loading text used when a COMM_DEV_REFRESH 0 message starts a device refresh.
        /// </summary>
        public string REFRESH_DEV = "Refreshing Devices..."; 

        /// <summary>
        /// Filled in initData with btnTop_0..btnTop_2 in order, so the list index equals the page
        /// position used by FreshTopBtnBg and Button_Click.
        /// </summary>
        private List<Button> topBtns;
        /// <summary>
        /// Filled in initData with menu_dev_1..menu_dev_6 in order; FreshMenuHeader assigns headers
        /// by the same index.
        /// </summary>
        private List<MenuItem> menuItemList;
        /// <summary>
        /// Kept equal to pageManager.pagePos by Button_Click and the close-TCP message; the open
        /// and save handlers read pageManager's copy.
        /// </summary>
        public int pagePos = 0;
        private PageManager pageManager = null;
        private ChannelManager chManager = null;
        private Connect connect = null;
        private DanteConn danteConn = null;
        private Command command = null;
        private ScannerUtil scanner = null;
        private DeviceManager devManager = null;
        private ReceiveConverter recConverter = null;
        private DanteReceiveConverter danRecConverter = null;
        /// <summary>
        /// Receives window messages addressed to NAME_MAIN_WINDOW; its WndProc event is routed to
        /// WindowMsg_receiverWndProc in initEvent.
        /// </summary>
        private MessageReceiver m_MsgRecver;
        /// <summary>
        /// Auto-reset signal set for each framed matrix-series reply and on UDP_RECV_END; the
        /// FreshConnCMD loop waits on it to blink the command LED.
        /// </summary>
        private AutoResetEvent lockEvent = null;
        private OpenFileDialog openDlg;
        private SaveFileDialog saveDlg;
        /// <summary>
        /// Reused buffer that is cleared and refilled by SaveAllDemoDevice before each demo save.
        /// </summary>
        private List<Device> saveAllDevs = new List<Device>();
        /// <summary>
        /// Path of the last file opened or saved; mSave_Click uses it to overwrite without a
        /// dialog.
        /// </summary>
        private string sysFilePath = null;
        /// <summary>
        /// True only while mSave_Click runs with a known sysFilePath, which makes SaveAllDialog
        /// write straight to that file.
        /// </summary>
        private bool resave = false;
        private int testMeter = 1;
        private readonly TaskScheduler _syncContextTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
        public MainWindow()
        {
            // Must run before init, because initData looks up the named XAML buttons and menu
            // items with FindName.
            InitializeComponent();
            // The handler only logs the message and leaves e.Handled unset, so the exception still
            // reaches WPF's default handling.
            Application.Current.DispatcherUnhandledException += Unhandle_Event;
            init();
        }
        private void Unhandle_Event(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            ConsoleUtil.Log("Application execption==="+e.Exception.Message);
        }
        /// <summary>
        /// The order matters. initData creates every field that the later steps use, initEvent
        /// subscribes to the scanner, connect and message receiver objects it created, and
        /// initDefault starts the LED loop and shows page 0.
        /// </summary>
        public void init()
        {
            initData();
            initDirectory();
            initPage();
            initEvent();
            initDefault();
            FreshLogoTitle(devManager.logo);
        }
        public void FreshLogoTitle(int logo)
        {
            // The title is the concatenation of devManager.devName, sysFixLast and version.
            this.Title = devManager.devName + devManager.sysFixLast+ devManager.version;
        }




        /// <summary>
        /// Acts only while danteConn is not connected. Mode 0 (SCAN) starts with false and routes
        /// replies to OnReceiveTcpDanteEvent; any other mode starts with true and routes them to
        /// OnReceiveDanteEvent. Each call that gets past the check adds one more subscription,
        /// which ReleaseDante removes.
        /// </summary>
        public void initDante(int mode){
            if(!danteConn.conn){
                ConsoleUtil.Log("重新初始化Dante");
                danteConn.init(devManager.localIp);
                danteConn.StartConnect(mode == 0 ? false : true);
                if(mode == 0){
                    danteConn.onReceiveEvent += OnReceiveTcpDanteEvent;   
                }else {
                    danteConn.onReceiveEvent += OnReceiveDanteEvent;   
                }
                
          
            }

        }
        /// <summary>
        /// Unsubscribes both possible handlers; removing a handler that is not attached leaves a C#
        /// event unchanged, so the mode used by initDante does not matter.
        /// </summary>
        public void ReleaseDante(){
            danteConn.onReceiveEvent -= OnReceiveDanteEvent;  
            danteConn.onReceiveEvent -= OnReceiveTcpDanteEvent ;        

        }

        public void initEvent()
        {
            // Scan results arrive one IP at a time through OnUdpScanDevice, and OnEndUdpScanDevice
            // fires once the scan ends.
            scanner.onUDPScanEvent += new ScannerUtil.onDeviceScan(OnUdpScanDevice);
            scanner.onEndScanEvent += new ScannerUtil.onEndScan(OnEndUdpScanDevice);            
            connect.onReceiveEvent += new Connect.onReceive(OnReceiveEvent);
            connect.onConnectStatusEvent += new Connect.onConnectStatus(onConnectStatusEvent);
            m_MsgRecver.WndProc += WindowMsg_receiverWndProc;
            this.IsVisibleChanged += Visibility_Change_Event;
        }

        /// <summary>
        /// Runs each time the window becomes visible (NewValue true) and rebuilds the
        /// mode-dependent chrome. Mode 0 hides the second top button and collapses its column. Mode
        /// 1 shows it at TabCol0's width. Demo mode also hides the refresh bar and shows the button
        /// only when Conn.IsDante is true.
        /// </summary>
        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == true) {
                FreshLabelMode(Conn.mode);
                 ShowConnLedVisual(Conn.mode);
                ShowMenuDemo(Conn.mode);
                if(Conn.mode ==  0) {
                   btnTop_1.Visibility = Visibility.Collapsed;
                   TabCol1.Width = new GridLength(0);
                }else if(Conn.mode == 1){
                   TabCol1.Width = TabCol0.Width;
                   btnTop_1.Visibility = Visibility.Visible;   
                }else{

                    ShowVisualFreshBtn(2);

                    if(Conn.IsDante){
                       TabCol1.Width = TabCol0.Width;
                       btnTop_1.Visibility = Visibility.Visible;     
                    }else
                    {
                       btnTop_1.Visibility = Visibility.Collapsed;
                       TabCol1.Width = new GridLength(0);
                    }
                }
                ConsoleUtil.Log("visual...........");                
            }
        }

        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {
            // Only MY_WM_COPY is handled. lParam points to a COPYDATASTRUCT whose preWph selects
            // the action and whose preWpl carries a small argument.
            if (e.Message == Common.MY_WM_COPY)
            {
                COPYDATASTRUCT cds = new COPYDATASTRUCT();
                Type t = cds.GetType();
                // Copies the unmanaged structure the sender placed at lParam into a managed
                // COPYDATASTRUCT.
                cds = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, t); //Get message body
                switch (cds.preWph)
                {
                    // preWpl 0 hides the loading overlay, 1 shows it with chManager.loadMsg, and
                    // any other value only replaces the text.
                    case Common.COMMON_LOAD:
                        if (cds.preWpl == 0)
                        {
                            ShowLoading(false);
                        }
                        else if (cds.preWpl == 1)
                        {
                            ShowLoading(true);
                            ChangeLoadingContent(chManager.loadMsg);
                        }
                        else
                        {
                            ChangeLoadingContent(chManager.loadMsg);
                        }
                        break;
                    case Common.RESTORE_SUCCESS_LOAD://恢复出厂设置后需要廷时重新连接
                        // Only preWpl 1 triggers the post-restore reconnect. Mode 0 closes the
                        // socket and shows loading for 8 s, which covers the 5 s wait inside
                        // DelayTcpConn. Mode 1 shows 4 s of loading, resets danteConn's list for
                        // the selected main IP, and queues meter-on and refresh messages. Demo
                        // only rebroadcasts a recall refresh.
                        if (cds.preWpl == 1)
                        {
                            if(Conn.mode == 0){
                                 connect.closeSocket();
                                AutoDelayLoading(8000, "Start Connecting...");                                                
                                DelayTcpConn(devManager.curDevice);
                            }else if(Conn.mode == 1){
                                AutoDelayLoading(4000, "Start Connecting...");  
                                // devMap is keyed by IP, so this passes the device collection of
                                // the selected main unit; curDevPos must be a valid index here.
                                danteConn.ResetDevList(devManager.devMap[devManager.listMainDev[devManager.curDevPos].Ip]);
                                CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.CONFIG_METER_STAT, 1);
                                CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.COMM_DEV_REFRESH, 1);
                                CommonUtil.sendMsgWithoutData(Common.DEVICE_INFO_PAGE, Common.MY_WM_COPY, Common.COMM_DEV_REFRESH, 1);
                                CommonUtil.sendMsgWithoutData(Common.DEVICE_CONFIG_PAGE, Common.MY_WM_COPY, Common.COMM_DEV_REFRESH, 1);
                            }else{
                                 SendMsg2AllPageForRecall();
                            }
                        }                        

                        break;
                    case Common.COMM_DEV_REFRESH:
                        // preWpl 0 starts a refresh. It needs at least one main device and a
                        // selection, it drops the current sub device and the IP's extended map,
                        // and then it queries. SendCmdRefreshDevice later posts this same message
                        // with 1, which takes the else branch and converts the collected replies.
                        if (cds.preWpl == 0)
                        {
                            if (devManager.listMainDev.Count > 0)
                            {
                                if (devManager.curDevPos >= 0)
                                {
                                    devManager.curSubDevice = null;
                                    devManager.ClearDevExtendMapFromIp(devManager.listMainDev[devManager.curDevPos].Ip);
                                    SendCmdRefreshDevice(REFRESH_DEV);
                                }
                            }
                        }
                        else
                        {
                            recConverter.ConvertRefreshDeviceDetailInfo();
                            ConsoleUtil.Log("COMM_DEV_REFRESH. ConvertRefreshDeviceDetailInfo..");
                        }
                        break;
                    case Common.FRESH_ONLINE_STATUS://刷新在线状态
                        // preWpl 0 counts one missed ack. Both live modes then mark devices and
                        // blank meters once the miss threshold is reached; mode 0 also updates the
                        // connection LED, which can close the socket.
                        if (cds.preWpl == 0) {//网络断开
                            if (Conn.mode == 0)
                            {
                                FreshDetectOnlineStatus();
                                FreshOffLineMeterDefault();
                                FreshMainConn(devManager.curDevice);
                                CommonUtil.sendMsgWithoutData(Common.DEVICE_INFO_PAGE, Common.MY_WM_COPY, Common.FRESH_ONLINE_STATUS, 0);
                            }else if (Conn.mode == 1){
                                FreshDetectOnlineStatus();
                                FreshOffLineMeterDefault();
                                CommonUtil.sendMsgWithoutData(Common.DEVICE_INFO_PAGE, Common.MY_WM_COPY, Common.FRESH_ONLINE_STATUS, 0);     
                            }
                        }
                        break;
                    case Common.FRESH_DEVICEINFO://刷新DeviceInfo
                        // Switches to page 2 and highlights its top button.
                        ChangePage(2);
                        FreshTopBtnBg(2);
                        break;
                    case Common.INIT_START_SCAN://启动搜索
                        // preWpl carries SCAN or SUB_FIND to StartScanDevice.
                        int loginmode = cds.preWpl;
                        StartScanDevice(loginmode);
                        break;
                    case Common.UDP_RECV_END: //UDP接收结束
                        // Wakes FreshConnCMD for one command-LED blink.
                        lockEvent.Set();
                        break;
                    case Common.FRESH_RECALL://刷新Recall的结果
                        // The preset label is updated only when a main device is selected.
                        if (devManager.curDevPos >= 0)
                        {
                            FreshCurPresetName(devManager.curDevice.CurPresetName);
                        }
                        break;
                    case Common.SORT_DEVICE_LIST://设备排序
                        // The list is sorted only when IdentyMainDevID returns false.
                        if(!devManager.IdentyMainDevID()){
                               devManager.SortDev(this,ref devManager.listMainDev);
                        }
                        break;                                         
                    case Common.CLOSE_TCP_FROM_ADDDEVICEWINDOW: //刷新界面为init界面 
                                                                
                            // Closes whichever links are open, then returns to page 0 with
                            // pagePos, pageManager.pagePos and the menu state reset together.
                            if(connect.conn){
                              connect.closeSocket();
                            }   
                        if(danteConn.conn){
                           danteConn.closeSocket();    
                        }
                        ChangePage(0);
                        FreshTopBtnBg(0); 
                        pagePos = pageManager.pagePos = 0; 
                        FreshMenuItem(0);
                        break;
                    case Common.DANTE_RELEASE:
                            ReleaseDante();
                    break;
                    case Common.EXECUTE_SUCCESS_CUT:
                        // preWpl is the cut command type. The danteConn queue is cleared before
                        // the message is chosen by ShowCutErrorMsg, and the meter is re-enabled
                        // afterwards with ResendMeter(1).
                        int popCmdType = cds.preWpl;
                        danteConn.ClearAll();
                        ShowCutErrorMsg(popCmdType);
                        ResendMeter(1);
                        break;
                    case Common.EXECUTE_ERROR_CUT://运行指令失败        
                        // After the failure message, a CONFIG_METER_STAT 1 is posted, which
                        // reaches ResendMeter(1) through this same switch.
                        int popResendCutType = cds.preWpl;                    
                        ShowResendErrorMsg(popResendCutType);               
                        CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.CONFIG_METER_STAT, 1);
                        break;
                    case Common.CONN_SUCCESS:
                        int popMsgType = cds.preWpl;
                        ShowSuccessMsg(popMsgType);
                        break;
                    case Common.RECALL_SCENE:
                        SendRecallLoading();
                        break;
                    case Common.SHOW_VISUAL://显示刷新连接的按钮  
                        int showType = cds.preWpl;
                        ShowVisualFreshBtn(showType);
                        break;
                    case Common.UDP_FRESH_ONLINE:
                        if(Conn.mode == 0){
                             if(connect.conn)recConverter.FreshAllDevOnlineStatus(0); 
                        }
                        break;
                    case Common.CHANGE_METER_STATUS://改变meter
                        // preWpl is the meter flag for the selected main device; nothing is sent
                        // while curDevPos is negative.
                        if (devManager.curDevPos >= 0)
                        {
                            ConsoleUtil.Log("-------------准备发送meter数据更变--" + cds.preWpl);
                            ControlOneMeterSend(devManager.curDevPos, cds.preWpl);
                        }

                        break;
                    case Common.CONFIG_METER_STAT:
                        // preWpl 1 comes from Sync Meter and 0 from the accelerate prompt in
                        // Sync_Stop_Meter_Click.
                        int curstatus = cds.preWpl;
                        ResendMeter(curstatus);
                        break;
                    case Common.FRESH_CONF_BTN://刷新
                        // preWpl is a page position: EnableConfigID disables the Config ID item
                        // for 1 and 2.
                        int refresh = cds.preWpl;
                        EnableConfigID(refresh);
                        break;


                }
            }
        }

        public void CheckBreakMsg(){
            
        }

        /// <summary>
        /// Only mode 1 sends anything. pos indexes listMainDev and must be in range. The flag is
        /// stored on the device and also built into the stop-meter command queued on danteConn.
        /// </summary>
        public void ControlOneMeterSend(int pos,int flag)
        {
            if(Conn.mode == 1){
                Device d = devManager.listMainDev[pos];
                d.MeterFlag = flag;
                danteConn.NotifySendMulThread(command.CMD_STOP_METER(flag));
            }
          
        }
        /// <summary>
        /// Picks the device at devManager.curDevPos and, like ControlOneMeterSend, stores the flag
        /// and queues CMD_STOP_METER on danteConn only in mode 1.
        /// </summary>
        public void ControlMeterSend(int pos, int isOpen)
        {
            if(Conn.mode == 1){
                Device device =devManager.listMainDev[ devManager.curDevPos];
                device.MeterFlag = isOpen;
                 danteConn.NotifySendMulThread(command.CMD_STOP_METER(isOpen)); 
            }
        }
        /// <summary>
        /// 修改离线状态下离线为0
        /// </summary>
        public void FreshOffLineMeterDefault()
        {
            // Does nothing until the selected main device's Ack miss count reaches OFFLINE_COUNT.
            Device mainDev = devManager.GetMainDev(devManager.curDevPos);
            if (mainDev.Ack >= DeviceManager.OFFLINE_COUNT) { 
                // Zeroes all 24 signal and compressor meter slots and the first 12 gate slots,
                // then tells the gain and DSP pages to redraw.
                for (int i = 0; i < 24; i++)
                {
                    mainDev.meter.sigMeter[i] = 0;
                    mainDev.meter.compMeter[i] = 0;
                    if (i < 12) mainDev.meter.gateMeter[i] = 0;
                }
                CommonUtil.sendMsgWithoutData(Common.GAIN_PAGE, Common.MY_WM_COPY, Common.FRESH_METER, 0);
                CommonUtil.sendMsgWithoutData(Common.DSP_PAGE, Common.MY_WM_COPY, Common.FRESH_METER, 0);
            }
        }

        /// <summary>
        /// 刷新在线状态
        /// </summary>
        public void FreshDetectOnlineStatus()
        {
             // Each call adds one missed ack. Once Ack reaches DeviceManager.OFFLINE_COUNT, every
             // device listed under the main IP is marked offline. Until then only the main device
             // is marked online, so with Ack one below the threshold the next call flips the whole
             // group offline.
             Device mainDev = devManager.GetMainDev(devManager.curDevPos);
             mainDev.Ack++;
            if (mainDev.Ack >= DeviceManager.OFFLINE_COUNT)
            {
                ConsoleUtil.Log("mainDev.Ack======="+mainDev.Ack);
                // mainDev.Ip must be a key of devMap, because the Dictionary indexer throws
                // KeyNotFoundException for a missing key.
                ObservableCollection<Device> devices = devManager.devMap[mainDev.Ip];
                if (devices != null && devices.Count > 0)
                {
                    for (int i = 0; i < devices.Count; i++)
                    {
                        Device d = devices[i];
                        d.Online = 0;
                        d.Status = Common.OFFLINE_ON;
                    }
                }
            }
            else
            {
                mainDev.Online = 1;
                mainDev.Status = Common.ONLINE_ON;

            }

        }

        public void RecallData(){
            // The text is set before MAIN_BTN_CHANGE 1 is posted, so the overlay shows this
            // message.
            chManager.loadMsg = "Recalling data from device..";
            CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.MAIN_BTN_CHANGE, 1);
                     Task.Factory.StartNew(new Action(()=>
                    {
                        try{
                              Device d= devManager.GetMainDev(devManager.curDevPos);
                              if(d!=null){
                                // Sends the emergency-recall query for part 0, then part 1 a
                                // second later, then the general recall 1.5 s after that. The
                                // pauses space the requests on the danteConn queue.
                                danteConn.NotifySendMulThread(command.CMD_EMG_RECALL(d,0));
                            Thread.Sleep(1000);
                          danteConn.NotifySendMulThread(command.CMD_EMG_RECALL(d,1)); 
                            Thread.Sleep(1500); 
                                danteConn.NotifySendMulThread(command.CMD_RECALL());  
                                // Registers the recall with danteConn's resend check under index 0
                                // and a 3000 ms interval.
                                danteConn.CheckResend(0,command.CMD_RECALL(),3000);
                              }
                        }catch(Exception err){
                            // Exceptions are only logged, so a failure leaves the loading overlay
                            // as MAIN_BTN_CHANGE set it.
                            ConsoleUtil.Log(err.StackTrace.ToString());
                        }

                            
                    }));
        }
        public void ResendMeter(int flag){
            // Only acts with danteConn connected: it releases the ack lock, then hands the flag
            // and the selected main device by reference to danteConn's release timer.
            if(danteConn.conn){
                  danteConn.FreshAckLock(false);
                    ConsoleUtil.Log("resend meter success!");
                    Device mainDev = devManager.GetMainDev(devManager.curDevPos);
                    danteConn.setReleaseTimer(flag,ref mainDev); 
            }
        }

        public void ExecuteSuccessCut(int cmdType){
            // Only cut type 93 schedules the overlay to close, 5 s later.
            if(cmdType == 93){
                DelayCancelLoading(5000);
            } 
        }

        public void DelayCancelLoading(int time){
             // Sleeps on a pool thread so the UI thread is not blocked; the overlay change is
             // passed back through CommonUtil.Echo with this window.
             Task.Factory.StartNew(new Action(()=>
                    {
                        try{
                            Thread.Sleep(time);
                            CommonUtil.Echo(this,new Action(() =>
                                    {
                                        ShowLoading(false);
                                    }));
                        }catch(Exception){
                            ConsoleUtil.Log("DelayCancelLoding Fail");
                        }
                    }));
        }
        public void ShowSuccessMsg(int cmdType){
            // The overlay is hidden first for every type. The block preset save, load and copy
            // types, and type 20, release the danteConn ack lock; recall and password show a
            // confirmation; and the two save-all types return with nothing more.
            ShowLoading(false);
            if(cmdType == CutCmdType.RECALL_DATA){
                MessageBox.Show("Recall datas success !");
            }
            else if (cmdType == CutCmdType.SAVE_BLOCK_PRESET){
                 danteConn.FreshAckLock(false);
            }else if (cmdType == CutCmdType.LOAD_BLOCK_PRESET){
                 danteConn.FreshAckLock(false);
            }else if (cmdType == CutCmdType.COPY_BLOCK_PRESET){
                 danteConn.FreshAckLock(false);
            }
            else if(cmdType == CutCmdType.ALL_SAVE_PRESET){
                 return;
            }   
            else if (cmdType == CutCmdType.SAVE_PRESET_NAME){
                return; 
            }else if (cmdType == CutCmdType.SET_PASSWORD){
                MessageBox.Show("Setting New Password Success !");  
                            
            }else if (cmdType == 20){
                danteConn.FreshAckLock(false);
                
            }

        }
        public void ShowResendErrorMsg(int cmdType){
            // Hides the overlay and then shows one failure message chosen by cut type; several
            // branches first release an ack lock so later commands can be sent.
            ShowLoading(false);
            // The literal types 1, 2, 11 and 3 share the data-load failure message with
            // RECALL_DATA.
            if(cmdType == CutCmdType.RECALL_DATA ||cmdType == 1 ||cmdType == 2 ||cmdType == 11 ||cmdType == 3){
                MessageBox.Show("Load the device data fail , please try again !");
            } else if (cmdType == CutCmdType.LOAD_BLOCK_PRESET){
                danteConn.FreshAckLock(false);
                MessageBox.Show("Load the preset fail , please try again !");
            }else if (cmdType == CutCmdType.SAVE_BLOCK_PRESET){
                danteConn.FreshAckLock(false);
                MessageBox.Show("Save preset fail , please try again !");
            }else if (cmdType == CutCmdType.DELETE_BLOCK_PRESET){
                MessageBox.Show("Delete preset fail , please try again !"); 
            }else if (cmdType == CutCmdType.COPY_BLOCK_PRESET){
                danteConn.FreshAckLock(false);
                MessageBox.Show("Copy fail , please try again !"); 
            }else if (cmdType == CutCmdType.M800_RECALL){
                MessageBox.Show("Lock fail , please try again !"); 
            }else if (cmdType == CutCmdType.M800_LOCK){
                MessageBox.Show("Unlock fail , please try again !"); 
            }else if(cmdType == CutCmdType.ALL_SAVE_PRESET || cmdType == CutCmdType.SAVE_PRESET_NAME){
                MessageBox.Show("Save fail , please try again !"); 
                return;
            }else if (cmdType == CutCmdType.SET_PASSWORD){
                MessageBox.Show("Setting password fail , please try again !");  
                            
            }else if (cmdType == CutCmdType.RESTORE_DEFAULT_FACTORY){
                // The restore command may have gone out on either link, so the lock released is
                // chosen by the current mode.
                if(Conn.mode == 0){
                    connect.FreshAckLock(false);
                 }else if(Conn.mode == 1){
                     danteConn.FreshAckLock(false);
                 }
                 MessageBox.Show("Restore fail, please try again !");  
            }else if (cmdType == CutCmdType.EMG_RECALL_OUT || cmdType == CutCmdType.EMG_SAVE_OUT){
               // Emergency recall and save failures are forwarded to the emergency window with the
               // same type, and no box is shown here.
               CommonUtil.sendMsgWithoutData(Common.NAME_EMERGENCY_WINDOW, Common.MY_WM_COPY, Common.EXECUTE_ERROR_CUT, cmdType);
            }
            else if (cmdType == CutCmdType.SWITCH_MAIN_DEVICE){
                 MessageBox.Show("Switch fail, please try again !"); 
            }
            
        }
        public void ShowCutErrorMsg(int cmdType){
              // Import failures are retried before they are reported. Starting from 0, resendTotal
              // grows by one for each failure while it is at most Combine.RESEND_END, and each of
              // those failures asks the save/load page to recall and resend. With RESEND_END 2,
              // failures one to three retry and the fourth resets both counters and shows the
              // message.
              if(cmdType == CutCmdType.IMPORT_PRESET_TO_DEVICE ){
                   if(devManager.resendTotal > Combine.RESEND_END){
                       ConsoleUtil.Log("Show msgbox ShowCutErrorMsg ");
                       devManager.resendTotal=0;
                       devManager.impPos=0;
                       ShowLoading(false);
                       MessageBox.Show("Import all presets to device fail , please check and try again !");   
                   }else{
                       devManager.resendTotal++;
                       ConsoleUtil.Log("start to resend import current preset"); 
                       CommonUtil.sendMsgWithoutData(Common.SAVE_LOAD_COPY_PAGE, Common.MY_WM_COPY, Common.RECALL_WHEN_IMPORTPRESET, 0);
                   }
                   // Returns before ShowLoading(false), so the overlay stays up during a retry.
                   return;
             }   
            ShowLoading(false);
            if(cmdType == 93){
                // For type 93, the resend flag that is still set tells which operation failed. It
                // is cleared here so the next failure is not misreported; the block-load case also
                // releases the ack lock.
                if(danteConn.getResendFlag(DanteConn.RESEND_SAVE_BASIC_BY_DEVICE_ID)){
                     danteConn.changeBool(DanteConn.RESEND_SAVE_BASIC_BY_DEVICE_ID,false);
                     MessageBox.Show("Save to device fail , please try again !"); 
                }else if(danteConn.getResendFlag(DanteConn.RESEND_BLOCK_DEVICE_ID)){
                     danteConn.changeBool(DanteConn.RESEND_BLOCK_DEVICE_ID,false);
                     danteConn.FreshAckLock(false);
                     MessageBox.Show("Load to device fail , please try again !"); 
                }else
                MessageBox.Show("Load the preset fail , please try again !"); 
            }else if(cmdType == CutCmdType.RCT_SAVE_RCT||cmdType == CutCmdType.M800_BASIC_SAVE){
                    // Both save types clear the RESEND_RM_RECALL flag before reporting.
                    danteConn.changeBool(DanteConn.RESEND_RM_RECALL,false);
                    MessageBox.Show("Save to device fail , please try again !"); 
            }
            else if(cmdType == CutCmdType.ZONE_151_SAVE||cmdType == CutCmdType.ZONE_152_SAVE){
                MessageBox.Show("Incomplete saving , please save again !"); 
            }
            else if(cmdType == CutCmdType.EXPORT_PRESET_TO_PC){
                MessageBox.Show("Export all presets to pc fail , please check and try again !"); 
            }
        }


        public void SendRecallLoading(){
           // Needs a main device. Mode 0 needs an open socket; it shows loading for 5 s and, on a
           // background task, sends the recall and then emergency-recall parts 0 and 1 1.5 s
           // apart. Mode 1 uses RecallData if danteConn is connected. Demo mode does nothing.
           Device device= devManager.GetMainDev(devManager.curDevPos);
                   if(device != null){
                       if(Conn.mode ==0){
                            if(connect.conn){
                                AutoDelayLoading(5000, "Recalling data from device..");
                                Task.Factory.StartNew(new Action(()=>
                                {
                                    try{
                                        connect.NotifySendThread(command.CMD_RECALL(device));
                                        Thread.Sleep(1500); 
                                        connect.NotifySendThread(command.CMD_EMG_RECALL(device,0));
                                        Thread.Sleep(1500);
                                        connect.NotifySendThread(command.CMD_EMG_RECALL(device,1));
                                    }catch(Exception e){
                                        ConsoleUtil.Log(e.StackTrace.ToString());
                                    }
                                    
                                }));
                        }else
                        {
                            MessageBox.Show("Please connect the system first !");
                        }

                        }else if (Conn.mode == 1){
                           if(danteConn.conn){
                                 RecallData();
                           }
                        }
                   }
        }

        public void FreshCurPresetName(string name)
        {
            lb_cur_pre.Content = "Current-Preset : " + name;
        }

        public void StartScanDevice(int mode){
            // SCAN starts the TCP-handler flavour of danteConn, shows "Scanning...", queues the
            // all-info query (extra argument 5), then opens and starts the UDP scanner. The IPs
            // found come back through OnUdpScanDevice and OnEndUdpScanDevice.
            if(mode == SCAN){
                initDante(mode);
                chManager.loadMsg = "Scanning...";
                CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.MAIN_BTN_CHANGE, 1);
                danteConn.NotifySendMulThread(command.DANTE_ALL_INFO(),5);
                scanner.initSocket();
                scanner.start();

            }else if (mode == SUB_FIND)
            {
                initDante(mode);
                // SUB_FIND uses the other danteConn handler and a timed query instead of the UDP
                // scanner.
                StartDetectDante();
            }
            // Both modes reset the preset label to the dashed placeholder until a recall result
            // arrives.
            FreshCurPresetName(PRE_EMP);
          
        }

        public void ShowConnMsg(){
           
            // Only reports when a main device is selected and its Online flag is 0.
            if(devManager.curDevPos>=0){
                
                Device mainv= devManager.GetMainDev(devManager.curDevPos);
                if(mainv.Online == 0){
                    ConsoleUtil.Log("appid=="+mainv.AppId+"==="+"device id=="+mainv.DeviceId+"==="+"device ack=="+mainv.Ack);
                    MessageBox.Show("Matrix System is offline...");
                }
            }
        }
        public void StartToConnectDev(Device device)
        {
                // The device is set on command first, so the commands built afterwards target it.
                // The TCP link then opens to the device IP with that IP's device collection, and a
                // recall is queued with the arguments true and 1500.
                command.FreshDevice(device);
                connect.init(device.Ip);
                connect.startTcpConn(devManager.devMap[device.Ip]);
                connect.NotifySendThread(command.CMD_RECALL(),true,1500);

        }

        public void DelayTcpConn(Device device){
            // The task only waits 5 s. The continuation then reconnects to the device IP, sets
            // MeterFlag to 1 and queues a meter-on command, which lines up with the 8 s overlay
            // shown by the restore handler.
            Task a =new Task(()=>
                {
                     Thread.Sleep(5000);
                });
            a.Start();
             Task.WhenAll(a).ContinueWith(t =>
             {
                connect.init(device.Ip);
                connect.startTcpConn(devManager.devMap[device.Ip]);
                device.MeterFlag=1;
                connect.NotifySendThread(command.CMD_STOP_METER(1),true,1500);
            });                     
        }

        public void StartDetectDante(){
            // Shows "Scanning...", queues the all-info query, and waits 3 s for replies. The
            // continuation then hides the overlay and posts SORT_DEVICE_LIST, which sorts only
            // when IdentyMainDevID returns false.
            Task a =new Task(()=>
                {
                    chManager.loadMsg = "Scanning...";
                    CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.MAIN_BTN_CHANGE, 1);
                     danteConn.NotifySendMulThread(command.DANTE_ALL_INFO());
                     
                     Thread.Sleep(3000);
                });
            a.Start();
            Task.WhenAll(a).ContinueWith(t =>
            {
              CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.MAIN_BTN_CHANGE, 0);
              CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY,Common.SORT_DEVICE_LIST, 0);
            });   

        }
        
        private void OnReceiveDanteEvent(string ip,byte[] datas,EventArgs e){
             // Replies are converted only in mode 1 and dropped otherwise.
             if(Conn.mode == 1){      
                 danRecConverter.ConvertBytes(this, ip, datas); 
             }             
        }
        
        /// <summary>
        /// Attached when initDante runs with mode 0 (SCAN); replies are converted whatever the
        /// current mode.
        /// </summary>
        private void OnReceiveTcpDanteEvent(string ip,byte[] datas,EventArgs e){
            ConsoleUtil.Log("接收到TCP-DANTE------返回");
            danRecConverter.ConvertTcpBytes(this, ip, datas); 
        }

        /// <summary>
        /// Shows the overlay with the text at once and hides it after time ms. The token source is
        /// disposed in finally whether or not the wait succeeds.
        /// </summary>
        public void AutoDelayLoading(int time,string content)
        {
            ChangeLoadingContent(content);
            ShowLoading(true);

            CancellationTokenSource tokenSource = new CancellationTokenSource();
            CancellationToken token = tokenSource.Token;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Thread.Sleep(time);
                    CommonUtil.Echo(this, new Action(() =>
                    {
                        ShowLoading(false);
                    }));
                    tokenSource.Cancel();
                }
                catch (Exception)
                {
                    ConsoleUtil.Log("loading delay error");
                }
                finally
                {
                    tokenSource.Dispose();
                }
              
            }, token);

        }



        private void onConnectStatusEvent(bool connStatus, EventArgs e)
        {
            // A successful ping starts the TCP link using the current device's IP collection; the
            // LED shows the status either way.
            if (connStatus)
            {
                connect.startTcpConn(devManager.devMap[devManager.curDevice.Ip]);
                ConsoleUtil.Log("ping成功");
            }
            FreshConnLed(connStatus);
        }
        public void FreshConnLed(bool conn)
        {
            // Brush 2 marks connected and brush 5 disconnected; the change goes through
            // CommonUtil.Echo because status events can arrive off the UI thread.
            CommonUtil.Echo(this, new Action(() => led_conn.Background = conn ? BrushUtil.GetBrush(2) : BrushUtil.GetBrush(5)));
        }

        public void ShowConnLedVisual(int mode){
              // Mode 0 shows the LED in the disconnected colour at full opacity, and mode 1 dims
              // it to 0.2. Demo mode leaves it unchanged.
              if(mode == 0){
                  led_conn.Background = BrushUtil.GetBrush(5);
                  led_conn.Opacity = 1 ; 
                
            }else if(mode == 1){
                led_conn.Background = BrushUtil.GetBrush(5);
                led_conn.Opacity = 0.2 ; 
            }
        }

        public void FreshMainConn(Device device)
        {
            // An offline device both turns the LED to brush 5 and closes the TCP socket.
            led_conn.Background = device.Online == 1 ? BrushUtil.GetBrush(2) : BrushUtil.GetBrush(5);
            if (device.Online == 0) connect.closeSocket();
        }
        public void FreshConnCMD()
        {
            try
            {
                // Runs for the life of the window on a task started by initDefault. Each wake of
                // the auto-reset event gives one 100 ms blink, so several Set calls before the
                // loop waits again merge into a single blink.
                while (lockEvent != null)
                {
                    lockEvent.WaitOne();
                    CommonUtil.Echo(this, new Action(() => led_cmd.Background = BrushUtil.GetBrush(2)));
                    Thread.Sleep(100);
                    CommonUtil.Echo(this, new Action(() => led_cmd.Background = BrushUtil.GetBrush(5)));
                }
            }
            catch (Exception e)
            {
                ConsoleUtil.Log(e.StackTrace.ToString());
            }

        }

        public void initDefault()
        {
            // Started before the first page is shown, so the LED responds to the earliest replies.
            Task.Factory.StartNew(new Action(FreshConnCMD));
            ChangePage(0);
            FreshTopBtnBg(0);
            FreshMenuHeader(devManager.logo);
        }

        public void FreshMenuHeader(int logo)
        {
            string[] headerName = getHeaderName(logo);
            // The array from getHeaderName must hold at least as many entries as menuItemList
            // (six), or the index throws.
            for(int i=0;i< menuItemList.Count(); i++)
            {
                menuItemList[i].Header = headerName[i];
            }
        }
        public string[] getHeaderName(int logo)
        {
            // Any logo value not matched falls back to the first menu array.
            if (logo == DeviceManager.MELDARIA) return devManager.MELDARIA_MENU;
            else if (logo == DeviceManager.BRIDEFEN) return devManager.HI_MUSIC_MENU;
            else if (logo == DeviceManager.FOX) return devManager.FOX_MENU;
            else return devManager.MELDARIA_MENU;
        }

        public void FreshLabelMode(int mode)
        {
            // The label is chosen from Conn.mode; in demo mode Conn.IsDante picks between the two
            // demo texts.
            if (Conn.mode == Conn.SINGLE_MODE)
            {
                lb_mode.Content = PRE_MODE + "Alone";
            }
            else if (Conn.mode == Conn.DANTE_MODE)
            {
                lb_mode.Content = PRE_MODE + "Dante";
            }
            else
            {
                if (Conn.IsDante) {
                    lb_mode.Content = PRE_MODE + "Demo Dante";
                }else{
                    lb_mode.Content = PRE_MODE + "Demo Alone";
                }
                
            }
        }

        public void SendDefault()
        {
         }

        private void Keydown_Click(object sender, RoutedEventArgs e)
        {
            ConsoleUtil.Log("down------------");
        }
        public void initFFT()
        {

        }
        public void initPage()
        {
            // Registers this window with the PageManager singleton under key 1, so other code can
            // reach it through the manager.
            pageManager = PageManager.getInstance();
            pageManager.AddWindow(1, this);
        }
        public void initData()
        {
            saveDlg = new SaveFileDialog();
            openDlg = new OpenFileDialog();
            // The receiver is named NAME_MAIN_WINDOW, so messages posted to that name by
            // sendMsgWithoutData arrive at WindowMsg_receiverWndProc.
            m_MsgRecver = new MessageReceiver(Common.NAME_MAIN_WINDOW,null);//设置回调函数
            chManager = ChannelManager.getInstance();
            scanner = ScannerUtil.getInstance();
            connect = Connect.getInstance();
            danteConn = DanteConn.getInstance();
            command = Command.getInstance();
            devManager = DeviceManager.getInstance();
            recConverter = ReceiveConverter.getInstance();
            danRecConverter = DanteReceiveConverter.getInstance();
            // Created non-signalled, so FreshConnCMD blocks until the first reply or UDP_RECV_END.
            lockEvent = new AutoResetEvent(false); //设备发线lock
            topBtns = new List<Button>();
            menuItemList = new List<MenuItem>();
            string name = "";
            // FindName returns null for a missing name, so the XAML must declare
            // btnTop_0..btnTop_2 and menu_dev_1..menu_dev_6.
            for (int i = 0; i < 3; ++i)
            {
                name = "btnTop_" + i;
                Button btn = FindName(name) as Button;
                topBtns.Add(btn);
            }
            for (int i = 0; i < 6; i++)
            {
                name = "menu_dev_"+(i+1);
                MenuItem mit = FindName(name) as MenuItem;
                menuItemList.Add(mit);
            }
        }
        #region ------------------系统页面事件相关函数-----------------------------




        private void MetroWindow_Closed(object sender, EventArgs e)
        {
            // Exits the whole process on close, which also ends the background loop in
            // FreshConnCMD.
            Environment.Exit(0);
        }


        private void MetroWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            
        }

        private void MetroWindow_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void GenerateCode_OnClick(object sender, RoutedEventArgs e)
        {

        }
        private void Udpset_Click(object sender, RoutedEventArgs e)
        {
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            AboutWindow win = new AboutWindow();
            win.ShowDialog();
        }

        private void AddDevice_Click(object sender, RoutedEventArgs e)
        {
            MenuItem tempSender = sender as MenuItem;
            // The menu item's Tag chooses the kind of device to add. With no devices yet, only tag
            // 0 opens the dialog and any other tag shows a message.
            int tag = System.Convert.ToInt16(tempSender.Tag);
            if(devManager.listMainDev.Count == 0){
                   if(tag == 0){
                       AddDeviceWindow win = new AddDeviceWindow(tag);
                       win.ShowDialog();
                   }else{
                       MessageBox.Show("At lease first add one"+devManager.devName+" system !");
                   }
            }else
            {
                   AddDeviceWindow win = new AddDeviceWindow(tag);
                   win.ShowDialog();
            }
        }

        private void AddOnlineDevice_Click(object sender, RoutedEventArgs e)
        {
        }

        private void mItemExit_Click(object sender, RoutedEventArgs e)
        {
            Environment.Exit(0);
        }

        private void saveOffLine_Click(object sender, RoutedEventArgs e)
        {
            // Passes itself as sender; mSaveAs_Click compares the sender with saveOffLine to take
            // the demo-save path.
            mSaveAs_Click(sender, e);
        }

        private void loadOffLine_Click(object sender, RoutedEventArgs e)
        {
            // Passes itself as sender; mOpen_Click compares the sender with loadOffLine to load
            // the file as demo devices.
            mOpen_Click(sender, e);
        }

        private void mItemConfigId_Click(object sender, RoutedEventArgs e)
        {
            // Single mode needs a device in the list and an open TCP link. Mode 1 needs only a
            // device in the list. Demo mode always refuses.
            if(Conn.mode == Conn.SINGLE_MODE){
                if(devManager.listMainDev.Count <=0){
                     MessageBox.Show("Current mode is stand alone , please scan and connect device first !");   
                }else{
                     if (!connect.conn)
                    {
                        MessageBox.Show("Current mode is stand alone , please connect device first !");
                        return;
                    }else{
                            ConfigIDWindow win = new ConfigIDWindow();
                            win.ShowDialog();
                    }
                }
            }else if(Conn.mode == Conn.DANTE_MODE){
                if(devManager.listMainDev.Count <=0){
                    MessageBox.Show("current mode is Dante , please scan first !");
                       return;
                }else{
                    ConfigIDWindow win = new ConfigIDWindow();
                    win.ShowDialog();
                }
             
            }else{
                   MessageBox.Show("current mode is demo , you can set the id in first add !");
                   return;
            }
          
                 
        }

        public void ShowMenuDemo(int mode){
                // The Demo menu is visible only in mode 2.
                if(mode == 2){
                   Menu_Demo.Visibility = Visibility.Visible;
                }else
                {
                   Menu_Demo.Visibility = Visibility.Collapsed; 
                }
            }

        private void mOpen_Click(object sender, RoutedEventArgs e)
        {
            // Works only on page 0. The file holds a binary-serialised List<Device>, and
            // loadListDev is cleared even if the file then turns out not to exist.
            if(pageManager.pagePos == 0){
                 openDlg.InitialDirectory = presetPath;
                openDlg.Filter = devManager.devName+"SystemPreset File|*.MSPF";
                openDlg.CheckFileExists = true;
                if (openDlg.ShowDialog() == true)
                {
                    devManager.loadListDev.Clear();
                    string strp = openDlg.FileName;
                  
                    if(File.Exists(strp)){
                        List<Device> devices = FileIOUtility.ReadFromBinaryFile<List<Device>>(strp);
                        sysFilePath = strp;
                        // Demo mode or the offline-load item closes both links, clears devices and
                        // pages, and loads the file as demo devices. Otherwise the list goes into
                        // loadListDev, and AllSaveWindow in LOAD mode takes over sending.
                        if(Conn.mode == Conn.DEMO_MODE || sender == loadOffLine){
                            connect.closeSocket();
                            if(danteConn.conn)danteConn.closeSocket();
                            ResetLoadAllDemo();
                            recConverter.LoadAllDemoDevice(devices);    
                        }else
                        {
                            devManager.loadListDev = devices;
                            for (int i = 0; i < devices.Count; i++) {
                                // Logs every channel name of every loaded device with its AppId;
                                // this only feeds the log.
                                for (int j = 0; j < devices[i].strChNames.Count(); j++) {
                                    ConsoleUtil.Log("id===" + devices[i].AppId + "===name==" + devices[i].strChNames[j]);
                                }
                            }
                            AllSaveWindow win = new AllSaveWindow(AllSaveWindow.LOAD);
                            win.ShowDialog();
                        }
                        
                    }
                }

              
            }else{
              MessageBox.Show("Please go to the Device Info Page to use this function");  
            }
          
        }

        /// <summary>
        /// Remembers the selected main device in preSelDev because each branch switches command's
        /// target with FreshDevice. The continuation restores it when all sends finish. Each device
        /// also costs an 8 s wait, so three devices take at least 24 s plus their type-specific
        /// pauses.
        /// </summary>
        public void PrepareToSendLoadAllDevice(List<Device> devices){
            if(Conn.mode == Conn.SINGLE_MODE){
             // Single mode indexes listMainDev with curDevPos without a check, so a main device
             // must be selected.
             devManager.preSelDev = devManager.listMainDev[devManager.curDevPos];
             Task a = new Task(() =>
                 {
                             chManager.loadMsg = "Loading All Preset ...";
                             CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.MAIN_BTN_CHANGE, 1);
                             for (int i = 0; i < devices.Count(); i++)
                             {
                                    Device d = devices[i];
                                    // Each AppId has its own command set; devices with an AppId
                                    // not listed send nothing but still wait 8 s.
                                    if (d.AppId == DeviceManager.A8_ID) {
                                        command.FreshDevice(d);
                                        connect.NotifySendThread(command.CMD_PC_PRESET_LOAD(d));
                                        Thread.Sleep(4000);
                                    }
                                    else if (d.AppId == DeviceManager.RVA_200_ID || d.AppId == DeviceManager.RVC1000_ID){
                                        command.FreshDevice(d);
                                        connect.NotifySendThread(command.CMD_LOAD_RcPage(d));
                                    }else if (d.AppId == DeviceManager.RVC100D_ID){
                                        command.FreshDevice(d);
                                        connect.NotifySendThread(command.CMD_LOAD_RCTPage(d));
                                    }else if (d.AppId == DeviceManager.RPM200_ID){
                                        command.FreshDevice(d);
                                    connect.NotifySendThread(command.CMD_RM_BASIC(d));
                                    Thread.Sleep(800);
                                        connect.NotifySendThread(command.CMD_RM_ZONE(d, CutCmdType.M800_ZONE_SAVE));
                                    Thread.Sleep(800);
                                        connect.NotifySendThread(command.CMD_RM_ZONE(d, CutCmdType.M800_LCOK_SAVE));
                                    }
                        
                            Thread.Sleep(8000);
                        }

                 });

                 a.Start();
                 // The continuation restores the remembered device on command and recConverter and
                 // then hides the overlay.
                 Task.WhenAll(a).ContinueWith(t =>
                 {
                     devManager.curDevice = devManager.preSelDev;
                     command.FreshDevice(devManager.preSelDev);
                     recConverter.FreshDevice(devManager.curDevice);
                     CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.MAIN_BTN_CHANGE, 0);
                 });
          }else if (Conn.mode == Conn.DANTE_MODE){
                // Mode 1 restores the previous device only when one was selected, both here and in
                // the continuation.
                if(devManager.curDevPos >=0){
                    devManager.preSelDev = devManager.listMainDev[devManager.curDevPos];
                }
                Task a = new Task(() =>
                 { 
                             chManager.loadMsg = "Loading All Preset ...";
                             CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.MAIN_BTN_CHANGE, 1);
                             for (int i = 0; i < devices.Count(); i++)
                             {
                                   Device d = devices[i];
                                    if (d.AppId == DeviceManager.A8_ID) {
                                            command.FreshDevice(d);
                                            byte[] setCmd=command.CMD_PC_PRESET_LOAD(d);
                                            ConsoleUtil.Log("devicehid====="+ d.DeviceId);
                                            // The preset-load command is split into nine parts
                                            // with cut type 93 and queued, and executeMulTimer(93)
                                            // then sends them. A failure later reaches
                                            // ShowCutErrorMsg with type 93.
                                            for(int j = 0 ;j < 9;j++){
                                                danteConn.AddCmd(command.GetCutSendData(d,93,setCmd,j)); 
                                            }
                                            danteConn.executeMulTimer(93);
                                            Thread.Sleep(3000);
                                    }
                                  else if (d.AppId == DeviceManager.RVA_200_ID || d.AppId == DeviceManager.RVC1000_ID){
                                    command.FreshDevice(d);
                                    danteConn.NotifySendMulThread(command.CMD_LOAD_RcPage(d));
                                }else if (d.AppId == DeviceManager.RPM200_ID){
                                    command.FreshDevice(d);
                                    byte[] cmdBasic=command.CMD_RM_BASIC(d);
                                    byte[] cmdZone151 = command.CMD_RM_ZONE(d, CutCmdType.M800_ZONE_SAVE);
                                    byte[] cmdZone152 = command.CMD_RM_ZONE(d, CutCmdType.M800_LCOK_SAVE);
                                           // The basic, zone and lock commands are sent in three
                                           // parts each with FOUR_SIZE. Parts are 300 ms apart and
                                           // groups 1300 ms apart, and each group uses its own cut
                                           // type so a failure names the part that failed.
                                           for(int j = 0 ;j < 3;j++){
                                              danteConn.NotifySendMulThread(command.GetCutSendData(d,CutCmdType.M800_BASIC_SAVE ,cmdBasic,j),DanteConn.FOUR_SIZE); 
                                            Thread.Sleep(300);
                                        }
                                            Thread.Sleep(1300);
                                        for(int j = 0 ;j < 3;j++){
                                              Thread.Sleep(300);
                                              danteConn.NotifySendMulThread(command.GetCutSendData(d, CutCmdType.M800_ZONE_SAVE,cmdZone151,j),DanteConn.FOUR_SIZE);
                                              
                                        }
                                            Thread.Sleep(1300);
                                        for(int j = 0 ;j < 3;j++){
                                              Thread.Sleep(300);
                                              danteConn.NotifySendMulThread(command.GetCutSendData(d, CutCmdType.M800_LCOK_SAVE,cmdZone152,j),DanteConn.FOUR_SIZE); 
                                        }
                                
                                }else if (d.AppId == DeviceManager.RVC100D_ID){
                                    command.FreshDevice(d);
                                    byte[] cmdRc=command.CMD_LOAD_RCTPage(d);
                                        // This type's page command is sent in two parts, 1 s
                                        // apart, under RCT_SAVE_RCT.
                                        for(int j = 0 ;j < 2;j++){
                                                danteConn.NotifySendMulThread(command.GetCutSendData(d,CutCmdType.RCT_SAVE_RCT,cmdRc,j)); 
                                                Thread.Sleep(1000);
                                        }
                                }




                             Thread.Sleep(8000);
                        }

                 });
                 a.Start();
                 Task.WhenAll(a).ContinueWith(t =>
                 {
                     if(devManager.curDevPos >=0){
                        devManager.curDevice = devManager.preSelDev;
                    command.FreshDevice(devManager.preSelDev);
                    recConverter.FreshDevice(devManager.curDevice);   
                     }
                  
                     CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.MAIN_BTN_CHANGE, 0);
                 });
          }
            
        }
        public void FreshLoadAllDevice(ref Device device){
            // Adds the device to loadListDev once for each devMap entry with the same DeviceId, so
            // an id present in two lists is added twice.
            Dictionary<string, ObservableCollection<Device>> d  = devManager.devMap;
            foreach(KeyValuePair<string, ObservableCollection<Device>> kvp in devManager.devMap){
                string key = kvp.Key;
                ObservableCollection<Device> dls = devManager.devMap[key];
                  for(int i=0;i<dls.Count;i++){
                      Device mainv = dls[i];
                      if(device.DeviceId == mainv.DeviceId){
                          devManager.loadListDev.Add(device);
                      }
                  }
            }
         
        }

        private void mSaveAs_Click(object sender, RoutedEventArgs e)
        {
            // Works only on page 0. Live modes open AllSaveWindow in SAVE mode, while demo mode or
            // the offline-save item writes the demo devices through SaveAllDialog.
            if(pageManager.pagePos == 0){
                     if((Conn.mode == Conn.SINGLE_MODE || Conn.mode ==Conn.DANTE_MODE) && sender != saveOffLine){
                            AllSaveWindow win = new AllSaveWindow(AllSaveWindow.SAVE);
                            win.ShowDialog(); 
                           
                    }else{
                          saveAllDevs.Clear();
                         recConverter.SaveAllDemoDevice(ref saveAllDevs);
                        
                         SaveAllDialog(saveAllDevs);
                    }
            }else{
                MessageBox.Show("Please go to the Device Info Page to use this function"); 
            }
         
        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button tempSender = sender as Button;
            // The Tag is the page index 0 to 2. In single and mode 1, page 2 is refused while no
            // main device is selected.
            int tag = System.Convert.ToInt16(tempSender.Tag);
            if(Conn.mode == Conn.SINGLE_MODE || Conn.mode == Conn.DANTE_MODE ){
                if(devManager.curDevPos < 0 && tag == 2){
                    ShowConnectFirstMsg(Conn.mode);
                    return;
                }
            }

            // Both page positions are set before the page is swapped, so handlers that read
            // pageManager.pagePos see the new page.
            pagePos = tag;
            pageManager.pagePos = tag;
            FreshTopBtnBg(tag);
            FreshMenuItem(tag);

            // The refresh bar is shown only on page 2.
            ShowVisualFreshBtn(tag==2?1:0);
            Console.WriteLine("pagePos======="+pagePos);
            ChangePage(tag);
            


        }

        public void ShowConnectFirstMsg(int mode){
              // Demo mode shows nothing.
              if(Conn.mode == Conn.SINGLE_MODE){
                                     MessageBox.Show("Current mode is single , please select one Matrix System to connect first !");
                              }else  if(Conn.mode == Conn.DANTE_MODE){
                                   MessageBox.Show("Current mode is dante , please select one Matrix System to connect first !");
                              }

        }

        public void ChangeWidgetStats(int pos) {     

            // Page 2 shows the refresh bar, and pages 1 and 2 disable Config ID.
            ShowVisualFreshBtn(pos==2 ? 1:0);
            EnableConfigID(pos);
        }

        /// <summary>
        /// 根据位置 刷新比如:1(editPage or deviceInfoPage) ,2(deviceInfoPage ) 下的config id属性失效
        /// </summary>
        /// <param name="pos"></param>
        public void EnableConfigID(int pos) {
            // For example, pos 0 enables the Config ID item and pos 1 or 2 disables it.
            if (pos == 1 || pos == 2)
            {
                mItemConfigId.IsEnabled = false;
            }
            else
            {
                mItemConfigId.IsEnabled = true;
            }

        }
        public void ShowVisualFreshBtn(int visual) {
            if(Conn.mode == Conn.SINGLE_MODE || Conn.mode == Conn.DANTE_MODE){
                // Hidden, not Collapsed, so the bar keeps its layout space; demo mode always hides
                // it.
                sp_top_btn.Visibility = visual == 1 ? Visibility.Visible : Visibility.Hidden;
            }else{
                sp_top_btn.Visibility = Visibility.Hidden;
            }
            
        }
        public void FreshMenuItem(int pos)
        {
            // Unlike EnableConfigID, every page other than 0 disables the item.
            mItemConfigId.IsEnabled = (pos != 0) ? false:true;
        }
        public void FreshTopBtnBg(int pos)
        {
            // The selected page's button gets brush 6 and the others brush 5; all text uses brush
            // 4.
            for (int i = 0; i < topBtns.Count; i++)
            {
                topBtns[i].Background = pos == i ? BrushUtil.GetBrush(6) : BrushUtil.GetBrush(5);
                topBtns[i].Foreground = BrushUtil.GetBrush(4);
            }
        }

        public void ChangePage(int pos)
        {
            // PageManager supplies the page content for the position, and it is shown in
            // mainPageContext.
            mainPageContext.Content = pageManager.changePage(pos);
        }

        #endregion



        /// <summary>
        /// TCP回调函数 
        /// </summary>
        private void OnReceiveEvent(string ip,byte[] datas, EventArgs e)
        {
            Device mainvice = devManager.GetMainDev(devManager.curDevPos);
            // Bytes are framed only while a main device is selected and mainVerLock is false;
            // otherwise the whole chunk is dropped.
            if (devManager.curDevPos >= 0 && !devManager.mainVerLock)
            {
                for (int i = 0; i < datas.Length; i++) RecByte(ip,datas[i]);
            }
       
        }

        private void RecByte(string ip,byte ch)
        {
              // A frame must start with 0x01, 0x20, 0x03. A byte that breaks this sequence is
              // dropped with the partial frame, even if it is 0x01. Bytes 3 and 4 give the total
              // length high byte first, and the last byte must be 0x40.
              if(m_recCmd.Count()== 0 && ch != 0x01){
                 m_recCmd.Clear(); 
                  }else if(m_recCmd.Count() == 1 && ch != 0x20){
                      m_recCmd.Clear();
                  }else if(m_recCmd.Count() == 2 && ch !=0x03){
                      m_recCmd.Clear();
                  }else{
                      m_recCmd.Add(ch);
                      // The length is read only after the twelfth byte. For example, length bytes
                      // 0x00 0x10 declare 16, and when the sixteenth byte arrives and is 0x40 the
                      // frame is converted. A declared length under 12 is already exceeded, so the
                      // buffer is cleared without conversion.
                      if(m_recCmd.Count() > 11){
                          int lengh = m_recCmd[3]*256 + m_recCmd[4];
                          if(m_recCmd.Count() >= lengh) {
                              if(m_recCmd.Count() == lengh && m_recCmd[lengh-1] == 0x40){
                                ConvertData(ip,m_recCmd);
                            }
                              m_recCmd.Clear();
                          }
                      }
                  } 
        }

        private void ConvertData(string ip,List<byte> datas)
        {
            int appID = 0;
            int hid= 0;
            byte[] recs = datas.ToArray();
            // The command type is bytes 9 and 10, high byte first; types 0xa1 and 0xa3 are
            // ignored.
            int cmdType = recs[9] * 256 + recs[10];
            if (cmdType == 0xa1 || cmdType == 0xa3) return;
            if(cmdType!=0x03)
            {
                // For ordinary replies appID is bytes 5 and 6, high byte first. hid is the plain
                // sum of bytes 7 and 8, so bytes 0x01 and 0x02 give 3.
                appID = (recs[5] * 256 + recs[6]);
                string hs = (datas[7] == 0 ? "00" : Convert.ToString(datas[7], 16).ToUpper());
                string ls = (datas[8] == 0 ? "00" : Convert.ToString(datas[8], 16).ToUpper());
                hid = (datas[7]+datas[8]);
            }else
            {
                CommonUtil.printAryByte("接收到Refresh All Ino返回===", recs);
                // All-info replies (0x03) carry the ids at bytes 11 to 14, and they are read and
                // converted only when the frame is longer than 18 bytes; shorter frames keep appID
                // 0.
                if (recs.Length > 18)
                {
                    appID = (recs[11] * 256 + recs[12]);
                    string hs = (datas[13] == 0 ? "00" : Convert.ToString(datas[13], 16).ToUpper());
                    string ls = (datas[14] == 0 ? "00" : Convert.ToString(datas[14], 16).ToUpper());
                    hid = (datas[13] + datas[14]);
                    recConverter.convertRefreshDevData(this,ip, recs);

                }

            }
            CommonUtil.printAryByte("appID========="+ appID + "========接收到完整返回===", recs);
            // Matrix-series units take the first switch and all other appIDs take the sub-device
            // switch below. Only matrix replies blink the command LED.
            if (CommonUtil.IsBelongMatrixSeries(appID))
            {
                lockEvent.Set();
                switch (cmdType)
                {                
                        case 0x52:
                            // Under 0x52, sub-commands 0x53 and 0x54 are EQ-flat replies; any
                            // other value is an online ack that updates status on the info page
                            // and, if a sub device is selected, its page.
                            int subcmd4 = GetSubCMD(recs);
                            if (subcmd4 == 0x53|| subcmd4 ==0x54)
                            {
                                CommonUtil.printAryByte("接收到EQ Flat返回===", recs);
                                CommonUtil.sendMsgWithoutData(Common.DSP_PAGE, Common.MY_WM_COPY, Common.REC_EQFLAT, 0);
                            }

                            else
                            {
                                CommonUtil.printAryByte("接收到主機ACK返回===", recs);
                                recConverter.convertRecOnlineDevice(recs); 
                                recConverter.IdentyOnlineStatus();
                                CommonUtil.sendMsgWithoutData(Common.DEVICE_INFO_PAGE, Common.MY_WM_COPY, Common.FRESH_ONLINE_STATUS, 0);
                                if(devManager.curSubDevice != null)CommonUtil.sendMsgWithoutData(CommonUtil.GetSubMsgPageAckStatus(devManager.curSubDevice),Common.MY_WM_COPY, Common.FRESH_ONLINE_STATUS, 0);
                            }
                            break;
                        case 0x45:
                        case 0x46:
                            CommonUtil.printAryByte("接收到EQ返回===", recs);
                        recConverter.convertEQData(recs);
                        CommonUtil.sendMsgWithoutData(Common.DSP_PAGE, Common.MY_WM_COPY, Common.REC_EQ, 0);
                            break;
                        case 0x43:
                            CommonUtil.printAryByte("接收到IN_GATE返回===", recs);
                        recConverter.convertGateData(recs);
                        CommonUtil.sendMsgWithoutData(Common.DSP_PAGE, Common.MY_WM_COPY, Common.REC_INGATE, 0);
                            break;
                        case 0x47:
                        case 0x48:
                            CommonUtil.printAryByte("接收到COMP返回===", recs);
                        recConverter.convertCompData(recs);
                        CommonUtil.sendMsgWithoutData(Common.DSP_PAGE, Common.MY_WM_COPY, Common.REC_COMP, 0);
                            break;
                        case 0x49:
                        case 0x4A:
                            CommonUtil.printAryByte("接收到Delay返回===", recs);
                        recConverter.convertDelayData(recs);
                        CommonUtil.sendMsgWithoutData(Common.DSP_PAGE, Common.MY_WM_COPY, Common.REC_DELAY, 0);
                            break;
                        case 0x56:
                            CommonUtil.printAryByte("接收到48v返回===", recs);
                        recConverter.convert48VData(recs);
                        CommonUtil.sendMsgWithoutData(Common.DSP_PAGE, Common.MY_WM_COPY, Common.REC_48V, 0);
                            break;
                        case 0x51:
                            CommonUtil.printAryByte("接收到Sensitive返回===", recs);
                        recConverter.convertSensitiveData(recs);
                        CommonUtil.sendMsgWithoutData(Common.DSP_PAGE, Common.MY_WM_COPY, Common.REC_SENSITIVE, 0);
                            break;
                        case 0x7A:
                        case 0x7E:
                            CommonUtil.printAryByte("接收到Invert返回===", recs);
                        recConverter.convertInvertData(recs);
                        CommonUtil.sendMsgWithoutData(Common.DSP_PAGE, Common.MY_WM_COPY, Common.REC_INVERT, 0);
                            break;
                        case 0x65:
                            CommonUtil.printAryByte("接收到Mute返回===", recs);
                        recConverter.convertMuteData(recs);
                        CommonUtil.sendMsgWithoutData(Common.GAIN_PAGE, Common.MY_WM_COPY, Common.REC_MUTE, 0);
                            break;
                        case 0x78:
                        case 0x7C:
                            CommonUtil.printAryByte("接收到GAIN返回===", recs);
                        recConverter.convertGainData(recs);
                        CommonUtil.sendMsgWithoutData(Common.GAIN_PAGE, Common.MY_WM_COPY, Common.REC_GAIN, 0);
                            break;
                        case 0x4B:
                            CommonUtil.printAryByte("接收到Ducker返回===", recs);
                              recConverter.convertDuckerData(recs);
                              CommonUtil.sendMsgWithoutData(Common.DUCKER_PAGE, Common.MY_WM_COPY, Common.REC_DUCKER, 0);
                            break;
                        case 0x4C:
                            CommonUtil.printAryByte("接收到Ducker Priority返回===", recs);
                            recConverter.convertDuckerPriorityData(recs);
                            break;
                        case 0x86:
                            CommonUtil.printAryByte("接收到AutoMixer返回===", recs);
                        recConverter.convertAutoMixerData(recs);
                        CommonUtil.sendMsgWithoutData(Common.AUTOMIXER_PAGE, Common.MY_WM_COPY, Common.REC_AUTOMIXER, 0);
                            break;
                        case 0x57:
                            CommonUtil.printAryByte("接收到AutoMixerOther返回===", recs);
                        recConverter.convertAutoMixerOtherData(recs);
                        CommonUtil.sendMsgWithoutData(Common.AUTOMIXER_PAGE, Common.MY_WM_COPY, Common.REC_AUTOMIXER_OTHER, 0);
                            break;
                        case 0x9D:
                            CommonUtil.printAryByte("接收到System GPI返回===", recs);
                        recConverter.convertGPIData(recs);
                        CommonUtil.sendMsgWithoutData(Common.SYSTEM_PAGE, Common.MY_WM_COPY, Common.REC_GPI, 0);
                            break;
                        case 0x6D:
                            CommonUtil.printAryByte("接收到System Relay返回===", recs);
                            recConverter.convertSysRelayData(recs);
                            CommonUtil.sendMsgWithoutData(Common.SYSTEM_PAGE, Common.MY_WM_COPY, Common.REC_RELAY, 0);
                            break;
                        case 0x4E:
                            CommonUtil.printAryByte("接收到Matrix返回===", recs);
                        recConverter.convertMatrixData(recs);
                        CommonUtil.sendMsgWithoutData(Common.MATRIX_PAGE, Common.MY_WM_COPY, Common.REC_MATRIX, 0);
                        CommonUtil.sendMsgWithoutData(Common.FbcPage, Common.MY_WM_COPY, Common.REC_MATRIX, 0);
                            break;
                        case 0x60:
                            CommonUtil.printAryByte("接收到Current scene返回===", recs);
                        // The preset name is recorded first and the scene data converted next,
                        // then all pages refresh. The all-save window is told only during a
                        // save-all or load-all, and the converter's current device is refreshed
                        // only when one is selected.
                        recConverter.convertAllSavePreset(hid);
                        recConverter.convertCurrentSceneData(hid, recs);
                        SendMsg2AllPageForRecall();
                        if(devManager.isSaveAll || devManager.isLoadALL){
                            CommonUtil.sendMsgWithoutData(Common.ALLSAVE_WINDOW, Common.MY_WM_COPY, Common.REC_CUR_SCENE,0);
                        }
                        if(devManager.curDevPos >= 0){
                           recConverter.FreshDevice(devManager.GetMainDev(devManager.curDevPos));   
                        }
                        
                        // If a recall resend was pending, the flag is cleared, and the ack lock is
                        // released and the overlay hidden 40 s later.
                        if(connect.getResendFlag(DanteConn.RESEND_RECALL)){
                            connect.changeBool(DanteConn.RESEND_RECALL,false);
                            CommonUtil.InvokeDelayTask(()=>
                                {
                                    connect.FreshAckLock(false);
                                    CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.MAIN_BTN_CHANGE, 0);
                                },40000);
                           
                        }
                        break;
                        case 0x89:
                            CommonUtil.printAryByte("接收到Lock返回===", recs);
                        recConverter.convertLockData(recs);
                        CommonUtil.sendMsgWithoutData(Common.DEVICE_CONFIG_PAGE, Common.MY_WM_COPY, Common.REC_LOCK, 0);
                            break;
                        case 0x5F:
                        case 0x87:
                            // The unit answers a restore default (95) or factory reset (135) with its code.
                            connect.changeBool(CutCmdType.RESTORE_DEFAULT_FACTORY, false);
                            connect.FreshAckLock(false);
                            CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.RESTORE_SUCCESS_LOAD, 1);
                            break;
                        case 0x61:
                            CommonUtil.printAryByte("接收到Device_Save_Preset_Name返回===", recs);
                        recConverter.convertDevPresetNameData(this,appID, hid,recs);
                        CommonUtil.sendMsgWithoutData(Common.SAVE_LOAD_COPY_PAGE, Common.MY_WM_COPY, Common.REC_PRESETNAME,0);
                            break;
                        case 0x5A:
                            CommonUtil.printAryByte("接收到Change_Channel_Name返回===", recs);
                            // Byte 12 selects the channel group and byte 11 is a 1-based channel.
                            // Type 0 maps channel 3 to slot 2, and any other type adds 12, so
                            // channel 3 becomes slot 14. That slot goes to the gain, matrix and RC
                            // pages.
                            int type = datas[12];
                            int pos = type == 0 ? datas[11] - 1 : datas[11] - 1 + 12;
                        recConverter.convertChannelNameData(recs);
                        CommonUtil.sendMsgWithoutData(Common.GAIN_PAGE, Common.MY_WM_COPY, Common.RESET_CH_NAME, pos);
                        CommonUtil.sendMsgWithoutData(Common.MATRIX_PAGE, Common.MY_WM_COPY, Common.RESET_CH_NAME, pos);
                        CommonUtil.sendMsgWithoutData(Common.RC_PAGE, Common.MY_WM_COPY, Common.RESET_CH_NAME, pos);
                            break;
                        case 0x58:
                            CommonUtil.printAryByte("接收到Change_Device_Name返回===", recs);
                        recConverter.convertDevNameData(recs); 
                        CommonUtil.sendMsgWithoutData(Common.SYSTEM_PAGE, Common.MY_WM_COPY, Common.RESET_DEV_NAME, 0);
                        CommonUtil.sendMsgWithoutData(Common.DEVICE_CONFIG_PAGE, Common.MY_WM_COPY, Common.RESET_DEV_NAME, 0);
                        CommonUtil.sendMsgWithoutData(Common.DEVICE_INFO_PAGE, Common.MY_WM_COPY, Common.RESET_DEV_NAME, 0);
                            break;
                        case 0x6E:
                            CommonUtil.printAryByte("接收到F_FBC_SET返回===", recs);
                        recConverter.convertFbcSetData(recs);
                        CommonUtil.sendMsgWithoutData(Common.FbcPage, Common.MY_WM_COPY, Common.REC_FBC_SET, 0);
                            break;
                        case 0x70:
                            CommonUtil.printAryByte("接收到F_FBC_DYN返回===", recs);
                              recConverter.convertFbcDynData(recs);
                              CommonUtil.sendMsgWithoutData(Common.FbcPage, Common.MY_WM_COPY, Common.REC_FBC_DYN, 0);
                            break;
                        case 0x66:
                            CommonUtil.printAryByte("接收到F_Export_2_PC返回===", recs);
                            recConverter.convertExport2PcData(recs);
                            CommonUtil.sendMsgWithoutData(Common.SAVE_LOAD_COPY_PAGE, Common.MY_WM_COPY, Common.RESTORE_EXPORT2PC_DATA, 0);
                            break;
                        case 0x69:
                            CommonUtil.printAryByte("接收到F_IMP_TO_DEV===", recs);

                            break;
                        case 0x6A:
                            CommonUtil.printAryByte("接收到F_IMP_TO_DEV_REC返回===", recs);
                        recConverter.convertImport2DevData(recs);
                        CommonUtil.sendMsgWithoutData(Common.SAVE_LOAD_COPY_PAGE, Common.MY_WM_COPY, Common.RESTORE_IMP2DEV_DATA, 0);
                            break;
                        case 0x9C:
                            CommonUtil.printAryByte("接收到Config ID返回===", recs);
                        recConverter.convertConfigIDData(this,ip, recs);
                        CommonUtil.sendMsgWithoutData(Common.DEVICE_INFO_PAGE, Common.MY_WM_COPY, Common.REC_CONFIGID, 0);
                        CommonUtil.sendMsgWithoutData(Common.DEVICE_CONFIG_PAGE, Common.MY_WM_COPY, Common.REC_CONFIGID, 0);
                            break;
                        case 0x63:
                            recConverter.convertMeterData(recs);
                        CommonUtil.sendMsgWithoutData(Common.GAIN_PAGE, Common.MY_WM_COPY, Common.REC_METER, 0);
                        CommonUtil.sendMsgWithoutData(Common.DSP_PAGE, Common.MY_WM_COPY, Common.REC_METER, 0);
                        break;
                    case 0x6F:
                            CommonUtil.printAryByte("接收到FBC STATUS返回===", recs);
                        recConverter.convertFbcStatsData(recs);
                        CommonUtil.sendMsgWithoutData(Common.FbcPage, Common.MY_WM_COPY, Common.REC_FBC_STATUS, 0);
                            break;
                        case 0xA8:
                            CommonUtil.printAryByte("接收到F_VOL_PRIORITY返回===", recs);
                            recConverter.convertVolumePriority(recs);
                            CommonUtil.sendMsgWithoutData(Common.DSP_PAGE,Common.MY_WM_COPY,Common.REC_VOL_PRIORITY,0);
                            break;
                        case 0xA9:
                            CommonUtil.printAryByte("接收到F_STOP_METER返回===", recs);
                            break;
                        case 0xAC:
                                // Both emergency flags are cleared before conversion, and the
                                // emergency window then gets EMG_CLOSE with devManager.emgFlag.
                                if (devManager.emgLoadFlag) {
                                    devManager.emgLoadFlag = false;
                                }
                                if (devManager.emgSaveFlag) {
                                   devManager.emgSaveFlag = false;
                                }
                            CommonUtil.printAryByte("接收到Emergency out返回===", recs); 
                            recConverter.convertEmergencyOutData(appID,hid,ip, recs);
                            CommonUtil.sendMsgWithoutData(Common.NAME_EMERGENCY_WINDOW, Common.MY_WM_COPY, Common.EMG_CLOSE,devManager.emgFlag);                      
                            break;
                }
            }
            else
            {
                switch (cmdType)
                {
                    
                    case 0x52:
                        // An ack from a non-matrix unit updates that unit's ack count by IP, appID
                        // and hid.
                        recConverter.convertRecAckCountData(ip,appID,hid);
                        break;
                    case 0x03:
                        // Sub-device all-info is used only when it comes from the selected sub
                        // device's AppId; RIO_200 replies also update names and its IO page.
                        if(devManager.curSubDevice != null){
                            if(devManager.curSubDevice.AppId == appID){
                                CommonUtil.printAryByte("接收到Sub All info 返回===", recs);
                                if (appID == DeviceManager.RIO_200_ID) {
                                    recConverter.convertSubDevNameData(this, appID, hid, recs);
                                    CommonUtil.sendMsgWithoutData(Common.R_IO822_PAGE, Common.MY_WM_COPY,
                                                      Common.REFRESH_DEV_IO, hid);
                                    }
                                CommonUtil.sendMsgWithoutData(Common.DEVICE_CONFIG_PAGE, Common.MY_WM_COPY, Common.REFRESH_DEV_IO, 0);
                                CommonUtil.sendMsgWithoutData(Common.DEVICE_INFO_PAGE, Common.MY_WM_COPY, Common.REFRESH_DEV_IO, 0);
                            }
                        }
                        
                        break;                    
                    
                    case 0x60:
                        CommonUtil.printAryByte("接收到Sub F_CURRENT_SCEN 返回===", recs);  
                        // RVC1000 and RVA_200 scene replies go to the all-save window during a
                        // save-all or load-all and to the RC page otherwise. RVC100D clears resend
                        // flag 1, records the preset and always updates its page.
                        if (appID == DeviceManager.RVC1000_ID || appID == DeviceManager.RVA_200_ID)
                        {
                            if (devManager.isSaveAll || devManager.isLoadALL)
                            {
                                recConverter.convertAllSavePreset(hid);
                                recConverter.convertRcPageRecallData(this, appID, hid, recs);                               
                                CommonUtil.sendMsgWithoutData(Common.ALLSAVE_WINDOW, Common.MY_WM_COPY, Common.REC_CUR_SCENE, 0);
                            }
                            else {
                                recConverter.convertRcPageRecallData(this, appID, hid, recs);
                                CommonUtil.sendMsgWithoutData(Common.RC_PAGE, Common.MY_WM_COPY, Common.REC_CUR_SCENE, 0);
                            }
                            

                        }                       
                        else if (appID == DeviceManager.RVC100D_ID) {
                                connect.changeBool(1,false);
                                recConverter.convertAllSavePreset(hid);
                                recConverter.convertRctPageRecallData(this, appID, hid, recs);
                                CommonUtil.sendMsgWithoutData(Common.RCT_PAGE, Common.MY_WM_COPY, Common.REC_CUR_SCENE, hid);
                                if (devManager.isSaveAll || devManager.isLoadALL)
                                {
                                    CommonUtil.sendMsgWithoutData(Common.ALLSAVE_WINDOW, Common.MY_WM_COPY, Common.REC_CUR_SCENE, 0);
                                }
                        }
                        // After any sub-device scene reply the overlay is hidden and both device
                        // pages refresh.
                        CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.MAIN_BTN_CHANGE, 0);
                        CommonUtil.sendMsgWithoutData(Common.DEVICE_CONFIG_PAGE, Common.MY_WM_COPY, Common.REFRESH_DEV_IO, 0);
                        CommonUtil.sendMsgWithoutData(Common.DEVICE_INFO_PAGE, Common.MY_WM_COPY, Common.REFRESH_DEV_IO, 0);
                        break;                    
                    case 0x96:
                        CommonUtil.printAryByte("接收到Sub F_RM800_BASIC 返回===", recs);
                        recConverter.convertRMBasicData(this, appID, hid, recs);
                        CommonUtil.sendMsgWithoutData(Common.M800_RM_PAGE, Common.MY_WM_COPY, Common.REC_SUB_M800_BASIC, hid);
                        CommonUtil.sendMsgWithoutData(Common.DEVICE_CONFIG_PAGE, Common.MY_WM_COPY, Common.REC_SUB_M800_BASIC, 0);
                        CommonUtil.sendMsgWithoutData(Common.DEVICE_INFO_PAGE, Common.MY_WM_COPY, Common.REC_SUB_M800_BASIC, 0);
                        break;
                    case 0x97:
                        CommonUtil.printAryByte("接收到Sub F_RM800_ZONE_1 返回===", recs);
                        recConverter.convertRMZoneData(cmdType, this, appID, hid, recs);
                        CommonUtil.sendMsgWithoutData(Common.M800_RM_PAGE, Common.MY_WM_COPY, Common.REC_SUB_M800_ZONE, 0);
                        break;
                    case 0x98:
                        // The preset is recorded before zone conversion, so the all-save window
                        // sees it when notified.
                        recConverter.convertAllSavePreset(hid);
                        recConverter.convertRMZoneData(cmdType, this, appID, hid, recs);
                        CommonUtil.sendMsgWithoutData(Common.M800_RM_PAGE, Common.MY_WM_COPY, ConstString.CMD_WND_SELECT_GET_M800PRE, 0);
                        if (devManager.isSaveAll || devManager.isLoadALL)
                        {
                            CommonUtil.sendMsgWithoutData(Common.ALLSAVE_WINDOW, Common.MY_WM_COPY, Common.REC_CUR_SCENE, 0);
                        }
                        CommonUtil.printAryByte("接收到Sub F_RM800_ZONE_2 返回===", recs);
                        break;
                }
            }            
        }

        public void SendMsg2AllPageForRecall(){
            // Broadcasts FRESH_RECALL to this window and nine pages; this window's own copy
            // updates the current-preset label.
            CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.FRESH_RECALL, 0);
            CommonUtil.sendMsgWithoutData(Common.DEVICE_CONFIG_PAGE, Common.MY_WM_COPY, Common.FRESH_RECALL, 0);
            CommonUtil.sendMsgWithoutData(Common.DEVICE_INFO_PAGE, Common.MY_WM_COPY, Common.FRESH_RECALL, 0);
            CommonUtil.sendMsgWithoutData(Common.DSP_PAGE, Common.MY_WM_COPY, Common.FRESH_RECALL,0);
            CommonUtil.sendMsgWithoutData(Common.MATRIX_PAGE, Common.MY_WM_COPY, Common.FRESH_RECALL, 0);
            CommonUtil.sendMsgWithoutData(Common.GAIN_PAGE, Common.MY_WM_COPY, Common.FRESH_RECALL, 0);
            CommonUtil.sendMsgWithoutData(Common.DUCKER_PAGE, Common.MY_WM_COPY, Common.FRESH_RECALL, 0);
            CommonUtil.sendMsgWithoutData(Common.SYSTEM_PAGE, Common.MY_WM_COPY, Common.FRESH_RECALL, 0);
            CommonUtil.sendMsgWithoutData(Common.AUTOMIXER_PAGE, Common.MY_WM_COPY, Common.FRESH_RECALL, 0);
            CommonUtil.sendMsgWithoutData(Common.FbcPage, Common.MY_WM_COPY, Common.FRESH_RECALL, 0);
        }

        


        public int GetSubCMD(byte[] datas)
        {
            // Reads bytes 11 and 12 high byte first, so the frame must be at least 13 bytes;
            // RecByte only converts frames of 12 bytes or more.
            return datas[11] * 256 + datas[12];
        }
        public void dtInvoke(DispatcherObject obj, Action fdo)
        {
            // BeginInvoke queues the action on the object's dispatcher and returns without waiting
            // for it.
            obj.Dispatcher.BeginInvoke(fdo);
        }

        /// <summary>
        /// UDP回调函数
        /// </summary>
        private void OnUdpScanDevice(String ip,EventArgs e)
        {
            // Collects each IP the UDP scan reports; OnEndUdpScanDevice reads the list.
            devManager.AddIpAddress(ip);
        }
        private void OnEndUdpScanDevice(EventArgs e)
        {
            // With no IP found the overlay is just hidden. Otherwise a byte buffer is made per IP
            // before any FastTcpUtil starts, because RecFastByte finds its buffer by IP and
            // ignores bytes with none.
            if (devManager.ipLists.Count == 0)
            {
                CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.MAIN_BTN_CHANGE, 0);
            }
            else
            {
                devManager.ClearFastMap();
                for (int i = 0; i < devManager.ipLists.Count; i++)
                {
                    devManager.AddMapByte(devManager.ipLists[i]);
                }

                for (int i=0;i<devManager.ipLists.Count;i++)
                {
                    ConsoleUtil.Log("結束后的IP為：==========="+ devManager.ipLists[i]);
                    FastTcpUtil fastTcp  = new FastTcpUtil(devManager.ipLists[i]);
                    fastTcp.onFastEndEvent += new FastTcpUtil.onFastEnd(onFastEndEvent);
                    fastTcp.onFastReceiveEvent += new FastTcpUtil.onFastReceive(onFastReceiveConnect);
                    fastTcp.init();
                    fastTcp.startTcpConn();
                }

            }
        }
        #region --------------------Fast tcp通信机制--------------
        private void onFastEndEvent(int count,EventArgs e) {
            ConsoleUtil.Log("onFastEndEvent =====count========" + count+"====ipsize=="+ devManager.ipLists.Count);
            // count is the number of fast connections that have finished. When it equals the IP
            // count, the static counter is reset for the next scan, the details are converted, the
            // overlay hidden, pages told to identify and the list sorted, and the danteConn used
            // during the scan is closed.
            if (count >0 && count == devManager.ipLists.Count)
            {
                ConsoleUtil.Log("進入相等=====count========" + count);
                FastTcpUtil.count = 0;
                recConverter.ConvertDeviceDetailInfo();
                CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.MAIN_BTN_CHANGE, 0);
                CommonUtil.sendMsgWithoutData(Common.DEVICE_CONFIG_PAGE, Common.MY_WM_COPY, Common.MSG_IDENTY, 0);
                CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.SORT_DEVICE_LIST, 0);
                if(danteConn.conn)danteConn.closeSocket();
                
            }
        }
         private void onFastReceiveConnect(string ip, byte[] datas, EventArgs e) {
            for (int i = 0; i < datas.Length; i++) RecFastByte(ip, datas[i]);

            

        }

        private void RecFastByte(string ip, byte ch) {

            // Same framing rules as RecByte, but each IP has its own buffer, so replies from
            // several devices arriving at once are not mixed.
            List<byte> recCmd = devManager.GetMapByte(ip);
            if (recCmd != null)
            {
                if (recCmd.Count() == 0 && ch != 0x01)
                {
                    recCmd.Clear();
                }
                else if (recCmd.Count() == 1 && ch != 0x20)
                {
                    recCmd.Clear();
                }
                else if (recCmd.Count() == 2 && ch != 0x03)
                {
                    recCmd.Clear();
                }
                else {
                    recCmd.Add(ch);
                    if (recCmd.Count() > 11)
                    {
                        int lengh = recCmd[3] * 256 + recCmd[4];
                        if (recCmd.Count() >= lengh)
                        {
                            if (recCmd.Count() == lengh && recCmd[lengh - 1] == 0x40)
                            {
                                ConvertFastData(ip, recCmd);
                            }
                            recCmd.Clear();
                        }
                    }
                }
            }
           
                
        }

        #endregion
        private void Btn_Clear_All(Object sender, RoutedEventArgs e)
        {
        }


        private void ConvertFastData(String ip, List<byte> datas)
        {
            byte[] recs = datas.ToArray();
            int cmdType = recs[9] * 256 + recs[10];
            // Only all-info replies longer than 20 bytes are used; they register the matrix device
            // found at that IP.
            if (cmdType == 0x03)
            {
                if (recs.Count() > 20)
                {
                    CommonUtil.printAryByte("接收到ALL Dev Info的返回==="+ip+"=====",recs);
                    recConverter.convertMatrixDev(this,ip, recs);
                }
            }
        }
        /// <summary>
        /// 发生刷新命令
        /// </summary>
        public void SendCmdRefreshDevice(String content)
        {
            // The query goes out on the active link, followed by a 3 s wait for replies. The
            // continuation hides the overlay and posts COMM_DEV_REFRESH 1, which reaches this
            // window's handler and the two device pages. Demo mode sends nothing but still does
            // the posting.
            Task a = new Task(() =>
            {
                chManager.loadMsg = content;
                CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.MAIN_BTN_CHANGE, 1);
                if(Conn.mode == Conn.SINGLE_MODE){
                     if (connect.conn)
                    {
                        connect.NotifySendThread(command.DETECT_ALL_INFO());
                        Thread.Sleep(3000);
                    }
                }else if (Conn.mode == Conn.DANTE_MODE)
                {
                    danteConn.NotifySendMulThread(command.DANTE_ALL_INFO());
                    Thread.Sleep(3000);
                }
               
            });
            a.Start();
            Task.WhenAll(a).ContinueWith(t =>
            {
                CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.MAIN_BTN_CHANGE, 0);

                CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.COMM_DEV_REFRESH, 1);
                CommonUtil.sendMsgWithoutData(Common.DEVICE_INFO_PAGE, Common.MY_WM_COPY, Common.COMM_DEV_REFRESH, 1);
                CommonUtil.sendMsgWithoutData(Common.DEVICE_CONFIG_PAGE, Common.MY_WM_COPY, Common.COMM_DEV_REFRESH, 1);
            });
        }

        /// <summary>
        /// 显示加载条
        /// </summary>
        /// <param name="flag"></param>
        public void ShowLoading(bool flag)
        {
            ConsoleUtil.Log("进入关闭showloading...");
            // Disables and dims the main grid while loading so input is blocked; the ring's
            // IsActive follows the flag.
            gd_main.IsEnabled = !flag;
            gd_main.Opacity = (flag ? 0.7 : 1);
            sp_loading.Visibility = flag ? Visibility.Visible : Visibility.Hidden;
            progress_ring.IsActive = flag ? true : false;
        }


        /// <summary>
        /// model模式选择
        /// </summary>
        private void Mode_Select_Click(object sender, RoutedEventArgs e)
        {
            FirstWindow win = (FirstWindow)pageManager.GetWindow(PageManager.FIRST_CONFIG_WINDOW);
            // The main window is hidden, not closed, because closing it would exit the process.
            win.Show();
            this.Hide();
        }

        private void mSave_Click(object sender, RoutedEventArgs e)
        {
            // resave is true only for the length of the mSaveAs_Click call, including any modal
            // dialog it opens, and only when a file was opened or saved before.
            resave = sysFilePath != null;
            mSaveAs_Click(sender, e);
            resave = false;
        }

        public void ChangeLoadingContent(String content)
        {
            lb_load.Content = content;
        }

        public void SaveAllDialog(List<Device> devices){
                // With resave set, the devices overwrite sysFilePath without asking.
                if (resave)
                {
                    FileIOUtility.WriteToBinaryFile<List<Device>>(sysFilePath, devices);
                    return;
                }
                saveDlg.InitialDirectory = presetAllPath;
                saveDlg.Filter =devManager.devName+"SystemPreset File|*.MSPF";
                saveDlg.OverwritePrompt = true;
                // Clearing FileName stops the dialog from offering the last name; a chosen path
                // becomes sysFilePath for later saves.
                saveDlg.FileName="";
                if (saveDlg.ShowDialog() == true)
                {
                    string strp = saveDlg.FileName;
                    ConsoleUtil.Log("strp========="+strp);
                 FileIOUtility.WriteToBinaryFile<List<Device>>(strp, devices);
                    sysFilePath = strp;
                }
        }

        public void initDirectory()
        {
            try
            {
                // A failure to create the folder is only logged, so the dialogs may then start in
                // a folder that does not exist.
                if (!Directory.Exists(presetAllPath))
                {
                    Directory.CreateDirectory(presetAllPath);
                }
            }
            catch (Exception)
            {
                ConsoleUtil.Log("presetAllPath異常==" + presetAllPath);
            }
        }

        public void ResetLoadAllDemo(){
                // Clears the device data and selection first, then tells both device pages to
                // reset for demo content.
                ClearConnectData();
                 CommonUtil.sendMsgWithoutData(Common.DEVICE_INFO_PAGE, Common.MY_WM_COPY, Common.DEMO_PAGE_INIT, 0);
                CommonUtil.sendMsgWithoutData(Common.DEVICE_CONFIG_PAGE, Common.MY_WM_COPY, Common.DEMO_PAGE_INIT, 0);
         }
    

        private void Load_From_Device_Click(object sender, RoutedEventArgs e)
        {
            SendRecallLoading();  
        }

        private void Sync_Stop_Meter_Click(object sender, RoutedEventArgs e)
        {
            // Only mode 1 reacts. Tag 0 resyncs the meter with CONFIG_METER_STAT 1, and any other
            // tag asks first and then turns it off with CONFIG_METER_STAT 0. Either way the
            // overlay hides after 3 s.
            if (Conn.mode == 1)
            {
                Button tempSender = sender as Button;
                int tag = System.Convert.ToInt16(tempSender.Tag);
                if (tag == 0)
                {
                    chManager.loadMsg = "Sync Meter...";
                    CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.MAIN_BTN_CHANGE, 1);
                    CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.CONFIG_METER_STAT, 1);
                    CommonUtil.InvokeDelayTask(() =>
                    {
                        CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.MAIN_BTN_CHANGE, 0);
                    }, 3000);
                }
                else {
                    if (MessageBox.Show(hint_accelerate, "Ready to accelerate",MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        chManager.loadMsg = "Accelerating...";
                        CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.MAIN_BTN_CHANGE, 1);
                        CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.CONFIG_METER_STAT, 0);
                        CommonUtil.InvokeDelayTask(() =>
                        {
                            CommonUtil.sendMsgWithoutData(Common.NAME_MAIN_WINDOW, Common.MY_WM_COPY, Common.MAIN_BTN_CHANGE, 0);
                        }, 3000); 
                    }                 

                }

            }
        }


        /**
         * 清理数据
         */
        public void ClearConnectData()
        {
            devManager.ClearAll();
            // curDevPos -1 means no selection; the >= 0 checks throughout this window rely on it.
            // The current device falls back to the manager's INIT_POSITION entry.
            devManager.curDevPos = -1;
            devManager.curDevice = devManager.GetMainDev(DeviceManager.INIT_POSITION);
        }
    }
}
