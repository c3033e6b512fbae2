/*
 * Backs the completion page, showing host, user ID, storage location, mail address and reason
 * straight from ApplicationStatus as they are when the view binds. The button's label and action
 * both depend on ApplicationStatus.isExpiredReApplyCompletion. When it is set, the button reads
 * Close and closes the main window. Otherwise it reads Top and returns to the main menu, resetting
 * the wizard's page index and pageObject and playing the background animations in reverse. In both
 * cases the main content is first replaced with a new MainMenuViewModel.
 */
using keymanagerV2win_ver2.Modules;
using keymanagerV2win_ver2.Properties;
using Reactive.Bindings;
using System.Linq;
using System.Windows;

namespace keymanagerV2win_ver2.ViewModels
{
    /// <summary>
    /// 結果画面用のViewModelクラス
    /// </summary>
    public class ResultPageViewModel : ViewModelBase
    {
        # region 定義

        public DelegateCommand ResultPageNextCommand { get; }

        public DelegateCommand LoadedCommand { get; set; }

        private ShowContentControl _contentControl = ShowContentControl.GetInstance();

        private bool _isProcessing = false;

        private string _host;

        /// <summary>
        /// These getters have no setters or notifications; each read copies the current shared
        /// value into its backing field.
        /// </summary>
        public string Host
        {
            get
            {
                return _host = ApplicationStatus.host;
            }
        }

        private string _userid;

        public string UserID
        {
            get
            {
                return _userid = ApplicationStatus.userID;
            }
        }

        private string _strage;

        public string Strage
        {
            get
            {
                if (ApplicationStatus.strageLocation)
                {
                    _strage = Resources.commonComputer; 
                }
                else
                {
                    _strage = Resources.commonUser;
                }
                return _strage;
            }
        }

        private string _buttonContent;

        public string ButtonContent
        {
            get
            {
                // Same flag that ResultPageNextButtonDelegate checks, so the label matches the
                // action taken.
                if (ApplicationStatus.isExpiredReApplyCompletion)
                {
                    _buttonContent = Resources.btnClose;
                }
                else
                {
                    _buttonContent = Resources.btnTop;
                }
                return _buttonContent;
            }
        }

        private string _mailaddress;

        public string Mailaddress
        {
            get
            {
                return _mailaddress = ApplicationStatus.mailAddress;
            }
        }

        private string _reason;

        public string Reason
        {
            get
            {
                return _reason = ApplicationStatus.applyReason;
            }
        }

        # endregion
        #region コンストラクタ

        /// <summary>
        /// 初期化です
        /// </summary>
        public ResultPageViewModel()
        {
            ResultPageNextCommand = new DelegateCommand(ResultPageNextButtonDelegate);
            LoadedCommand = new DelegateCommand(LoadedDelegate);
            _isProcessing = false;
        }

        #endregion
        #region ビヘビアのコントロール

        /// <summary>
        /// ロード時の処理をここで行います
        /// </summary>
        private void LoadControll()
        {
            // 画面遷移に伴い、左側のページの状態を設定
            LeftPaneTransition leftPaneTransition = new LeftPaneTransition();
            // Unlike the input pages, this marks Page3 and passes true when the view loads.
            leftPaneTransition.ApplicationShowPageProgressImageChange((int)EnumPageNumber.Page3, true);
        }

        /// <summary>
        /// 次へボタン押下のデリゲート関数。
        /// </summary>
        private void ResultPageNextButtonDelegate()
        {
            if (_isProcessing)
            {
                return;
            }

            // In the close branch the flag is never reset because the window is closing; further
            // presses are ignored meanwhile.
            _isProcessing = true;
            Logger.AddButtonClickLog(Resources.logOperationPageApplyComplete, "ResultPageNextButton");
            // The menu view is set before either branch, so returning to the top shows a freshly
            // constructed menu.
            _contentControl.MainContentActiveView = new MainMenuViewModel();

            if (ApplicationStatus.isExpiredReApplyCompletion)
            {
                // Finds the open MainWindow among the application's windows and closes it.
                var window = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w is Views.MainWindow);
                window.Close();
            }
            else
            {
                // 進めているページを削除して、前の状態に戻り、
                ApplicationPageIndex.pageIndex = (int)EnumPageNumber.Page1;
                // Along with resetting the index to Page1 above, this empties
                // ApplicationPageIndex.pageObject so the next run starts from the first page.
                ApplicationPageIndex.pageObject.Clear();
                Logger.AddScreenTransitionLog(Resources.logOperationPageApplyComplete, Resources.logOperationPageTop);

                // 背景画像切り替えのアニメーションのを起動する
                BackGroundTransition backGroundAnimation = new BackGroundTransition();
                // Both the background and background image transitions run in reverse, mirroring
                // the BackGroundNextTransition started from the menu.
                backGroundAnimation.BackGroundPrevTransition();
                backGroundAnimation.BackGroundImagePrevTransition();
                _isProcessing = false;
            }
        }

        /// <summary>
        /// ロードイベントを処理する関数
        /// </summary>
        private void LoadedDelegate()
        {
            // 画面遷移を実行した際に、左側のページの状態を設定する関数
            LoadControll();
        }
        #endregion
    }
}
