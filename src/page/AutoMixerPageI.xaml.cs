/*
 * Shows and edits the auto-mixer channel states of the current main device as a grid of tiles:
 * twelve analog tiles (Tags 0 to 11) and eight digital tiles (Tags 12 to 19), where each Tag is an
 * index into device.autoMix.autoMix. Clicks, Select All and Clear All write that array and send
 * CMD_AutoMixer. The power toggle and the time list change the power and time fields and send
 * CMD_AutoMixer_Other. Send_Data picks the link from Conn.mode. Copy-data window messages and the
 * channel-name messenger event redraw the tiles from the device.
 */
using Lib.Controls;
using LanleVio.bean;
using LanleVio.common;
using Messenger = LanleVio.common.Messenger;
using LanleVio.UICtrl;
using LanleVio.Util;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using CommLibrary;
using System.Runtime.InteropServices;

namespace LanleVio.page
{
    /// <summary>
    /// AutoMixerPageI.xaml 的互動邏輯
    /// </summary>
    public partial class AutoMixerPageI : Page
    {
        private ChannelManager chManager;
        private Connect connect;
        private Command command;
        private DanteConn danteConn;
        private Device device;
        private DeviceManager devManager;

        /// <summary>
        /// Analog tiles in creation order, so list index equals Tag equals autoMix index (0 to 11).
        /// </summary>
        private List<AutoMixerPageI_P1> INLP1;
        /// <summary>
        /// Digital tiles; list index i maps to Tag and autoMix index i + 12.
        /// </summary>
        private List<AutoMixerPageI_P1> DINLP1;
        public List<Button> listBtns;
        private MessageReceiver m_MsgRecver;

        public AutoMixerPageI()
        {
            InitializeComponent();
            INLP1 = new List<AutoMixerPageI_P1>();
            DINLP1 = new List<AutoMixerPageI_P1>();
            // initData must run first: it sets devManager and fills the tile lists that
            // A12_A6_Visibility_Change reads.
            initData();
            A12_A6_Visibility_Change();
            Messenger.Messenger_Comm.Register("A12_A6_Visibility_Change", A12_A6_Visibility_Change);
        }

        /// <summary>
        /// Analog tiles from index 6 up are shown only on the A8 and A12 Matrix (12 inputs). The
        /// second grid row is shrunk to 0 on other devices, so tiles 8..11 take no space.
        /// </summary>
        private void A12_A6_Visibility_Change()
        {
            // Re-read on every call so a messenger event after a device switch sees the new main
            // device.
            device = devManager.GetMainDev(devManager.curDevPos);
            for (int i = 6; i < INLP1.Count; i++)
            {
                if (device.AppId == DeviceManager.A12_ID || device.AppId == DeviceManager.A8_ID)
                {
                    INLP1[i].Visibility = Visibility.Visible;
                    A12_ROW.Height = new GridLength(105);
                }
                else
                {
                    INLP1[i].Visibility = Visibility.Collapsed;
                    A12_ROW.Height = new GridLength(0);
                }
            }
            // Digital tiles are hidden in mode 0, shown in mode 1, and in any other mode shown
            // only when Conn.IsDante is true.
            foreach (var item in DINLP1)
            {
                if (Conn.mode == 0)
                    item.Visibility = Visibility.Collapsed;
                else if (Conn.mode == 1)
                    item.Visibility = Visibility.Visible;
                else
                {
                    if (Conn.IsDante == false)
                    {
                        item.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        item.Visibility = Visibility.Visible;
                    }
                }
            }
        }


