/*
 * Shows channel names and routing check boxes for the shared
 * AVSCLASS.CVASData.mCVASData.rVC100D_data_3606oex data, and writes the check states back into
 * that data. Each label and check box is found through FindName, using a name prefix plus an index
 * suffix. The OUT_select combo picks which row of Routting_control_flag the PAOUTput check boxes
 * edit. On a normal selection change, the boxes are saved to the old row before the new row is
 * loaded. The _isFirst flag turns that save off for changes made during setup or through
 * Set_Show_SelectedIndex. Callers push pending edits into the data through write_channel_check or
 * PAOUTput_channel_save_curdata.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace LanleVio.UICtrl
{
    public partial class RVC100D_3606oEX : UserControl
    {
        public RVC100D_3606oEX()
        {
            InitializeComponent();
            // Setting _isFirst before Init means any SelectionChanged raised while Init sets
            // SelectedIndex takes the load-only branch, so boxes that hold nothing yet are not
            // written into the data.
            _isFirst = true;
            Init();
        }

        private void Init()
        {
            int outCount = 0;
            int netOutCount = 8;
            // Combo entries are OUT1..OUT<outCount> followed by D-OUT1..D-OUT<netOutCount>. The
            // combo index is the row in Routting_control_flag. For example, A8 with network
            // channels gives 6+8=14 entries, and index 6 is D-OUT1.
            outCount = AVSCLASS.CVASData.mCVASData.RVC100D_cdev_appid == Util.DeviceManager.A8_ID ? 6 : 8;
            // This uses the same A8 test as outCount: the A12 row gets zero height for A8 and 17
            // otherwise.
            A12_ROW_H.Height = AVSCLASS.CVASData.mCVASData.RVC100D_cdev_appid == Util.DeviceManager.A8_ID ? new System.Windows.GridLength(0) : new System.Windows.GridLength(17);
            // Mode 0 hides the network outputs and mode 1 always shows them; any other mode
            // decides by IsDante. netOutCount and the Dante row height change together in every
            // branch, so the combo and the layout agree.
            if (LanleVio.bean.Conn.mode == 0)
            {
                netOutCount = 0;
                Dante_Channel_Heigh.Height = new System.Windows.GridLength(0);
            }
            else if (LanleVio.bean.Conn.mode == 1)
            {
                netOutCount = 8;
                Dante_Channel_Heigh.Height = new System.Windows.GridLength(17);
            }
            else
            {
                if (LanleVio.bean.Conn.IsDante)
                {
                    netOutCount = 8;
                    Dante_Channel_Heigh.Height = new System.Windows.GridLength(17);
                }
                else
                {
                    netOutCount = 0;
                    Dante_Channel_Heigh.Height = new System.Windows.GridLength(0);
                }
            }
            // Clearing first lets Init run again, as UserControl_Loaded does, without duplicating
            // combo entries.
            out_name_Collection.Clear();
            for (int j = 0; j < outCount; j++)
            {
                out_name_Collection.Add(string.Format("OUT{0}", (j + 1).ToString()));
            }
            for (int j = 0; j < netOutCount; j++)
            {
                out_name_Collection.Add(string.Format("D-OUT{0}", (j + 1).ToString()));
            }
            OUT_select.ItemsSource = out_name_Collection;
            // Every Init call returns the selection to the first entry, OUT1.
            OUT_select.SelectedIndex = 0;
        }

        /// <summary>
        /// Raising _isFirst around the assignment makes the handler switch current_paout_channel
        /// and load that row without first saving the previous row's boxes.
        /// </summary>
        public void Set_Show_SelectedIndex(int Index)
        {
            _isFirst = true;
            OUT_select.SelectedIndex = Index;
            _isFirst = false;
        }
        public int Get_Show_SelectedIndex()
        {
            return OUT_select.SelectedIndex;
        }
        public void read_name_from_data()
        {
            // input
            for (int i = 0; i < 20; i++)
            {
                string ctlName = "input_channel_name_" + i.ToString();
                // Each suffix from 0 to 19 needs a matching named TextBlock; otherwise FindName
                // yields null and the Text assignment throws.
                TextBlock ctl = (TextBlock)this.FindName(ctlName);
                ctl.Text = AVSCLASS.CVASData.mCVASData.rVC100D_data_3606oex.Input_channel_name[i];
            }

            for (int i = 0; i < 20; i++)
            {
                string ctlName = "PAOUTput_channel_name_" + i.ToString();
                TextBlock ctl = (TextBlock)this.FindName(ctlName);
                ctl.Text = AVSCLASS.CVASData.mCVASData.rVC100D_data_3606oex.Input_channel_name[i];
            }
        }

        public void read_check_from_data()
        {
            // input
            for (int i = 0; i < 20; i++)
            {
                string ctlName = "input_channel_check_" + i.ToString();
                CheckBox ctl = (CheckBox)this.FindName(ctlName);
                // A stored value of exactly 1 checks the box; any other byte leaves it unchecked.
                ctl.IsChecked = AVSCLASS.CVASData.mCVASData.rVC100D_data_3606oex.Input_channel_flag[i] == 1 ? true: false;
            }

            // Paoutput

            for (int i = 0; i < 20; i++)
            {
                string ctlName = "PAOUTput_channel_check_" + i.ToString();
                CheckBox ctl = (CheckBox)this.FindName(ctlName);
                // Only row current_paout_channel of the routing table is shown, so the twenty
                // boxes reflect the output last chosen in the combo.
                ctl.IsChecked = AVSCLASS.CVASData.mCVASData.rVC100D_data_3606oex.Routting_control_flag[current_paout_channel][i] == 1 ? true : false;
                OUT_select.SelectedIndex = current_paout_channel;
            }


            // output
            for (int i = 0; i < 16; i++)
            {
                string ctlName = "output_channel_check_" + i.ToString();
                CheckBox ctl = (CheckBox)this.FindName(ctlName);
                ctl.IsChecked = AVSCLASS.CVASData.mCVASData.rVC100D_data_3606oex.Output_channel_flag[i] == 1 ? true : false;
            }
        }

        /// <summary>
        /// Loads row ch into the twenty PAOUTput boxes; the selection handler calls it after
        /// current_paout_channel has been updated.
        /// </summary>
        private void read_PAOUTput_channel_from_data(int ch)
        {
            // Paoutput

            for (int i = 0; i < 20; i++)
            {
                string ctlName = "PAOUTput_channel_check_" + i.ToString();
                CheckBox ctl = (CheckBox)this.FindName(ctlName);
                ctl.IsChecked = AVSCLASS.CVASData.mCVASData.rVC100D_data_3606oex.Routting_control_flag[ch][i] == 1 ? true : false;
                OUT_select.SelectedIndex = current_paout_channel;
            }
        }

        private ObservableCollection<string> out_name_Collection = new ObservableCollection<string>();
        private int current_paout_channel = 0;

        private bool _isFirst = true;
        private void OUT_select_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Outside setup, the boxes still hold the previous row, so they are written back
            // before current_paout_channel moves. For example, on A8, going from OUT2 to D-OUT1
            // saves the boxes into row 1 and then loads row 6. A SelectedIndex of -1 keeps the old
            // row.
            if (!_isFirst)
            {
                write_PAOUTput_channel_to_cdata(current_paout_channel);
                if (OUT_select.SelectedIndex != -1) current_paout_channel = OUT_select.SelectedIndex;
                read_PAOUTput_channel_from_data(current_paout_channel);
            }
            else
            {
                if (OUT_select.SelectedIndex != -1) current_paout_channel = OUT_select.SelectedIndex;
                read_PAOUTput_channel_from_data(current_paout_channel);
            }
            // From here on, user selections save before they switch.
            _isFirst = false;
        }


        private void write_PAOUTput_channel_to_cdata(int ch)
        {


            for (int i = 0; i < 20; i++)
            {
                string ctlName = "PAOUTput_channel_check_" + i.ToString();
                CheckBox ctl = (CheckBox)this.FindName(ctlName);
                // A checked box writes 1 and an unchecked one writes 0; IsChecked.Value throws if
                // the box is in the null indeterminate state.
                AVSCLASS.CVASData.mCVASData.rVC100D_data_3606oex.Routting_control_flag[ch][i] = (byte)(ctl.IsChecked.Value ? 1 : 0);
            }

        }
        /// <summary>
        /// Saves pending routing edits for the selected output only, leaving the input and output
        /// flags untouched.
        /// </summary>
        public void PAOUTput_channel_save_curdata()
        {
            write_PAOUTput_channel_to_cdata(current_paout_channel);
        }

        private void write_input_channel_to_cdata()
        {
            for (int i = 0; i < 20; i++)
            {
                string ctlName = "input_channel_check_" + i.ToString();
                CheckBox ctl = (CheckBox)this.FindName(ctlName);
                AVSCLASS.CVASData.mCVASData.rVC100D_data_3606oex.Input_channel_flag[i] = (byte)(ctl.IsChecked.Value ? 1 : 0);
            }

        }
        private void write_output_channel_to_cdata()
        {
            // Output flags cover 16 channels, against 20 for input and routing.
            for (int i = 0; i < 16; i++)
            {
                string ctlName = "output_channel_check_" + i.ToString();
                CheckBox ctl = (CheckBox)this.FindName(ctlName);
                AVSCLASS.CVASData.mCVASData.rVC100D_data_3606oex.Output_channel_flag[i] =  (byte)(ctl.IsChecked.Value ? 1 : 0);
            }
        }

        /// <summary>
        /// The routing part saves only the current row, because other rows were saved when the
        /// selection left them.
        /// </summary>
        public void write_channel_check()
        {
            write_input_channel_to_cdata();
            write_output_channel_to_cdata();
            write_cur_paout_check();
        }

        private void write_cur_paout_check()
        {
            write_PAOUTput_channel_to_cdata(current_paout_channel);
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // 此处暂时只是读取信息，不写信息。
            // 因为没有对名称的修改功能
            read_name_from_data();
            read_check_from_data();
            // Init runs after the reads, so the combo is rebuilt from the current device id and
            // connection mode.
            Init();
        }


        private void Language_Change()
        {
            // The index is captured before ItemsSource is replaced with thirteen fixed labels,
            // then applied again to the new list.
            int selected = OUT_select.SelectedIndex;
            string[] data = {
                    "Local Out",
                    "PA Out 1",
                    "PA Out 2",
                    "PA Out 3",
                    "PA Out 4",
                    "PA Out 5",
                    "PA Out 6",
                    "PA Out 7",
                    "PA Out 8",
                    "PA Out 9",
                    "PA Out 10",
                    "PA Out 11",
                    "PA Out 12"
                };
            OUT_select.ItemsSource = data;
            OUT_select.SelectedIndex = selected;
        }

    }
}
