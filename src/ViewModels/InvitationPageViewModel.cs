/*
 * Drives the invitation code step. The bound InvitationCode property mirrors
 * ApplicationStatus.invitationCode and enables Next whenever it is non-empty. Next sends that code
 * with the loginInfo stored by the logon step, records the device note title and value from the
 * reply, and hands over to NextScreen. NextScreen either rebuilds the invitation list and animates
 * forward, or swaps in the procedure list. NextScreen and BackScreen are virtual, and the flag,
 * content control and TransitionEventNextScreen are protected, so a derived page can change only
 * the navigation while keeping the click guard.
 */
using System;
using System.Text;
using keymanagerV2win_ver2.Modules;
using keymanagerV2win_ver2.Properties;
using Newtonsoft.Json;
using Reactive.Bindings;

namespace keymanagerV2win_ver2.ViewModels
{
    /// <summary>
    /// Invitation code step. Next accepts the invitation with the logon information, then goes on
    /// to the device note page when the service asks for one, or else to the activation.
    /// </summary>
    public class InvitationPageViewModel : ViewModelBase
    {
        //二重クリック防止用
        protected bool _isProcessing;

        //招待コード
        private string _invitationCode;

        //前に戻るボタン
        public DelegateCommand InvitationPageGoBackCommand { get; set; }

        //次ページ遷移コマンド
        public DelegateCommand InvitationPageNextCommand { get; }

        //画面初回起動
        public DelegateCommand LoadedCommand { get; set; }

        public ReactiveProperty<bool> IsNextButtonEnabled { get; set; }

        public string InvitationCode
        {
            get
            {
                // Like User on the identification page, each read refreshes _invitationCode from
                // ApplicationStatus, so the setter compares against a code stored elsewhere.
                return _invitationCode = ApplicationStatus.invitationCode;
            }
            set
            {
                // A code typed while the acceptance runs is ignored.
                if (_isProcessing) return;

                if (_invitationCode != value)
                {
                    _invitationCode = value;
                    ApplicationStatus.invitationCode = value;
                    if (!string.IsNullOrEmpty(_invitationCode))
                    {
                        IsNextButtonEnabled.Value = true;
                    }
                    else
                    {
                        IsNextButtonEnabled.Value = false;
                    }
                    OnPropertyChanged(nameof(InvitationCode));
                }
            }
        }

        //画面操作
        protected ShowContentControl _contentControl = ShowContentControl.GetInstance();

        //コンストラクタ
        public InvitationPageViewModel()
        {
            InvitationPageNextCommand = new DelegateCommand(InvitationPageNextButtonDelegate);
            InvitationPageGoBackCommand = new DelegateCommand(InvitationPageBackCommandDelegate);
            LoadedCommand = new DelegateCommand(LoadedDelegate);
            IsNextButtonEnabled = new ReactiveProperty<bool>();
            // A code already held in ApplicationStatus enables Next as soon as the page is made,
            // without waiting for an edit.
            IsNextButtonEnabled.Value = !string.IsNullOrEmpty(ApplicationStatus.invitationCode);
            _isProcessing = false;
        }

        //ロード時
        private void LoadControll()
        {
            LeftPaneTransition leftPaneTransition = new LeftPaneTransition();
            leftPaneTransition.ApplicationShowPageProgressImageChange((int)EnumPageNumber.Page2, false);
        }

        //Nextボタン
        private async void InvitationPageNextButtonDelegate()
        {
            if (_isProcessing) return;
            _isProcessing = true;

            Logger.AddButtonClickLog(Resources.logOperationPageInvitation, "InvitationPageNextButton");

            var indicator = new IndicatorModule();
            indicator.showIndicator();

            var connection = new Connection();
            StringBuilder message = connection.GetStringLength("errorMessage");
            StringBuilder status = connection.GetStringLength("logonInfo");

            //招待コード認証
            bool accepted = await connection.StartAcceptInvitation(ApplicationStatus.loginInfo, ApplicationStatus.invitationCode, status, message);

            // The indicator is hidden before the result is checked, so both outcomes leave it
            // closed.
            indicator.hideIndicator();

            if (!accepted)
            {
                NORDEVANMessageBoxModule.ErrorMessageBoxShow(message.ToString());
                _isProcessing = false;
                return;
            }

            // The reply is handled like the logon result: stale device note values are cleared,
            // and only a non-empty deviceNoteTitle turns the device note pages on.
            AcceptInvitationInfo info = JsonConvert.DeserializeObject<AcceptInvitationInfo>(status.ToString());
            ApplicationStatus.deviceNoteTitle = "";
            ApplicationStatus.deviceNoteValue = "";
            ApplicationStatus.deviceNote = 0 < info.deviceNoteTitle.Length;
            if (ApplicationStatus.deviceNote)
            {
                ApplicationStatus.deviceNoteTitle = info.deviceNoteTitle;
                ApplicationStatus.deviceNoteValue = info.deviceNoteValue;
            }
            // _isProcessing is still set here; NextScreen or the animation callback clears it.
            NextScreen();
        }

