using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using CommLibrary;
using LanleVio.bean;
using LanleVio.Util;

namespace LanleVio.wnd
{
    /// <summary>
    /// Edits the emergency output selection of one GPI: the 16 x 12 grid
    /// device.Gpi[gpiPos].emgOutSel[gpiPos]. Save sends it (CMD_EMG_OUT), Recall asks the device
    /// for it (CMD_EMG_RECALL); the opening recall fills the grid. The device's reply comes back
    /// as EMG_CLOSE / A8F_EMGNCY_OUT with devManager.emgFlag: after a save the window closes,
    /// after a recall the grid is redrawn. A failed resend comes back as EXECUTE_ERROR_CUT.
    /// Demo mode edits the model only.
    /// </summary>
    public partial class EmergencyWindow : MahApps.Metro.Controls.MetroWindow
    {
        /// <summary>
        /// devManager.emgFlag values: what the pending request was.
        /// </summary>
        public const int RECALL = 0;

        public const int SAVE = 1;

        public const int ROWS = 16;

        public const int COLS = 12;

        public int gpiPos;

        private CheckBox[,] boxes = new CheckBox[ROWS, COLS];

        private DeviceManager devManager;

        private Connect connect;

        private DanteConn danteConn;

        private Command command;

        private Device device;

        private MessageReceiver m_MsgRecver;

        public EmergencyWindow(int gpiPos)
        {
            this.gpiPos = gpiPos;
            InitializeComponent();
            devManager = DeviceManager.getInstance();
            connect = Connect.getInstance();
            danteConn = DanteConn.getInstance();
            command = Command.getInstance();
            device = devManager.GetMainDev(devManager.curDevPos);
            m_MsgRecver = new MessageReceiver("EmergencyWindow", null);
            m_MsgRecver.WndProc += new EventHandler<MessageEventArgs>(WindowMsg_receiverWndProc);
            // A closed window no longer answers; a late reply only updates the model.
            this.Closed += (s, e) =>
            {
                m_MsgRecver.WndProc -= new EventHandler<MessageEventArgs>(WindowMsg_receiverWndProc);
                devManager.emgFlag = RECALL;
            };
            tb_title.Text = "GPI " + (gpiPos + 1) + " emergency outputs";
            initGrid();
            FreshGrid();
            if (Conn.mode != Conn.DEMO_MODE)
                SendEmg(RECALL);
        }

        /// <summary>
        /// A header row of output numbers, then one row a line with its number first.
        /// </summary>
        public void initGrid()
        {
            gridSel.Children.Add(new TextBlock());
            for (int j = 0; j < COLS; j++)
                gridSel.Children.Add(new TextBlock { Text = "OUT" + (j + 1), Margin = new Thickness(3) });
            for (int i = 0; i < ROWS; i++)
            {
                gridSel.Children.Add(new TextBlock { Text = (i + 1).ToString(), Margin = new Thickness(3) });
                for (int j = 0; j < COLS; j++)
                {
                    boxes[i, j] = new CheckBox { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
                    gridSel.Children.Add(boxes[i, j]);
                }
            }
        }

        public void FreshGrid()
        {
            if (device == null)
                return;
            int[,] sel = device.Gpi[gpiPos].emgOutSel[gpiPos];
            for (int i = 0; i < ROWS; i++)
                for (int j = 0; j < COLS; j++)
                    boxes[i, j].IsChecked = sel[i, j] != 0;
        }

        public void SaveGrid()
        {
            int[,] sel = device.Gpi[gpiPos].emgOutSel[gpiPos];
            for (int i = 0; i < ROWS; i++)
                for (int j = 0; j < COLS; j++)
                    sel[i, j] = boxes[i, j].IsChecked == true ? 1 : 0;
        }

        /// <summary>
        /// Sends the save (the grid) or the recall of this GPI. Dante resends until the device
        /// answers, under the emergency resend ids that DanteReceiveConverter clears.
        /// </summary>
        public void SendEmg(int flag)
        {
            devManager.emgFlag = flag;
            devManager.emgSaveFlag = flag == SAVE;
            devManager.emgLoadFlag = flag == RECALL;
            byte[] cmd = flag == SAVE ? command.CMD_EMG_OUT(gpiPos, device.Gpi[gpiPos]) : command.CMD_EMG_RECALL(device, gpiPos);
            if (Conn.mode == Conn.SINGLE_MODE)
            {
                if (connect.conn)
                    connect.NotifySendThread(cmd);
            }
            else if (Conn.mode == Conn.DANTE_MODE)
            {
                danteConn.NotifySendMulThread(cmd);
                danteConn.CheckResend(flag == SAVE ? BaseConn.A8F_EmergencyPage_SentEmergencyOut : BaseConn.A8F_EmergencyPage_SentEmergencyUndo, cmd, 3000);
            }
        }

        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            int tag = Convert.ToInt16((sender as Button).Tag);
            if (tag == 2 || device == null)
            {
                this.Close();
                return;
            }
            if (tag == 0)
            {
                SaveGrid();
                if (Conn.mode == Conn.DEMO_MODE)
                    this.Close();
                else
                    SendEmg(SAVE);
            }
            else if (Conn.mode == Conn.DEMO_MODE)
            {
                FreshGrid();
            }
            else
            {
                SendEmg(RECALL);
            }
        }

        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {
            if (e.Message != Common.MY_WM_COPY)
                return;
            COPYDATASTRUCT cds = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, typeof(COPYDATASTRUCT));
            // EMG_CLOSE is the function code A8F_EMGNCY_OUT (172), which both links report.
            if (cds.preWph == Common.EMG_CLOSE)
            {
                if (cds.preWpl == SAVE)
                {
                    devManager.emgFlag = RECALL;
                    MessageBox.Show("Save emergency output success !");
                    this.Close();
                }
                else
                {
                    FreshGrid();
                }
            }
            else if (cds.preWph == Common.EXECUTE_ERROR_CUT)
            {
                if (cds.preWpl == CutCmdType.EMG_SAVE_OUT)
                    MessageBox.Show("Save emergency output fail , please try again !");
                else
                    MessageBox.Show("Recall emergency output fail , please try again !");
            }
        }
    }
}
