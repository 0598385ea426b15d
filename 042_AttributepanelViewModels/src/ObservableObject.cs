using System.ComponentModel;

namespace Attributepanel.ViewModels
{
    /// <summary>
    /// Base of the panel's view models: Notify raises PropertyChanged for the named property.
    /// </summary>
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Notify(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
