using System;
using System.ComponentModel;

namespace LanleVio.common
{
    /// <summary>
    /// Base of bindable classes: raises PropertyChanged for a property name.
    /// </summary>
    [Serializable]
    public class Ctrl_PropertyChanged : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
