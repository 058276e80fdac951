/*
 * A WPF user control with a name text block, a button colored by an enable flag and two combo
 * boxes. Three dependency properties copy their values into named XAML elements through static
 * change callbacks that hand off to instance methods. User edits, meaning a selection change in
 * either combo box or the name box losing focus, are passed to optional Action callbacks with the
 * control itself as argument, unless Is_Action_Enable is false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace LanleVio.UICtrl
{
    /// <summary>
    /// Select_Ctrl.xaml 的交互逻辑
    /// </summary>
    public partial class Select_Ctrl : UserControl
    {
        /// <summary>
        /// WPF calls the change callback only when the value actually changes, so while Item_Name
        /// stays at its default "0", Item_Name_TB keeps whatever text the XAML gives it.
        /// </summary>
        public static readonly DependencyProperty Item_Name_Property = DependencyProperty.Register("Item_Name", typeof(String), typeof(Select_Ctrl), new PropertyMetadata("0", new PropertyChangedCallback(Item_Name_change)));
        public static readonly DependencyProperty CB2_Visibility_Property = DependencyProperty.Register("CB2_Visibility", typeof(Visibility), typeof(Select_Ctrl), new PropertyMetadata(Visibility.Visible, new PropertyChangedCallback(CB2_Visibility_change)));
        /// <summary>
        /// With a default of false, gray is applied only after the value has gone true and back to
        /// false; until the first change, the button keeps its XAML background.
        /// </summary>
        public static readonly DependencyProperty Channel_Enable_Property = DependencyProperty.Register("Channel_Enable", typeof(bool), typeof(Select_Ctrl), new PropertyMetadata(false, new PropertyChangedCallback(Channel_Enable_change)));

        public Action<Object> Name_Change_Event;
        public Action<Object> CB1_Change_Event;
        public Action<Object> CB2_Change_Event;
        /// <summary>
        /// Setting this to false silences all three callbacks, for example while code fills or
        /// selects combo box items that should not be reported as user edits.
        /// </summary>
        public bool Is_Action_Enable = true;

        public Select_Ctrl()
        {
            InitializeComponent();
        }

        public string Item_Name
        {
            get { return (string)GetValue(Item_Name_Property); }
            set { SetValue(Item_Name_Property, value); }
        }

        /// <summary>
        /// The cast relies on the property being registered with Select_Ctrl as owner type.
        /// </summary>
        public static void Item_Name_change(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Select_Ctrl)d).Item_Name_chan();
        }
        public void Item_Name_chan()
        {
            this.Item_Name_TB.Text = this.Item_Name;
        }

        public Visibility CB2_Visibility
        {
            get { return (Visibility)GetValue(CB2_Visibility_Property); }
            set { SetValue(CB2_Visibility_Property, value); }
        }

        public static void CB2_Visibility_change(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Select_Ctrl)d).CB2_Visibility_chan();
        }
        public void CB2_Visibility_chan()
        {
            this.CB2.Visibility = this.CB2_Visibility;
        }
        public bool Channel_Enable
        {
            get { return (bool)GetValue(Channel_Enable_Property); }
            set { SetValue(Channel_Enable_Property, value); }
        }

        public static void Channel_Enable_change(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Select_Ctrl)d).Channel_Enable_chan();
        }
        public void Channel_Enable_chan()
        {
            if (Channel_Enable)
                this.Select_Button.Background = Brushes.Green;
            else
                this.Select_Button.Background = Brushes.Gray;
        }

        private void Combobox_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            // Subscribers get the whole control rather than the combo box, so they read whichever
            // values they need from it.
            if (CB1_Change_Event != null && Is_Action_Enable)
                CB1_Change_Event(this);
        }

        private void Combobox_SelectionChanged_2(object sender, SelectionChangedEventArgs e)
        {
            if (CB2_Change_Event != null && Is_Action_Enable)
                CB2_Change_Event(this);
        }

        private void Channel_Name_LostFocus(object sender, RoutedEventArgs e)
        {
            if (Name_Change_Event != null && Is_Action_Enable)
                Name_Change_Event(this);
        }

        private void Channel_Name_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Moving focus away makes the name box lose focus, so Return reaches the same
            // name-change path as clicking elsewhere.
            if (e.Key == Key.Return)
            {
                // 确定键抬起焦点
                Get_Focus.Focus();
            }
        }
    }
}
