/*
 * A WPF user control that shows up to 210 zone items in a uniform grid inside a scroll viewer and
 * keeps a 210-row, 16-byte buffer of zone names beside them. The constructor numbers each ZoneItem
 * child through iTag and subscribes to its clicks. A click selects that item, updates
 * selRPM700ZoneIndex and passes the index on to m_ZoneGroupClickEvent. CopytoAllZoneName pushes
 * name bytes into the buffer and the items, and calcAllZoneNameB_ytes_fromAllItems_toGroups copies
 * them back from the items. setRowZoneShare sets how many items are visible and whether the grid
 * scrolls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommLibrary;

namespace LanleVio.UICtrl
{
    /// <summary>
    /// ZoneGroupRPM700.xaml 的交互逻辑
    /// </summary>
    public partial class ZoneGroupRPM700 : UserControl
    {
        #region 定义依赖属性
        /// <summary>
        /// Registered under the name "selRPM700ZoneIndex" with a default of 0. Only
        /// setSelectWithindex writes it, and only when some item's iTag matches the index.
        /// </summary>
        public static readonly DependencyProperty selZoneIndexProperty = DependencyProperty.Register("selRPM700ZoneIndex",
            typeof(int), typeof(ZoneGroupRPM700), new PropertyMetadata(0));
        //监视Zone的选择对象
        public int selRPM700ZoneIndex
        {
            get
            {
                return (int)GetValue(selZoneIndexProperty);
            }
            set
            {
                SetValue(selZoneIndexProperty, value);
            }
        }

        #endregion

        #region 函数声明
        //允许最大Zone个数
        public const int Max_rpmZoneNum = 210;

        /// <summary>
        /// Holds the last index that setSelIndex clamped or that setSelectWithindex matched.
        /// </summary>
        private int selIndex = 0;//选中 某个zone 序号
        public const int Len_Name = 16;//最大显示 Zone的字节个数

        /// <summary>
        /// The rows are allocated in the constructor at 16 bytes each. Every later copy reads or
        /// writes exactly Len_Name bytes per row.
        /// </summary>
        public byte[][] m_ZoneName = new byte[Max_rpmZoneNum][];
        //委托，用于对Zone选择时，通知主控端……
        public delegate void OnZoneGrupSelectEvent(int index, MouseButtonEventArgs e);
        /// <summary>
        /// Clamps the index into 0..209 before selecting. For example, -3 becomes 0, 250 becomes
        /// 209 and 12 stays 12.
        /// </summary>
        public void setSelIndex(int index)
        {
            //RPM700 ,从 0 开始计数
            selIndex = (index > 0) ? ((index > (ZoneGroupRPM700.Max_rpmZoneNum - 1)) ? (ZoneGroupRPM700.Max_rpmZoneNum - 1)
                : index) : 0;
            setSelectWithindex(selIndex);
        }

        //Zone按钮事件
        public event OnZoneGrupSelectEvent m_ZoneGroupClickEvent;

        //初始化，并把各自的Zone组的Zone的Name关联;
        public ZoneGroupRPM700()
        {
            InitializeComponent();

            // InitializeComponent has to run first so that ugrid and its children exist when the
            // handlers are attached.
            assignAllZoneItem();

            for (int i = 0; i < Max_rpmZoneNum; i++) 
                m_ZoneName[i] = new byte[Len_Name];
            
        }
        /// <summary>
        /// 将Zone的名称绑定到组
        /// </summary>
        /// <param name="mData"></param>
        public void ZoneNameCpy(byte[][] mData)
        {
            // The copy runs only when there are exactly 210 rows and is silently skipped
            // otherwise. Each source row needs at least 16 bytes, or Array.Copy throws.
            if (mData.Length != m_ZoneName.Length) return;
            else
            {
                for (int i = 0; i < ZoneGroupRPM700.Max_rpmZoneNum; i++)
                {
                    Array.Copy(mData[i], m_ZoneName[i], ZoneGroupRPM700.Len_Name);
                }
            }
        }
        public void CopytoAllZoneName(byte[][] mData)
        {
            if (mData == null) return;

            string sName = "";
            ZoneItem itemT = null;
            // Each row goes into the group buffer and into the item's own name bytes, and then the
            // item redraws. If no element is found under that name, the buffer row is still
            // updated.
            for (int i = 0; i < mData.Length; i++)
            {
                //拷贝数据
                Array.Copy(mData[i], m_ZoneName[i], Len_Name);
                //刷新显示
                sName = string.Format("zonitem_{0}", i);
                itemT = (ZoneItem)this.FindName(sName);
                if (itemT != null)
                {
                    Array.Copy(mData[i], itemT.m_ZoneName, Len_Name);
                    itemT.refreshZoneEdit();
                }
            }
        }
        /// <summary>
        /// 赋值zone按钮 事件
        /// 切换选中的zone
        /// </summary>
        public void assignAllZoneItem()
        {
            int i = 0;
            // Only ZoneItem children are counted, in the grid's child order starting at 0. This
            // iTag is the index used for selection, click events and buffer rows.
            foreach (UIElement cc in ugrid.Children)
            {
                if (cc is ZoneItem)
                {
                    (cc as ZoneItem).iTag = i++;
                    (cc as ZoneItem).m_ZonClickEvent += new ZoneItem.OnZoneClickEvent(ZoneGroup_m_ZonClickEvent);
                }
            }
        }

        /// <summary>
        /// Selection comes before notification, so subscribers already see the new
        /// selRPM700ZoneIndex.
        /// </summary>
        private void ZoneGroup_m_ZonClickEvent(object sender, int index, MouseButtonEventArgs e)
        {
            setSelectWithindex(index);
            if (m_ZoneGroupClickEvent != null)
            {
                m_ZoneGroupClickEvent(index, e);
            }
        }
        //2016.09.20修改，这个函数是单向关联，可能在调ZoneName时不应改变……
        public void calcAllZoneNameB_ytes_fromAllItems_toGroups()
        {
            ZoneItem itemT = null;
            foreach (UIElement cc in ugrid.Children)
            {
                if (cc is ZoneItem)
                {
                    itemT = (cc as ZoneItem);
                    // The item's iTag picks the buffer row. Data flows only from items to the
                    // buffer here.
                    int index = itemT.iTag;
                    Array.Copy(itemT.m_ZoneName, m_ZoneName[index], Len_Name);
                }
            }
        }
        /// <summary>
        /// 换选
        /// </summary>
        /// <param name="index">选中index</param>
        public void setSelectWithindex(int index)
        {
            // Every item is visited. The one whose iTag equals index is selected, and all others
            // are cleared. If none matches, everything is deselected and the stored index stays
            // unchanged.
            foreach (UIElement itemT in ugrid.Children)
            {
                if (itemT is ZoneItem)
                {
                    if ((itemT as ZoneItem).iTag != index)
                    {
                        (itemT as ZoneItem).isZoneSelected = false;
                    }
                    //2016-09-20修改，，，，点选
                    else
                    {
                        (itemT as ZoneItem).isZoneSelected = true;
                        selRPM700ZoneIndex  = selIndex = index;
                    }
                }
            }
        }

        /// <summary>
        /// 更改某个zone的名字
        /// </summary>
        /// <param name="index">zone序号</param>
        /// <param name="mName">zone名称</param>
        public void setZoneNameWithIndex(int index, string mName)
        {
            foreach (UIElement itemT in ugrid.Children)
            {
                if (itemT is ZoneItem)
                {
                    if ((itemT as ZoneItem).iTag == index)
                    {
                        (itemT as ZoneItem).ZoneName = mName ;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// 获取某个zone的名字
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public string getZoneName(int index)
        {
            // Decodes at most 16 bytes of the buffered row. An index outside 0..209 throws
            // IndexOutOfRangeException.
            return UtilCover.bytesToString(m_ZoneName[index], Len_Name);
        }

        /// <summary>
        /// Redraws each named item from its own name data without copying the group buffer into it.
        /// </summary>
        public void refreshAllZoneName()
        {
            int i = 0;
            string sName = "";
            ZoneItem itemT = null;
            for (i = 0; i < Max_rpmZoneNum; i++)
            {
                //刷新显示
                sName = string.Format("zonitem_{0}", i);
                itemT = (ZoneItem)this.FindName(sName);
                if (itemT!=null)
                {
                    itemT.refreshZoneEdit();
                }
            }
        }
        #endregion

        public void refreshRowZoneShow()
        {
            // Restores 210 rows and then enables and shows every named item, whatever count
            // setRowZoneShare last applied.
            ugrid.Rows = ZoneGroupRPM700.Max_rpmZoneNum;
            ZoneItem itemT = null;
            string sName = "";

            for (int i = 0; i < ZoneGroupRPM700.Max_rpmZoneNum; i++)
            {
                sName = string.Format("zonitem_{0}", i);
                itemT = (ZoneItem)this.FindName(sName);
                if (itemT != null)
                {
                    itemT.IsEnabled = true;
                    itemT.Visibility = Visibility.Visible;
                }
            }
        }
//        接口供外部调用
        //自动滚动到底部
        public void scrollToBottom()
        {
            // Scrolls only while the bar is Visible, which setRowZoneShare sets for 19 or more
            // zones.
            if (scroV.VerticalScrollBarVisibility == System.Windows.Controls.ScrollBarVisibility.Visible)
                scroV.ScrollToBottom();
        }

        public void setRowZoneShare(int zonNum)
        {
            const int MaxNumZonesAll = ZoneGroupRPM700.Max_rpmZoneNum;
            ZoneItem btnT;
            string sName;

            //设置 最大可见行
            if (zonNum < 19)
            {
                // Below 19 zones the grid keeps 210 rows, the scroll bar is hidden and the view
                // returns to the top.
                ugrid.Rows = ZoneGroupRPM700.Max_rpmZoneNum;
                scroV.VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Hidden;
                scroV.ScrollToTop();
            }

            else
            {
                // For 19 or more zones the row count equals the zone count, so 40 zones give 40
                // rows. The bar is made visible first so that scrollToBottom actually scrolls.
                ugrid.Rows = zonNum;
                scroV.VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Visible;
                scrollToBottom();
            }
            //设置是否可点击
            for (int i = 0; i < MaxNumZonesAll; i++)
            {
                sName = string.Format("zonitem_{0}", i);
                btnT = (ZoneItem)this.FindName(sName);
                if (btnT != null)
                {
                    // Items at or beyond zonNum are disabled and collapsed. With zonNum 40,
                    // zonitem_0 through zonitem_39 stay visible, and a zonNum of 0 or less hides
                    // them all.
                    if (i >= zonNum)
                    {
                        btnT.IsEnabled = false;//设置不可点击
                        btnT.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        btnT.IsEnabled = true;
                        btnT.Visibility = Visibility.Visible;
                    }
                }
            }
        }

    }
}
