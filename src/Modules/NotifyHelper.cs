/*
 * Base class that raises PropertyChanged for a named property; nothing is raised when no handler
 * is attached.
 */
using System.ComponentModel;

namespace keymanagerV2win_ver2.Modules
{
    /// <summary>
    /// バインディング用データの基底クラスです
    /// </summary>
    public class NotifyHelper : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void notifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