        public void initData()
        {
            devManager = DeviceManager.getInstance();
            chManager = ChannelManager.getInstance();
            connect = Connect.getInstance();
            command = Command.getInstance();
            danteConn = DanteConn.getInstance();
            m_MsgRecver = new MessageReceiver("AutoMixerPage", null);
            m_MsgRecver.WndProc += WindowMsg_receiverWndProc;

            listBtns = new List<Button>();

            device = devManager.GetMainDev(devManager.curDevPos);
            // Shared running Tag counter; after the two analog loops it is already 12, so the
            // reset to 12 below leaves it unchanged.
            int tag = 0;
            for (int i = 0; i < 8; i++)
            {
                AutoMixerPageI_P1 EE = new AutoMixerPageI_P1();
                // Gives IN01 to IN08; the second loop pads with ToString("00") to give IN09 to
                // IN12.
                EE.Channel_Name.Text = "IN0" + (i + 1);
                EE.SetValue(Grid.RowProperty, 0);
                EE.SetValue(Grid.ColumnProperty, i);
                EE.Margin = new Thickness(5);
                EE.Tag = tag++;
                EE.ClickAction = Channel_State_Change;
                Base_Grid.Children.Add(EE);
                INLP1.Add(EE);
            }
            for (int i = 0; i < 4; i++)
            {
                AutoMixerPageI_P1 EE = new AutoMixerPageI_P1();
                EE.Channel_Name.Text = "IN" + (i + 9).ToString("00");
                EE.SetValue(Grid.RowProperty, 1);
                EE.SetValue(Grid.ColumnProperty, i);
                EE.Margin = new Thickness(5);
                EE.Tag = tag++;
                EE.ClickAction = Channel_State_Change;
                Base_Grid.Children.Add(EE);
                INLP1.Add(EE);
            }
            tag = 12;
            for (int i = 0; i < 8; i++)
            {
                AutoMixerPageI_P1 EE = new AutoMixerPageI_P1();
                EE.Channel_Name.Text = "D-IN0" + (i + 1);
                EE.SetValue(Grid.RowProperty, 2);
                EE.SetValue(Grid.ColumnProperty, i);
                EE.Margin = new Thickness(5);
                EE.Tag = tag++;
                EE.ClickAction = Channel_State_Change;
                Base_Grid.Children.Add(EE);
                DINLP1.Add(EE);
            }
            // One item per value of the time byte CMD_AutoMixer_Other sends: index = value.
            for (int i = 0; i < 256; i++)
            {
                Active_Time_Select.Items.Add(i.ToString());
            }
            Active_Time_Select.setSelectindex(0);
            // The handler may run off the UI thread, so the text update is queued on the
            // dispatcher. It reads the device field at run time and names tiles 0 to 11 from
            // strChNames[0..11].
            Messenger.Messenger_Comm.Register("Updata_Channel_Name", () =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    for (int i = 0; i < INLP1.Count; i++)
                    {
                        INLP1[i].Channel_Name.Text = device.strChNames[i];
                    }
                }));
            });
        }

        /// <summary>
        /// Handles only MY_WM_COPY; lParam is read as a COPYDATASTRUCT and its preWph field chooses
        /// the action.
        /// </summary>
        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {
            switch (e.Message)
            {
                case Common.MY_WM_COPY:
                    COPYDATASTRUCT _Data = default(COPYDATASTRUCT);
                    Type mytype = _Data.GetType();
                    _Data = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, mytype);
                    switch (_Data.preWph)
                    {
                        case Common.REC_AUTOMIXER:
                            Refersh_Page();
                            break;
                        case Common.REC_AUTOMIXER_OTHER:
                            Refersh_Page();
                            break;
                        // These codes first rebind the page to devManager.curDevice, only when a
                        // device position is selected (curDevPos >= 0), then redraw; the other two
                        // redraw from the current device field.
                        case Common.FRESH_RECALL:
                        case 588:
                            if (devManager.curDevPos >= 0)
                            {
                                device = devManager.curDevice;
                                Refersh_Page();
                            }
                            break;
                        default:
                            break;
                    }
                    break;
            }
        }
        public void Channel_State_Change(object Sender)
        {
            AutoMixerPageI_P1 Btn = Sender as AutoMixerPageI_P1;
            // Map the tile's on/off state to 1/0 at its Tag index, then send the channel states.
            device.autoMix.autoMix[(int)Btn.Tag] = Btn.State ? 1 : 0;
            Send_Data(command.CMD_AutoMixer());
        }
        private void AutoMix_On_Click(object sender, MouseButtonEventArgs e)
        {
            // Toggle: 0 becomes 1 and any other value becomes 0.
            device.autoMix.autoMixPower = device.autoMix.autoMixPower == 0 ? 1 : 0;
            Send_Data(command.CMD_AutoMixer_Other());
            // In modes 0 and 1 the label is left alone here and is only repainted by Refersh_Page;
            // in other modes Send_Data sends nothing, so the label is updated locally.
            if (Conn.mode == 0 || Conn.mode == 1)
            { }
            else
            {
                if (device.autoMix.autoMixPower == 0)
                {
                    AutoMix_Power_TB.Text = "AutoMix ON";
                    AutoMix_Power_B.Background = System.Windows.Media.Brushes.Lime;
                }
                else
                {
                    AutoMix_Power_TB.Text = "AutoMix OFF";
                    AutoMix_Power_B.Background = System.Windows.Media.Brushes.LightGray;
                }
            }
        }
        private void Clear_All_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in INLP1)
            {
                item.State = false;
            }
            foreach (var item in DINLP1)
            {
                item.State = false;
            }
            // Every entry is cleared, not just the 20 shown tiles; one send carries the channel
            // states.
            for (int i = 0; i < device.autoMix.autoMix.Length; i++)
            {
                device.autoMix.autoMix[i] = 0;
            }
            Send_Data(command.CMD_AutoMixer());
        }
        private void Select_All_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in INLP1)
            {
                item.State = true;
            }
            foreach (var item in DINLP1)
            {
                item.State = true;
            }
            for (int i = 0; i < device.autoMix.autoMix.Length; i++)
            {
                device.autoMix.autoMix[i] = 1;
            }
            Send_Data(command.CMD_AutoMixer());
        }
        /// <summary>
        /// Mode 0 sends on the connect link only while connect.conn is true; mode 1 uses the Dante
        /// multi-send thread; any other mode sends nothing.
        /// </summary>
        private void Send_Data(byte[] cmd)
        {
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(cmd);
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(cmd);
            }
        }

        private void ATime_Change(object sender, SelectionChangedEventArgs e)
        {
            ComboBox CB = (ComboBox)sender;
            // -1 means no selection, for example while the list is cleared; it is not stored as a
            // time.
            if (CB.SelectedIndex == -1) return;
            // The selected index is the time value itself, 0 to 255.
            device.autoMix.autoMixTime = CB.SelectedIndex;
            command.CMD_AutoMixer_Other();
            Send_Data(command.CMD_AutoMixer_Other());
        }

        /// <summary>
        /// Pulls the whole state from the device into the controls and sends nothing.
        /// </summary>
        private void Refersh_Page()
        {
            for (int i = 0; i < INLP1.Count; i++)
            {
                // Only a stored 1 turns a tile on; any other value shows it off.
                INLP1[i].State = device.autoMix.autoMix[i] == 1;
                INLP1[i].Channel_Name.Text = device.strChNames[i];
            }
            // uu starts at 12 so digital tile i reads autoMix[12 + i], matching the Tags set in
            // initData.
            for (int i = 0, uu = 12; i < DINLP1.Count; i++, uu++)
            {
                DINLP1[i].State = device.autoMix.autoMix[uu] == 1;
            }
            Active_Time_Select.setSelectindex(device.autoMix.autoMixTime);
            if (device.autoMix.autoMixPower == 0)
            {
                AutoMix_Power_TB.Text = "AutoMix ON";
                AutoMix_Power_B.Background = System.Windows.Media.Brushes.Lime;
            }
            else
            {
                AutoMix_Power_TB.Text = "AutoMix OFF";
                AutoMix_Power_B.Background = System.Windows.Media.Brushes.LightGray;
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Visibility is checked again on load because the device or Conn.mode may have changed
            // since the constructor ran.
            A12_A6_Visibility_Change();
            Refersh_Page();
        }
    }
}
