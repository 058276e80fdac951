/*
 * Drop-down made of a button that toggles a popup holding a list box. Items are copied from
 * ItemsSource into a private list that feeds the list box, and the list is rebuilt when the source
 * is replaced or, for observable sources, changed in place. Show_Num selects which item the button
 * displays. A user pick only updates Send_Num and raises the bubbling Value_Change event, so the
 * displayed item changes only when something writes Show_Num. Because Show_Num is checked against
 * the current list, setting it before ItemsSource resets it to -1.
 */
using LanleVio.Protocol;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace LanleVio.UICtrl
{
    /// <summary>
    /// Combobox_V1.xaml 的交互逻辑
    /// </summary>
    public partial class Combobox_V1 : UserControl
    {
        /// <summary>
        /// Defaults to -1 and is written only when the user picks an item other than the one shown,
        /// or cleared to -1 when a new source lacks Old_Str.
        /// </summary>
        public static readonly DependencyProperty Send_Num_Property =
        DependencyProperty.Register("Send_Num", typeof(int), typeof(Combobox_V1), new PropertyMetadata(-1));

        public int Send_Num
        {
            get { return (int)GetValue(Send_Num_Property); }
            set { SetValue(Send_Num_Property, value); }
        }

        public static readonly DependencyProperty Show_Num_Property =
        DependencyProperty.Register("Show_Num", typeof(int),  typeof(Combobox_V1), new PropertyMetadata(-1,new PropertyChangedCallback(Show_Num_Change_P)));

        public int Show_Num
        {
            get { return (int)GetValue(Show_Num_Property); }
            set { SetValue(Show_Num_Property, value); }
        }
       
        public static void Show_Num_Change_P(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Combobox_V1).Show_Num_Change();
        }

        public void Show_Num_Change()
        {
            // Example: with 3 items, Show_Num = 3 is out of range, so the text and selection are
            // cleared and Show_Num drops to -1. That reruns this callback once with -1, which
            // lands here again without changing the value, so it stops.
            if (Show_Num < 0 || Show_Num > Str_List.Count - 1)
            {
                Show_Popup_Btn.Content = "";
                box.SelectedIndex = -1;
                Show_Num = -1;
            }
            else
            {
                Show_Popup_Btn.Content = Str_List[Show_Num];
                box.SelectedIndex = Show_Num;
            }
        }

        public static readonly DependencyProperty ItemsSourceProperty =
        DependencyProperty.Register("ItemsSource", typeof(IEnumerable<string>), typeof(Combobox_V1), new PropertyMetadata(ItemsSource_Chenge));
        
        public IEnumerable<string> ItemsSource
        {
            get { return (IEnumerable<string>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        
        public string Old_Str;

        /// <summary>
        /// A null source becomes an empty list. If the new list contains Old_Str, Show_Num moves to
        /// that string's first index; otherwise the display, Show_Num and Send_Num are all cleared.
        /// </summary>
        public static void ItemsSource_Chenge(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Combobox_V1 v = d as Combobox_V1;

            v.Str_List.Clear();
            v.Str_List = ((IEnumerable<string>)v.GetValue(Combobox_V1.ItemsSourceProperty))?.ToList() ?? new List<string>();

            if (v.Str_List.Contains(v.Old_Str))
            {
                v.box.ItemsSource = v.Str_List;
                v.Show_Num = v.Str_Num_Enter(v.Old_Str);
                v.box.SelectedIndex = v.Show_Num;
            }   
            else
            {
                v.box.ItemsSource = v.Str_List;
                v.Show_Popup_Btn.Content = "";
                v.Show_Num = -1;
                v.Send_Num = -1;
            }

            // Moves the collection-changed subscription from the old source to the new one, so
            // in-place edits keep refreshing the list.
            if (v != null)
                v.OnItemsSourceChanged((IEnumerable<string>)e.OldValue, (IEnumerable<string>)e.NewValue);
        }

        /// <summary>
        /// Only sources implementing INotifyCollectionChanged are hooked; a plain list is read
        /// once, when it is assigned.
        /// </summary>
        private void OnItemsSourceChanged(IEnumerable<string> oldValue, IEnumerable<string> newValue)
        {
            INotifyCollectionChanged oldValueINotifyCollectionChanged = oldValue as INotifyCollectionChanged;
            if (oldValueINotifyCollectionChanged != null)
            {
                oldValueINotifyCollectionChanged.CollectionChanged -=
                    new NotifyCollectionChangedEventHandler(NewValueINotifyCollectionChanged_CollectionChanged);
            }
            INotifyCollectionChanged newValueINotifyCollectionChanged = newValue as INotifyCollectionChanged;
            if (newValueINotifyCollectionChanged != null)
            {
                newValueINotifyCollectionChanged.CollectionChanged +=
                    new NotifyCollectionChangedEventHandler(NewValueINotifyCollectionChanged_CollectionChanged);
            }
        }


        /// <summary>
        /// Rebuilds the list on every add, remove or reset and reapplies the same Show_Num index
        /// without searching for Old_Str. If items shift, a different string may be shown; if the
        /// index falls out of range, the text is blanked but Show_Num keeps its value.
        /// </summary>
        private void NewValueINotifyCollectionChanged_CollectionChanged
                                (object sender, NotifyCollectionChangedEventArgs e)
        {
            Str_List.Clear();
            Str_List = ((IEnumerable<string>)this.GetValue(Combobox_V1.ItemsSourceProperty)).ToList();

            box.ItemsSource = Str_List;

            box.SelectedIndex = Show_Num;
            if (Show_Num >= 0 && Show_Num < Str_List.Count)
                Show_Popup_Btn.Content = Str_List[Show_Num];
            else
                Show_Popup_Btn.Content = "";
        }



        /// <summary>
        /// Linear search returning the first exact match or -1. For ["A","B","A"] and "A" it
        /// returns 0.
        /// </summary>
        private int Str_Num_Enter(string STR)
        {
            int index = -1;
            for (int i = 0; i < Str_List.Count; i++)
            {
                if (STR == Str_List[i])
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        private List<string> Str_List = new List<string>();
        
        public Combobox_V1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Bubbling event; handlers read Send_Num on the source control to learn the picked index.
        /// </summary>
        public static readonly RoutedEvent Value_Change_Event =
            EventManager.RegisterRoutedEvent("Value_Change_Event", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(Combobox_V1));
        
        public event RoutedEventHandler Value_Change
        {
            add { AddHandler(Value_Change_Event, value); }
            remove { RemoveHandler(Value_Change_Event, value); }
        }

        /// <summary>
        /// Closes the popup first, then returns silently if the clicked row is the one already
        /// shown. Send_Num is set before raising, so handlers see the new index.
        /// </summary>
        private void Box_SelectionChanged(object sender, MouseButtonEventArgs e)
        {
            PUP.IsOpen = false;
            if (box.SelectedIndex == Show_Num) return;
            Send_Num = box.SelectedIndex;
            var args = new RoutedEventArgs(Value_Change_Event, this);
            RaiseEvent(args);
        }

        /// <summary>
        /// Focusing the list box after toggling moves keyboard focus into the popup list.
        /// </summary>
        private void Show_Popup(object sender, RoutedEventArgs e)
        {
            PUP.IsOpen = !PUP.IsOpen;
            box.Focus();
        }

    }
}
