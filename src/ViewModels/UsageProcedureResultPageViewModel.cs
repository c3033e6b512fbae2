/*
 * Backs the activation result page. Its read-only properties fetch the host, user ID and store
 * label from ApplicationStatus on every get. LoadedCommand updates the left pane's progress image
 * when the view loads. The Next command resets ApplicationPageIndex and then shows one of two
 * views: the certificate list when ApplicationStatus.applyingRequestInfo is set, otherwise the
 * main menu.
 */
using keymanagerV2win_ver2.Modules;
using keymanagerV2win_ver2.Properties;

namespace keymanagerV2win_ver2.ViewModels
{
    /// <summary>
    /// Result of the activation. The button returns to the certificate list when the activation
    /// began there, else to the top menu.
    /// </summary>
    public class UsageProcedureResultPageViewModel : ViewModelBase
    {
        //二重クリック防止用
        private bool _isProcessing;

        private string _host;

        private string _userid;

        private string _strage;

        public DelegateCommand ResultPageNextCommand { get; }

        public DelegateCommand LoadedCommand { get; set; }

        public string Host
        {
            get
            {
                // Re-reads ApplicationStatus.host on every get and stores it in _host. No
                // OnPropertyChanged is raised, so a bound view only sees a later change if it
                // reads the property again.
                return _host = ApplicationStatus.host;
            }
        }

        public string UserID
        {
            get
            {
                return _userid = ApplicationStatus.userID;
            }
        }

        public string Strage
        {
            get
            {
                // strageLocation true takes the Resources.commonComputer text and false takes
                // Resources.commonUser, recomputed on each get.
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

        //画面操作
        ShowContentControl _contentControl = ShowContentControl.GetInstance();

        //コンストラクタ
        public UsageProcedureResultPageViewModel()
        {
            ResultPageNextCommand = new DelegateCommand(ResultPageNextButtonDelegate);
            LoadedCommand = new DelegateCommand(LoadedDelegate);
            _isProcessing = false;
        }

        //ロード時
        private void LoadControll()
        {
            LeftPaneTransition leftPaneTransition = new LeftPaneTransition();
            // Passes step 2 with true; the start page makes the same call with 1 and false.
            leftPaneTransition.ApplicationShowPageProgressImageChange(2, true);
        }

        //次へボタン
        private void ResultPageNextButtonDelegate()
        {
            if (_isProcessing) return;
            _isProcessing = true;
            Logger.AddButtonClickLog("UsageProcedureResultPage", "UsageProcedureResultPageNextButton");

            // 進めているページを削除して、前の状態に戻る
            ApplicationPageIndex.pageIndex = (int)EnumPageNumber.Page1;
            // The index is set back to Page1 before the page objects are cleared, so the next flow
            // begins at its first page with none of this flow's pages kept.
            ApplicationPageIndex.pageObject.Clear();

            BackGroundTransition backGroundAnimation = new BackGroundTransition();
            if (ApplicationStatus.applyingRequestInfo != null)
            {
                Logger.AddScreenTransitionLog("UsageProcedureResultPage", Resources.logOperationPageApplyCertList);
                _contentControl.MainContentActiveView = new CertificatesPageViewModel();
                backGroundAnimation.BackGroundPrevTransition();
            }
            else
            {
                Logger.AddScreenTransitionLog("UsageProcedureResultPage", Resources.logOperationPageTop);
                _contentControl.MainContentActiveView = new MainMenuViewModel();
                backGroundAnimation.BackGroundPrevTransition();
                // Only the main-menu branch adds BackGroundImagePrevTransition on top of the
                // background transition that both branches run.
                backGroundAnimation.BackGroundImagePrevTransition();
            }
            _isProcessing = false;
        }

        //ロード時 初回起動
        private void LoadedDelegate()
        {
            LoadControll();
        }
    }
}
