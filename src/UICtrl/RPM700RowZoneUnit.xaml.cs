/*
 * Hosts a row of ten SingleZoneUnitII controls, each standing for twelve key ports, and mirrors
 * their state in two buffers: one 16-bit status word per unit and a 120-by-16 byte table of key
 * names, twelve rows per unit. A click in any unit packs its twelve status bytes into that unit's
 * word and copies its names into the unit's slice of the table. It then raises
 * m_OnPageZoneClickEvent with both whole buffers. refreshAllKeyPort_AndKeyNames runs the reverse
 * path, writing each word and name slice back into its unit before redrawing it. The remaining
 * members enable, show, hide, rename or retag units.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using LanleVio.LibCs;
using Lib.Controls;

namespace LanleVio.UICtrl
{
    public partial class RPM700RowZoneUnit : UserControl
    {
        /// <summary>
        /// Zone: viewer(12 key pad)
        /// </summary>
        public delegate void OnPageZoneClickEvent(int devindex,ushort[] mdata,byte[,] m_KeyNameAray, RoutedEventArgs e);
        /// <summary>
        /// Raised at the end of each unit click; the arrays handed over are this control's own
        /// buffers by reference, so a handler that changes them changes what a later refresh writes
        /// back.
        /// </summary>
        public event OnPageZoneClickEvent m_OnPageZoneClickEvent;

        public const int Max_ColumnZones = 10;
        public const int MaxSinglePort = 12;
        /// <summary>
        /// 120 key slots in all, matching the 120 rows of m_keyNameArray: unit n owns rows 12n to
        /// 12n+11.
        /// </summary>
        public const int MaxKeys = MaxSinglePort * Max_ColumnZones;
        public const int Max_NameLen = 16;
        public const int COLMAX = 12;

        /// <summary>
        /// SingleUntII
        /// </summary>
        private SingleZoneUnitII[] m_singleZoneUnit = new SingleZoneUnitII[Max_ColumnZones];
        /// <summary>
        /// One status word per unit, indexed by unit position; filled by clicks and read by
        /// refreshAllKeyPort_AndKeyNames, so callers may load it before a refresh.
        /// </summary>
        public ushort[] m_singleZoneByte;
        
       /// <summary>
       /// matrix keyes
       /// </summary>
        public byte[,] m_keyNameArray = new byte[120, 16];

        /// <summary>
        /// default rindex 
        /// this index is just Avoid the problems of RXxx(index);
        /// so from 12-- 24 is r1--> first row
        /// </summary>
        private const int DefaultRindex = 0;
        /// <summary>
        /// Read only while the constructor builds the units, so changing it afterwards does not
        /// resize units that already exist.
        /// </summary>
        public int Width_zoneU = 100;
        public RPM700RowZoneUnit()
        {
            InitializeComponent();
            if (m_keyNameArray == null)
                m_keyNameArray = new byte[MaxKeys, Max_NameLen];
            m_singleZoneByte = new ushort[Max_ColumnZones];
            Array.Clear(m_singleZoneByte, 0, Max_ColumnZones);

            for (int i = 0; i < Max_ColumnZones; i++)
            {
                m_singleZoneUnit[i] = new SingleZoneUnitII();
                m_singleZoneUnit[i].Width = Width_zoneU;
                m_singleZoneUnit[i].Height = 676;
                if(i == 0)
                    m_singleZoneUnit[i].Margin = new Thickness(10,3,5,2);
                else
                    m_singleZoneUnit[i].Margin = new Thickness(2, 3, 5, 2);

                m_singleZoneUnit[i].iTagx = i;
                m_singleZoneUnit[i].GroupDevIDx = i.ToString();
                // Units are added to the panel in index order, so their on-screen order matches
                // their array index.
                zoneUnits.Children.Add(m_singleZoneUnit[i]);
                //注册事件
                m_singleZoneUnit[i].m_SingleZoneClickEvent += sgzUnit_m_SingleZoneClickEvent;
            }

        }


        public void Collapsed_SingleZone(int StartIndex, int Count)
        {
            // Hides units StartIndex through StartIndex+Count-1; the range must lie within the ten
            // units, otherwise indexing throws after the earlier units in the range are already
            // hidden.
            for (int i = StartIndex; i < StartIndex + Count;i++ )
            {
                m_singleZoneUnit[i].Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Expose a UI_CTRL API for meldaria enable
        /// </summary>
        public void Show_All_Ctrl()
        {
            for (int i = 0; i < m_singleZoneUnit.Length;i++ )
            {
                m_singleZoneUnit[i].Visibility = Visibility.Visible;
            }
        }

        

        public void Collapsed_Zone(int Num, int Start_Index, int Count)
        {
            // Num selects the unit (0-9), and the range is passed to that unit's own
            // Collapsed_Ctrl.
            m_singleZoneUnit[Num].Collapsed_Ctrl(Start_Index, Count);
        }

        public void Show_All_Ctrl_Zone(int Num)
        {
            m_singleZoneUnit[Num].Show_All_Ctrl();
        }

        private void RowZoneUnit_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void sgzUnit_m_SingleZoneClickEvent(int devindex, byte[] statusData, byte[,] keyNamData, RoutedEventArgs e)
        {

            ushort u16;
            // Packs the unit's twelve per-key status bytes into one 16-bit word stored under
            // devindex.
            u16 = Lib.Controls.CUlitity.combine12BitBytesToUnit16(statusData);
            m_singleZoneByte[devindex] = u16;

            Debug.WriteLine("rpm700 export uint16 {0}  devindex {1}", u16, devindex);
            // Array.Copy treats both two-dimensional arrays as flat row-major runs, so the offset
            // devindex*12*16 starts at row 12*devindex. For devindex 2, the 192 bytes land at flat
            // index 384, rows 24 to 35. keyNamData must hold at least 192 elements or the copy
            // throws.
            Array.Copy(keyNamData, 0, m_keyNameArray, devindex * 12 * Max_NameLen, 12 * Max_NameLen);

            // With no subscriber the buffers are still updated, just without notification.
            if (m_OnPageZoneClickEvent != null)
            {
                m_OnPageZoneClickEvent(devindex, m_singleZoneByte, m_keyNameArray, e);
            }
        }

        /// <summary>
        /// use singezoneUti's  info to refresh all key status
        /// </summary>
        public void refreshAllKeyPort_AndKeyNames()
        {
            SingleZoneUnitII c = null;
            string st = string.Empty;
            for (int i = 0; i < Max_ColumnZones; i++)
            {
                c = m_singleZoneUnit[i];
                if (c != null)
                {
                    ushort x = m_singleZoneByte[i];
                    // Splits the stored word into twelve bytes, one per key port, and copies them
                    // into the unit's key status.
                    byte[] bs = CUlitity.separateUInt16To12BitBytes(x);
                    Array.Copy(bs, c.m_keyStatus, 12);
                    // Copies the unit's 192-byte slice, rows 12i to 12i+11, back into its
                    // m_keyNames before refreshUI redraws it.
                    Array.Copy(m_keyNameArray, i * 12 * Max_NameLen, c.m_keyNames, 0, 12 * Max_NameLen);
                    c.refreshUI();
                }
            }
        }

        /// <summary>
        /// RPM700, Setting matrix's zone count
        /// zone count -> key port count
        /// </summary>
        /// <param name="zonNum"></param>
        public void setRowZoneShare(int zonNum)
        {
            // Accepts 0 to 10; any other value leaves every unit as it was. Units below zonNum are
            // enabled and the rest disabled, so 4 enables units 0-3 and disables 4-9.
            if(zonNum <0 || zonNum > Max_ColumnZones)
                return;
            SingleZoneUnitII c = null;
            string st = string.Empty;
            for (int i = 0; i < Max_ColumnZones; i++)
            {
                c = m_singleZoneUnit[i];
                if (c != null)
                {
                    if (i < zonNum)
                        c.IsEnabled = true;
                    else
                        c.IsEnabled = false;
                }
            }

        }

        public int RowindexII
        {
            // Backed by RowindexProperty, so setting it from code or a binding fires
            // onRowIndexChange.
            get { return (int)GetValue(RowindexProperty); }
            set { SetValue(RowindexProperty, value); }
        }



        /// <summary>
        /// 设计器更新， 更新控件使设计器重绘控件
        ///  1. when during the runtime: call this function to update the list of every KeyBtn 
        ///  2. during the desgin time: call this function to update the runlist of every KeyBtn
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        private static void onRowIndexChange(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            RPM700RowZoneUnit Row = obj as RPM700RowZoneUnit;

            if (Row != null)
            {
                int newvalue = (int)args.NewValue;
                Row.updateAllSingleZoneUnit(newvalue);
            }
        }

        /// <summary>
        /// The default comes from DefaultRindex, and each change of value calls onRowIndexChange.
        /// </summary>
        public static readonly DependencyProperty RowindexProperty = DependencyProperty.Register("RowindexII", typeof(int), typeof(RPM700RowZoneUnit),
            new FrameworkPropertyMetadata(DefaultRindex, FrameworkPropertyMetadataOptions.None, onRowIndexChange));



        public void setZoneName(int index, string strName)
        {
            SingleZoneUnitII c = null;
            string st = string.Empty;
            st = string.Format("zoneBtn_{0}", index);
            // Looks the unit up by the name zoneBtn_<index> in this control's name scope; if
            // nothing has that name, nothing changes, and an element of another type makes the
            // cast throw.
            c = (SingleZoneUnitII)this.FindName(st);
            if (c != null)
            {
                c.zoneName = strName;
            }
        }


        public string getZoneName(int index)
        {
            SingleZoneUnitII c = null;
            string st = string.Empty;
            st = string.Format("zoneBtn_{0}", index);
            c = (SingleZoneUnitII)this.FindName(st);
            if (c != null)
            {
                return c.zoneName;
            }
            // An empty string means no unit with that name was found.
            return string.Empty;
        }
        /// <summary>
        /// for every unit ctrl
        /// </summary>
        public void updateAllSingleZoneUnit(int rindex)
        {
            SingleZoneUnitII c = null;
            string st = string.Empty;

            // Walks the names zoneBtn_0 to zoneBtn_15 and gives each unit it finds the tag
            // 12*rindex+i; with rindex 1, zoneBtn_3 gets tag 15.
            for (int i = 0; i < Max_NameLen; i++)
            {
                st = string.Format("zoneBtn_{0}", i);
                c = (SingleZoneUnitII)this.FindName(st);
                if (c != null)
                {
                    c.iTagx = 12 * rindex + i;
                }
            }
        }

        /// <summary>
        /// setting device count
        /// </summary>
        /// <param name="deviceCount"></param>
        public void setDeviceCount(int deviceCount)
        {
        }

        /// <summary>
        /// for expand4 9,10,11, or show another zone
        /// </summary>
        /// <param name="index"></param>
        private void setVisbility(int index)
        {
            SingleZoneUnitII c = null;
            string st = string.Empty;

            // index must be 0-9, since the array is indexed directly.
            c = m_singleZoneUnit[index];
            
            if (c != null)
            {
                c.Visibility = System.Windows.Visibility.Visible;
            }
        }
        /// <summary>
        /// set outputx group name (Device name)
        /// </summary>
        /// <param name="name"></param>
        public void setDeviceName(int index, string name)
        {
            SingleZoneUnitII c = null;
            string st = string.Empty;

            c = m_singleZoneUnit[index];
            if (c != null)
            {
                // The name becomes the unit's group title.
                c.GroupTitlex = name;
            }
        }

    }
}
