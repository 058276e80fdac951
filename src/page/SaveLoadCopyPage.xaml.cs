/*
 * Runs the preset page of a WPF window. It saves, loads and deletes device preset slots and copies
 * one channel's settings to chosen channels. It also moves the whole preset memory between device
 * and PC in 4113-byte slices. Button handlers and Windows messages from MessageReceiver share the
 * Device in the device field, which is re-read from DeviceManager whenever the page becomes
 * visible. Device actions branch on Conn.mode: 0 sends through Connect only when connect.conn is
 * set, 1 sends through DanteConn with resend checks, and 2 is refused as demo or handled in
 * memory. Import and export advance one step per acknowledgement message received in
 * WindowMsg_receiverWndProc, until position 24 triggers the finishing steps.
 */
using CommLibrary;
using Lib.Controls;
using LanleVio.bean;
using LanleVio.page;
using LanleVio.Util;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Threading.Tasks;
using System.Windows;
using System.IO;
using CSFileIO;
using System.Threading;

namespace LanleVio.page
{
    /// <summary>
    /// Interaction logic for SaveLoadCopyPage.xaml
    /// </summary>
    public partial class SaveLoadCopyPage : System.Windows.Controls.Page
    {
        /// <summary>
        /// Texts stored in chManager.loadMsg just before MainWindow is sent COMMON_LOAD, passed in
        /// as the content argument of the send methods below.
        /// </summary>
        public const string SAVE_PRE = "Saving Preset...";
        public const string LOAD_PRE = "Loading Preset...";
        public const string COPY_PRE = "Copy Now...";

        /// <summary>
        /// Created once in initData and reused on every click; each caller sets folder and filter
        /// again before showing. saveDlg and openDlg serve preset files, the Mem pair serves memory
        /// files.
        /// </summary>
        private SaveFileDialog saveDlg;
        private SaveFileDialog saveMemDlg;
        private OpenFileDialog openDlg;
        private OpenFileDialog openMemDlg;

        /// <summary>
        /// Values of rdPos, matched against the radio button Tag in itemRadio_Click: DEV makes save
        /// and load act on device slots, PC on files under presetPath.
        /// </summary>
        public const int DEV = 0;
        public const int PC = 1;

        public int rdPos= DEV;

        /// <summary>
        /// Both folders sit under the application base directory and are created by initDirectory
        /// when missing.
        /// </summary>
        public String presetPath = AppDomain.CurrentDomain.BaseDirectory + "preset";
        public String memoryPath = AppDomain.CurrentDomain.BaseDirectory + "Memory";
        /// <summary>
        /// FreshStrFilter rewrites the label part from devManager.devName each time the page is
        /// shown but keeps the *.MCSP pattern, whose five-character extension loadBtn_Click strips
        /// from chosen names.
        /// </summary>
        public string strFilter = "M-8080DPreset File|*.MCSP";
        public static String FILE_MEMORY_Filter = "Memory File|*.Memy";

        /// <summary>
        /// STR_CUR_SELECT prefixes the two-digit slot number in FreshSelectStatus; STR_INPUT or
        /// STR_OUTPUT goes into tb_below depending on whether CopyPos is below 12.
        /// </summary>
        public const string STR_CUR_SELECT = "Current Select Preset Number is -- ";
        public const string STR_INPUT = "To Input Channel Selected Below :";
        public const string STR_OUTPUT = "To Output Channel Selected Below :";

        /// <summary>
        /// Items of chCpBox, so CopyPos is a combined index: 0–11 are input channels and 12–23 are
        /// output channels, whose index within their group is CopyPos − 12.
        /// </summary>
        public string[] IN_OUT = { "IN01", "IN02", "IN03", "IN04","IN05", "IN06", "IN07", "IN08",
                                    "IN09", "IN10", "IN11", "IN12",  "OUT01","OUT02","OUT03", "OUT04",
                                    "OUT05", "OUT06",  "OUT07","OUT08","OUT09", "OUT10", "OUT11", "OUT12"
                                  };

        private int timeCount = 0;

        public int prePos = 0;
        /// <summary>
        /// The twelve copy-target boxes, entry i being checkBtn_i; FreshCheckStatus,
        /// UpdateSelectALL and IsSelectCheck rely on this order matching device.CpSelection.
        /// </summary>
        private List<CheckBox> listChecks;
        private int selAllFlag = 0;

        /// <summary>
        /// Shared singletons taken in initData; the send methods choose Connect or DanteConn by
        /// Conn.mode.
        /// </summary>
        private ChannelManager chManager;
        private Command command;
        private Connect connect;
        private DanteConn danteConn;
        private DeviceManager devManager;
        /// <summary>
        /// Created under the name SaveLoadCopyPage, the same name this page uses when it posts
        /// messages 599 and MSG_PC_OP_SUCCESS to itself.
        /// </summary>
        private MessageReceiver m_MsgRecver;
        /// <summary>
        /// The device every handler reads and writes; replaced from devManager in initData,
        /// FreshPresetListItem and Visibility_Change_Event.
        /// </summary>
        private Device device;

        public SaveLoadCopyPage()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because initWidget looks up the named check boxes
            // and binds the list and combo controls.
            init();
        }

        public void initDirectory()
        {
            // A failure to create either folder is only logged; the dialogs later still open with
            // that path as their initial directory.
            try
            {
                if (!Directory.Exists(presetPath))
                {
                    Directory.CreateDirectory(presetPath);
                }
                if (!Directory.Exists(memoryPath))
                {
                    Directory.CreateDirectory(memoryPath);
                }
            }
            catch (Exception ee)
            {
                ConsoleUtil.Log("presetPath異常=="+ presetPath);
            }
        }

        public void init()
        {
            // initData must run first: initWidget binds device.preset.devPreNames and initEvent
            // hooks m_MsgRecver, both set up there.
            this.initData();
            this.initWidget();
            this.initEvent();
            initDirectory();
        }

        public void initData()
        {
            this.chManager = ChannelManager.getInstance();
            this.command = Command.getInstance();
            this.connect = Connect.getInstance();
            this.devManager = DeviceManager.getInstance();
            this.danteConn = DanteConn.getInstance();
            this.saveDlg = new SaveFileDialog();
            this.saveMemDlg = new SaveFileDialog();
            this.openDlg = new OpenFileDialog();
            this.openMemDlg = new OpenFileDialog();
            this.listChecks = new List<CheckBox>();
            this.m_MsgRecver = new MessageReceiver("SaveLoadCopyPage", null);
            // The device at curDevPos becomes the one whose preset names the list shows.
            device = devManager.GetMainDev(devManager.curDevPos);
        }

