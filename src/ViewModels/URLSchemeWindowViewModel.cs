/*
 * Exposes the shared ShowContentControl instance to the URL-scheme window for binding, so pages
 * that set URLSchemeContentActiveView change what the window shows.
 */
using keymanagerV2win_ver2.Modules;

namespace keymanagerV2win_ver2.ViewModels
{
    public class URLSchemeWindowViewModel : ViewModelBase
    {
        public ShowContentControl _contentControl = ShowContentControl.GetInstance();
        public ShowContentControl ContentControl
        {
            get { return _contentControl; }
            set { if (_contentControl != value) { _contentControl = value; OnPropertyChanged("ContentControl"); } }
        }

        public URLSchemeWindowViewModel()
        {
            
        }

    }
}
