/*
 * View model for the page where the user chooses whether certificates go to the user store or the
 * machine store. The custom config is read on every binding get to enable each store button and to
 * show the matching notice when that store is turned off. Choosing a store writes
 * ApplicationStatus.strageLocation and starts a forward progress animation. The animation's
 * completion callback advances the shared page index and swaps the content view. Back moves the
 * index down at once. _isProcessing is shared by the three button commands and drops clicks while
 * a move is underway.
 */
using System;
using System.Windows;
using keymanagerV2win_ver2.Modules;
using keymanagerV2win_ver2.Properties;
using keymanagerV2win_ver2.Views;

namespace keymanagerV2win_ver2.ViewModels
{
    /// <summary>
    /// 証明書格納場所の説明画面
    /// </summary>
    public class CertificateStorePageViewModel : ViewModelBase
    {
        #region プライベート変数定義

        /// <summary>
        /// コントロールを表示する変数
        /// </summary>
        private readonly ShowContentControl _contentControl = ShowContentControl.GetInstance();
        /// <summary>
        /// _isUserVisibilityを定義
        /// </summary>
        private Visibility _isUserVisibility = Visibility.Hidden;
        /// <summary>
        /// _isComputerVisibilityを定義
        /// </summary>
        private Visibility _isComputerVisibility = Visibility.Hidden;

        #endregion

        #region パブリック変数定義

        /// <summary>
        /// 戻るボタンが押された際の動作を定義
        /// </summary>
        public DelegateCommand CertificateStoreGoBackCommand { get; set; }
        /// <summary>
        /// ユーザ配下にあるストアが押された際の動作を定義
        /// </summary>
        public DelegateCommand CertificateStoreUserButtonCommand { get; set; }
        /// <summary>
        /// 自機配下にあるストアが押された際の動作を定義
        /// </summary>
        public DelegateCommand CertificateStoreMachineButtonCommand { get; }
        /// <summary>
        /// 処理中を表すかどうか
        /// </summary>
        private bool _isProcessing;
        /// <summary>
        /// ユーザストアボタンを押下可能か
        /// </summary>
        private bool _userButtonEnabled;
        /// <summary>
        /// マシンストアボタンを押下可能か
        /// </summary>
        private bool _machineButtonEnabled;
        /// <summary>
        /// LoadedCommandを定義
        /// </summary>
        public DelegateCommand LoadedCommand { get; set; }

        
        /// <summary>
        /// Config値を受け取りユーザストアボタン押下可能判定を返す
        /// </summary>
        public bool UserButtonEnabled
        {
            // Reads the custom config afresh through a new Connection on every get, so the result
            // reflects the config when the binding asks. Only the exact, case-sensitive string
            // "no" disables the button; any other value enables it. The backing field only holds
            // the last answer.
            get
            {
                var config = new Connection();
                if (config.GetCustomConfig().IsUsingUserStrage.Equals("no"))
                {
                    _userButtonEnabled = false;
                }
                else
                {
                    _userButtonEnabled = true;
                }
                return _userButtonEnabled;
            }
        }

        /// <summary>
        /// Config値を受け取りマシンストアボタン押下可能判定を返す
        /// </summary>
        public bool MachineButtonEnabled
        {
            get
            {
                var config = new Connection();
                if (config.GetCustomConfig().IsUsingComputerStrage.Equals("no"))
                {
                    _machineButtonEnabled = false;
                }
                else
                {
                    _machineButtonEnabled = true;
                }
                return _machineButtonEnabled;
            }
        }

        /// <summary>
        /// ユーザストアのカスタマイズ可否
        /// </summary>
        public Visibility IsUserVisibility
        {
            // Uses the same config key as UserButtonEnabled with the opposite mapping. For "no"
            // the button is disabled and this element is Visible; otherwise the element is Hidden,
            // so the two never disagree.
            get
            {
                var config = new Connection();
                if (config.GetCustomConfig().IsUsingUserStrage.Equals("no"))
                {
                    _isUserVisibility = Visibility.Visible;
                }
                else
                {
                    _isUserVisibility = Visibility.Hidden;
                }
                return _isUserVisibility;
            }
        }

        /// <summary>
        /// マシンストアのカスタマイズ可否
        /// </summary>
        public Visibility IsComputerVisibility
        {
            // Mirrors IsUserVisibility for the computer store key: "no" gives Visible and any
            // other value Hidden, the inverse of MachineButtonEnabled.
            get
            {
                var config = new Connection();
                if (config.GetCustomConfig().IsUsingComputerStrage.Equals("no"))
                {
                    _isComputerVisibility = Visibility.Visible;
                }
                else
                {
                    _isComputerVisibility = Visibility.Hidden;
                }
                return _isComputerVisibility;
            }
        }

        #endregion

        #region イニシャライズ