        /// <summary>
        /// 招待コード認証後の画面遷移（申請手順のリストを組み直す）
        /// </summary>
        protected virtual void NextScreen()
        {
            var module = new PageSwitchingOperation();
            //現場NOTEありの場合
            if (ApplicationStatus.deviceNote)
            {
                Logger.AddScreenTransitionLog(Resources.logOperationPageInvitation, Resources.logOperationPageDeviceNote);
                // The invitation list now ends with the description page. It is drawn with this
                // page current, and the usual animation moves on to the description page.
                module.ApplicationInvitationPageSet();
                // The position is read from the rebuilt list rather than the old pageIndex, and it
                // is stored back so TransitionEventNextScreen adds one to it.
                int index = ApplicationPageIndex.contentViews.FindIndex(view => view is InvitationPageViewModel);
                module.ApplicationProgressItemArrangement(ApplicationPageIndex.pageObject, index);
                ApplicationPageIndex.pageIndex = index;

                LeftPaneTransition leftPaneTransition = new LeftPaneTransition();
                leftPaneTransition.ProgressAnimationStart(progressAnimationOperation.next, TransitionEventNextScreen);
            }
            else
            {
                Logger.AddScreenTransitionLog(Resources.logOperationPageInvitation, Resources.logOperationPageProcedure);
                // Without a device note, the procedure list replaces the lists and is drawn from
                // entry 0.
                module.ApplicationProcedurePageSet();
                module.ApplicationProgressItemArrangement(ApplicationPageIndex.pageObject, 0);

                //手順ページに切り替え
                _contentControl.ApplicationContentActiveView = ApplicationPageIndex.contentViews[ApplicationPageIndex.pageIndex];
                // No animation follows on this path, so the guard is released here.
                _isProcessing = false;
            }
        }

        //ページ切り替え
        protected void TransitionEventNextScreen(object e, EventArgs _)
        {
            // Both forward paths end here: pageIndex moves one past the value set before the
            // animation, and the guard is released.
            ApplicationPageIndex.pageIndex += 1;
            _contentControl.ApplicationContentActiveView = ApplicationPageIndex.contentViews[ApplicationPageIndex.pageIndex];
            _isProcessing = false;
        }

        //戻るボタン
        private void InvitationPageBackCommandDelegate()
        {
            if (_isProcessing) return;
            _isProcessing = true;
            Logger.AddButtonClickLog(Resources.logOperationPageInvitation, "InvitationPageBackButton");
            Logger.AddScreenTransitionLog(Resources.logOperationPageInvitation, Resources.logOperationPageInputUserIDPassword);
            // BackScreen runs synchronously inside the guard, so an override still gets the
            // logging and the flag handling from this method.
            BackScreen();
            _isProcessing = false;
        }

        /// <summary>
        /// 戻るボタン押下時の画面遷移
        /// </summary>
        protected virtual void BackScreen()
        {
            //内部ページカウンタを戻す
            ApplicationPageIndex.pageIndex -= 1;
            // pageIndex is lowered before the animation starts, so the view set below is the
            // previous entry in contentViews.
            LeftPaneTransition leftPaneTransition = new LeftPaneTransition();
            leftPaneTransition.ProgressAnimationStart(progressAnimationOperation.back, null);

            //認証ページに切り替え
            _contentControl.ApplicationContentActiveView = ApplicationPageIndex.contentViews[ApplicationPageIndex.pageIndex];
        }

        //ロード時 初回起動
        private void LoadedDelegate()
        {
            LoadControll();
        }
    }
}
