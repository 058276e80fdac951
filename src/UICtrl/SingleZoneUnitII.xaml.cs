/*
 * A WPF user control that shows one group of twelve output ports, each with an on/off switch, an
 * editable name box and a title, and keeps their state in byte buffers: one status byte per port
 * in m_keyStatus, a 16-byte UTF-8 row per port in m_keyNames, and a 16-byte zone name. User
 * actions change the buffers first. A switch click toggles that port's status byte, and an edit
 * typed into a focused name box rewrites that port's row; both then raise m_SingleZoneClickEvent
 * with the arrays themselves. Code that loads state from elsewhere fills the buffers and then
 * calls refreshUI or refreshAllPorts to copy them onto the controls. The iTagx group index sets
 * the numbering of the titles, and GroupDevIDx and GroupTitlex are copied into two header labels.
 */
namespace LanleVio.UICtrl
{
	using System;
	using System.Collections.Generic;
	using System.Windows;	
	using System.Windows.Controls;	
	using System.Windows.Controls.Primitives;	
	using System.Windows.Input;
    using CommLibrary;
   using Lib.Controls;
   using System.Windows.Threading;
   /// <summary>
   /// SingleZoneUnitII.xaml 的交互逻辑
   /// </summary>
   public partial class SingleZoneUnitII : UserControl
   {

      /// <summary>
      /// The registered name matches the CLR property so bindings reach it. Setting the value
      /// through a binding or SetValue does not renumber the titles, because onTagChange does not
      /// call refreshGroupTitle; only the CLR setter does.
      /// </summary>
      public static readonly DependencyProperty iTagProperty = DependencyProperty.Register(
          "iTagx", typeof(int), typeof(SingleZoneUnitII), new FrameworkPropertyMetadata
          (
              0, FrameworkPropertyMetadataOptions.None, onTagChange
          )
       );

      public static readonly DependencyProperty isShowFootItemProperty = DependencyProperty.Register(
          "isShowFootItemx", typeof(bool), typeof(SingleZoneUnitII), new FrameworkPropertyMetadata
          (
              true, FrameworkPropertyMetadataOptions.None, onFootItemChange
          )
       );

      /// <summary>
      /// The default "100" is the value keyName_0_TextChanged parses as the device index until
      /// something else is assigned.
      /// </summary>
      public static readonly DependencyProperty GroupDevIDProperty = DependencyProperty.Register(
      "GroupDevIDx", typeof(string), typeof(SingleZoneUnitII), new FrameworkPropertyMetadata(
          DGroupDevID, FrameworkPropertyMetadataOptions.None, onGropDevidChange
      )
      );

      public static readonly DependencyProperty GroupTitleProperty = DependencyProperty.Register(
      "GroupTitlex", typeof(string), typeof(SingleZoneUnitII), new FrameworkPropertyMetadata(
          DGroupTitle, FrameworkPropertyMetadataOptions.None, onGropTitleChange
      )
      );

      public const int LenName = 16;
      public const int Max_Port = 12;
      private const int DefaultTag = 0;
      public const int Max_RowNum = 12;
      private const string DGroupDevID = "100";
      private const string DGroupTitle = "MatrixA8";
      public List<System.Windows.Controls.StackPanel> Ctrl_List = new List<StackPanel>();
      public byte[] m_keyStatus = new byte[Max_Port];
      private byte[] m_zoneName = new byte[LenName];
      /// <summary>
      /// Row p holds port p's name. In flattened row-major order that is bytes p*16 to p*16+15,
      /// which is the offset the Array.Clear and Buffer.BlockCopy calls below compute.
      /// </summary>
      public byte[,] m_keyNames = new byte[Max_Port, LenName];

      private int maxEdLen = 16;

      //Construct function: initialize all port names and button
      public SingleZoneUnitII()
      {
         // Must run first, because the FindName lookups in initialAllPorts and the loop below need
         // the named XAML elements.
         InitializeComponent();

         if (m_keyStatus == null)
            m_keyStatus = new byte[Max_Port];

         m_keyNames = new byte[Max_Port, LenName];

         initialAllPorts();
         for (int i = 0; i < Max_Port; i++)
         {
            // Panels are added in order, so Ctrl_List[i] is the panel named SP(i+1).
            StackPanel sp = (StackPanel)this.FindName("SP" + (i + 1).ToString());
            Ctrl_List.Add(sp);
         }
      }