        /// <summary>
        /// コマンドと初期化
        /// </summary>
        public CertificateStorePageViewModel()
        {
            // コマンドの初期化
            CertificateStoreGoBackCommand = new DelegateCommand(CertificateStoreGoBackDelegate);
            CertificateStoreUserButtonCommand = new DelegateCommand(CertificateStoreUserButtonDelegate);
            CertificateStoreMachineButtonCommand = new DelegateCommand(CertificateStoreMachineButtonDelegate);
            LoadedCommand = new DelegateCommand(LoadedDelegate);
            // Starts idle so the first click on any of the three buttons is accepted.
            _isProcessing = false;
        }

        #endregion

        #region プライベートメソッド

        /// <summary>
        /// 初期動作
        /// </summary>
        private void LoadControll()
        {
            // Called from LoadedDelegate each time the page's Loaded command fires.
            var leftPaneTransition = new LeftPaneTransition();
            leftPaneTransition.ApplicationShowPageProgressImageChange(1, false);
        }

        /// <summary>
        /// 前画面に戻る
        /// </summary>
        private void BackControll()
        {
            //1つ前の画面に戻す
            ApplicationPageIndex.pageIndex--;
 
            // アニメーションスタート
            var leftPaneTransition = new LeftPaneTransition();
            // The animation gets a null callback, so the view switch below happens at once instead
            // of after the animation. The index was already decremented, so coming from index 3
            // the view at contentViews[2] is shown.
            leftPaneTransition.ProgressAnimationStart(progressAnimationOperation.back, null);
            // 画面遷移
            _contentControl.ApplicationContentActiveView = ApplicationPageIndex.contentViews[ApplicationPageIndex.pageIndex];
        }
        /// <summary>
        /// 遷移後実行する
        /// </summary>
        private void TransitionEventNextScreen(object e, EventArgs _)
        {
            // Completion callback passed to ProgressAnimationStart by the user and machine button
            // handlers. It moves the shared page index forward by one, shows that view, and only
            // then clears _isProcessing, so clicks during the animation are dropped.
            ApplicationPageIndex.pageIndex++;
            _contentControl.ApplicationContentActiveView = ApplicationPageIndex.contentViews[ApplicationPageIndex.pageIndex];
            _isProcessing = false;
        }
        /// <summary>
        /// 戻るボタンが押された際のソースロジック
        /// </summary>
        private void CertificateStoreGoBackDelegate()
        {
            if (_isProcessing)
            {
                return;
            }
            // Back navigation finishes synchronously in BackControll, so the flag is cleared right
            // after it rather than in a callback.
            _isProcessing = true;
            Logger.AddButtonClickLog(Resources.logOperationPageStrageSelect, "CertificateStoreBackButton");
            BackControll();
            _isProcessing = false;
        }

        /// <summary>
        /// ユーザストアボタンが押された際のソースロジック
        /// </summary>
        private void CertificateStoreUserButtonDelegate()
        {
            if (_isProcessing)
            {
                return;
            }
            // Left set until TransitionEventNextScreen runs after the animation, which also blocks
            // the back and machine buttons while the page is moving.
            _isProcessing = true;
            Logger.AddButtonClickLog(Resources.logOperationPageStrageSelect, "CertificateStoreUserButton");
            Logger.AddScreenTransitionLog(Resources.logOperationPageStrageSelect, Resources.logOperationPageInputUserIDPassword);
            // 証明書格納場所を指定
            ApplicationStatus.strageLocation = false;

            // The value false in strageLocation marks the user store; the machine handler writes
            // true before the same forward transition.
            var leftPaneTransition = new LeftPaneTransition();
            leftPaneTransition.ProgressAnimationStart(progressAnimationOperation.next, TransitionEventNextScreen);
        }

        /// <summary>
        /// マシンストアボタンが押された際のソースロジック
        /// </summary>
        private void CertificateStoreMachineButtonDelegate()
        {
            if (_isProcessing)
            {
                return;
            }
            // Same flow as the user store handler, differing only in the log name and in storing
            // true in strageLocation.
            _isProcessing = true;
            Logger.AddButtonClickLog(Resources.logOperationPageStrageSelect, "CertificateStoreMachineButton");
            Logger.AddScreenTransitionLog(Resources.logOperationPageStrageSelect, Resources.logOperationPageInputUserIDPassword);
            // 証明書格納場所を指定
            ApplicationStatus.strageLocation = true;

            var leftPaneTransition = new LeftPaneTransition();
            leftPaneTransition.ProgressAnimationStart(progressAnimationOperation.next, TransitionEventNextScreen);
        }

        /// <summary>
        /// ページが表示された際に実行される
        /// </summary>
        private void LoadedDelegate()
        {
            LoadControll();
        }
        #endregion
    }
}
