/*
 * Shows the certificate chosen for re-application, with its CN, expiry and storage location, and
 * moves on when Next is pressed. CN and Expired read ApplicationStatus.reApplyingCertificateInfo
 * on every access, so it must be set before this page binds; ApplicationStatusInit resets it to
 * null. Next starts the Page3 progress animation and advances ApplicationPageIndex only in the
 * completion callback. _isProcessing blocks repeated presses until then.
 */
using keymanagerV2win_ver2.Modules;
using keymanagerV2win_ver2.Properties;
using System;

namespace keymanagerV2win_ver2.ViewModels
{
    /// <summary>
    /// 対象証明書情報入力画面用のViewModelクラス
    /// </summary>
    public class NotifyStartPageViewModel : ViewModelBase
    {
        #region 定義

        public ShowContentControl _contentControl = ShowContentControl.GetInstance();

        private bool _isProcessing = false;

        public DelegateCommand NotifyNextCommand { get; }

        public DelegateCommand LoadedCommand { get; set; }

        private string _cn;

        /// <summary>
        /// Read-only and never raises a notification, so the view gets whatever value is current
        /// when it binds.
        /// </summary>
        public string CN
        {
            get
            {
                return _cn = ApplicationStatus.reApplyingCertificateInfo.CN;
            }
        }

        private string _strage;

        public string Strage
        {
            get
            {
                // True maps to the computer store label and false to the user store label, both
                // taken from resources.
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

        private string _expired;

        public string Expired
        {
            get
            {
                return _expired = ApplicationStatus.reApplyingCertificateInfo.Expired;
            }
        }

        #endregion
        #region コンストラクタ

        /// <summary>
        /// 初期化です
        /// </summary>
        public NotifyStartPageViewModel()
        {
            // 次へ(サーバー認証用)のボタンコマンド
            NotifyNextCommand = new DelegateCommand(NotifyNextDelegate);
            LoadedCommand = new DelegateCommand(LoadedDelegate);
        }

        #endregion

        /// <summary>
        /// 画面遷移後の画面の動き
        /// </summary>
        private void TransitionEventNextScreen(object e, EventArgs _)
        {
            // Runs when the animation ends. It advances the shared index by one and shows that
            // view, and only then accepts another Next.
            ApplicationPageIndex.pageIndex++;
            _contentControl.ApplicationContentActiveView = ApplicationPageIndex.contentViews[ApplicationPageIndex.pageIndex];
            _isProcessing = false;
        }

        /// <summary>
        /// ロード時の処理をここで行います
        /// </summary>
        private void LoadControl()
        {
            // 画面遷移に伴い、左側のページの状態を設定
            LeftPaneTransition leftPaneTransition = new LeftPaneTransition();
            // Called through LoadedCommand each time the view loads.
            leftPaneTransition.ApplicationShowPageProgressImageChange((int)EnumPageNumber.Page2, false);
        }

        /// <summary>
        /// 「次へ」ボタン押下のデリゲート関数です
        /// </summary>
        private void NotifyNextDelegate()
        {
            if (_isProcessing)
            {
                return;
            }

            // This page has no Back command, so Next is the only action this flag guards.
            _isProcessing = true;
            Logger.AddButtonClickLog(Resources.logOperationPageNotificationReApply, "NotifyStartPageNextButton");
            Logger.AddScreenTransitionLog(Resources.logOperationPageNotificationReApply, Resources.logOperationPageInputUserIDPassword);

            // 画面遷移に伴い、左側のページのアニメーションを行う
            LeftPaneTransition leftPaneAnimation = new LeftPaneTransition();
            // Passing the callback means the page does not change until the animation completes.
            leftPaneAnimation.ProgressAnimationStart((int)EnumPageNumber.Page3, TransitionEventNextScreen);
        }

        /// <summary>
        /// ロードイベントを処理する関数
        /// </summary>
        private void LoadedDelegate()
        {
            //画面の変更によって、左側のページが起動される時の状態
            LoadControl();
        }
    }
}
