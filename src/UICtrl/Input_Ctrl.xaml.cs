/*
 * Channel row control whose dependency properties each push their value into a named XAML element
 * through a change callback. Item_Name fills a text block, CB2_Visibility and CB3_Visibility show
 * or hide two combo boxes, Is_Select restyles a border, and Channel_Enable colours a button. User
 * actions (three combo selections, a mouse press, a finished name edit) are forwarded to optional
 * Action<object> callbacks that receive the control itself, all gated by Is_Action_Enable.
 * Pressing Return in the name box commits the edit by moving focus away.
 */
using Lib.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LanleVio.UICtrl
{
    /// <summary>
    /// Input_Ctrl.xaml 的交互逻辑
    /// </summary>
    public partial class Input_Ctrl : UserControl
    {
        /// <summary>
        /// Change callbacks run only when a value differs from its default, so with Item_Name "0",
        /// Is_Select false or Channel_Enable false the elements keep their XAML look until first
        /// changed.
        /// </summary>
        public static readonly DependencyProperty Item_Name_Property =
        DependencyProperty.Register("Item_Name", typeof(string), typeof(Input_Ctrl), new PropertyMetadata("0", new PropertyChangedCallback(Item_Name_change)));
        public static readonly DependencyProperty CB2_Visibility_Property =
        DependencyProperty.Register("CB2_Visibility", typeof(Visibility), typeof(Input_Ctrl), new PropertyMetadata(Visibility.Visible,new PropertyChangedCallback(CB2_Visibility_change)));
        public static readonly DependencyProperty CB3_Visibility_Property =
        DependencyProperty.Register("CB3_Visibility", typeof(Visibility), typeof(Input_Ctrl), new PropertyMetadata(Visibility.Visible, new PropertyChangedCallback(CB3_Visibility_change)));
        public static readonly DependencyProperty Is_Select_Property =
        DependencyProperty.Register("Is_Select", typeof(bool), typeof(Input_Ctrl), new PropertyMetadata(false, new PropertyChangedCallback(Is_Select_change)));
        public static readonly DependencyProperty Channel_Enable_Property =
        DependencyProperty.Register("Channel_Enable", typeof(bool), typeof(Input_Ctrl), new PropertyMetadata(false, new PropertyChangedCallback(Channel_Enable_change)));
        
        /// <summary>
        /// Background of Select_Border captured in the constructor and restored when the row is
        /// deselected.
        /// </summary>
        private Brush O_Brush;


        public string Item_Name
        {
            get { return (string)GetValue(Item_Name_Property); }
            set { SetValue(Item_Name_Property, value); }
        }

        public static void Item_Name_change(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Input_Ctrl).Item_Name_chan();
        }

        public void Item_Name_chan()
        {
            Item_Name_TB.Text = Item_Name;
        }


        public Visibility CB2_Visibility
        {
            get { return (Visibility)GetValue(CB2_Visibility_Property); }
            set { SetValue(CB2_Visibility_Property, value); }
        }
        public static void CB2_Visibility_change(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Input_Ctrl).CB2_Visibility_chan();
        }

        public void CB2_Visibility_chan()
        {
            CB2.Visibility = CB2_Visibility;
        }

        
        public Visibility CB3_Visibility
        {
            get { return (Visibility)GetValue(CB3_Visibility_Property); }
            set { SetValue(CB3_Visibility_Property, value); }
        }
        public static void CB3_Visibility_change(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Input_Ctrl).CB3_Visibility_chan();
        }

        public void CB3_Visibility_chan()
        {
            CB3.Visibility = CB3_Visibility;
        }

        public bool Is_Select
        {
            get { return (bool)GetValue(Is_Select_Property); }
            set { SetValue(Is_Select_Property, value); }
        }
        public static void Is_Select_change(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Input_Ctrl).Is_Select_chan();
        }
        
        public void Is_Select_chan()
        {
            // Selected: light-green 2px border on silver. Deselected: white 1px border on the
            // captured original background.
            if (Is_Select)
            {
                Select_Border.BorderBrush = Brushes.LightGreen;
                Select_Border.Background = Brushes.Silver;
                Select_Border.BorderThickness = new Thickness(2);
            }
            else
            {
                Select_Border.BorderBrush = Brushes.White;
                Select_Border.Background = O_Brush;
                Select_Border.BorderThickness = new Thickness(1);
            }
        }
       
        public bool Channel_Enable
        {
            get { return (bool)GetValue(Channel_Enable_Property); }
            set { SetValue(Channel_Enable_Property, value); }
        }
        public static void Channel_Enable_change(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Input_Ctrl).Channel_Enable_chan();
        }

        public void Channel_Enable_chan()
        {
            // Green marks an enabled channel and gray a disabled one; no other state touches
            // Select_Button here.
            if(Channel_Enable)
                Select_Button.Background = Brushes.Green;
            else
                Select_Button.Background = Brushes.Gray;
        }

        /// <summary>
        /// Setting this false suppresses every callback below, including those raised by
        /// SelectionChanged when code itself changes a combo box.
        /// </summary>
        public bool Is_Action_Enable = true;
        public Action<object> CB1_Change_Event;
        /// <summary>
        /// Each handler passes this rather than sender, so receivers cast the argument to
        /// Input_Ctrl to read the row.
        /// </summary>
        private void Combobox_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            if (CB1_Change_Event != null && Is_Action_Enable)
                CB1_Change_Event(this);
        }
        public Action<object> CB2_Change_Event;
        private void Combobox_SelectionChanged_2(object sender, SelectionChangedEventArgs e)
        {
            if (CB2_Change_Event != null && Is_Action_Enable )
                CB2_Change_Event(this);
        }
        public Action<object> Be_Select_Event;
        private void Be_Select(object sender, MouseButtonEventArgs e)
        {
            if (Be_Select_Event != null&& Is_Action_Enable  )
                Be_Select_Event(this);
        }
        public Action<object> CB3_Change_Event;
        private void Combobox_SelectionChanged_3(object sender, SelectionChangedEventArgs e)
        {
            if (CB3_Change_Event != null && Is_Action_Enable)
                CB3_Change_Event(this);
        }

        public Action<object> Name_Change_Event;
        private void Channel_Name_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Moving focus to Get_Focus makes the name box lose focus, which fires
            // Name_Change_Event through the LostFocus handler; other keys pass through untouched.
            if (e.Key == Key.Return)
            {
                Get_Focus.Focus();
            }
        }
        /// <summary>
        /// Fires on any focus loss, even when the text was not edited.
        /// </summary>
        private void Channel_Name_LostFocus(object sender, RoutedEventArgs e)
        {
            if (Name_Change_Event != null && Is_Action_Enable)
                Name_Change_Event(this);
        }

        public Input_Ctrl()
        {
            // O_Brush must be read after InitializeComponent, or deselecting would apply an
            // uninitialised brush.
            InitializeComponent();
            O_Brush = Select_Border.Background;
        }
    }
}
