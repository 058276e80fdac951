/*
 * Row of 50 SingleZoneUnit controls built in code, each tagged with its index and a GroupDevID of
 * (index+1)*100. It keeps one byte per unit in m_singleZoneByte. When a unit is clicked, its port
 * data is packed into that unit's byte and the whole array is forwarded through
 * m_OnPageZoneClickEvent. refreshAllSingPorts goes the other way, unpacking each byte back into
 * the unit's ports. Other methods enable the first N units, hide ranges of them, and read or write
 * titles and names.
 */
using Lib.Controls;
using LanleVio.Protocol;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LanleVio.UICtrl
{
    /// <summary>
    /// RowZoneUnit.xaml 的交互逻辑
    /// </summary>
    public partial class RowZoneUnit : UserControl
    {
        /// <summary>
        /// mdata is the row's own m_singleZoneByte array, not a copy, so a handler sees every
        /// unit's current byte and any writes it makes stay in the row.
        /// </summary>
        public delegate void OnPageZoneClickEvent(int devindex, byte[] mdata, RoutedEventArgs e);
        public event OnPageZoneClickEvent m_OnPageZoneClickEvent;
        /// <summary>
        /// Read only by the constructor; changing it afterwards does not resize existing units.
        /// </summary>
        public int Width_zoneU = 65;

        #region public attribute
        /// <summary>
        /// Sizes both the unit array and the byte array; the loops in refreshAllSingPorts and
        /// setRowZoneShare use the literal 50, which matches this value.
        /// </summary>
        public const int Max_SingleZone = 50;
        /// <summary>
        /// Count of entries copied from each unpacked byte array into a unit's m_singleZone, so
        /// only its first 6 entries are used.
        /// </summary>
        public const int MaxSinglePort = 6;
        public const int Max_ZonesColumn = 50;
        public byte[] m_singleZoneByte;

        #endregion
        #region Dependency_Property
        private const int DefaultRindex = 0;

        /// <summary>
        /// Column stride for relabelling: iTag = 12 * rindex + i, so row 2, position 3 gets 27.
        /// </summary>
        public const int COLMAX = 12;
        /// <summary>
        /// Default 0 means the relabel callback never runs until Rowindex is set to something else.
        /// </summary>
        public static readonly DependencyProperty RowindexProperty =DependencyProperty.Register("Rowindex", typeof(int), typeof(RowZoneUnit),new FrameworkPropertyMetadata(DefaultRindex, FrameworkPropertyMetadataOptions.None,new PropertyChangedCallback(onRowIndexChange)));
        public int Rowindex
        {
            get { return (int)GetValue(RowindexProperty); }
            set { SetValue(RowindexProperty, value); }
        }

        private static void onRowIndexChange(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            RowZoneUnit prc = obj as RowZoneUnit;
            if (prc != null)
            {
                int val = (int)args.NewValue;
                prc.updateAllSingleZoneUnit(val);
            }
        }


        #endregion

        public RowZoneUnit()
        {
            InitializeComponent();
            
            // Units are added to zoneUnits in index order, so Children position i is unit i, which
            // set_visiblity relies on. For example, i = 0 gets GroupDevID "100" and i = 49 gets
            // "5000".
            for (int i = 0; i < Max_SingleZone; i++)
            {
                singleZoneUnit[i] = new SingleZoneUnit();
                singleZoneUnit[i].Width = Width_zoneU;
                singleZoneUnit[i].Height = 676;
                singleZoneUnit[i].Margin = new Thickness(2, 3, 3, 2);
                singleZoneUnit[i].iTag = i;
                singleZoneUnit[i].GroupDevID = ((i+1)*100).ToString();
                zoneUnits.Children.Add(singleZoneUnit[i]);
            }
            // Must follow the loop, because initalAllDev subscribes to each unit's click. Each
            // further call zeroes the byte array with a new one and adds another subscription per
            // unit.
            initialSingleRowByte();
        }

        private void RowZoneUnit_Loaded(object sender, RoutedEventArgs e)
        {
        }
        private SingleZoneUnit[] singleZoneUnit = new SingleZoneUnit[Max_SingleZone];

        public void initialSingleRowByte()
        {
            m_singleZoneByte = new byte[Max_SingleZone];
            initalAllDev();
        }

        public void initalAllDev()
        {
            SingleZoneUnit sgzUnit = null;
            string ctlName = string.Empty;

            for (int i = 0; i < Max_SingleZone; i++)
            {
                sgzUnit = singleZoneUnit[i];
                if (sgzUnit != null)
                {
                    sgzUnit.m_SingleZoneClickEvent += new SingleZoneUnit.OnSingleZoneClickEvent(sgzUnit_m_SingleZoneClickEvent);
                }
            }
        }

        /// <summary>
        /// devindex must be 0 to 49 to index the byte array. The packed byte replaces that unit's
        /// slot and the full array is then forwarded.
        /// </summary>
        private void sgzUnit_m_SingleZoneClickEvent(int devindex, int index, byte[] data,RoutedEventArgs e)
        {
            byte bt = CUlitity.convertByte6ToLow6(data);
            m_singleZoneByte[devindex] = bt;

            System.Diagnostics.Debug.WriteLine(bt);
            CommLibrary.IPProces.printAryByte("\n before  ...Single Zone bytes: ", data);

            if (m_OnPageZoneClickEvent != null)
            {
                m_OnPageZoneClickEvent(devindex, m_singleZoneByte, e);
            }
        }
        

        public void refreshAllSingPorts()
        {
            SingleZoneUnit sgzUnit = null;
            string ctlName = string.Empty;

            for (int i = 0; i < 50; i++)
            {
                sgzUnit = singleZoneUnit[i];
                // Recovers the slot from GroupDevID: "300" / 100 - 1 = 2, so each unit reads its
                // own byte unless its GroupDevID was changed.
                int devisplayidx = int.Parse(sgzUnit.GroupDevID) / 100 - 1;

                byte bt = m_singleZoneByte[devisplayidx];
                byte[] singleZonebyte = CUlitity.catsByteHLToByteAry8(bt);

                if (sgzUnit != null)
                {
                    Array.Copy(singleZonebyte, sgzUnit.m_singleZone, MaxSinglePort);
                    sgzUnit.refreshAllPorts();
                }
            }
        }

        public void setRowZoneShare(int zonNum)
        {
            // Accepts 0 to 50 and ignores anything else. For example, 4 enables units 0 to 3 and
            // disables 4 to 49, and 0 disables all of them.
            if (zonNum < 0 || zonNum > 50) return;

            SingleZoneUnit sgzUnit = null;
            string ctlName = string.Empty;

            for (int i = 0; i < 50; i++)
            {
                sgzUnit = singleZoneUnit[i];
                if (sgzUnit != null)
                {
                    if (i < zonNum)
                        sgzUnit.IsEnabled = true;
                    else
                        sgzUnit.IsEnabled = false;
                }
            }
        }

        public void updateAllSingleZoneUnit(int rindex)
        {
            SingleZoneUnit zoneUnit = null;
            string ctlName = string.Empty;

            // FindName finds only elements registered under zoneBtn_0 to zoneBtn_15 in this
            // control's XAML namescope; the constructor gives its units no such names, and names
            // not found are skipped.
            for (int i = 0; i < 16; i++)
            {
                ctlName = string.Format("zoneBtn_{0}", i);
                zoneUnit = (SingleZoneUnit)FindName(ctlName);
                if (zoneUnit != null)
                {
                    int idx = i;
                    zoneUnit.iTag = (COLMAX * rindex + idx);
                }
            }
        }

        public void setZoneName(int index, string strName)
        {
            SingleZoneUnit zoneUnit = null;
            string ctlName = string.Empty;

            ctlName = string.Format("zoneBtn_{0}", index);
            zoneUnit = (SingleZoneUnit)FindName(ctlName);
            if (zoneUnit != null)
            {
                zoneUnit.zoneName = strName;
            }
        }

        /// <summary>
        /// Returns an empty string when no element named zoneBtn_{index} exists.
        /// </summary>
        public string getZoneName(int index)
        {
            SingleZoneUnit zoneUnit = null;
            string ctlName = string.Empty;

            ctlName = string.Format("zoneBtn_{0}", index);
            zoneUnit = (SingleZoneUnit)FindName(ctlName);
            if (zoneUnit != null)
            {
                return zoneUnit.zoneName;
            }
            return string.Empty;
        }

        public void setDeviceCount(int deviceCount)
        {
        }

        /// <summary>
        /// Range is inclusive at both ends and addresses Children by position. For example, (10,
        /// 49, Collapsed) hides the last 40 units, and both bounds must lie within the children.
        /// </summary>
        public void set_visiblity(int min_num, int max_num, Visibility visibility)
        {
            for(int i = min_num; i < max_num+1; i++)
            {
                zoneUnits.Children[i].Visibility = visibility;
            }
        }

        /// <summary>
        /// Indexes the unit array directly, so index must be 0 to 49; only the unit's GroupTitle
        /// changes.
        /// </summary>
        public void setDeviceName(int index, string name)
        {
            SingleZoneUnit sgzUnit = null;
            string ctlName = string.Empty;

            sgzUnit = singleZoneUnit[index];
            if (sgzUnit != null)
            {
                sgzUnit.GroupTitle = name;
            }
        }
    }
}
