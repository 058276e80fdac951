/*
 * Drives a 20-by-20 routing matrix page where each grid button is one crosspoint showing its
 * on/off status and gain, read from the current main device's matrix arrays. Construction collects
 * the named XAML buttons, labels and lines into lists, hooks events, then fills in channel names.
 * Clicking a cell loads its status and gain into a popup editor held in pending fields, and the OK
 * handler writes them back to the device model and then either sends a matrix command or repaints
 * the cell. Window messages carrying a COPYDATASTRUCT trigger full or per-name refreshes. Becoming
 * visible re-reads the device and re-applies the layout for Conn.mode.
 */
using LanleVio.bean;
using System;
using System.Windows;
using LanleVio.Util;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Shapes;
using System.Runtime.InteropServices;
using CommLibrary;
using System.Windows.Input;

namespace LanleVio.page
{
    public partial class MatrixPage : Page
    {
        /// <summary>
        /// Grid size for rows and columns. initData and initWidget size the arrays from it, while
        /// UpdateAllDatas and ShowBtnVisual loop to a literal 20, so the two must stay equal.
        /// </summary>
        public int MAX = 20;
        private ChannelManager chManager;
        private DeviceManager devManager;

        private Command command;
        private Connect connect;
        private Device device;
        private DanteConn danteConn;

        /// <summary>
        /// Indexed as [row][column]. The row comes from the first number in the XAML name Btn_x_y
        /// and pairs with listTBOuts; the column pairs with listTBIns.
        /// </summary>
        private Button[][] listBtns;

        private List<Button> listTBIns;
        private List<Button> listTBOuts;
        private List<Line> listLines;
        private List<Line> listVerLines;
        /// <summary>
        /// chPos and btnPos hold the selected cell and start at 0,0. statusFlag and tempGain hold
        /// the popup's pending values, which reach the model only in OKButton_Click.
        /// </summary>
        private int chPos;
        private int btnPos;
        private int statusFlag;
        private int tempGain;

        private MessageReceiver m_MsgRecver;

        public MatrixPage()
        {
            InitializeComponent();            
            this.init();
        }
        /// <summary>
        /// initData must run first, because initWidget fills the lists it creates and initEvent
        /// hooks the receiver it makes. Names come last because they write into the label lists.
        /// </summary>
        public void init()
        {
            this.initData();
            this.initWidget();
            this.initEvent();
            UpdateAllChNames();
        }
        
        public void initData()
        {
            this.chManager = ChannelManager.getInstance();
            this.devManager = DeviceManager.getInstance();
            this.command = Command.getInstance();
            this.connect = Connect.getInstance();
            this.danteConn = DanteConn.getInstance();
            this.listBtns = new Button[this.MAX][];
            this.listTBIns = new List<Button>();
            this.listTBOuts = new List<Button>();
            this.listLines = new List<Line>();
            this.listVerLines = new List<Line>();
            this.m_MsgRecver = new MessageReceiver("MatrixPage", null);
            // The device is read here once. It is re-read when the page becomes visible and on
            // recall messages.
            device = devManager.GetMainDev(devManager.curDevPos);
        }
        public void initEvent()
        {
            this.m_MsgRecver.WndProc += new EventHandler<MessageEventArgs>(WindowMsg_receiverWndProc);
            IsVisibleChanged += new DependencyPropertyChangedEventHandler(Visibility_Change_Event);           
        }

        private void Visibility_Change_Event(object sender,DependencyPropertyChangedEventArgs e)
        {
            // Only the change to visible re-reads the device and re-applies the layout; cell
            // contents are not repainted here.
            if ((bool)e.NewValue)
            {
                device = devManager.GetMainDev(devManager.curDevPos);
                ShowBtnVisual(Conn.mode);
            }
        }
        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {
            //判断消息ID是否为500，我们定义收到某个系统消息返回500   
            if (e.Message == Common.MY_WM_COPY)
            {
                COPYDATASTRUCT mystr = new COPYDATASTRUCT();
                Type mytype = mystr.GetType();
                // Copies the unmanaged struct that lParam points to into a managed one. preWph
                // selects the action and preWpl carries its argument.
                mystr = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, mytype);
                switch (mystr.preWph)
                {                    
                    case Common.REC_MATRIX://设备状态更改
                        UpdateAllDatas();
                        break;
                    case Common.FRESH_RECALL://远端更新
                    // 588 shares the recall branch by falling through. With no current device the
                    // handler returns before touching the grid.
                    case 588://GD更新EQ
                        if (devManager.curDevPos < 0)
                            return;
                        device = devManager.curDevice;
                        UpdateAllDatas();
                        UpdateAllChNames();
                        break;

                    case Common.RESET_CH_NAME://改名字
                        // preWpl is a flat name index: 0–11 are inputs and 12 and up are outputs,
                        // matching the Tags set in initWidget.
                        int devCh = mystr.preWpl;
                        UpdateOneChName(devCh);  
                        break;
                }


            }
        }