        public void initWidget()
        {
            string name = "";
            // Collects checkBtn_0 to checkBtn_11 by name; FindName with "as CheckBox" yields null
            // for a missing or differently typed element, which the later loops would then
            // dereference.
            for (int i = 0; i < 12; i++)
            {
                name = "checkBtn_" + i;
                CheckBox checks = this.FindName(name) as CheckBox;
                listChecks.Add(checks);
            }
            //初始化载入
            presetLstBox.ItemsSource = device.preset.devPreNames;
            chCpBox.ItemsSource = IN_OUT;
            // Runs before initEvent attaches CopySelectChangeEvent, so this first selection of
            // IN01 does not write device.CopyPos.
            chCpBox.setSelectindex(0);
        }

        public void initEvent()
        {
            chCpBox.SelectionChanged += new SelectionChangedEventHandler(CopySelectChangeEvent);
            this.m_MsgRecver.WndProc += new EventHandler<MessageEventArgs>(WindowMsg_receiverWndProc);

            // The page refreshes itself whenever it is shown instead of waiting for a message.
            this.IsVisibleChanged += Visibility_Change_Event;
        }

        public void FreshPresetListItem()
        {
            if (!devManager.isSaveAll)
            {   //如果不等于All save 則需刷新 不然 devlist 数据已经存到了devmanager.mainlist 中
                device = devManager.GetMainDev(devManager.curDevPos);
                // Rebinding plus Items.Refresh makes renamed entries appear even when the same
                // name list object is bound again.
                presetLstBox.ItemsSource = device.preset.devPreNames;
                presetLstBox.Items.Refresh();
            }
        }

        private void Visibility_Change_Event(Object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the change to visible refreshes; hiding the page does nothing.
            if ((Boolean)e.NewValue == true)
            {
                // Re-read first so that the filter, check boxes, combo selection and bottom text
                // below all describe the same device.
                device = devManager.GetMainDev(devManager.curDevPos);
                FreshStrFilter();//因为有可能在刷新期间会转换设备型号
                FreshDevCopySelectionPos();
                FreshTbCopy();
                UpdateBotCopyStatus();//刷新下面的状态区域
            }
        }

        //刷新Preset文件夹筛选条
        public void FreshStrFilter()
        {
            // With devName set, the label becomes devName followed by "Preset File".
            strFilter = devManager.devName + "Preset File|*.MCSP";
        }

        public void FreshDevCopySelectionPos()
        {
            for (int i=0;i<12;i++)
            {
                // Mirrors CpSelection into the boxes: 1 checks a box, any other value unchecks it.
                listChecks[i].IsChecked = device.CpSelection[i]==1?true:false;
            }
        }

        //私有函数
        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {

            // Only MY_WM_COPY is handled. lParam points to a COPYDATASTRUCT whose preWph carries
            // the command code and preWpl an argument, used by 599 as a slice position.
            if (e.Message == Common.MY_WM_COPY)
            {
                COPYDATASTRUCT mystr = new COPYDATASTRUCT();
                Type mytype = mystr.GetType();
                mystr = (COPYDATASTRUCT)System.Runtime.InteropServices.Marshal.PtrToStructure(e.lParam, mytype);
                // The cast keeps the low 16 bits of preWph before it is matched against the case
                // labels.
                ushort cmd = (ushort)mystr.preWph;
                switch (cmd)
                {
                    case Common.RESTORE_EXPORT2PC_DATA:
                        // Export acknowledgement: requests the area after device.expPos.
                        ContinueSendExpMsg(device.expPos);
                        break;
                    case Common.RESTORE_IMP2DEV_DATA:
                        //这里做批量导入
                        ContinueSendImpMsg(device.impPos,false);
                        break;
                    case 91:
                        // Acts on a preset save. Mode 0 connected and mode 1 send the save
                        // command; mode 0 without connection only renames the list entry at
                        // devPrePos to its PRE_FIX_TAB prefix plus tempName; mode 2 does nothing.
                        if (Conn.mode == 0)
                        {
                            if (connect.conn)
                            {
                                SendSavePreset(SAVE_PRE);
                            }
                            else
                            {//单机模式
                                Preset preset = device.preset;
                                preset.devPreNames[preset.devPrePos] = preset.PRE_FIX_TAB[preset.devPrePos] + preset.tempName;
                            }
                        }else if(Conn.mode == 1)
                        {
                            SendSavePreset(SAVE_PRE);
                        }
                        break;
                    case 585:
                        // Resets copy state to IN01 with no targets, then redraws; ResetDefCopy
                        // must come first because the refreshes read CopyPos and CpSelection.
                        ResetDefCopy();
                        UpdateBotCopyStatus();
                        FreshDevCopySelectionPos();
                        FreshTbCopy();
                        break;
                    case Common.REC_PRESETNAME:
                        FreshPresetListItem();
                        break;
                    case 590:

                        break;
                    case Common.RECALL_WHEN_IMPORTPRESET:
                        // Resends the current import slice after 500 ms on a background task, with
                        // isResend true so mode 1 clears the device buffer first; errors are only
                        // logged.
                        Task.Factory.StartNew(() => {
                            try
                            {
                                Thread.Sleep(500);
                                ContinueSendImpMsg(device.impPos,true);
                            }
                            catch (Exception ee)
                            {
                                ConsoleUtil.Log(ee.StackTrace.ToString());
                            }
                        });
                        break;
                    case 599:
                        // Starts the timeout watch for the slice position carried in preWpl.
                        int impPos = mystr.preWpl;
                        IdentyImpStatus(Conn.mode, impPos);
                        break;
                    case BaseConn.MSG_PC_OP_SUCCESS:
                        // Posted by ContinueSendExpMsg when an export ends; switches meter sending
                        // back on.
                        ControlMeterSend(1);
                        break;
                }
            }
        }

        //重初始化copy相关数据
        public void ResetDefCopy()
        {
            for (int i = 0; i < 12; i++)
            {
                // Only device fields are reset; the caller updates the controls, as case 585 does.
                device.CpSelection[i] = 0;
            }
            device.CopyPos =0;
            device.CopyAllSel = 0;
        }

