/*
 * Backs the administrator mail address step of the application wizard. It keeps the typed address
 * in the shared ApplicationStatus.mailAddress, so later pages and a return visit see the same
 * value. Editing the address enables Next and hides Skip, or the reverse when it is empty, and the
 * constructor seeds both from the stored value. Next and Skip start the left pane progress
 * animation and move forward through ApplicationPageIndex.contentViews only in the animation
 * callback, while Back steps the index down at once. The _isProcessing flag drops repeated clicks
 * and edits from the moment a transition starts until it finishes.
 */
using keymanagerV2win_ver2.Modules;
using keymanagerV2win_ver2.Properties;
using Reactive.Bindings;
using System.Windows;

namespace keymanagerV2win_ver2.ViewModels
{
    /// <summary>
    /// 管理者メアド入力画面用のViewModelクラス
    /// </summary>
    public class MailAddressPageViewModel : ViewModelBase
    {
        # region 定義

        /// <summary>
        /// Shared content host; assigning its ApplicationContentActiveView is what actually swaps
        /// the wizard page on screen.
        /// </summary>
        private ShowContentControl _contentControl = ShowContentControl.GetInstance();

        /// <summary>
        /// Set when Next, Skip or Back starts. For Next and Skip it stays set until
        /// TransitionEventNextScreen runs after the animation, so clicks during the animation are
        /// ignored.
        /// </summary>
        private bool _isProcessing = false;

        /// <summary>
        /// Bound to the Next button; true only while an address is stored, so an empty address can
        /// only be skipped, not submitted.
        /// </summary>
        public ReactiveProperty<bool> IsNextButtonEnabled { get; set; }

        /// <summary>
        /// Opposite of IsNextButtonEnabled: Visible while the address is empty, Hidden once
        /// something is typed.
        /// </summary>
        public ReactiveProperty<Visibility> IsSkipButtonVisibility { get; set; }

        private string _mailAddress;

        public string MailAddress
        {
            get
            {
                // Each read refreshes the backing field from the shared status, so the setter's
                // change check compares against the stored value rather than an older local copy.
                return _mailAddress = ApplicationStatus.mailAddress;
            }
            set
            {
                // Edits arriving while a transition is running are dropped, so the address cannot
                // change after Next or Skip has been pressed.
                if (_isProcessing)
                {
                    return;
                }

                if (_mailAddress != value)
                {
                    _mailAddress = value;
                    // Example: typing "a" into an empty box stores "a", enables Next and hides
                    // Skip; deleting it stores the empty string and reverses both. A null value
                    // takes the empty branch too.
                    if (!string.IsNullOrEmpty(_mailAddress))
                    {
                        ApplicationStatus.mailAddress = value;
                        IsNextButtonEnabled.Value = true;
                        IsSkipButtonVisibility.Value = Visibility.Hidden;
                    }
                    else
                    {
                        ApplicationStatus.mailAddress = value;
                        IsNextButtonEnabled.Value = false;
                        IsSkipButtonVisibility.Value = Visibility.Visible;
                    }
                    // Raised only when the value actually changed, after the shared status and
                    // both button states are updated.
                    OnPropertyChanged("MailAddress");
                }
            }
        }

        public DelegateCommand MailAddressPageGoBackCommand { get; set; }

        public DelegateCommand MailAddressPageNextCommand { get; }

        public DelegateCommand MailAddressPageSkipCommand { get; }

        public DelegateCommand LoadedCommand { get; set; }

        # endregion

        /// <summary>
        /// 初期化です
        /// </summary>
        public MailAddressPageViewModel()
        {
            MailAddressPageNextCommand = new DelegateCommand(MailAddressPageNextButtonDelegate);
            MailAddressPageGoBackCommand = new DelegateCommand(MailAddressPageBackCommandDelegate);
            MailAddressPageSkipCommand = new DelegateCommand(MailAddressPageSkipButtonDelegate);
            LoadedCommand = new DelegateCommand(LoadedDelegate);
            IsNextButtonEnabled = new ReactiveProperty<bool>();
            IsSkipButtonVisibility = new ReactiveProperty<Visibility>();

            // Length is read directly, so ApplicationStatus.mailAddress must be non-null here;
            // MainMenuViewModel.ApplicationStatusInit sets it to the empty string before the
            // wizard starts.
            if (ApplicationStatus.mailAddress.Length > 0)
            {
                IsNextButtonEnabled.Value = true;
            }
            else
            {
                IsNextButtonEnabled.Value = false;
            }

            IsSkipButtonVisibility = new ReactiveProperty<Visibility>();

            if (ApplicationStatus.mailAddress.Length > 0)
            {
                IsSkipButtonVisibility.Value = Visibility.Hidden;
            }
            else
            {
                IsSkipButtonVisibility.Value = Visibility.Visible;
            }

            _isProcessing = false;
        }

