using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommLibrary;

namespace LanleVio.UICtrl
{
    /// <summary>
    /// The list of zones (up to 96) of a VAS zone editor; one is selected at a time. Zone names
    /// are kept in m_ZoneName, 16 bytes each.
    /// </summary>
    public partial class ZoneGroup : UserControl
    {
        public const int Max_ZoneNum = 96;
        public const int Len_Name = 16;

        public byte[][] m_ZoneName = new byte[Max_ZoneNum][];
        public delegate void OnZoneGrupSelectEvent(int index, MouseButtonEventArgs e);
        public event OnZoneGrupSelectEvent m_ZoneGroupClickEvent;

        private ZoneItem[] items = new ZoneItem[Max_ZoneNum];
        private int selIndex = 0;

        public ZoneGroup()
        {
            InitializeComponent();
            for (int i = 0; i < Max_ZoneNum; i++)
            {
                m_ZoneName[i] = new byte[Len_Name];
                items[i] = new ZoneItem();
                items[i].iTag = i;
                items[i].m_ZonClickEvent += ZoneItem_m_ZonClickEvent;
                zoneItems.Children.Add(items[i]);
            }
            setSelectWithindex(0);
        }

        /// <summary>
        /// The selected zone; setting it selects that zone.
        /// </summary>
        public int selZoneIndex
        {
            get { return selIndex; }
            set { setSelectWithindex(value); }
        }

        public void setSelectWithindex(int index)
        {
            if (index < 0 || index >= Max_ZoneNum) return;
            selIndex = index;
            for (int i = 0; i < Max_ZoneNum; i++)
            {
                items[i].isZoneSelected = (i == index);
            }
        }

        private void ZoneItem_m_ZonClickEvent(object sender, int index, MouseButtonEventArgs e)
        {
            setSelectWithindex(index);
            if (m_ZoneGroupClickEvent != null)
            {
                m_ZoneGroupClickEvent(index, e);
            }
        }

        /// <summary>
        /// Shows and enables the first zonNum zones and hides the others.
        /// </summary>
        public void setRowZoneShare(int zonNum)
        {
            for (int i = 0; i < Max_ZoneNum; i++)
            {
                items[i].IsEnabled = i < zonNum;
                items[i].Visibility = i < zonNum ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Copies the given names into the group and into each zone's editor.
        /// </summary>
        public void CopytoAllZoneName(byte[][] mData)
        {
            if (mData == null) return;
            for (int i = 0; i < mData.Length && i < Max_ZoneNum; i++)
            {
                int n = Math.Min(mData[i].Length, Len_Name);
                Array.Clear(m_ZoneName[i], 0, Len_Name);
                Array.Copy(mData[i], m_ZoneName[i], n);
                Array.Clear(items[i].m_ZoneName, 0, Len_Name);
                Array.Copy(mData[i], items[i].m_ZoneName, n);
                items[i].refreshZoneEdit();
            }
        }

        public void refreshAllZoneName()
        {
            for (int i = 0; i < Max_ZoneNum; i++)
            {
                items[i].refreshZoneEdit();
            }
        }

        /// <summary>
        /// Takes the names as edited in the zones back into m_ZoneName.
        /// </summary>
        public void calcAllZoneNameB_ytes_fromAllItems_toGroups()
        {
            for (int i = 0; i < Max_ZoneNum; i++)
            {
                Array.Copy(items[i].m_ZoneName, m_ZoneName[i], Len_Name);
            }
        }

        public string getZoneName(int index)
        {
            return UtilCover.bytesToString(m_ZoneName[index], Len_Name);
        }
    }
}