        public void initWidget()
        {
            string str = "";
            // Each pass x builds one row of listBtns and picks up the x-th output label and both
            // lines. Input labels are collected only in the x == 0 pass, so each is added once.
            for (int x = 0; x < MAX; x++)
            {
                listBtns[x] = new Button[MAX];
                str = "tb_out_" + (x + 1);
                Button btn = FindName(str) as Button;
                this.listTBOuts.Add(btn);
                if (x < 12)
                {
                    // Output labels get Tag x + 12, so the first twelve outputs take name indexes
                    // 12–23, after the twelve inputs. Output labels 13 and up get no Tag and no
                    // rename handler.
                    listTBOuts[x].Tag = x + 12;
                    btn.MouseDoubleClick += new MouseButtonEventHandler(Change_Name_ButtonEvent);
                }
                    

                str = "line_" + x;
                Line line = FindName(str) as Line;
                this.listLines.Add(line);

                str = "ver_line_" + x;
                Line verline = FindName(str) as Line;
                this.listVerLines.Add(verline);

                for (int y = 0; y < MAX; y++)
                {
                    if (x == 0)
                    {
                        str = "tb_in_" + (y + 1);
                        Button tbBtn = FindName(str) as Button;
                        this.listTBIns.Add(tbBtn);
                        if (y < 12)
                        {                           
                            // Input labels keep a Tag equal to their position, 0–11.
                            tbBtn.Tag = y;
                            listTBIns[y].MouseDoubleClick += new MouseButtonEventHandler(Change_Name_ButtonEvent);
                        }                            
                    }

                  
                        
                    str = "Btn_" + (x + 1) + "_" + (y + 1);
                    Button btns = FindName(str) as Button;
                    btns.Click += new RoutedEventHandler(Btn_Click);
                    this.listBtns[x][y] = btns;
                    // Hides the block where both indexes are 12 or more. ShowBtnVisual never shows
                    // it again in any mode.
                    if (x >= 12)
                    {
                        if (y >= 12)
                        {
                            btns.Visibility = Visibility.Hidden;
                        }
                    }
                }
            }
        }

        //名字按钮事件
        private void Change_Name_ButtonEvent(object sender, MouseButtonEventArgs e)
        {           
            Button btn = sender as Button;
            // The Tag is the flat name index; for example, the third output label carries 14, and
            // NameWindow edits that name modally.
            int pos = Convert.ToInt16(btn.Tag);
            NameWindow nameWindow = new NameWindow(1);
            nameWindow.ResetPos(pos);
            nameWindow.ShowDialog();
        }

      
       //推波
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Commits the popup's pending on/off flag and gain into the device model for the
            // selected cell before anything is sent.
            device.matrix.Status[chPos][btnPos] = statusFlag;
            device.matrix.Gain[chPos][btnPos] = tempGain;

