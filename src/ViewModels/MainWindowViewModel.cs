/*
 * Exposes the single shared ShowContentControl to the main window so its content areas can bind to
 * the views it holds. The setter notifies only when a different instance is assigned, and the
 * empty constructor relies on the field initializer for that instance.
 */
using keymanagerV2win_ver2.Modules;
using keymanagerV2win_ver2.Properties;
using System.Windows;

namespace keymanagerV2win_ver2.ViewModels
{
    /// <summary>
    /// MainWindow.xaml.csのViewModelです
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        public ShowContentControl _contentControl = ShowContentControl.GetInstance();
        
        public ShowContentControl ContentControl
        {
            get
            {
                return _contentControl;
            }
            set
            {
                if (_contentControl != value)
                {
                    _contentControl = value;
                    OnPropertyChanged("ContentControl");
                }
            }
        }
        /// <summary>
        /// 初期化です
        /// </summary>
        public MainWindowViewModel()
        {
           
        }
    }
}
