/*
 * Holds the one shared set of view models shown in the main window, the application page area and
 * the URL scheme window, plus the left pane title. Other view models and App assign these
 * properties to switch screens. Each setter stores the value, then raises the change notice on the
 * UI thread so bindings update even when the value is set from a worker thread.
 */
using keymanagerV2win_ver2.ViewModels;
using System;
using System.Windows;

namespace keymanagerV2win_ver2.Modules
{
    /// <summary>
    /// 各ウィンドウに表示中のViewModelを保持する共有インスタンスです
    /// </summary>
    public class ShowContentControl : ViewModelBase
    {
        private static readonly ShowContentControl _instance = new ShowContentControl();

        /// <summary>
        /// Returns the instance created when the class is first used; all callers share its
        /// properties.
        /// </summary>
        public static ShowContentControl GetInstance()
        {
            return _instance;
        }

        private ViewModelBase _mainContentActiveView;
        public ViewModelBase MainContentActiveView
        {
            get { return _mainContentActiveView; }
            // The notice is raised on every set, even when the same view model is assigned again.
            set { _mainContentActiveView = value; Notify(nameof(MainContentActiveView)); }
        }

        private ViewModelBase _applicationContentActiveView;
        public ViewModelBase ApplicationContentActiveView
        {
            get { return _applicationContentActiveView; }
            set { _applicationContentActiveView = value; Notify(nameof(ApplicationContentActiveView)); }
        }

        private ViewModelBase _urlSchemeContentActiveView;
        public ViewModelBase URLSchemeContentActiveView
        {
            get { return _urlSchemeContentActiveView; }
            set { _urlSchemeContentActiveView = value; Notify(nameof(URLSchemeContentActiveView)); }
        }

        private string _leftPaneTitle;
        public string LeftPaneTitle
        {
            get { return _leftPaneTitle; }
            set { _leftPaneTitle = value; Notify(nameof(LeftPaneTitle)); }
        }

        /// <summary>
        /// ワーカースレッドから設定されることがあるため、変更通知はUIスレッドで行う
        /// </summary>
        private void Notify(string propertyName)
        {
            // Dispatcher.Invoke is synchronous, so a set from a worker thread waits until the UI
            // thread has raised the notice; it needs Application.Current to exist.
            Application.Current.Dispatcher.Invoke(new Action(() => OnPropertyChanged(propertyName)));
        }
    }
}
