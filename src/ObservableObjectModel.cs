/*
 * Base for bindable objects: OnPropertyChanged raises PropertyChanged with the given name, or does
 * nothing when no handler is attached.
 */
using System.ComponentModel;

namespace Ixtelin.Synapse3.ViewModelCommon
{
    public class ObservableObjectModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The type argument is ignored; only the name is forwarded.
        /// </summary>
        protected void OnPropertyChanged<T>(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }
}