            topCanvas.Visibility = Visibility.Hidden;
            // Clears the highlight on the selected row and column labels.
            FreshCurrentSelBtn(chPos, btnPos, 0);
            // In mode 0 with a live connection, and in mode 1, only the command is sent and the
            // cell is not repainted here. Mode 0 without a connection, and any other mode, repaint
            // the cell locally.
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    //=232
                    connect.NotifySendThread(command.CMD_MATRIX(chPos));
                }
                else
                {
                    UpdateBtnTextGain(statusFlag, chPos, btnPos, tempGain);
                }
              
            }                
            else if (Conn.mode == 1)
                danteConn.NotifySendMulThread(command.CMD_MATRIX(chPos));
            else
                UpdateBtnTextGain(statusFlag, chPos, btnPos, tempGain);
        }

        private void SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider slider = sender as Slider;
            // The cast truncates, so a slider at 99.7 gives gain 99. Writing the same value back
            // in UpdateSlider does not fire this handler again, because WPF reports only real
            // changes.
            tempGain = (int)slider.Value;

            UpdateSlider(tempGain);
        }

        public void UpdateSlider(int gain)
        {
            slider.Value = gain;
            // Raw gain maps in 0.5 dB steps, with 160 as 0 dB. For example, gain 100 gives
            // 0.5*100-80 = -30dB, and gain 0 shows Mute instead of -80dB.
            double real = 0.5 * gain - 80;
            string valeStr = String.Format("{0}dB", real);
            tb_slider.Text = gain == 0 ? "Mute" : valeStr;
        }

        public void UpdateBtnTextGain( int status,int chPos,int btnPos, int gain)
        {
            // Status 1 means the crosspoint is on: the cell shows its dB value without a unit on
            // brush 6. Off clears the text and uses brush 5.
            if (status == 1)
            {
                double real = 0.5 * gain - 80;
                string valeStr = String.Format("{0}", real);
                listBtns[chPos][btnPos].Content = gain == 0 ? "Mute" : valeStr;
                listBtns[chPos][btnPos].Background = BrushUtil.GetBrush(6);
            }
            else
            {
                listBtns[chPos][btnPos].Content = "";
                listBtns[chPos][btnPos].Background = BrushUtil.GetBrush(5);
            }
        }

        public void UpdateAllDatas()
        {
            // Repaints every cell from the device matrix by the same rules as UpdateBtnTextGain,
            // hidden cells included, so device must not be null here.
            for (int i = 0; i < 20; i++)
            {
                for (int j = 0; j < 20; j++)
                {
                    int status = device.matrix.Status[i][j];
                    int gain = device.matrix.Gain[i][j];
                    if (status == 1)
                    {
                        double real = 0.5 * gain - 80;
                        string valeStr = String.Format("{0}", real);
                        listBtns[i][j].Content = gain == 0 ? "Mute" : valeStr;
                        listBtns[i][j].Background = BrushUtil.GetBrush(6);
                    }
                    else
                    {
                        listBtns[i][j].Content = "";
                        listBtns[i][j].Background = BrushUtil.GetBrush(5);
                    }
                }
            }
        }
        /// <summary>
        /// Index 0–11 names an input label, and 12 and up names the output label at pos-12. For
        /// example, pos 15 sets the fourth output.
        /// </summary>
        public void UpdateOneChName(int pos)
        {
            if (pos < 12)
            {
                listTBIns[pos].Content = device.strChNames[pos];
            }
            else
            {
                listTBOuts[pos -12].Content = device.strChNames[pos];
            }
        
        }

        /// <summary>
        /// Nothing is drawn until a device exists; the names are the Matrix's own.
        /// </summary>
        public void UpdateAllChNames()
        {
            if(device != null)
            {
                for (int i = 0; i < device.strChNames.Length; i++)
                {
                    if (i < 12)
                    {
                        listTBIns[i].Content = device.strChNames[i];
                    }
                    else
                    {
                        listTBOuts[i - 12].Content = device.strChNames[i];
                    }
                }
            }         
        }

        private void StatusButton_Click(object sender, RoutedEventArgs e)
        {
            // Toggles only the pending flag and the on/off button. The model is left untouched
            // until OK.
            this.statusFlag = this.statusFlag == 0 ? 1 : 0;
            FreshBtnStatus(statusFlag);
        }

        public void FreshBtnStatus(int flag)
        {
            BrushUtil.FreshBtTextAndColor(btn_on_off, flag, 2);
        }

        private void Matrix_Load(object sender, RoutedEventArgs e)
        {
            // On load the grid is filled from the device read during construction.
            chManager = ChannelManager.getInstance();
            UpdateAllDatas();
        }

        //操作
        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            // Clears the highlight of the previous selection before chPos and btnPos are
            // overwritten. On the first click this is cell 0,0.
            FreshCurrentSelBtn(chPos, btnPos,0);
            Button btn = sender as Button;

            string name = btn.Name;
            string[] key = name.Split('_');
            // The button name carries its position: Btn_3_5 splits into row 2 and column 4.
            this.chPos = Convert.ToInt16(key[1]) - 1;
            this.btnPos = Convert.ToInt16(key[2]) - 1;

            statusFlag = device.matrix.Status[chPos][btnPos];
            // An off cell opens at gain 160, which is 0 dB. That default is written into the model
            // at once, before OK is pressed.
            if (statusFlag == 0)
            {
                tempGain = 160;
                device.matrix.Gain[chPos][btnPos] = tempGain;
            }              
            else
                tempGain = device.matrix.Gain[chPos][btnPos];

            UpdateSlider(tempGain);
            FreshBtnStatus(statusFlag);
            FreshCurrentSelBtn(chPos, btnPos,1);

            // Places the popup through the topCanvas margin, at the button's point (30, 3)
            // translated into root_gird coordinates.
            Point point = btn.TranslatePoint(new Point(30, 3), root_gird);
            topCanvas.Visibility = Visibility.Visible;
            topCanvas.Margin = new Thickness(point.X, point.Y, 0, 0);
            ConsoleUtil.Log("name===="+ name + "====chPos=======" + chPos + "====btnpos==" + btnPos);
        }

        /// <summary>
        /// Flag 1 highlights the selected row's output label and column's input label; flag 0
        /// restores them.
        /// </summary>
        public void FreshCurrentSelBtn(int chPos,int btnPos, int flag)
        {
            BrushUtil.FreshTextBoxColor(listTBOuts[chPos], flag, 2);
            BrushUtil.FreshTextBoxColor(listTBIns[btnPos], flag, 2);
        }

        //更改显示模式
        public void ShowBtnVisual(int mode)
        {
            // Mode 0 shows a 12-by-12 grid. Mode 1 extends it to 20 rows and columns except the
            // lower-right block. Any other mode acts like mode 1 when Conn.IsDante is set and like
            // mode 0 otherwise.
            for (int i = 0; i < 20; i++)
            {
                if (i >= 12)
                {
                    // For rows 12 and up, the labels and lines follow the mode, and their cells
                    // can show only in the first twelve columns.
                    if (mode == 0)
                    {
                        listTBIns[i].Visibility = Visibility.Hidden;
                        listLines[i].Visibility = Visibility.Hidden;
                        listVerLines[i].Visibility = Visibility.Hidden;
                        listTBOuts[i].Visibility = Visibility.Hidden;
                    }
                    else if(mode == 1)
                    {
                        listTBIns[i].Visibility = Visibility.Visible;
                        listLines[i].Visibility = Visibility.Visible;
                        listVerLines[i].Visibility = Visibility.Visible;
                        listTBOuts[i].Visibility = Visibility.Visible;
                    }
                    else
                    {
                        if(Conn.IsDante)
                        {
                            listTBIns[i].Visibility = Visibility.Visible;
                            listLines[i].Visibility = Visibility.Visible;
                            listVerLines[i].Visibility = Visibility.Visible;
                            listTBOuts[i].Visibility = Visibility.Visible;
                        }
                        else
                        {
                            listTBIns[i].Visibility = Visibility.Hidden;
                            listLines[i].Visibility = Visibility.Hidden;
                            listVerLines[i].Visibility = Visibility.Hidden;
                            listTBOuts[i].Visibility = Visibility.Hidden;
                        }                      
                    }

                    for (int j = 0; j < 20; j++)
                    {
                        if (mode == 0)
                        {
                            listBtns[i][j].Visibility = Visibility.Hidden;
                        }
                        else if(mode == 1)
                        {
                            listBtns[i][j].Visibility = j < 12 ? Visibility.Visible : Visibility.Hidden;
                        }
                        else
                        {
                            if (Conn.IsDante)
                            {
                                listBtns[i][j].Visibility = j < 12 ? Visibility.Visible : Visibility.Hidden;
                            }
                            else
                            {
                                listBtns[i][j].Visibility = Visibility.Hidden;
                            }
                                
                        }                      
                    }
                }
                else
                {
                    // Rows 0–11 are not hidden here; only their line stretch and their columns
                    // 12–19 change with the mode.
                    if (mode == 0)
                    {
                        listLines[i].Stretch = System.Windows.Media.Stretch.None;  
                    }
                    else if(mode == 1)
                    {
                        listLines[i].Stretch = System.Windows.Media.Stretch.Fill;
                    }
                    else
                    {
                        if (Conn.IsDante)
                        {
                            listLines[i].Stretch = System.Windows.Media.Stretch.Fill;
                        }
                        else
                        {
                            listLines[i].Stretch = System.Windows.Media.Stretch.None;
                        }                       
                    }

                    for (int j = 12; j < 20; j++)
                    {                      
                        if (mode == 0)
                        {
                            listBtns[i][j].Visibility = Visibility.Hidden;
                        }
                        else if(mode == 1)
                        {
                            listBtns[i][j].Visibility = Visibility.Visible;
                        }
                        else
                        {
                            if (Conn.IsDante)
                            {
                                listBtns[i][j].Visibility = Visibility.Visible;
                            }
                            else
                            {
                                listBtns[i][j].Visibility = Visibility.Hidden;
                            }
                        }                       
                    }                  
                }
            }
        }
    }
}
