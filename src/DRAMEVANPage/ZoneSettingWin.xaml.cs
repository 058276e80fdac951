/*
 * A modal window for editing the zone routing of one device: 24 zones, each held as a 50-byte row,
 * plus a 16-byte name per zone, all stored in the shared CVASData.mCVASData object. The zone list
 * (m_zonGroup) picks the zone, and the row control (m_rowZone) shows and edits its bytes, writing
 * each change straight back into the shared store. Saving or loading sends one request for the
 * selected zone, numbered from 1 on the wire. The request goes over connect when Conn.mode is 0
 * and over danteConn when it is 1. A one-second timer then resends it until a "Zone_Success"
 * message stops it or the retry limit runs out, while a Waiting/Success banner tracks the
 * exchange.
 */
using LanleVio.AVSCLASS;
using LanleVio.bean;
using LanleVio.common.Messenger;
using LanleVio.page;
using LanleVio.Util;
using System;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LanleVio.DRAMEVANPage
{
    /// <summary>
    /// ZoneSettingWin.xaml 的互動邏輯
    /// </summary>
    public partial class ZoneSettingWin
    {
        /// <summary>
        /// Gate for the shared store: while this is null, zone bytes and names are neither read
        /// from nor written to CVASData, and the load and save buttons send nothing.
        /// </summary>
        public SystemPage _parentWin;

        public string[] ZoneNameData;

        private Connect connect;
        private DanteConn danteConn;
        private Command command;

        /// <summary>
        /// Number of zones in the list; the save loop copies this many names.
        /// </summary>
        private static int m_maxZoneSetting = 24; //Zone總數量
        /// <summary>
        /// Bytes per zone row; every copy between the row control and the shared store moves
        /// exactly this many bytes.
        /// </summary>
        public static int ZoneMaxColumnOutputNum = 50;  //每個Zone 總共幾個Device


        private static int currentMaxDevice;
        public string DeviceName;
        public int DeviceID;
        public int AppID;


        public ZoneSettingWin()
        {
            InitializeComponent();
            InitUI();

            connect = Connect.getInstance();
            command = Command.getInstance();
            danteConn = DanteConn.getInstance();

            // System.Timers.Timer raises Elapsed on a pool thread, so both handlers marshal onto
            // the dispatcher before touching the counters or the UI.
            Recall_Timer.Elapsed += ReRecall;
            Save_Timer.Elapsed += ReSave;

            // These messages may be raised from non-UI threads, so each handler queues its UI work
            // with BeginInvoke; this window also raises the first two itself when a request goes
            // out.
            Messenger_Comm.Register("Zone_Setting_Device", () =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Setting_Or_Load(true);
                }));
            });

            Messenger_Comm.Register("Zone_Load_Device", () =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Setting_Or_Load(false);
                }));
            });
            // A single success message ends both a pending save and a pending recall, whichever is
            // running.
            Messenger_Comm.Register("Zone_Success", () =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Over_Setting_Or_Load();
                    Recall_Timer.Stop();
                    Save_Timer.Stop();

                }));
            });
        }

        /// <summary>
        /// Worked trace: the counter starts at 0, and ticks 1 to 6 each see a count of 5 or less,
        /// increment it and resend; tick 7 sees 6 &gt; 5 and stops. A request is therefore sent at
        /// most 7 times, the first send plus 6 resends, about 7 seconds apart in total.
        /// </summary>
        private int Resend_Max_Times = 5; //計時器 重複發送5次
        //Recall Zone 用
        private System.Timers.Timer Recall_Timer = new System.Timers.Timer(1000); //每1秒
        private int Recall_Timer_Times = 0;
        /// <summary>
        /// Resends the recall request for the currently selected zone; if the selection changes
        /// meanwhile, later resends ask for the new zone.
        /// </summary>
        private void ReRecall(object sender, System.Timers.ElapsedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (Recall_Timer_Times > Resend_Max_Times)
                {
                    Recall_Timer.Stop();
                    Recall_Timer_Times = 0;
                }
                else
                {
                    Recall_Timer_Times++;
                    // Mode 0 sends only while connect reports a connection; mode 1 sends without a
                    // connection check, and any other mode sends nothing but still uses up a
                    // retry.
                    if (Conn.mode == 0)
                    {
                        if (connect.conn)
                        {
                            connect.NotifySendThread(
                                CVASData.mCVASData.sendCMD_recall_ZonePreset(AppID, DeviceID, m_zonGroup.selZoneIndex + 1));
                        }
                        else
                        {
                        }
                    }
                    else if (Conn.mode == 1)
                    {
                        danteConn.NotifySendThread(
                            CVASData.mCVASData.sendCMD_recall_ZonePreset(AppID, DeviceID, m_zonGroup.selZoneIndex + 1));
                    }
                }
            }));
        }
        //Save Zone 用
        private System.Timers.Timer Save_Timer = new System.Timers.Timer(1000); //每1秒
        private int Save_Timer_Times = 0;
        /// <summary>
        /// Resends the selected zone's data with the same counting rules as ReRecall, but only
        /// while _parentWin is set.
        /// </summary>
        private void ReSave(object sender, System.Timers.ElapsedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {

                if (Save_Timer_Times > Resend_Max_Times)
                {
                    Save_Timer.Stop();
                    Save_Timer_Times = 0;
                }
                else
                {
                    Save_Timer_Times++;
                    if (this._parentWin != null | this._parentWin != null)
                    {
                        if (Conn.mode == 0)
                        {
                            if (connect.conn)
                            {
                                connect.NotifySendThread(CVASData.mCVASData.Send_A6_Input_Ctrl_Zones_Data(AppID, DeviceID, m_zonGroup.selZoneIndex + 1));
                            }
                            else
                            {
                            }
                        }
                        else if (Conn.mode == 1)
                        {
                            // Save data in mode 1 goes through NotifySendMulThread, whereas recall
                            // requests use NotifySendThread.
                            danteConn.NotifySendMulThread(CVASData.mCVASData.Send_A6_Input_Ctrl_Zones_Data(AppID, DeviceID, m_zonGroup.selZoneIndex + 1));
                        }
                        else
                        {
                        }
                    }
                }

            }));

        }

        /// <summary>
        /// Sizes the zone list and wires both controls' click events; the constructor calls it
        /// before fetching the connection singletons.
        /// </summary>
        public void InitUI()
        {
            this.m_zonGroup.setRowZoneShare(m_maxZoneSetting);
            this.m_zonGroup.m_ZoneGroupClickEvent += m_zonGroup_m_ZoneGroupClickEvent;
            this.m_rowZone.m_OnPageZoneClickEvent += m_rowZone_m_OnPageZoneClickEvent;
        }

        private void m_zonGroup_m_ZoneGroupClickEvent(int index, MouseButtonEventArgs e)
        {
            refreshZonePage();
        }

        /// <summary>
        /// Moves the selection first, so the refresh below copies the chosen zone's row.
        /// </summary>
        public void refreshZonePage(int index)
        {
            this.m_zonGroup.selZoneIndex = index;
            refreshZonePage();
        }

        public void checkRowZoneTurn()
        {
            this.m_zonGroup.refreshAllZoneName();
            refreshZonePage();
        }

        /// <summary>
        /// Loads the selected zone's bytes into the row control's buffer, then queues the redraw on
        /// the dispatcher.
        /// </summary>
        private void refreshZonePage()
        {
            int pageIndex = this.m_zonGroup.selZoneIndex;
            if (this._parentWin != null)
            {
                // The source row must hold at least ZoneMaxColumnOutputNum bytes, or Array.Copy
                // throws.
                Array.Copy(CVASData.mCVASData.m_SubZonedata[pageIndex], 0, m_rowZone.m_singleZoneByte, 0, ZoneMaxColumnOutputNum);
            }
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate
            {
                m_rowZone.setDeviceCount(currentMaxDevice);
                m_rowZone.refreshAllSingPorts();
            }));
        }

        /// <summary>
        /// Keeps the shared store in step with every edit: the selected zone's row is cleared and
        /// then overwritten with the first 50 bytes the row control reports.
        /// </summary>
        private void m_rowZone_m_OnPageZoneClickEvent(int devindex, byte[] mdata, RoutedEventArgs e)
        {
            int pageIndex = this.m_zonGroup.selZoneIndex;
            if (this._parentWin != null)
            {
                CVASData.mCVASData.clearCurrentSubZone(pageIndex);
                Array.Copy(mdata, CVASData.mCVASData.m_SubZonedata[pageIndex], ZoneMaxColumnOutputNum);

            }

        }

        public void set_visiblity(int min_num, int max_num, System.Windows.Visibility visibility)
        {
            m_rowZone.set_visiblity(min_num, max_num, visibility);
        }

        /// <summary>
        /// Stores all 24 names locally, but sends the routing data of the selected zone only.
        /// </summary>
        private void SaveToDeviceClick(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(Lib.Controls.LocalizationXamManager.GetString("MSGBOX_STD_C"), Lib.Controls.LocalizationXamManager.GetString("MSGBOX_STD_T"),
                MessageBoxButton.YesNo) == MessageBoxResult.No) return;

            // Rebuilds the byte form of every zone name from the list items, so the 16-byte copies
            // below take the current text.
            m_zonGroup.calcAllZoneNameB_ytes_fromAllItems_toGroups();

            // Each name is copied as a fixed 16-byte block into the shared name table.
            for (int i = 0; i < m_maxZoneSetting; i++)
            {
                string zonename = m_zonGroup.getZoneName(i);
                // SAVE LOCAL
                if (this._parentWin != null) Array.Copy(m_zonGroup.m_ZoneName[i], 0, CVASData.mCVASData.SubZoneName[i], 0, 16);
            }

                // The network send is skipped as a whole when _parentWin is null, though the names
                // may still have been edited in the list.
                if (this._parentWin != null | this._parentWin != null)
                {
                    if (Conn.mode == 0)
                {
                    if (connect.conn)
                    {
                        Messenger_Comm.Notify("Zone_Setting_Device");
                        connect.NotifySendThread(CVASData.mCVASData.Send_A6_Input_Ctrl_Zones_Data(AppID, DeviceID, m_zonGroup.selZoneIndex + 1));
                        // The first tick comes a second after Start, so resetting the counter
                        // afterwards still takes effect before any resend.
                        Save_Timer.Start();
                        Save_Timer_Times = 0;


                    }
                    else
                    {

                    }
                }
                else if (Conn.mode == 1)
                {

                        Messenger_Comm.Notify("Zone_Setting_Device");
                        danteConn.NotifySendMulThread(CVASData.mCVASData.Send_A6_Input_Ctrl_Zones_Data(AppID, DeviceID, m_zonGroup.selZoneIndex + 1));
                        Save_Timer.Start();
                        Save_Timer_Times = 0;
                    }
                else
                {

                }
            }



        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Fills the titles and zone list from local data, then asks the device for the selected
        /// zone so that the reply can refresh it.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // updateSubZoneGUI only queues its work, so the recall below is sent before the GUI
            // refresh runs.
            updateSubZoneGUI();

            if (this._parentWin != null)
            {
                if (Conn.mode == 0)
                {
                    if (connect.conn)
                    {
                        Messenger_Comm.Notify("Zone_Load_Device");
                        connect.NotifySendThread(
                            CVASData.mCVASData.sendCMD_recall_ZonePreset(AppID, DeviceID, m_zonGroup.selZoneIndex + 1));
                        Recall_Timer.Start();
                        Recall_Timer_Times = 0;
                    }
                    else
                    {
                    }
                }
                else if (Conn.mode == 1)
                {
                    Messenger_Comm.Notify("Zone_Load_Device");
                    danteConn.NotifySendThread(
                        CVASData.mCVASData.sendCMD_recall_ZonePreset(AppID, DeviceID, m_zonGroup.selZoneIndex + 1));
                    Recall_Timer.Start();
                    Recall_Timer_Times = 0;
                }
                else
                {
                }
            }
            
        }

        /// <summary>
        /// Copies the stored zone names into the list and redraws the selected zone, all on the
        /// dispatcher.
        /// </summary>
        public void updateSubZoneGUI()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // IDs are shown as two hex digits, for example DeviceID 10 becomes "0A".
                this.Title.Text =  " Device Name :" + this.DeviceName + "  Device ID :" + DeviceID.ToString("X2");

                Title_ID.Text = DeviceID.ToString("X2");
                Title_Name.Text = DeviceName;

                try
                {
                    if (this._parentWin != null) this.m_zonGroup.CopytoAllZoneName(CVASData.mCVASData.SubZoneName);
                }
                catch (Exception theException)
                {
                    // A failure to copy the names is only logged; the zone page is still refreshed
                    // below with whatever names the list holds.
                    Debug.WriteLine(theException.ToString());
                }

                // Refreshes the names and then the row of the selected zone.
                checkRowZoneTurn();


            }));
        }

        /// <summary>
        /// After confirmation, asks the device for the selected zone's preset, with the same
        /// sending and retry path as the load on opening.
        /// </summary>
        private void load_deviceClick(object sender, RoutedEventArgs e)
        {

            if (MessageBox.Show(Lib.Controls.LocalizationXamManager.GetString("MSGBOX_LFD_C"), Lib.Controls.LocalizationXamManager.GetString("MSGBOX_LFD_T"),
                MessageBoxButton.YesNo) == MessageBoxResult.No) return;

            if (this._parentWin != null)
            {
                if (Conn.mode == 0)
                {
                    if (connect.conn)
                    {
                        Messenger_Comm.Notify("Zone_Load_Device");
                        connect.NotifySendThread(CVASData.mCVASData.sendCMD_recall_ZonePreset(AppID, DeviceID, m_zonGroup.selZoneIndex + 1));
                        Recall_Timer.Start();
                        Recall_Timer_Times = 0;
                    }
                    else
                    {
                    }
                }
                else if (Conn.mode == 1)
                {
                    Messenger_Comm.Notify("Zone_Load_Device");
                    danteConn.NotifySendThread(
                            CVASData.mCVASData.sendCMD_recall_ZonePreset(AppID, DeviceID, m_zonGroup.selZoneIndex + 1));
                    Recall_Timer.Start();
                    Recall_Timer_Times = 0;
                }
                else
                {
                }
            }
        }
        private void setDefault_click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(Lib.Controls.LocalizationXamManager.GetString("MSGBOX_PAGE_RESET_C"), Lib.Controls.LocalizationXamManager.GetString("MSGBOX_PAGE_RESET_T"),
                MessageBoxButton.YesNo) == MessageBoxResult.No) return;
        }

        /// <summary>
        /// Clears the selected zone in the shared store, then reloads the row control from it.
        /// </summary>
        private void btnClearAll_Click(object sender, RoutedEventArgs e)
        {
            int pageIndex = this.m_zonGroup.selZoneIndex;
            if (this._parentWin != null) CVASData.mCVASData.clearCurrentSubZone(pageIndex);
            refreshZonePage();
        }

        /// <summary>
        /// Shows the banner with a spinning indicator; saving and loading look the same.
        /// </summary>
        private void Setting_Or_Load(bool Set_Or_Load)
        {
            Setting_State.Visibility = Visibility.Visible;
            Setting_State_t.Text = "Waiting";
            rotateSpin.IsIndeterminate = true;
        }

        private void Over_Setting_Or_Load()
        {
            Setting_State_t.Text = "Success";
            rotateSpin.IsIndeterminate = false;

            // The banner stays visible for 500 ms after success; the wait runs on a pool thread so
            // the UI stays live, and the hide is queued back to the dispatcher.
            Task.Factory.StartNew(() =>
            {
                System.Threading.Thread.Sleep(500);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Setting_State.Visibility = Visibility.Hidden;
                }));
            });
        }

        /// <summary>
        /// Marks every output of the selected zone in the shared store, then redraws the row from
        /// it.
        /// </summary>
        private void btnSelAll_Click(object sender, RoutedEventArgs e)
        {
            int pageIndex = this.m_zonGroup.selZoneIndex;
            if (this._parentWin != null) CVASData.mCVASData.selectAllSubZones(pageIndex);
            refreshZonePage();
        }
    }
}
