/*
 * Backs the step where the reason for the request is entered, storing it in
 * ApplicationStatus.applyReason as it is typed. A non-empty reason enables Next and hides Skip, an
 * empty one does the opposite, and the constructor applies the same rule to the stored reason.
 * Next and Skip move forward through ApplicationPageIndex.contentViews only after the left pane
 * animation finishes, and Skip clears the reason first; Back steps back at once. The _isProcessing
 * flag stops a second button press during a transition, but unlike on the mail page it does not
 * block edits.
 */
using keymanagerV2win_ver2.Modules;
using keymanagerV2win_ver2.Properties;
using Reactive.Bindings;
using System;
using System.Windows;

namespace keymanagerV2win_ver2.ViewModels
{
    /// <summary>
    /// 申請理由入力画面用のViewModelクラス
    /// </summary>
    public class ReasonRequestPageViewModel : ViewModelBase
    {
        # region 定義

        public DelegateCommand ReasonRequestPageGoBackCommand { get; set; }

        public DelegateCommand ReasonRequestPageNextCommand { get; }

        public DelegateCommand ReasonRequestPageSkipCommand { get; }

        public DelegateCommand LoadedCommand { get; set; }

        public ReactiveProperty<bool> IsNextButtonEnabled { get; set; }

        public ReactiveProperty<Visibility> IsSkipButtonVisibility { get; set; }

        private ShowContentControl _contentControl = ShowContentControl.GetInstance();

        /// <summary>
        /// Cleared by TransitionEventNextScreen for Next and Skip, and right after BackControll for
        /// Back.
        /// </summary>
        private bool _isProcessing = false;

        private string _applyReason;

        public string ApplyReason
        {
            get
            {
                // Refreshing the field on each read keeps the setter's comparison in line with the
                // shared status.
                return _applyReason = ApplicationStatus.applyReason;
            }
            set
            {
                if (_applyReason != value)
                {
                    // This setter has no _isProcessing check, so edits made during a transition
                    // still reach the shared status.
                    ApplicationStatus.applyReason = value;
                    _applyReason = value;
                    // Example: entering "renewal" enables Next and hides Skip; clearing the box
                    // disables Next and shows Skip again. A null value counts as empty.
                    if (!string.IsNullOrEmpty(_applyReason))
                    {
                        IsNextButtonEnabled.Value = true;
                        IsSkipButtonVisibility.Value = Visibility.Hidden;
                    }
                    else
                    {
                        IsNextButtonEnabled.Value = false;
                        IsSkipButtonVisibility.Value = Visibility.Visible;
                    }
                    OnPropertyChanged("ApplyReason");
                }
            }
        }

        # endregion
        #region コンストラクタ

        /// <summary>
        /// 初期化です
        /// </summary>
        public ReasonRequestPageViewModel()
        {
            ReasonRequestPageNextCommand = new DelegateCommand(ReasonRequestPageNextButtonDelegate);
            ReasonRequestPageGoBackCommand = new DelegateCommand(ReasonRequestPageBackCommandDelegate);
            ReasonRequestPageSkipCommand = new DelegateCommand(ReasonRequestPageSkipCommandDelegate);
            LoadedCommand = new DelegateCommand(LoadedDelegate);
            IsNextButtonEnabled = new ReactiveProperty<bool>();

            // Length needs a non-null applyReason; ApplicationStatusInit leaves it as the empty
            // string.
            if (ApplicationStatus.applyReason.Length > 0)
            {
                IsNextButtonEnabled.Value = true;
            }
            else
            {
                IsNextButtonEnabled.Value = false;
            }

            IsSkipButtonVisibility = new ReactiveProperty<Visibility>();

            if (ApplicationStatus.applyReason.Length > 0)
            {
                IsSkipButtonVisibility.Value = Visibility.Hidden;
            }
            else
            {
                IsSkipButtonVisibility.Value = Visibility.Visible;
            }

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
            // Runs on each Loaded event of the view.
            leftPaneTransition.ApplicationShowPageProgressImageChange((int)EnumPageNumber.Page2, false);
        }

