/*
 * Drives the user ID and password step of the application wizard. The bound User setter keeps
 * IsNextButtonEnabled in step with whether a user ID and a non-empty ApplicationStatus.password
 * are both present. The Next command logs on with the host, port, storage location and password
 * held in ApplicationStatus. A successful logon stores the returned user information, applies at
 * once when the account is not in invitation mode and already approved, and then rebuilds the page
 * lists through PageSwitchingOperation before moving on. _isProcessing is set for the length of
 * each command, which blocks a second click and any edit to User in the meantime. It is cleared on
 * every exit, and on the animated forward path only in TransitionEventNextScreen.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using keymanagerV2win_ver2.Modules;
using keymanagerV2win_ver2.Properties;
using Newtonsoft.Json;
using Reactive.Bindings;

namespace keymanagerV2win_ver2.ViewModels
{
    /// <summary>
    /// User ID and password step. Next logs on, keeps the user information, and builds the rest of
    /// the wizard from the service mode, the state and the device note.
    /// </summary>
    public class IdentificationPageViewModel : ViewModelBase
    {
        //二重クリック防止用（コードビハインドからも参照）
        public bool _isProcessing;

        //ユーザID
        private string _user;

        //前に戻るボタン
        public DelegateCommand IdentificationPageGoBackCommand { get; set; }

        //次ページ遷移コマンド
        public DelegateCommand IdentificationPageNextCommand { get; }

        //画面初回起動
        public DelegateCommand LoadedCommand { get; set; }

        /// <summary>
        /// Starts false and is reset to false on each load; the User setter turns it on only when a
        /// user ID and a non-empty password are both stored.
        /// </summary>
        public ReactiveProperty<bool> IsNextButtonEnabled { get; set; }

        /// <summary>
        /// The getter is private, and Next reads ApplicationStatus.password rather than this
        /// property; each load replaces both with an empty SecureString.
        /// </summary>
        public SecureString SecurePassword { private get; set; }

        public string User
        {
            get
            {
                // Every read refreshes _user from ApplicationStatus.userID, so a value stored
                // elsewhere in the wizard shows here and is what the setter compares against.
                return _user = ApplicationStatus.userID;
            }
            set
            {
                // Edits that arrive while a command runs are dropped, so the user ID cannot change
                // between the logon and the page rebuild.
                if (_isProcessing) return;

                if (_user != value)
                {
                    _user = value;
                    // Next sends ApplicationStatus.userID, so the field and the shared state are
                    // always set together.
                    ApplicationStatus.userID = value;
                    // Same rule as the password box: Next needs a user ID and a password.
                    if (!string.IsNullOrEmpty(_user) && ApplicationStatus.password != null && ApplicationStatus.password.Length > 0)
                    {
                        IsNextButtonEnabled.Value = true;
                    }
                    else
                    {
                        IsNextButtonEnabled.Value = false;
                    }
                    OnPropertyChanged(nameof(User));
                }
            }
        }

        /// <summary>
        /// The user ID is typed only in a new application; re-application, update and notification
        /// flows already know it.
        /// </summary>
        public bool UserEnabled
        {
            get
            {
                // True only when neither flag is set, so during a re-application or an update the
                // user ID box is read-only.
                return !ApplicationStatus.isReApplyingProcedure && !ApplicationStatus.isUpdateProcedure;
            }
        }

        //画面操作
        ShowContentControl _contentControl = ShowContentControl.GetInstance();

        //コンストラクタ
        public IdentificationPageViewModel()
        {
            IdentificationPageNextCommand = new DelegateCommand(IdentificationPageNextButtonDelegate);
            IdentificationPageGoBackCommand = new DelegateCommand(IdentificationPageBackCommandDelegate);
            LoadedCommand = new DelegateCommand(LoadedDelegate);
            IsNextButtonEnabled = new ReactiveProperty<bool>();
            _isProcessing = false;
        }

        //ロード時
        private void LoadControll()
        {
            // Each load starts with an empty password, so a previous one is not reused.
            SecurePassword = new SecureString();
            ApplicationStatus.password = new SecureString();
            IsNextButtonEnabled.Value = false;

            LeftPaneTransition leftPaneTransition = new LeftPaneTransition();
            // Refreshes the left pane's progress image for the Page2 entry each time the page is
            // shown.
            leftPaneTransition.ApplicationShowPageProgressImageChange((int)EnumPageNumber.Page2, false);
        }

        //Nextボタン
        private async void IdentificationPageNextButtonDelegate()
        {
            if (_isProcessing) return;
            // The flag is set before the first await, so a second click during the logon returns
            // at the check above.
            _isProcessing = true;

            Logger.AddButtonClickLog(Resources.logOperationPageInputUserIDPassword, "IdentificationPageNextButton");

            var indicator = new IndicatorModule();
            indicator.showIndicator();

            var connection = new Connection();
            StringBuilder message = connection.GetStringLength("errorMessage");
            // The connection calls fill both buffers: status receives the logon result, which is
            // parsed as JSON below, and message receives the text shown on failure.
            StringBuilder status = connection.GetStringLength("logonInfo");

            // The connection calls take plain text, so the password is copied out of the
            // SecureString; the unmanaged copy is zeroed and freed at once.
            IntPtr valuePointer = Marshal.SecureStringToGlobalAllocUnicode(ApplicationStatus.password);
            string plainString = Marshal.PtrToStringUni(valuePointer);
            Marshal.ZeroFreeGlobalAllocUnicode(valuePointer);

            //ユーザID・パスワード認証
            if (!await connection.StartUserPasswordConnectionAsync(ApplicationStatus.host, uint.Parse(ApplicationStatus.port), ApplicationStatus.userID,
                plainString, ApplicationStatus.strageLocation, status, message))
            {
                // Every failure path hides the indicator and clears _isProcessing before
                // returning, so the page stays usable for another try.
                indicator.hideIndicator();
                NORDEVANMessageBoxModule.ErrorMessageBoxShow(message.ToString());
                _isProcessing = false;
                return;
            }

            // The logon result is parsed once into UserInfo and also kept as raw text in
            // loginInfo, which the invitation step later sends back with StartAcceptInvitation.
            UserInfo userInfo = JsonConvert.DeserializeObject<UserInfo>(status.ToString());
            ApplicationStatus.loginInfo = status.ToString();
            // The device note values are cleared first, so a note from an earlier logon does not
            // survive when this account has none.
            ApplicationStatus.deviceNoteTitle = "";
            ApplicationStatus.deviceNoteValue = "";
            // A non-empty title switches on the device note pages; with a title of length 0 both
            // values stay empty.
            ApplicationStatus.deviceNote = 0 < userInfo.deviceNoteTitle.Length;
            if (ApplicationStatus.deviceNote)
            {
                ApplicationStatus.deviceNoteTitle = userInfo.deviceNoteTitle;
                ApplicationStatus.deviceNoteValue = userInfo.deviceNoteValue;
            }
            // A mail address that is already stored is kept; the address from the service only
            // fills an empty field.
            if (string.IsNullOrEmpty(ApplicationStatus.mailAddress))
            {
                ApplicationStatus.mailAddress = userInfo.mailAddress;
            }

            string state = userInfo.state.ToString();
            // Only the exact string "invitation" counts, so every other service mode with the
            // state "approved" applies here.
            bool isInvitation = userInfo.serviceMode.Equals("invitation");

            //申請可の場合はここで申請する
            if (!isInvitation && state.Equals("approved"))
            {
                // As on the confirmation page, the certificate being updated is named only in an
                // update.
                string certificateID = null;
                // Outside an update, and in an update without certificate information,
                // certificateID stays null.
                if (ApplicationStatus.isUpdateProcedure && ApplicationStatus.reApplyingCertificateInfo != null)
                {
                    certificateID = ApplicationStatus.reApplyingCertificateInfo.ID;
                }
                // The apply reuses the status and message buffers; the logon result was already
                // parsed and stored above.
                bool isApplied = await connection.StartApplyConnectionAsync(ApplicationStatus.host, uint.Parse(ApplicationStatus.port), ApplicationStatus.userID,
                    plainString, ApplicationStatus.strageLocation, "", "", ApplicationStatus.deviceNoteValue, certificateID, status, message);
                if (!isApplied)
                {
                    indicator.hideIndicator();
                    NORDEVANMessageBoxModule.ErrorMessageBoxShow(message.ToString());
                    _isProcessing = false;
                    return;
                }
            }

            indicator.hideIndicator();

            var module = new PageSwitchingOperation();
            // 現場NOTEなしの申請済み -> 手順ページ
            if (!isInvitation && state.Equals("approved") && !ApplicationStatus.deviceNote)
            {
                // An approved account without a device note skips the remaining application pages:
                // the procedure list replaces the page lists and is drawn from entry 0.
                Logger.AddScreenTransitionLog(Resources.logOperationPageInputUserIDPassword, Resources.logOperationPageProcedure);
                module.ApplicationProcedurePageSet();
                module.ApplicationProgressItemArrangement(ApplicationPageIndex.pageObject, 0);

                //手順ページに切り替え
                _contentControl.ApplicationContentActiveView = ApplicationPageIndex.contentViews[ApplicationPageIndex.pageIndex];
                // No animation runs on this path, so the flag is cleared here rather than in
                // TransitionEventNextScreen.
                _isProcessing = false;
                return;
            }

            // The lists are rebuilt for the result of the logon, so every later page is made
            // after the user information above has been stored.
            if (isInvitation)
            {
                // An invitation-mode account goes on to the invitation page list, whatever its
                // state.
                Logger.AddScreenTransitionLog(Resources.logOperationPageInputUserIDPassword, Resources.logOperationPageInvitation);
                module.ApplicationInvitationPageSet();
            }
            else
            {
                // An approved state here always comes with a device note, because approved without
                // one returned above; only the log target differs between the two cases.
                if (state.Equals("approved"))
                {
                    Logger.AddScreenTransitionLog(Resources.logOperationPageInputUserIDPassword, Resources.logOperationPageDeviceNote);
                }
                else
                {
                    Logger.AddScreenTransitionLog(Resources.logOperationPageInputUserIDPassword, Resources.logOperationPageInputMail);
                }

                //通知画面から始まった場合
                if (ApplicationPageIndex.contentViews[0] is NotifyStartPageViewModel)
                {
                    // A flow that began on the notification start page gets its own lists, chosen
                    // by the state.
                    module.NotifyApplicationPageSet(state);
                }
                //再申請・更新の場合
                else if (ApplicationStatus.isReApplyingProcedure || ApplicationStatus.isUpdateProcedure)
                {
                    // For re-application and update, as for a new application, the device note
                    // variants take the state and the plain ones do not.
                    if (ApplicationStatus.deviceNote)
                    {
                        module.ReApplyDeviceNotePageSet(state);
                    }
                    else
                    {
                        module.ReApplyPageSet();
                    }
                }
                //新規申請の場合
                else
                {
                    if (ApplicationStatus.deviceNote)
                    {
                        module.ApplicationDeviceNotePageSet(state);
                    }
                    else
                    {
                        module.ApplicationPageSet();
                    }
                }
            }

            // The new lists are drawn with this page current, and the usual animation then moves
            // on to the page after it.
            int index = ApplicationPageIndex.contentViews.FindIndex(view => view is IdentificationPageViewModel);
            // This page is located in the rebuilt list, the progress items are drawn with it
            // current, and pageIndex is set to it so the callback can step one forward.
            module.ApplicationProgressItemArrangement(ApplicationPageIndex.pageObject, index);
            ApplicationPageIndex.pageIndex = index;

            LeftPaneTransition leftPaneTransition = new LeftPaneTransition();
            // Control returns before the animation ends; _isProcessing stays set until
            // TransitionEventNextScreen runs as the completion callback.
            leftPaneTransition.ProgressAnimationStart(progressAnimationOperation.next, TransitionEventNextScreen);
        }

        //ページ切り替え
        private void TransitionEventNextScreen(object e, EventArgs _)
        {
            // This relies on pageIndex holding this page's position. For example, with this page
            // at index 2, the entry at index 3 becomes active and the guard is released.
            ApplicationPageIndex.pageIndex += 1;
            _contentControl.ApplicationContentActiveView = ApplicationPageIndex.contentViews[ApplicationPageIndex.pageIndex];
            _isProcessing = false;
        }

        //戻るボタン
        private void IdentificationPageBackCommandDelegate()
        {
            if (_isProcessing) return;
            _isProcessing = true;
            Logger.AddButtonClickLog(Resources.logOperationPageInputUserIDPassword, "IdentificationPageBackButton");

            // The first page of a re-application or update flow returns to the certificate list.
            if (ApplicationPageIndex.pageIndex == 0)
            {
                // At index 0 there is no earlier wizard page, so the main content is swapped for a
                // new certificate list view and the background transition runs backward.
                Logger.AddScreenTransitionLog(Resources.logOperationPageInputUserIDPassword, Resources.logOperationPageApplyCertList);
                _contentControl.MainContentActiveView = new CertificatesPageViewModel();

                // 背景画像の切り替え
                var transition = new BackGroundTransition();
                transition.BackGroundPrevTransition();
            }
            else
            {
                // Only the log target depends on whether the list began at the notification start
                // page; the move itself is the same in both cases.
                if (ApplicationPageIndex.contentViews[0] is NotifyStartPageViewModel)
                {
                    Logger.AddScreenTransitionLog(Resources.logOperationPageInputUserIDPassword, Resources.logOperationPageNotificationReApply);
                }
                else
                {
                    Logger.AddScreenTransitionLog(Resources.logOperationPageInputUserIDPassword, Resources.logOperationPageStrageSelect);
                }
                //内部ページカウンタを戻す
                ApplicationPageIndex.pageIndex -= 1;
                LeftPaneTransition leftPaneTransition = new LeftPaneTransition();
                // The back animation has no callback, so the previous page is shown at once below
                // and the guard is released before the animation ends.
                leftPaneTransition.ProgressAnimationStart(progressAnimationOperation.back, null);

                //前ページに切り替え
                _contentControl.ApplicationContentActiveView = ApplicationPageIndex.contentViews[ApplicationPageIndex.pageIndex];
            }
            // Both branches are synchronous, so the flag is released here for either path.
            _isProcessing = false;
        }

        //ロード時 初回起動
        private void LoadedDelegate()
        {
            LoadControll();
        }
    }
}
