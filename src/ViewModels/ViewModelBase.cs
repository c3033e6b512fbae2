/*
 * Base of the view models: it raises PropertyChanged with a given property name so that WPF
 * bindings re-read that property.
 */
using System.ComponentModel;

namespace keymanagerV2win_ver2.ViewModels
{
    /// <summary>
    /// 全ViewModelの基底クラスです
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