        /// <summary>
        /// ロード時の処理をここで行います
        /// </summary>
        private void LoadControll()
        {
            // 画面遷移に伴い、左側のページの状態を設定
            LeftPaneTransition leftPaneTransition = new LeftPaneTransition();
            // Runs on every Loaded event of the view and sets the left pane progress image for
            // Page2.
            leftPaneTransition.ApplicationShowPageProgressImageChange((int)EnumPageNumber.Page2, false);
        }

        /// <summary>
        /// 戻ると押下時の共通処理をここで行います。
        /// </summary>
        private void BackControll()
        {
            // The index is decremented before the lookup below, so contentViews yields the
            // previous page.
            ApplicationPageIndex.pageIndex--;

            // 左側のページが前の画面切り替えるためのアニメーションを行う
            LeftPaneTransition leftPaneAnimation = new LeftPaneTransition();
            // No completion callback is passed, so the page switch on the next line does not wait
            // for this animation.
            leftPaneAnimation.ProgressAnimationStart((int)EnumPageNumber.Page1, null);
            _contentControl.ApplicationContentActiveView = ApplicationPageIndex.contentViews[ApplicationPageIndex.pageIndex];
        }

        /// <summary>
        /// 次へボタン押下時の処理です
        /// </summary>
        private void MailAddressPageNextButtonDelegate()
        {
            if (_isProcessing)
            {
                return;
            }

            // Left true here; TransitionEventNextScreen clears it once the animation finishes.
            _isProcessing = true;

            Logger.AddButtonClickLog(Resources.logOperationPageInputMail, "MailAddressPageNextButton");
            Logger.AddScreenTransitionLog(Resources.logOperationPageInputMail, Resources.logOperationPageInputReason);
            // 画面遷移に伴い、左側のページのアニメーションを行う
            LeftPaneTransition leftPaneAnimation = new LeftPaneTransition();
            // Passing TransitionEventNextScreen defers the page change until the Page3 animation
            // completes.
            leftPaneAnimation.ProgressAnimationStart((int)EnumPageNumber.Page3, TransitionEventNextScreen);
        }

        /// <summary>
        /// Animation callback shared by Next and Skip. It advances pageIndex by one and shows that
        /// view, then accepts input again; if this page sits at index n, contentViews[n + 1]
        /// appears.
        /// </summary>
        private void TransitionEventNextScreen(object e, System.EventArgs _)
        {
            ApplicationPageIndex.pageIndex++;
            _contentControl.ApplicationContentActiveView = ApplicationPageIndex.contentViews[ApplicationPageIndex.pageIndex];
            _isProcessing = false;
        }

        /// <summary>
        /// 戻るボタン押下時の処理をここで行います。
        /// </summary>
        private void MailAddressPageBackCommandDelegate()
        {
            if (_isProcessing)
            {
                return;
            }
            _isProcessing = true;
            Logger.AddButtonClickLog(Resources.logOperationPageInputMail, "MailAddressPageBackButton");
            Logger.AddScreenTransitionLog(Resources.logOperationPageInputMail, Resources.logOperationPageInputUserIDPassword);
            BackControll();
            // Back runs synchronously, so the flag is reset as soon as BackControll returns rather
            // than in a callback.
            _isProcessing = false;
        }

        /// <summary>
        /// スキップボタン押下時の処理をここで行います
        /// </summary>
        private void MailAddressPageSkipButtonDelegate()
        {
            if (_isProcessing)
            {
                return;
            }

            _isProcessing = true;

            Logger.AddButtonClickLog(Resources.logOperationPageInputMail, "MailAddressPageSkipButton");
            Logger.AddScreenTransitionLog(Resources.logOperationPageInputMail, Resources.logOperationPageInputReason);

            // 画面遷移に伴い、メールアドレスを空白に設定
            ApplicationStatus.mailAddress = "";

            // 画面遷移に伴い、左側のページのアニメーションを行う
            LeftPaneTransition leftPaneAnimation = new LeftPaneTransition();
            // The shared address was cleared just above, so the next page sees no address even if
            // the box held text.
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
    }
}