      /// <summary>
      /// 设置从StartIndex开始的count个面板为不可见。
      /// </summary>
      /// <param name="StartIndex"></param>
      /// <param name="count"></param>
      public void Collapsed_Ctrl(int StartIndex, int count)
      {
         //从StartIndex开始，向后count个面板隐藏
         for (int i = StartIndex; i < (StartIndex + count); i++)
         {
            // StartIndex is 1-based. For example, Collapsed_Ctrl(9, 4) hides Ctrl_List[8] to [11],
            // that is SP9 to SP12. A StartIndex of 0, or a range that ends past 12, goes outside
            // the list and throws.
            Ctrl_List[i - 1].Visibility = Visibility.Collapsed;
         }
      }



      public void Show_All_Ctrl()
      {
         for (int i = 0; i < Ctrl_List.Count; i++)
         {
            Ctrl_List[i].Visibility = Visibility.Visible;
         }
      }

      /// <summary>
      /// Get and Set the GroupIndex 0, 1, 2
      /// </summary>
      public int iTagx
      {
         get { return (int)GetValue(iTagProperty); }
         set
         {
            SetValue(iTagProperty, value);
            refreshGroupTitle();
         }
      }

      // group title for 1 ~ 12 output port  
      public void refreshGroupTitle()
      {
         int i = 0;
         TextBlock title = null;
         // For group 1, nStart is 13 and nEnd is 24, so title_0 to title_11 read "Output 13" to
         // "Output 24".
         int nStart = 12 * iTagx + 1;
         int nEnd = 12 * (iTagx + 1);

         for (i = nStart; i <= nEnd; i++)
         {
            // (i - 1) % 12 maps the absolute port number back to the control's local 0 to 11 title
            // index.
            title = (TextBlock)this.FindName(String.Format("title_{0}", (i - 1) % 12));
            if (title != null)
            {
               title.Text = string.Format("Output {0:00}", i);
            }
         }
      }

      //callback function:change group is changed
      private static void onTagChange(DependencyObject obj, DependencyPropertyChangedEventArgs args)
      {
         SingleZoneUnitII uc = obj as SingleZoneUnitII;
         if (uc != null)
         {
            int newValue = (int)args.NewValue;
         }
      }

      public bool isShowFootItemx
      {
         get { return (bool)GetValue(isShowFootItemProperty); }
         set
         {
            SetValue(isShowFootItemProperty, value);
         }
      }

      //callback function:change ShowFoot Item
      private static void onFootItemChange(DependencyObject obj, DependencyPropertyChangedEventArgs args)
      {
         SingleZoneUnitII uc = obj as SingleZoneUnitII;
         if (uc != null)
         {
            bool newValue = (bool)args.NewValue;
         }
      }

      public void setKeyName_withString(string strKName, int indexkey)
      {
         if (!string.IsNullOrEmpty(strKName) && indexkey >= 0 && indexkey < Max_Port)
         {
            // Clearing the row first stops a shorter name from leaving the tail of the previous
            // one. A null or empty name, or an index outside 0 to 11, leaves the row unchanged.
            Array.Clear(m_keyNames, indexkey * LenName, LenName);
            // The name is padded to 16 characters before encoding. A name whose UTF-8 bytes run
            // past 16 is cut at 16 bytes.
            byte[] nameBytes = System.Text.Encoding.UTF8.GetBytes(strKName.Trim().PadRight(LenName, '\0'));
            // "Mic" pads to 16 ASCII characters and encodes to exactly 16 bytes. "会议室" encodes to
            // 9 bytes plus 13 padding bytes, 22 in all, so only the first 16 are kept.
            if (nameBytes.Length > LenName)
               Buffer.BlockCopy(nameBytes, 0, m_keyNames, indexkey * LenName, LenName);
            else Buffer.BlockCopy(nameBytes, 0, m_keyNames, indexkey * LenName, nameBytes.Length);
         }
      }


