// Stand-in for the maker's SDK view-model base (Wit.SDK.Modular.WPF).
using System.ComponentModel;

namespace Wit.SDK.Modular.WPF
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChange(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
