/*
 * View model of the dock panel that holds the left pane and the application pages. It exposes the
 * shared content holder for bindings. When the panel loads, it redraws the left pane progress from
 * the current static page list and index.
 */
using keymanagerV2win_ver2.Modules;

namespace keymanagerV2win_ver2.ViewModels
{
    /// <summary>
    /// ApplicationPageDockPanel（左ペインと申請手順の各ページ）のViewModelです
    /// </summary>
    public class ApplicationPageDockPanelViewModel : ViewModelBase
    {
        /// <summary>
        /// 表示中のページと左ペインのタイトルを持つ共有インスタンス
        /// </summary>
        public ShowContentControl _contentControl = ShowContentControl.GetInstance();

        /// <summary>
        /// Read-only access so that bindings reach the shared page and title properties.
        /// </summary>
        public ShowContentControl ContentControl
        {
            get { return _contentControl; }
        }

        public DelegateCommand LoadedCommand { get; set; }

        /// <summary>
        /// 初期化です
        /// </summary>
        public ApplicationPageDockPanelViewModel()
        {
            LoadedCommand = new DelegateCommand(LoadedDelegate);
        }

        /// <summary>
        /// ロード時に左ペインの進捗を現在のページで描画する
        /// </summary>
        private void LoadedDelegate()
        {
            PageSwitchingOperation page = new PageSwitchingOperation();
            // Uses the page list and index left in ApplicationPageIndex by the latest page-set
            // call, so that call must run before the panel is shown.
            page.ApplicationProgressItemArrangement(ApplicationPageIndex.pageObject, ApplicationPageIndex.pageIndex);
        }
    }
}
