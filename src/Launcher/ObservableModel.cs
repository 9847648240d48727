/*
 * Raises PropertyChanged with a property's name so bindings reread it; subclasses call
 * OnPropertyChanged after each setter.
 */
using System.ComponentModel;

namespace Launcher
{
    public class ObservableModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