        //刷新底部状态
        public void UpdateBotCopyStatus()
        {
            // Example: CopyPos 14 (OUT03) shows STR_OUTPUT and disables box 2, so the source
            // channel cannot be its own copy target.
            if (device.CopyPos < 12)
            {
                tb_below.Text = STR_INPUT;
            }
            else
            {
                tb_below.Text = STR_OUTPUT;
            }
            FreshCheckStatus(device.CopyPos < 12 ? device.CopyPos : device.CopyPos - 12);
        }
        //刷新工具栏 copya-I01的状态
        public void FreshTbCopy()
        {
            // CopyPos is a 0–23 index into IN_OUT, so it maps directly to the combo index.
            chCpBox.setSelectindex(device.CopyPos);
        }

        //发送保存指令
        public void SendSavePreset(string content)
        {
           
            // The save command carries preset.devPrePos and preset.tempName, so both must be set
            // before this runs.
            Preset preset = device.preset;
            chManager.loadMsg = content;
            // MainWindow gets COMMON_LOAD with 1 before sending and with 0 when the work ends.
            CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 1);
            if (Conn.mode == 0)
            {
                //控制apos程序，获取稳定状态
                Task taskSave = new Task(() => {
                    if (Conn.mode == 0)
                    {
                        connect.FreshAckLock(true);
                        connect.NotifySendThread(command.CMD_SAVE_PRESET(preset.devPrePos, preset.tempName));
                        Thread.Sleep(12000);
                        connect.FreshAckLock(false);
                    }
                });
                taskSave.Start();
                // WhenAll over a single task continues after it ends, whether it finished or
                // faulted, so COMMON_LOAD 0 is always posted in mode 0.
                Task.WhenAll(taskSave).ContinueWith(t => {
                    CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 0);
                });
            }else if(Conn.mode == 1)
            {
                // Mode 1 sends once and passes CheckResend a code of 5, the same command and
                // 15000; this method itself posts no COMMON_LOAD 0 on this path.
                danteConn.FreshAckLock(true);
                danteConn.NotifySendThread(command.CMD_SAVE_PRESET(preset.devPrePos, preset.tempName));
                danteConn.CheckResend(5,command.CMD_SAVE_PRESET(preset.devPrePos, preset.tempName),15000);
            }
        }

        public void ContinueSendImpMsg(int pos,bool isResend)
        {
            // pos is the slice just acknowledged, and slice pos+1 is copied from expBuffer at
            // (pos+1) × 4113; for example, pos 0 copies bytes 4113–8225. Slices run 0–24, 25 in
            // all (25 × 4113 = 102825 bytes), so pos 24 leads to the finishing branch.
            ConsoleUtil.Log("POS================" + pos);
            // Progress uses pos itself, so pos 0 shows 4% and pos 23 shows 96%.
            chManager.loadMsg = "Importing : " + GetFinishPercent(pos);
            CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 2);
            if (pos < 24)
            {
                byte[] temp = new byte[4113];
                Array.Copy(device.expBuffer, (pos + 1) * 4113, temp, 0, temp.Length);
                if (Conn.mode == 0)
                {
                    if (connect.conn)
                    {
                        // Posts 599 with the new position before sending, which starts that
                        // slice's timeout watch.
                        CommonUtil.sendMsgWithoutData("SaveLoadCopyPage", Common.MY_WM_COPY, 599, pos+1);
                        connect.NotifySendThread(command.CMD_IMPORT_2_DEV(device, temp));
                    }
                }else if(Conn.mode == 1)
                {
                    // Mode 1 cuts and queues slice pos+1 on a background task; isResend decides
                    // whether the device buffer is cleared first.
                    Start2SendImp(false, isResend, pos+1);
                }
            }
            else
            {   //发送带有callback的EMG 需要写到后面
                //当导入PC到Device中后，需要发送EMG CALLBACK和
                //state   notify
                Task.Factory.StartNew(()=> {
                    // Mode 0 restores both EMG selections from the buffer tail, then releases the
                    // ack lock and waits 2 s. It sends a recall and waits 7 s, sends EMG out for
                    // Gpi 0 and, 2 s later, Gpi 1, and then hides the loading state. Mode 1 also
                    // clears the DanteConn queue and all import state, and sends the two EMG outs
                    // before the recall. It finally switches meters back on.
                    if (Conn.mode == 0)
                    {
                        //补充完那些邪门数据
                        copyEmg2Send(device);
                        connect.FreshAckLock(false);
                        Thread.Sleep(2000);
                        connect.NotifySendThread(command.CMD_RECALL() );
                        Thread.Sleep(7000);
                        //1.发送gpi1
                        Gpi gpi = device.Gpi[0];
                        ConsoleUtil.Log("发送emg out recall hou");
                        connect.NotifySendThread(command.CMD_EMG_OUT(0, gpi));
                        Thread.Sleep(2000);
                        //2.发送gpi2
                        Gpi gpi2 = device.Gpi[1];
                        connect.NotifySendThread(command.CMD_EMG_OUT(1, gpi2));
                        CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 0);
                    }else if(Conn.mode == 1)
                    {
                        copyEmg2Send(device);
                        //这里确保数据已经接收完无误后清除数据
                        danteConn.ClearAll();
                        // Import positions are reset here only in mode 1; mode 0 leaves them until
                        // the next SendImport2Dev.
                        devManager.impPos = 0;
                        device.impPos = 0;
                        devManager.ClearImpStatus();
                        danteConn.FreshAckLock(false);
                        Thread.Sleep(7000);
                        danteConn.NotifySendMulThread(command.CMD_EMG_OUT(0, device.Gpi[0]));
                        Thread.Sleep(2000);
                        danteConn.NotifySendMulThread(command.CMD_EMG_OUT(1, device.Gpi[1]));
                        Thread.Sleep(2000);
                        danteConn.NotifySendMulThread(command.CMD_RECALL());
                        Thread.Sleep(4000);
                        CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 0);
                        ControlMeterSend(1);
                    }
                });
            }
        }

        public void copyEmg2Send(Device device)
        {
            // Reads the region right after the 25 slices, starting at offset 102825. For each of
            // the two Gpi entries it stores 16 × 12 bytes into emgOutSel[p][i, j], 384 bytes in
            // all. expBuffer must therefore hold at least 103209 bytes, or the index throws.
            int pos = 102825;
            for (int p = 0; p < 2; p++)
            {
                Gpi newGpi = device.Gpi[p];
                for (int i = 0; i < 16; i++)
                {
                    for (int j = 0; j < 12; j++)
                    {
                        newGpi.emgOutSel[p][i, j] = device.expBuffer[pos++];
                    }
                }
            }
        }

        //pos-代表第几个预设区域 共24个
        public void ContinueSendExpMsg(int pos)
        {
            // pos counts areas already received, and area pos+1 is requested next. For example,
            // SendExport2Dev asks for area 0; a call with pos 0 then requests area 1 and shows 8%.
            // pos 24 means all 25 areas are in.
            if (pos < 24)
            {
                //激活显示状态条
                chManager.loadMsg = "Exporting : " + GetFinishPercent(pos+1);
                CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 2);
                if (Conn.mode == 0)
                {
                    if (connect.conn)
                    {
                        connect.NotifySendThread(command.CMD_EXP_TO_PC(pos+1));
                        IdentyExpStatus(pos+1);
                    }
                }else if(Conn.mode == 1)
                {
                    // Mode 1 empties the DanteConn queue first so only this single request is
                    // queued before the timer with code 102 starts.
                    danteConn.ClearAll();
                    byte[] data = command.CMD_EXP_TO_PC(pos + 1);
                    danteConn.AddCmd(data);
                    danteConn.executeMulLongTimer(102);
                }
            }else
            {//导完了
                // Only mode 1 takes an ack lock for export (in SendExport2Dev), so only it is
                // released here.
                if (Conn.mode == 1)
                {
                    danteConn.FreshAckLock(false);
                }
                Task.Factory.StartNew(() =>
                {
                    CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 0);
                    // Posting MSG_PC_OP_SUCCESS back to this page switches meters on through
                    // ControlMeterSend(1).
                    CommonUtil.sendMsgWithoutData("SaveLoadCopyPage", Common.MY_WM_COPY, BaseConn.MSG_PC_OP_SUCCESS, 0);
                    // expPos is reset before the question is asked, so the next export starts at
                    // area 0 whatever the answer.
                    device.expPos = 0;
                    danteConn.ClearAll();
                    if (MessageBox.Show("Do you want to save the export file ?", "Confirmation", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {   //导出完成到存储
                        saveMemDlg.InitialDirectory = memoryPath;
                        saveMemDlg.Filter = FILE_MEMORY_Filter;
                        saveMemDlg.OverwritePrompt = true;
                        // The whole expBuffer is written unchanged, in the layout
                        // Import_Memory_Btn_Click reads back.
                        CommonUtil.Echo(this, () =>
                        {   //接收数据
                            bool? result = saveMemDlg.ShowDialog();
                            if (result == true)
                            {
                                string path = saveMemDlg.FileName;
                                IOBinaryOperation.writeBinaryToFile(path, device.expBuffer);
                            }
                        });
                    }
                });
            }
        }

        public void saveEmgData(Device device, byte[] datas)
        {
            // Copies datas[0..208] into expBuffer[102825..103033], 209 bytes in the region
            // copyEmg2Send reads from; datas must hold at least 209 bytes.
            for (int i = 102825, k = 0; i < 103034; i++, k++)
            {
                device.expBuffer[i] = datas[k];
            }
        }

        //选择下哪条
        private void CopySelectChangeEvent(object sender, SelectionChangedEventArgs e)
        {
            TComboBox sd = sender as TComboBox;
            // Stores the new combo index before redrawing, unlike UpdateBotCopyStatus. Example:
            // choosing OUT01 (index 12) shows STR_OUTPUT and disables box 0.
            device.CopyPos = sd.SelectedIndex;
            if (device.CopyPos < 12)
            {
                tb_below.Text = STR_INPUT;
            }
            else
            {
                tb_below.Text = STR_OUTPUT;
            }
            FreshCheckStatus(device.CopyPos < 12 ? device.CopyPos : device.CopyPos - 12);
        }



        private void ExportMemoryToLocalBtn_Click(object sender, RoutedEventArgs e)
        {

        }

        private void importMemoryToDevBtn_Click(object sender, RoutedEventArgs e)
        {

        }


        //选择 单击内存内的项
        private void pLstBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection gives -1, which is still stored in prePos before returning; the
            // load and delete handlers test for it.
            prePos = presetLstBox.SelectedIndex;
            if (prePos == -1)
            {
                return;
            }
            ConsoleUtil.Log("prePos======="+prePos);
            // devPrePos is the slot that the save, load and delete commands send, so it follows
            // the list selection.
            device.preset.devPrePos = prePos;
            FreshSelectStatus(prePos);
        }

        //底部区域标签说明。刷新memory内的数位
        public void FreshSelectStatus(int pos)
        {
            // Shows the 1-based slot number with two digits: pos 0 gives 01, pos 8 gives 09, pos 9
            // gives 10.
            string finalStr = pos < 9 ? ("0" + (pos + 1)) : (pos+1).ToString();
            edCpyPreStatus.Text = STR_CUR_SELECT + finalStr;
        }

        //发送加载设备预设
        public void SendLoadDevicePreset(string content)
        {
            // Mode 0 holds the ack lock for a fixed 7 s after the load command, then the
            // continuation posts COMMON_LOAD 0. Mode 1 works on a background task: it posts
            // CONFIG_METER_STAT, waits 1 s, sends the load and passes the same command to
            // CheckResend with 4 and 8000.
            Preset preset = device.preset;
            chManager.loadMsg = content;
            CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 1);
            if (Conn.mode == 0)
            {
                //控制apos程序，获取稳定状态
                Task taskLoad = new Task(() => {
                    if (Conn.mode == 0)
                    {
                        connect.FreshAckLock(true);
                        connect.NotifySendThread(command.CMD_LOAD_PRESET(preset.devPrePos));
                        Thread.Sleep(7000);
                        connect.FreshAckLock(false);
                    }
                });
                taskLoad.Start();
                Task.WhenAll(taskLoad).ContinueWith(t => {
                    CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 0);
                });
            }else if(Conn.mode == 1)
            {
                Task.Factory.StartNew(() => {
                    danteConn.FreshAckLock(true);
                    CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.CONFIG_METER_STAT, 0);
                    Thread.Sleep(1000);
                    danteConn.NotifySendMulThread(command.CMD_LOAD_PRESET(preset.devPrePos));//这里乘以二等于 mc2:2 recall:4
                    danteConn.CheckResend(4,command.CMD_LOAD_PRESET(preset.devPrePos),8000);
                });
            }
        }

        //发送加载电脑预设
        public void SendLoadPcPreset(string content,Device device)
        {
            // device has already been filled from the file by ResetChannel in loadBtn_Click, so
            // the command is built from those values.
            Preset preset = device.preset;
            chManager.loadMsg = content;
            CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 1);

            if (Conn.mode == 0)
            {
                //控制apos程序，获取稳定状态
                Task.Factory.StartNew(()=> {
                    // Mode 0 sends the preset, pauses 5 s, sends volume priority, pauses 1 s, then
                    // releases the lock and posts COMMON_LOAD 0. If anything throws first, the
                    // exception is only logged and COMMON_LOAD 0 is not posted.
                    try
                    {
                        connect.FreshAckLock(true);
                        connect.NotifySendThread(command.CMD_PC_PRESET_LOAD(device));
                        Thread.Sleep(5000);
                        connect.NotifySendThread(command.CMD_VOL_PRIORITY(device.VolPriority));
                        Thread.Sleep(1000);
                        connect.FreshAckLock(false);
                        CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 0);
                    }
                    catch (Exception e)
                    {
                        ConsoleUtil.Log(e.StackTrace.ToString());
                    }   
                });
            }
            else if (Conn.mode == 1)
            {
                // Mode 1 splits the command into nine chunks with code 93 and queues them. The 1 s
                // Sleep runs on the calling thread before executeMulTimer(93) starts sending.
                danteConn.FreshAckLock(true);
                byte[] temp = command.CMD_PC_PRESET_LOAD(device);
                danteConn.changeBool(20, true);
                for (int i = 0; i < 9; i++)
                {
                    danteConn.AddCmd(command.GetCutSendData(devManager.curDevice, 93, temp, i));
                }
                try
                {
                    CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.CONFIG_METER_STAT, 0);
                    Thread.Sleep(1000);
                    danteConn.executeMulTimer(93);
                }
                catch(Exception e)
                {
                    ConsoleUtil.Log(e.StackTrace.ToString());
                }
            }
        }

        //判断预设是否是空文件
        public bool IsEmptyPre(int pos, Preset preset)
        {
            // A slot counts as empty when its trimmed list name equals its PRE_FIX_TAB prefix
            // followed by "Empty". The prefix is indexed by pos but the name by the prePos field;
            // loadBtn_Click passes prePos, so both point at the same slot.
            string empty = preset.PRE_FIX_TAB[pos] + "Empty";
            string select = preset.devPreNames[prePos].Trim();
            if (empty.Equals(select))
                return true;
            else
                return false;
        }

        private void loadBtn_Click(object sender, RoutedEventArgs e)
        {
            // Device branch: demo mode is refused, a selected non-empty slot and a Yes answer are
            // required, and in mode 0 nothing is sent without a connection.
            if (rdPos == DEV)
            {
                if (Conn.mode == 2)
                {
                    MessageBox.Show("Current mode is demo , no real device to save");
                    return;
                }
                Preset preset = device.preset;

                if (prePos >= 0)
                {
                    if (!IsEmptyPre(prePos, preset))
                    {
                        if (MessageBox.Show("Do you want to load preset-->" +
                            preset.devPreNames[prePos].Trim() + " ?", "Preset Load", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            if (Conn.mode == 0)
                            {
                                if (connect.conn)
                                {
                                    SendLoadDevicePreset(LOAD_PRE);   
                                }

                            }
                            else if (Conn.mode == 1)
                            {
                                SendLoadDevicePreset(LOAD_PRE);
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show("Current select preset is empty !");
                    }
                }
                else
                {
                    MessageBox.Show("Please select one preset to load first !");
                }
            }
            else
            {
                // PC branch: the chosen file replaces the device's settings, then the result is
                // pushed to the device or, in demo mode, to the other pages.
                openDlg.InitialDirectory = presetPath;
                openDlg.Filter = strFilter;
                openDlg.CheckFileExists = true;
                bool? result = openDlg.ShowDialog();
                if (result == true)
                {
                    string filepath = openDlg.FileName;
                    ConsoleUtil.Log("load file name is " + filepath);
                    if (File.Exists(filepath))
                    {
                        // Takes the text after the last backslash and drops its last five
                        // characters, the .MCSP extension; for example, "Hall.MCSP" becomes
                        // "Hall".
                        string[] lsts = filepath.Split('\\');
                        string name = lsts[lsts.Length - 1];
                        //去掉后缀.MCSP
                        string strp = name.Substring(0, name.Length- 5);
                        ConsoleUtil.Log("strp========="+ strp);
                        // The file holds a serialized Device. Its contents are applied to the
                        // existing device through ResetChannel instead of replacing the field, so
                        // bindings to device stay valid.
                        Device newDevice = FileIOUtility.ReadFromBinaryFile<Device>(filepath);


                        device.CurPresetName = strp;
                        device.ResetChannel(newDevice);

                        // Mode 0 without a connection keeps the loaded data locally and sends
                        // nothing; mode 2 keeps it and tells every page to redraw.
                        if (Conn.mode == 0)
                        {
                            if (connect.conn)
                            {
                                SendLoadPcPreset(LOAD_PRE, device);
                            }
                            else
                            {
                            }
                        }else if(Conn.mode == 1)
                        {
                            SendLoadPcPreset(LOAD_PRE, device);
                        }else
                        {
                            SendMsg2AllPageForRecall();
                        }
                    }
                    else
                    {
                        MessageBox.Show("Dismatch the factory presets,maybe the file has been damaged!");
                    }
                }
                else
                {
                }      
            }
        }

        //单机模式下的状态刷新做到这个函数中
        public void SendMsg2AllPageForRecall()
        {
            // Posts FRESH_RECALL to MainWindow and nine named pages so each redraws from the
            // changed device data.
            CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.FRESH_RECALL, 0);
            CommonUtil.sendMsgWithoutData("DeviceConfigPage", Common.MY_WM_COPY, Common.FRESH_RECALL, 0);
            CommonUtil.sendMsgWithoutData("DeviceInfoPage", Common.MY_WM_COPY, Common.FRESH_RECALL, 0);
            CommonUtil.sendMsgWithoutData("DspPage", Common.MY_WM_COPY, Common.FRESH_RECALL, 0);
            CommonUtil.sendMsgWithoutData("MatrixPage", Common.MY_WM_COPY, Common.FRESH_RECALL, 0);
            CommonUtil.sendMsgWithoutData("GainPage", Common.MY_WM_COPY, Common.FRESH_RECALL, 0);
            CommonUtil.sendMsgWithoutData("DuckerPage", Common.MY_WM_COPY, Common.FRESH_RECALL, 0);
            CommonUtil.sendMsgWithoutData("SystemPage", Common.MY_WM_COPY, Common.FRESH_RECALL, 0);
            CommonUtil.sendMsgWithoutData("AutoMixerPage", Common.MY_WM_COPY, Common.FRESH_RECALL, 0);
            CommonUtil.sendMsgWithoutData("FbcPage", Common.MY_WM_COPY, Common.FRESH_RECALL, 0);
        }

        private void saveBtn_Click(object sender, RoutedEventArgs e)
        {
            // Device branch: demo mode is refused, otherwise SavePresetWindow is shown modally;
            // this handler does nothing with its result. PC branch: the whole device is serialized
            // to the chosen file, the same type loadBtn_Click reads back.
            if (rdPos == DEV)
            {
                if (Conn.mode == 2)
                {
                    MessageBox.Show("Current mode is demo , no real device to save");

                    return;
                }
                //获取弹出窗口中的值
                SavePresetWindow sw = new SavePresetWindow();
                sw.ShowDialog();
            }
            else
            {
                saveDlg.InitialDirectory = presetPath;
                saveDlg.Filter = strFilter;
                saveDlg.OverwritePrompt = true;
                // Clearing the name stops the dialog from proposing the last saved file.
                saveDlg.FileName = "";//设置文件名
                bool? result = saveDlg.ShowDialog();
                if (result == true)
                {
                    string path = saveDlg.FileName;
                    FileIOUtility.WriteToBinaryFile<Device>(path, device, false);
                }
            }
        }

        private void deleteBtn_Click(object sender, RoutedEventArgs e)
        {

            if (Conn.mode == 2)
            {

                MessageBox.Show("Current mode is demo , no real device to delete");

                return;
            }
            Preset preset = device.preset;
            // The slot sent is devPrePos while the prompt shows devPreNames[prePos];
            // pLstBox_SelectionChanged keeps both equal.
            int pos = preset.devPrePos;

            if (prePos < 0)
            {
                MessageBox.Show("Please select one preset to delete first !");
                return;
            }
            if (MessageBox.Show("Do you want to Delete preset-->" +
           preset.devPreNames[prePos].Trim() + " ?", "Preset Delete", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                // Mode 0 sends only when connected and shows no loading state; mode 1 shows one
                // and passes CheckResend a code of 6 with 4000.
                if (Conn.mode == 0)
                {
                    if (connect.conn)
                    {
                        connect.NotifySendThread(command.CMD_DELETE_PRESET(pos));


                    }
                }
                else if (Conn.mode == 1)
                {
                    chManager.loadMsg = "Delete Now...";
                    CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 1);
                    danteConn.NotifySendThread(command.CMD_DELETE_PRESET(pos));
                    danteConn.CheckResend(6,command.CMD_DELETE_PRESET(pos), 4000);
                }
            }
        }

        //返回匹配字符串是否属于ascill码
        public bool isInAscllRange(string name)
        {
            // Returns true as soon as any character is printable ASCII (0x20–0x7E), and false only
            // when every character lies outside that range; an empty string returns true. Example:
            // "é1" returns true at '1'.
            char[] ch = name.ToCharArray();
            for(int i=0;i<ch.Length;i++)
            {
                int code = Convert.ToInt32(ch[i]);
                if (code >=0x20&&code<=0x7E)
                {
                    return true;
                }else
                {
                    if (i == ch.Length-1)
                    {
                        return false;
                    }
                }
            } 
            return true;
        }

        //rd
        private void itemRadio_Click(object sender, RoutedEventArgs e)
        {
            // Tag holds DEV (0) or PC (1); deleting applies only to device slots, so the button is
            // hidden in PC mode. Convert.ToInt16 throws if Tag is not numeric.
            RadioButton rd = sender as RadioButton;
            int pos=Convert.ToInt16(rd.Tag);
            rdPos = pos;
            deleteBtn.Visibility = pos == DEV ? Visibility.Visible : Visibility.Hidden;
        }

        //chk
        private void checkBtn_Click(object sender, RoutedEventArgs e)
        {
            CheckBox chk = sender as CheckBox;
            // Tag is the box's channel index 0–11, and the check state goes straight into
            // device.CpSelection.
            int pos = Convert.ToInt16(chk.Tag);
            device.CpSelection[pos] = chk.IsChecked == true ? 1 : 0;
        }

        /// <summary>
        /// Timeout watch for one export request. After 3.5 s on a background task it checks
        /// devManager.expStatus[pos]; if still false, it clears export status, hides the loading
        /// state and shows a failure message. Positions 24 and above are not watched, and a started
        /// watch is never cancelled.
        /// </summary>
        public void IdentyExpStatus(int pos)
        {
            if (pos < 24)
            {
                Task.Factory.StartNew(() => {
                    try
                    {
                        Thread.Sleep(3500);
                        if (!devManager.expStatus[pos])
                        {
                            ConsoleUtil.Log("false current expos=======" + pos);
                            devManager.ClearExpStatus();
                            CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 0);
                            CommonUtil.Echo(this, () =>
                            {
                                ConsoleUtil.Log("Show msg IdentyImpStatuss=======");
                                MessageBox.Show("Export all presets to device fail , please check and try again !");
                            });
                        }
                    }
                    catch (Exception e) {
                        ConsoleUtil.Log(e.StackTrace.ToString());
                        
                    }
                });
            }
        }

        /// <summary>
        /// Timeout watch for one import slice. It waits 19 s in mode 0, 25 s in mode 1 and 0 s
        /// otherwise. If devManager.impStatus[pos] is still false, it resets import counters and
        /// status, releases and clears DanteConn, switches meters on and reports failure. Position
        /// 24, the last slice, is not watched.
        /// </summary>
        public void IdentyImpStatus(int mode,int pos)
        {
            int time = 0;
            if (pos != 24)
            {
                Task.Factory.StartNew(() => {
                    try
                    {
                        if (mode == 0)
                        {
                            time = 19000;
                        }else if(mode == 1)
                        {
                            time = 25000;
                        }
                        Thread.Sleep(time);
                        if (!devManager.impStatus[pos])
                        {
                            ConsoleUtil.Log("false current impos=======" + pos);
                            devManager.resendTotal = 0;
                            devManager.impPos = 0;
                            devManager.ClearImpStatus();
                            danteConn.FreshAckLock(false);
                            danteConn.ClearAll();
                            ControlMeterSend(1);
                            CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 0);
                            CommonUtil.Echo(this, () =>
                            {
                                ConsoleUtil.Log("Show msg IdentyImpStatuss=======");
                                MessageBox.Show("Import all presets to device fail , please check and try again !");
                            });
                        }
                    }
                    catch (Exception e) {
                        ConsoleUtil.Log(e.StackTrace.ToString()); 
                    }
                });
            }
        }

        /// <summary>
        /// pos is the source channel within its group (0–11). Its box is dimmed to 0.7, unchecked,
        /// disabled and cleared in CpSelection so the source never becomes a target. Every other
        /// box is enabled again but keeps its checked state.
        /// </summary>
        public void FreshCheckStatus(int pos)
        {
            for (int i = 0; i < listChecks.Count; i++)
            {
                if (i == pos)
                {
                    listChecks[i].Opacity = 0.7;
                    listChecks[i].IsChecked = false;
                    listChecks[i].IsEnabled = false;
                    device.CpSelection[i] = 0;
                }
                else
                {
                    listChecks[i].Opacity = 1;
                    listChecks[i].IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Sets every box except index pos to flag (1 checked, 0 unchecked) and mirrors the same
        /// value into CpSelection.
        /// </summary>
        public void UpdateSelectALL(int flag,int pos)
        {
            for (int i=0;i<listChecks.Count;i++)
            {
                if (i!=pos)
                {
                    listChecks[i].IsChecked = flag==1?true:false;
                    device.CpSelection[i] = flag==1?1:0;
                }
            }
        }
       

        private void BtnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            // CopyAllSel toggles between 0 and 1, so repeated clicks alternate between selecting
            // and clearing all targets.
            device.CopyAllSel = device.CopyAllSel == 0 ? 1 : 0;
            UpdateSelectALL(device.CopyAllSel, device.CopyPos);
        }


        //发送批量复制
        public void SendCopyPreset(string content)
        {
            // The copy command gets the source index within its group, 0 for input or 1 for
            // output, and the twelve target flags. Example: CopyPos 15 (OUT04) sends 3 and 1. Mode
            // 0 holds the ack lock for a fixed 3 s; mode 1 passes CheckResend a code of 7 with
            // 4000.
            chManager.loadMsg = content;
            CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 1);
            if (Conn.mode == 0)
            {
                //控制apos程序，获取稳定状态
                Task taskCopy = new Task(() => {
                    connect.FreshAckLock(true);
                    connect.NotifySendThread(command.CMD_COPY(device.CopyPos < 12 ? device.CopyPos : device.CopyPos - 12, device.CopyPos < 12 ? 0 : 1, device.CpSelection));
                    Thread.Sleep(3000);
                    connect.FreshAckLock(false);
                });
                taskCopy.Start();
                Task.WhenAll(taskCopy).ContinueWith(t => {
                    CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 0);
                });
            }else if(Conn.mode == 1)
            {
                danteConn.FreshAckLock(true);
                danteConn.NotifySendThread(command.CMD_COPY(device.CopyPos < 12 ? device.CopyPos : device.CopyPos - 12, device.CopyPos < 12 ? 0 : 1, device.CpSelection));
                danteConn.CheckResend(7,command.CMD_COPY(device.CopyPos < 12 ? device.CopyPos : device.CopyPos - 12, device.CopyPos < 12 ? 0 : 1, device.CpSelection), 4000);
            }
        }

        /// <summary>
        /// Requires at least one target. Mode 0 connected and mode 1 send the copy to the device;
        /// mode 0 offline and mode 2 copy in memory with StartCopy and then post 509 with 502 to
        /// GainPage.
        /// </summary>
        private void BtnCopy_Click(object sender, RoutedEventArgs e)
        {
            //判断是否有选中
            if (IsSelectCheck())
            {
                if (MessageBox.Show("Are you sure to copy?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                {
                    //发送消息
                    if (Conn.mode == 0)
                    {
                        if (connect.conn)
                        {
                            SendCopyPreset(COPY_PRE);
                        }
                        else
                        {   //单机模式进行Copy操作
                            StartCopy();
                            CommonUtil.sendMsgWithoutData("GainPage", 502, 509, 0);
                        }
                    }else if(Conn.mode == 1)
                    {
                        SendCopyPreset(COPY_PRE);
                    }else
                    {
                        StartCopy();
                        CommonUtil.sendMsgWithoutData("GainPage", 502, 509, 0);
                    }
                }
            }
            else
            {
                //如果没有选择则提示
                MessageBox.Show("Please Select One Checkbox Channel To Copy ! ", "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        //导入导出内存至/来自设备
        private void Import_Memory_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Demo mode is refused. The whole file replaces device.expBuffer before importing
            // starts, and it must cover the 25 slices plus the 384 bytes copyEmg2Send reads, or
            // the later copies throw.
            if (Conn.mode == 2)
            {
                MessageBox.Show("Current mode is demo , Can not operate this");
                return;
            }
            openMemDlg.InitialDirectory = memoryPath;
            openMemDlg.Filter = FILE_MEMORY_Filter;
            openMemDlg.CheckFileExists = true;
            bool? result = openMemDlg.ShowDialog();
            if (result == true)
            {
                string filepath = openMemDlg.FileName;
                ConsoleUtil.Log("load file name is " + filepath);
                if (File.Exists(filepath))
                {
                    int len = (int)IOBinaryOperation.fileLength(filepath);
                    device.expBuffer = IOBinaryOperation.readBinaryFile(filepath, len);
                    //连接从过来
                    if (Conn.mode == 0)
                    {
                        if (connect.conn)
                        {
                            SendImport2Dev();
                        }
                    }else if(Conn.mode == 1)
                    {
                        SendImport2Dev();
                    }
                }
                else
                {
                    MessageBox.Show("Dismatch the Memory file,maybe the file has been damaged!");
                }
            }
            else
            {
            }
        }

        private void ExportDevBtn_Click(object sender, RoutedEventArgs e)
        {
            if (Conn.mode == 2)
            {
                MessageBox.Show("Current mode is demo , Can not operate this");

                return;
            }
            // Export is sent only after a Yes; in mode 0 it also needs a connection.
            if (MessageBox.Show("It will Export all memory presets from Device to PC and will take several minutes, are you sure?", "Warning!", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
            {
                if (Conn.mode == 0)
                {
                    if (connect.conn)
                    {
                        SendExport2Dev();
                    }
                }else if(Conn.mode == 1)
                {
                    SendExport2Dev();
                }
            }
        }

        //发送导入文件消息
        public void SendImport2Dev()
        {

            // Every import counter and status is reset before slice 0, so the watches and
            // continuations count from zero.
            device.impPos = 0;
            devManager.resendTotal = 0;
            devManager.impPos = 0;
            devManager.ClearImpStatus();
            //激活显示状态条
            chManager.loadMsg = "Importing : 0%";
            CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 1);
            // Mode 0 takes the ack lock, posts 599 with position 0 and sends slice 0 directly;
            // mode 1 takes the lock and hands slice 0 to Start2SendImp as a start.
            if (Conn.mode == 0)
            {
                connect.FreshAckLock(true);
                byte[] temp = new byte[4113];
                Array.Copy(device.expBuffer, 0, temp, 0, 4113);
                CommonUtil.sendMsgWithoutData("SaveLoadCopyPage", Common.MY_WM_COPY, 599, devManager.impPos);
                connect.NotifySendThread(command.CMD_IMPORT_2_DEV(device, temp));
            }else if(Conn.mode == 1)
            {
                danteConn.FreshAckLock(true);
                Start2SendImp(true,false,0);
            }
        }

        //判断是开始导入还是重发导入
        public void Start2SendImp(bool isStart, bool isResend,int pos)
        {
            // Runs on a background task. A start posts CONFIG_METER_STAT, waits 800 ms and sends
            // the buffer-clear command with an extra argument of 4. A resend sends the clear and
            // waits 800 ms. Either way slice pos is then cut and queued, and exceptions are only
            // logged.
            Task.Factory.StartNew(() => {
                try
                {
                    if (isStart)
                    {
                        CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.CONFIG_METER_STAT, 0);
                        Thread.Sleep(800);
                        danteConn.NotifySendMulThread(command.CMD_CLEAR_BUFF(device), 4);
                    }
                    if (isResend)
                    {
                        danteConn.NotifySendMulThread(command.CMD_CLEAR_BUFF(device));
                        Thread.Sleep(800);
                    }
                    SendCutImpToDevice(pos);
                }
                catch (Exception e)
                {
                    ConsoleUtil.Log(e.StackTrace.ToString());
                }
            });
        }

        //关闭或者开启meter
        public void ControlMeterSend(int flag)
        {
            // Looks the device up in listMainDev itself instead of using the field; a negative
            // curDevPos skips everything. MeterFlag changes only when the command is actually
            // sent, in mode 0 connected or in mode 1.
            Device device = null;
            int curPos = devManager.curDevPos;
            if (curPos >= 0)
            {
                device = devManager.listMainDev[curPos];
            }
            if (device != null)
            {
                if (Conn.mode == 0)
                {
                    if (connect.conn)
                    {
                        device.MeterFlag = flag;
                        connect.NotifySendThread(command.CMD_STOP_METER(flag));
                    }
                }else if(Conn.mode == 1)
                {
                    device.MeterFlag = flag;
                    danteConn.NotifySendMulThread(command.CMD_STOP_METER(flag));
                }
            }
        }

        //切分导入文件并发送
        public void SendCutImpToDevice(int index)
        {
            // Copies slice index (4113 bytes from index × 4113) and splits it into nine commands
            // with code 105. Only the first chunk is patched: bytes 32 and 33 get the device's
            // high and low ids and byte 35 gets 105. CheckSum must run after these writes so the
            // checksum covers them.
            byte[] temp = new byte[4113];
            Array.Copy(device.expBuffer, index * 4113, temp, 0, 4113);
            for (int i = 0; i < 9; i++)
            {
                byte[] cmd = command.GetCutSendData(device, 105, temp, i);
                if (i == 0)
                {
                    cmd[32] = (byte)device.HDevId;
                    cmd[33] = (byte)device.LDevId;
                    cmd[35] = 105;
                    Command.CheckSum(ref cmd);
                }
                danteConn.AddCmd(cmd);
            }
            //发送检测装置
            danteConn.executeImportTimer(105);
        }

        public void CheckDanteImpToDevice(int pos)
        {
        }

        //发送导出文件
        public void SendExport2Dev()
        {
            //激活显示状态条
            chManager.loadMsg = "Exporting : 0%";
            // Mode 0 requests area 0 and starts its 3.5 s watch. Mode 1 takes the ack lock and
            // queues the request, then a background task posts CONFIG_METER_STAT, waits 1.5 s and
            // starts the timer with 102 and 5000. ContinueSendExpMsg requests the later areas.
            CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.COMMON_LOAD, 1);
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.CMD_EXP_TO_PC(0));
                    IdentyExpStatus(0);
                }
            }else if(Conn.mode == 1)
            {
                danteConn.FreshAckLock(true);
                byte[] temp = command.CMD_EXP_TO_PC(0);
                danteConn.AddCmd(temp);
                Task.Factory.StartNew(()=> {
                    try
                    {
                        CommonUtil.sendMsgWithoutData("MainWindow", Common.MY_WM_COPY, Common.CONFIG_METER_STAT, 0);
                        Thread.Sleep(1500);
                        danteConn.executeMulLongTimer(102, 5000);
                    }
                    catch (Exception e)
                    {
                        ConsoleUtil.Log(e.StackTrace.ToString());
                    }
                });
            }
        }

        //获取导出百分比
        public string GetFinishPercent(int pos)
        {
            // Percentage of 25 steps for pos + 1, truncated at the decimal point: pos 0 gives 4%,
            // pos 1 gives 8%, pos 24 gives 100%.
            int total = 25;
            double pers = (pos + 1);
            string per = (pers / total * 100).ToString();
            string strResult = per.Split('.')[0] + "%";
            return strResult;
        }

        //判断是否有选中
        public bool IsSelectCheck()
        {
            // True when any of the first listChecks.Count entries of CpSelection equals 1;
            // otherwise false, including for an empty list.
            bool anySelected = false;
            for (int i = 0; i < listChecks.Count; i++)
            {
                if (device.CpSelection[i] == 1)
                {
                    anySelected = true;
                    break;
                }
                if (i == (listChecks.Count - 1))
                {
                    anySelected = false;
                }
            }
            return anySelected;
        }

        /// <summary>
        /// Copies in memory from CopyPos to each selected target in the same group: an input source
        /// targets channel i, an output source 12 + i.
        /// </summary>
        public void StartCopy()
        {
            //12个通道都在push中 需要判断消息参数
            for (int i = 0; i < device.CpSelection.Length; i++)
            {
                if (device.CpSelection[i] == 1)
                {
                    // Example: CopyPos 13 with CpSelection[4] = 1 calls CopyData2Channel(13, 16),
                    // copying OUT02 to OUT05.
                    int pos = device.CopyPos < 12 ? i : 12 +i;
                    device.CopyData2Channel(device.CopyPos, pos);
                }
            }
        }
    }
}
