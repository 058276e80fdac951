/*
 * Renames a matrix or one of its channels. The constructor binds the window to the current main
 * device and that device's current channel, and FreshTitleShow shows the name now held.
 * IdentitySend checks the typed text, builds a rename frame and routes it by Conn.mode: a live
 * link only sends and leaves the model to the device's reply, and otherwise the model is written
 * here and the affected pages are messaged. Enter and the button with Tag 0 both submit, and any
 * other button closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LanleVio.bean;
using LanleVio.common.Messenger;
using LanleVio.Util;

namespace LanleVio
{
    /// <summary>
    /// Renames the selected matrix (DEV) or one of its 24 channels (CH, and WINDOW_O for the AGC
    /// page's module names). The name (ASCII, at most 16 characters) goes to the device, whose
    /// reply updates the model and the pages. Demo mode, and X86 with the link down, write the
    /// model and tell the page itself: SystemPage 108, MatrixPage and GainPage 90, the AGC page
    /// through Messenger_Comm.
    /// </summary>
    public partial class NameWindow : MahApps.Metro.Controls.MetroWindow
    {
        public const int DEV = 0;

        public const int CH = 1;

        public const int WINDOW_O = 2;

        /// <summary>
        /// DEV renames the device and any other value renames a channel. CH and WINDOW_O differ
        /// only in which pages hear about a local write.
        /// </summary>
        public int type;

        /// <summary>
        /// The channel-name index: 0-11 inputs, 12-23 outputs. Starts at the device's
        /// current channel; ResetPos sets another.
        /// </summary>
        public int chPos;

        private DeviceManager devManager;

        private Connect connect;

        private DanteConn danteConn;

        private Command command;

        private Device device;

        public NameWindow(int type)
        {
            this.type = type;
            InitializeComponent();
            devManager = DeviceManager.getInstance();
            connect = Connect.getInstance();
            danteConn = DanteConn.getInstance();
            command = Command.getInstance();
            device = devManager.GetMainDev(devManager.curDevPos);
            // With no device, chPos falls back to 0 and FreshTitleShow shows an empty current
            // value instead of indexing.
            chPos = device != null ? device.chPos : 0;
            FreshTitleShow();
            tbName.Focus();
        }

        /// <summary>
        /// Retargets an open window to another channel; the title refreshes but the typed text is
        /// kept.
        /// </summary>
        public void ResetPos(int chPos)
        {
            this.chPos = chPos;
            FreshTitleShow();
        }

        public void FreshTitleShow()
        {
            if (type == DEV)
            {
                base.Title = "Change Device Name Window";
                tb_cur_title.Text = "Current Device is : ";
                tb_cur_value.Text = device != null ? device.DeviceName : "";
            }
            else
            {
                base.Title = "Change Channel Name Window";
                tb_cur_title.Text = "Current Channel is : ";
                // chPos indexes strChNames directly, so it must lie inside that array.
                tb_cur_value.Text = device != null ? device.strChNames[chPos] : "";
            }
        }

        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            if (System.Convert.ToInt16((sender as Button).Tag) == 0)
                IdentitySend();
            else
                this.Close();
        }

        private void MetroWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                IdentitySend();
        }

        public void IdentitySend()
        {
            string name = tbName.Text;
            // The text checks run before the device check, so invalid input keeps the window open
            // even with no device.
            if (string.IsNullOrEmpty(name))
            {
                MessageBox.Show("Save name is not empty");
                return;
            }
            if (!CommonUtil.isInAscII(name))
            {
                MessageBox.Show("Name can only contains ASCII (Keyboard Character)");
                return;
            }
            if (device == null)
            {
                this.Close();
                return;
            }
            byte[] names = CommonUtil.ConverStr2ByteArray(name);
            byte[] cmd = type == DEV ? command.CMD_CHANGE_DEV_NAME(names) : command.CMD_CHANGE_CH_NAME(chPos, names);
            // A single link that is down, and any mode other than Dante (demo included), falls
            // through to the local write below.
            if (Conn.mode == Conn.SINGLE_MODE && connect.conn)
            {
                connect.NotifySendThread(cmd);
            }
            else if (Conn.mode == Conn.DANTE_MODE)
            {
                danteConn.NotifySendMulThread(cmd);
            }
            else if (type == DEV)
            {
                device.DeviceName = name;
                device.TempDevName = name;
                CommonUtil.sendMsgWithoutData("SystemPage", Common.MY_WM_COPY, 108, 0);
            }
            else
            {
                // The manager's list and the device's copy are both written, so they stay equal;
                // the pages get only the changed chPos.
                devManager.strChNames[chPos] = device.strChNames[chPos] = name;
                if (type == CH)
                {
                    CommonUtil.sendMsgWithoutData("MatrixPage", Common.MY_WM_COPY, Common.RESET_CH_NAME, chPos);
                    CommonUtil.sendMsgWithoutData("GainPage", Common.MY_WM_COPY, Common.RESET_CH_NAME, chPos);
                }
                else
                {
                    Messenger_Comm.Notify("Refersh_AGC_ANC_Page");
                }
            }
            // The window closes on every path past validation, whether the name was sent or
            // written locally.
            this.Close();
        }
    }
}