      public string keyNameOfindex(int index)
      {
         byte[] aryname = new byte[LenName];
         Array.Clear(aryname, 0, LenName);
         // There is no range check here, so index must be 0 to 11 or the block copy fails.
         Buffer.BlockCopy(this.m_keyNames, index * LenName, aryname, 0, LenName);
         return UtilCover.BytesToUTF8String(aryname, LenName).Trim();
      }


      public void setKeyTitle(string strKeyTitle, int index)
      {
         if (index >= 0 && index < Max_Port)
         {
            string strName = string.Format("title_{0}", index);
            TextBlock name = (TextBlock)this.FindName(strName);
            if (name != null)
            {
               name.Text = strKeyTitle;
            }
         }
      }


      public void updateKeyName(int index)
      {
         if (index >= 0 && index < Max_Port)
         {
            string strName = string.Format("keyName_{0}", index);
            TextBox name = (TextBox)this.FindName(strName);
            if (name != null)
            {
               name.Text = keyNameOfindex(index);
            }
         }
      }


      public void updateKeyStatus(int index)
      {
         if (index >= 0 && index < Max_Port)
         {
            string strName = string.Format("btn_port{0}", index);
            CSwitcher btn = (CSwitcher)this.FindName(strName);
            if (btn != null)
            {
               // Any nonzero status byte counts as on.
               btn.IsSelected = m_keyStatus[index] > 0;
            }
         }
      }


      public void refreshUI()
      {
         // Copies both buffers onto all twelve switches and name boxes. The name boxes are not
         // focused then, so keyName_0_TextChanged does not write back or raise the event.
         for (int i = 0; i < Max_Port; ++i)
         {
            updateKeyStatus(i);
            updateKeyName(i);
         }
      }

      #region  Button Event
      //Initial Click-event for all ports
      private void initialAllPorts()
      {
         CSwitcher btn = null;
         for (int i = 0; i < Max_Port; i++)
         {
            string strName = string.Format("btn_port{0}", i);
            btn = (CSwitcher)this.FindName(strName);
            // A port button that is missing from the XAML is skipped and gets no click handler.
            if (btn != null)
            {
               btn.Click += new RoutedEventHandler(sw_Click);
            }
         }
      }

      public delegate void OnSingleZoneClickEvent(int devindex, byte[] dataKeyStatus, byte[,] strKeyName, RoutedEventArgs e);
      public event OnSingleZoneClickEvent m_SingleZoneClickEvent;
      private void sw_Click(object sender, RoutedEventArgs e)
      {
         CSwitcher btn = sender as CSwitcher;
         // The button's own iTag is used as the index into m_keyStatus, so each switch must carry
         // a tag from 0 to 11.
         int nPortIndex = btn.iTag;
         int devIndex = this.iTagx;
         byte mark = 0;
         // The new status is the inverse of the current selection: a selected button is stored as
         // 0 and an unselected one as 1. The button is then set to match the stored byte.
         if (btn.IsSelected)
            mark = 0x00;
         else
            mark = 0x01;

         {
            m_keyStatus[nPortIndex] = mark;
            btn.IsSelected = (mark > 0);
         }

         if (m_SingleZoneClickEvent != null)
         {
            CommLibrary.IPProces.printAryByte("\nSingle Zone bytes: export bytes ", m_keyStatus);
            // The arrays are passed by reference, so a subscriber sees the control's live buffers
            // and any change it makes affects them too. The device index here comes from iTagx.
            m_SingleZoneClickEvent(devIndex, m_keyStatus, m_keyNames, e);
         }
      }

      /// <summary>
      /// refresh ports from current selected zone
      /// </summary>
      public void refreshAllPorts()
      {
         CSwitcher btn = null;
         for (int i = 0; i < Max_Port; i++)
         {
            string strName = string.Format("btn_port{0}", i);
            btn = (CSwitcher)this.FindName(strName);
            if (btn != null)
            {
               btn.IsSelected = m_keyStatus[i] > 0;
            }
         }
      }