        /// <summary>
        /// 戻ると押下時の共通処理をここで行います。
        /// </summary>
        private void BackControll()
        {
            // Decrementing before the lookup selects the previous page. The null callback below
            // means the swap does not wait for the Page1 animation.
            ApplicationPageIndex.pageIndex--;

            // 左側のページが前の画面切り替えるためのアニメーションを行う
            LeftPaneTransition leftPaneAnimation = new LeftPaneTransition();
            leftPaneAnimation.ProgressAnimationStart((int)EnumPageNumber.Page1, null);
            _contentControl.ApplicationContentActiveView = ApplicationPageIndex.contentViews[ApplicationPageIndex.pageIndex];
        }

        /// <summary>
        /// 「次へ」ボタン押下のデリゲート関数
        /// </summary>
        private void ReasonRequestPageNextButtonDelegate()
        {
            if (_isProcessing)
            {
                return;
            }

            _isProcessing = true;
            Logger.AddButtonClickLog(Resources.logOperationPageInputReason, "ReasonRequestPageNextButton");
            Logger.AddScreenTransitionLog(Resources.logOperationPageInputReason, Resources.logOperationPageConfirm);
            // Copies the value last set or read through ApplyReason back into the shared status
            // before moving on.
            ApplicationStatus.applyReason = _applyReason;
            // 画面遷移に伴い、左側のページのアニメーションを行う
            LeftPaneTransition leftPaneAnimation = new LeftPaneTransition();
            // The page change waits for this animation through the callback.
            leftPaneAnimation.ProgressAnimationStart((int)EnumPageNumber.Page3, TransitionEventNextScreen);
        }

        /// <summary>
        /// 画面遷移後の画面の動き
        /// </summary>
        private void TransitionEventNextScreen(object e, EventArgs _)
        {
            // Advances by one and shows that view, then allows input again; if this page is at
            // index n, contentViews[n + 1] appears.
            ApplicationPageIndex.pageIndex++;
            _contentControl.ApplicationContentActiveView = ApplicationPageIndex.contentViews[ApplicationPageIndex.pageIndex];
            _isProcessing = false;
        }

        /// <summary>
        /// 戻るボタン押下のデリゲート関数
        /// </summary>
        private void ReasonRequestPageBackCommandDelegate()
        {
            if (_isProcessing)
            {
                return;
            }

            _isProcessing = true;
            Logger.AddButtonClickLog(Resources.logOperationPageInputReason, "ReasonRequestPageBackButton");
            Logger.AddScreenTransitionLog(Resources.logOperationPageInputReason, Resources.logOperationPageInputMail);
            BackControll();
            // Back completes synchronously, so the flag is reset here rather than in a callback.
            _isProcessing = false;
        }

        /// <summary>
        /// スキップボタン押下のデリゲート関数
        /// </summary>
        private void ReasonRequestPageSkipCommandDelegate()
        {
            if (_isProcessing)
            {
                return;
            }

            _isProcessing = true;
            Logger.AddButtonClickLog(Resources.logOperationPageInputReason, "ReasonRequestPageSkipButton");
            Logger.AddScreenTransitionLog(Resources.logOperationPageInputReason, Resources.logOperationPageConfirm);

            // 画面遷移に伴い、次のページの申請理由を空白を設定
            ApplicationStatus.applyReason = "";

            // 画面遷移に伴い、左側のページのアニメーションを行う
            LeftPaneTransition leftPaneAnimation = new LeftPaneTransition();
            // The reason was blanked just above, so the next step receives an empty reason even if
            // text had been typed.
            leftPaneAnimation.ProgressAnimationStart((int)EnumPageNumber.Page3, TransitionEventNextScreen);
        }

        /// <summary>
        /// ロードイベントを処理する関数
        /// </summary>
        private void LoadedDelegate()
        {
            //画面の変更によって、左側のページが起動される時の状態
            LoadControll();
        }

        #endregion
    }
}
