/*
 * View model for the withdrawal result page. UserID, Host and ApplyDate are read afresh from
 * ApplicationStatus.applyingRequestInfo on every get. Strage picks the computer or user text from
 * ApplicationStatus.strageLocation. Loading sets the progress image to step 2 with a true flag.
 * Next resets the shared page index and page list, replaces the main view with the certificates
 * page and plays the reverse background transition, guarded against repeat presses by
 * _isProcessing.
 */
using keymanagerV2win_ver2.Modules;
using Reactive.Bindings;
using keymanagerV2win_ver2.Properties;

namespace keymanagerV2win_ver2.ViewModels
{
    /// <summary>
    /// 取り下げ結果画面のViewModel
    /// </summary>
    public class WithdrawalProcedureResultPageViewModel : ViewModelBase
    {
        #region "メンバ変数宣言"
        /// <summary>
        /// True only while ResultPageNextButtonDelegate runs; a press that arrives meanwhile is
        /// ignored.
        /// </summary>
        private bool _isProcessing;     // 二重押下防止用
        private string _userID;             // ユーザーID
        private string _host;               // 認証局ドメイン
        private string _strage;           // 格納場所
        private string _applyDate;        // 申請日時
        private ShowContentControl _contentControl = ShowContentControl.GetInstance();
        #endregion
        #region "プロパティ"
        public DelegateCommand ResultPageNextCommand { get; }   // ロジック：取り下げ結果画面・次へボタン用
        public DelegateCommand LoadedCommand { get; set; }          // 画面：取り下げ結果画面・表示用
        /// <summary>
        /// ユーザーIDのプロパティ
        /// </summary>
        public string UserID => _userID = ApplicationStatus.applyingRequestInfo.UserID;
        /// <summary>
        /// 認証局ドメインのプロパティ
        /// </summary>
        public string Host => _host = ApplicationStatus.applyingRequestInfo.Host;
        /// <summary>
        /// 格納場所のプロパティ
        /// </summary>
        public string Strage
        {
            // strageLocation true gives the commonComputer text, false gives the commonUser text;
            // the result is stored in _strage and returned.
            get
            {
                if (ApplicationStatus.strageLocation)
                {
                    _strage = Properties.Resources.commonComputer;
                }
                else
                {
                    _strage = Properties.Resources.commonUser;
                }
                return _strage;
            }
        }
        /// <summary>
        /// 申請日時のプロパティ
        /// </summary>
        public string ApplyDate => _applyDate = ApplicationStatus.applyingRequestInfo.LastUpdate;
        #endregion
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WithdrawalProcedureResultPageViewModel()
        {
            ResultPageNextCommand = new DelegateCommand(ResultPageNextButtonDelegate);
            LoadedCommand = new DelegateCommand(LoadedDelegate);
        }
        /// <summary>
        /// ロードコントロール
        /// </summary>
        private void LoadControll()
        {
            var pageTransition = new LeftPaneTransition();
            // ページ進捗画像変更（取り下げ結果表示画面でのページ進捗画像）
            pageTransition.ApplicationShowPageProgressImageChange(2, true);
        }
        /// <summary>
        /// 次へボタンのロジック
        /// </summary>
        private void ResultPageNextButtonDelegate()
        {
            if (_isProcessing) return;
            _isProcessing = true;
            Logger.AddButtonClickLog(PageType.WithdrawalProcedureResultPage.ToString(), ButtonType.WithdrawalProcedureResultPageNextButton.ToString());
            // The page counter that TransitionEventNextScreen increments goes back to 0, and
            // pageObject is emptied, before the view changes.
            ApplicationPageIndex.pageIndex = 0;
            ApplicationPageIndex.pageObject.Clear();
            Logger.AddScreenTransitionLog(PageType.WithdrawalProcedureResultPage.ToString(), Properties.Resources.logOperationPageApplyCertList);

            // The main view, not the application content view, is replaced, so the withdrawal flow
            // ends and the certificates list shows.
            _contentControl.MainContentActiveView = new CertificatesPageViewModel();
            // 背景画像切り替え
            var backGroundTransition = new BackGroundTransition();
            // The background switch runs after the view change, as on the sign-in page's Back
            // button.
            backGroundTransition.BackGroundPrevTransition();
            _isProcessing = false;
        }
        /// <summary>
        /// 初期化処理
        /// </summary>
        private void LoadedDelegate()
        {
            LoadControll();
        }
    }
}
