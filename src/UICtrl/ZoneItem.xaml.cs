using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CommLibrary;

namespace LanleVio.UICtrl
{
    /// <summary>
    /// One zone button: its number and an editor for its 16-byte name. A click selects the zone
    /// through m_ZonClickEvent; user edits are written back into m_ZoneName.
    /// </summary>
    public partial class ZoneItem : UserControl
    {
        public const int Len_Name = 16;
        public delegate void OnZoneClickEvent(object sender, int index, MouseButtonEventArgs e);
        public event OnZoneClickEvent m_ZonClickEvent;

        public byte[] m_ZoneName = new byte[Len_Name];
        private int _iTag;
        private bool _isZoneSelected;

        public ZoneItem()
        {
            InitializeComponent();
        }

        public int iTag
        {
            get { return _iTag; }
            set
            {
                _iTag = value;
                lbIndex.Text = (value + 1).ToString();
            }
        }

        public bool isZoneSelected
        {
            get { return _isZoneSelected; }
            set
            {
                _isZoneSelected = value;
                bdZone.Background = value ? Brushes.SteelBlue : Brushes.Transparent;
            }
        }

        public string ZoneName
        {
            get { return UtilCover.bytesToString(m_ZoneName, Len_Name).Trim(); }
            set
            {
                setNameBytes(value);
                refreshZoneEdit();
            }
        }

        /// <summary>
        /// Shows m_ZoneName in the editor.
        /// </summary>
        public void refreshZoneEdit()
        {
            zoneEdit.Text = UtilCover.bytesToString(m_ZoneName, Len_Name).Trim();
        }

        private void setNameBytes(string name)
        {
            byte[] b = UtilCover.stringToBytes(name ?? "", Len_Name);
            Array.Clear(m_ZoneName, 0, Len_Name);
            Array.Copy(b, m_ZoneName, Math.Min(b.Length, Len_Name));
        }

        private void zoneEdit_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only the user's typing is stored; text set from code already comes from m_ZoneName.
            if (zoneEdit.IsFocused)
            {
                setNameBytes(zoneEdit.Text.Trim());
            }
        }

        private void Zone_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_ZonClickEvent != null)
            {
                m_ZonClickEvent(this, iTag, e);
            }
        }
    }
}
