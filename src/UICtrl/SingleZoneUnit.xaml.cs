using System.Windows;
using System.Windows.Controls;
using Lib.Controls;

namespace LanleVio.UICtrl
{
    /// <summary>
    /// One VAS device column of a zone: six output switches. m_singleZone holds one 0/1 byte per
    /// output; a click toggles it and reports the column (iTag), the output and the bytes.
    /// </summary>
    public partial class SingleZoneUnit : UserControl
    {
        public const int Max_Port = 6;
        public delegate void OnSingleZoneClickEvent(int devindex, int index, byte[] data, RoutedEventArgs e);
        public event OnSingleZoneClickEvent m_SingleZoneClickEvent;

        /// <summary>
        /// Eight bytes, as expanded from a zone byte; the first six are the outputs.
        /// </summary>
        public byte[] m_singleZone = new byte[8];
        public int iTag { get; set; }
        public string zoneName { get; set; }

        public SingleZoneUnit()
        {
            InitializeComponent();
            for (int i = 0; i < Max_Port; i++)
            {
                port(i).Click += sw_Click;
            }
        }

        public string GroupDevID
        {
            get { return lbDevID.Text; }
            set { lbDevID.Text = value; }
        }

        public string GroupTitle
        {
            get { return lbTitle.Text; }
            set { lbTitle.Text = value; }
        }

        private CSwitcher port(int i)
        {
            return (CSwitcher)FindName("btn_port" + i);
        }

        /// <summary>
        /// Shows m_singleZone on the switches.
        /// </summary>
        public void refreshAllPorts()
        {
            for (int i = 0; i < Max_Port; i++)
            {
                port(i).IsSelected = m_singleZone[i] > 0;
            }
        }

        private void sw_Click(object sender, RoutedEventArgs e)
        {
            CSwitcher btn = sender as CSwitcher;
            int nPortIndex = btn.iTag;
            m_singleZone[nPortIndex] = (byte)(btn.IsSelected ? 0 : 1);
            btn.IsSelected = m_singleZone[nPortIndex] > 0;
            if (m_SingleZoneClickEvent != null)
            {
                m_SingleZoneClickEvent(iTag, nPortIndex, m_singleZone, e);
            }
        }
    }
}
