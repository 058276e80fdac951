/*
 * Toggle switch that flips between on and off when clicked. On, it paints the switch lime and
 * shows "ON". Off, it restores the switch's original background and shows "OFF". After each flip
 * it passes itself to an optional callback.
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
    /// AutoMixerPagei_P1.xaml 的交互逻辑
    /// </summary>
    public partial class AutoMixerPageI_P1 : UserControl
    {
        public Brush O_Brush;
        private bool _State = false;

        public Action<object> ClickAction;

        public AutoMixerPageI_P1()
        {
            InitializeComponent();
            // Must run after InitializeComponent so it captures the background set in XAML; State
            // = false later puts this brush back.
            O_Brush = Channel_Switch.Background;
        }

        public bool State
        {
            get
            {
                return _State;
            }
            set
            {
                _State = value;
                if (_State)
                {
                    Channel_Switch.Background = Brushes.Lime;
                    Channel_State.Text = "ON";
                }
                else
                {
                    Channel_Switch.Background = O_Brush;
                    Channel_State.Text = "OFF";
                }
            }
        }

        private void Button_Click(object sender, MouseButtonEventArgs e)
        {
            // Going through the State setter repaints the switch, and the callback runs only
            // afterwards, so a handler reading State sees the new value.
            State = !State;
            if (ClickAction != null) ClickAction(this);
        }
    }
}
