/*
 * Drives the password step when the user activates a pending request from the certificate list.
 * The user ID is fixed from ApplicationStatus, and only the password is entered. Next confirms the
 * request held in ApplicationStatus.applyingRequestInfo with that password and stores the returned
 * user information and device note as the logon step does. It then branches on the request state
 * and the service mode. Only the approved branch uses the page list and its animation; the other
 * two branches show a new page directly and release the guard at once.
 */
using System;
using System.Linq;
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
    /// Password step of the activation of a request from the certificate list. Next confirms the
    /// request, then goes on by the service mode and the state of the request.
    /// </summary>
    public class UsageProcedureLoginPageViewModel : ViewModelBase
    {
        //二重クリック防止用（コードビハインドからも参照）
        public bool _isProcessing;

        //ユーザID
        private string _user;

        //前に戻るボタン
        public DelegateCommand UsageProcedureLoginPageGoBackCommand { get; set; }

        //次ページ遷移コマンド
        public DelegateCommand UsageProcedureLoginPageNextCommand { get; }

        //画面初回起動
        public DelegateCommand LoadedCommand { get; set; }

        /// <summary>
        /// Reset to false on each load; no member of this class ever sets it to true.
        /// </summary>
        public ReactiveProperty<bool> IsNextButtonEnabled { get; set; }

        public SecureString SecurePassword { private get; set; }

        public string User
        {
            get
            {
                // Read-only here: the value is whatever ApplicationStatus.userID already holds,
                // and the getter copies it into _user.
                return _user = ApplicationStatus.userID;
            }
        }

        //画面操作
        ShowContentControl _contentControl = ShowContentControl.GetInstance();

        //コンストラクタ
        public UsageProcedureLoginPageViewModel()
        {
            UsageProcedureLoginPageNextCommand = new DelegateCommand(UsageProcedureLoginPageNextButtonDelegate);
            UsageProcedureLoginPageGoBackCommand = new DelegateCommand(UsageProcedureLoginPageBackCommandDelegate);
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
            // Uses the literal progress position 1, where the identification page uses Page2.
            leftPaneTransition.ApplicationShowPageProgressImageChange(1, false);
        }

        //Nextボタン
        private async void UsageProcedureLoginPageNextButtonDelegate()
        {
            if (_isProcessing) return;
            _isProcessing = true;

            Logger.AddButtonClickLog(Resources.logOperationPageInputUserIDPassword, "UsageProcedureLoginPageNextButton");

            var indicator = new IndicatorModule();
            indicator.showIndicator();

            var connection = new Connection();
            StringBuilder message = connection.GetStringLength("errorMessage");
            StringBuilder status = connection.GetStringLength("logonInfo");

            // The password is copied to plain text as in the logon step; the confirm call takes
            // the request ID and this password, but no user ID or host.
            IntPtr valuePointer = Marshal.SecureStringToGlobalAllocUnicode(ApplicationStatus.password);
            string plainString = Marshal.PtrToStringUni(valuePointer);
            Marshal.ZeroFreeGlobalAllocUnicode(valuePointer);

            //申請の確認
            bool isSuccess = await connection.StartConfirmApprovalAsync(ApplicationStatus.applyingRequestInfo.Requestid, plainString, status, message);

            // The indicator closes before the result is checked, so the failure path only shows
            // the message and resets the guard.
            indicator.hideIndicator();

            if (!isSuccess)
            {
                NORDEVANMessageBoxModule.ErrorMessageBoxShow(message.ToString());
                _isProcessing = false;
                return;
            }

            UserInfo userInfo = JsonConvert.DeserializeObject<UserInfo>(status.ToString());
            // loginInfo keeps the raw reply, which is the value the invitation acceptance sends
            // back.
            ApplicationStatus.loginInfo = status.ToString();
            ApplicationStatus.deviceNoteTitle = "";
            ApplicationStatus.deviceNoteValue = "";
            ApplicationStatus.deviceNote = 0 < userInfo.deviceNoteTitle.Length;
            if (ApplicationStatus.deviceNote)
            {
                ApplicationStatus.deviceNoteTitle = userInfo.deviceNoteTitle;
                ApplicationStatus.deviceNoteValue = userInfo.deviceNoteValue;
            }

            // The state decides first, as in the link flow. The invitation and unapproved pages
            // are not in the page list; pageIndex stays on this page, so the start page still
            // follows it.
            if (userInfo.state.Equals(State.Approved))
            {
                Logger.AddScreenTransitionLog(Resources.logOperationPageInputUserIDPassword, Resources.logOperationPageProcedure);
                LeftPaneTransition leftPaneTransition = new LeftPaneTransition();
                // Approved is tested first, so it wins even for an invitation-mode account.
                leftPaneTransition.ProgressAnimationStart(progressAnimationOperation.next, TransitionEventNextScreen);
            }
            else if (userInfo.serviceMode.Equals(epsapInfoValue.invitation))
            {
                Logger.AddScreenTransitionLog(Resources.logOperationPageInputUserIDPassword, Resources.logOperationPageInvitation);
                _contentControl.ApplicationContentActiveView = new UsageProcedureInvitationPageViewModel();
                // No animation follows, so the guard is released at once.
                _isProcessing = false;
            }
            else
            {
                // The page shows the chosen request as it stands now.
                string requestID = ApplicationStatus.applyingRequestInfo.Requestid;
                // The request is looked up again by ID in RequestManager; if none matches,
                // FirstOrDefault leaves applyingRequestInfo null.
                ApplicationStatus.applyingRequestInfo = RequestManager.Instance().RequestItems().FirstOrDefault(request => request.Requestid == requestID);
                Logger.AddScreenTransitionLog(Resources.logOperationPageInputUserIDPassword, "UnApprovedPage");
                _contentControl.ApplicationContentActiveView = new UnApprovedPageViewModel();
                _isProcessing = false;
            }
        }

        //ページ切り替え
        private void TransitionEventNextScreen(object e, EventArgs _)
        {
            // One is added to the unchanged pageIndex, so the entry after this page in
            // contentViews appears.
            ApplicationPageIndex.pageIndex += 1;
            _contentControl.ApplicationContentActiveView = ApplicationPageIndex.contentViews[ApplicationPageIndex.pageIndex];
            _isProcessing = false;
        }

        //戻るボタン
        private void UsageProcedureLoginPageBackCommandDelegate()
        {
            if (_isProcessing) return;
            _isProcessing = true;
            Logger.AddButtonClickLog(Resources.logOperationPageInputUserIDPassword, "UsageProcedureLoginPageBackButton");
            // There is no earlier wizard page to return to, so Back always replaces the main
            // content with a new certificate list view and reverses the background.
            Logger.AddScreenTransitionLog(Resources.logOperationPageInputUserIDPassword, Resources.logOperationPageApplyCertList);

            //証明書一覧に切り替え
            _contentControl.MainContentActiveView = new CertificatesPageViewModel();

            // 背景画像の切り替え
            var transition = new BackGroundTransition();
            transition.BackGroundPrevTransition();
            _isProcessing = false;
        }

        //ロード時 初回起動
        private void LoadedDelegate()
        {
            LoadControll();
        }
    }
}