      #endregion
      #region zone Event

      public string zoneName
      {
         get { return this.getZoneName(); }
         set { this.setZoneName(value); }
      }

      public string getZoneName()
      {
         return UtilCover.bytesToString(m_zoneName, LenName);
      }

      public void setZoneName(string strName)
      {
         byte[] barr = UtilCover.stringToBytes(strName, maxEdLen);
         // The buffer is zeroed before the copy so that a shorter new name leaves no bytes of the
         // old one.
         Array.Clear(m_zoneName, 0, LenName);
         Array.Copy(barr, m_zoneName, barr.Length);
      }
      private void zoneBtn_MouseDoubleClick(object sender, MouseButtonEventArgs e)
      {
         TextBox tb = sender as TextBox;
         // The handler must be wired to a TextBox, since it casts the sender without a check.
         // Double-clicking makes the box editable.
         tb.IsReadOnly = false;
      }

      //lost focus
      private void zoneBtn_MouseLeave(object sender, MouseEventArgs e)
      {

      }

      //keypress
      private void zoneBtn_TextChanged(object sender, TextChangedEventArgs e)
      {
         TextBox tb = sender as TextBox;
         // Text that is blank or only spaces is ignored, so clearing the box keeps the previous
         // zone name.
         if (tb.Text.Trim().Length > 0)
         {
            setZoneName(tb.Text.Trim());
         }
      }

      private void zoneBtn_MouseDoubleClick_1(object sender, MouseButtonEventArgs e) { }


      #endregion


      /// <summary>
      /// Get and set the device id 
      /// </summary>
      public string GroupDevIDx
      {
         get { return (string)GetValue(GroupDevIDProperty); }
         set { SetValue(GroupDevIDProperty, value); }
      }


      private static void onGropDevidChange(DependencyObject obj, DependencyPropertyChangedEventArgs args)
      {
         SingleZoneUnitII uc = obj as SingleZoneUnitII;
         if (uc != null)
         {
            // Assigning the value the property already holds raises no further change notification
            // in WPF, so this line does not call the callback again; the label update is the work
            // this callback does.
            uc.GroupDevIDx = (string)args.NewValue;
            uc.lbDevID.Text = (string)args.NewValue;
         }
      }


      public string GroupTitlex
      {
         get { return (string)GetValue(GroupTitleProperty); }
         set { SetValue(GroupTitleProperty, value); }
      }

      private static void onGropTitleChange(DependencyObject obj, DependencyPropertyChangedEventArgs args)
      {
         SingleZoneUnitII uc = obj as SingleZoneUnitII;
         if (uc != null)
         {
            uc.GroupTitlex = (string)args.NewValue;
            uc.lbTitle.Text = (string)args.NewValue;
         }
      }

      //数据改变事件
      private void keyName_0_TextChanged(object sender, TextChangedEventArgs e)
      {
         TextBox tb = sender as TextBox;

         // The focus check limits updates to typing by the user. Programmatic fills from
         // updateKeyName happen while the box is unfocused, so they neither rewrite m_keyNames nor
         // raise the event.
         if (tb.IsFocused)
         {
            VAS3000.Adapter.LConst.inputCheckUTF8Valid32(tb);
             // All twelve name boxes share this handler. The port index is read from the text
             // after the 8-character "keyName_" prefix, so "keyName_7" gives 7.
             int nPort = Int32.Parse(tb.Name.Substring(8));
             setKeyName_withString(tb.Text.Trim(), nPort);

             // Here the device index comes from GroupDevIDx, not from iTagx as in sw_Click. With
             // the default "100" it is 100, and text that is not a number makes int.Parse throw a
             // FormatException.
             int devindex = int.Parse(this.GroupDevIDx);
             if (this.m_SingleZoneClickEvent != null)
             {
                CommLibrary.IPProces.printAryByte("\nSingle Zone bytes: ", m_keyStatus);
                m_SingleZoneClickEvent(devindex, m_keyStatus, m_keyNames, e);
             }
         }
      }
   }
}
