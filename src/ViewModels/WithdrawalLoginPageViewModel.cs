/*
 * View model for the sign-in page shown before a pending request is withdrawn. Next runs
 * WithdrawalLogin, which shows an indicator and sends a "drop:" query with the stored password
 * through Connection.StartConfirmApprovalAsync. On success it switches to the withdrawal procedure
 * page; otherwise it shows the error text returned by the connection. Back replaces the main view
 * with the certificates page and plays the reverse background transition. _isProcessing turns away
 * repeat presses while a handler runs, and Loaded clears the stored passwords and disables Next.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading.Tasks;
using keymanagerV2win_ver2.Modules;
using Newtonsoft.Json;
using Reactive.Bindings;
using keymanagerV2win_ver2.Properties;

namespace keymanagerV2win_ver2.ViewModels
{
    /// <summary>
    /// 認証画面のロジック
    /// </summary>
    public class WithdrawalLoginPageViewModel : ViewModelBase
    {

        #region "メンバ変数宣言"
        /// <summary>
        /// Set true at the start of the Next and Back handlers and false when they finish; a press
        /// that arrives while it is true is ignored.
        /// </summary>
        public bool _isProcessing = false;
        // 二重押下防止用
        private string _user;    // ユーザー名
        private ShowContentControl _contentControl = ShowContentControl.GetInstance();
        #endregion

        #region "コマンド"
        public DelegateCommand IdentificationPageNextCommand { get; set; }      // 認証画面・次へボタン用
        public DelegateCommand IdentificationPageGoBackCommand { get; set; }    // 認証画面・戻るボタン用
        public DelegateCommand LoadedCommand { get; set; }                      // 認証画面・表示用
        #endregion

        #region "プロパティ"
        /// <summary>
        /// 次へボタンの押下状態のプロパティ
        /// </summary>
        public ReactiveProperty<bool> IsNextButtonEnabled { get; set; }

        /// <summary>
        /// ユーザー名入力ボックスのプロパティ
        /// </summary>
        public string User
        {
            // Each read overwrites _user with ApplicationStatus.userID, so a value given to the
            // setter is not what the getter returns.
            get => _user = ApplicationStatus.userID;
            set => _user = value;
        }

        /// <summary>
        /// Can only be written from outside; LoadedDelegate replaces it with an empty SecureString,
        /// and the sign-in itself reads ApplicationStatus.password, not this property.
        /// </summary>
        public SecureString SecurePassword { private get; set; }
        #endregion


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WithdrawalLoginPageViewModel()
        {
            IdentificationPageNextCommand = new DelegateCommand(IdentificationPageNextButtonDelegate);
            IdentificationPageGoBackCommand = new DelegateCommand(IdentificationPageGoBackCommandDelegate);
            LoadedCommand = new DelegateCommand(LoadedDelegate);
            IsNextButtonEnabled = new ReactiveProperty<bool>();
            IsNextButtonEnabled.Value = false;
            _isProcessing = false;
        }
        /// <summary>
        /// 取り下げ前の認証処理
        /// </summary>
        private async Task WithdrawalLogin()
        {
            // インジケータの表示
            var indicator = new IndicatorModule();
            indicator.showIndicator();

            var connection = new Connection();
            // Both objects come from the connection and are read with ToString after the call:
            // message for the error text, status for the logon info JSON.
            var message = connection.GetStringLength("errorMessage");
            var status = connection.GetStringLength("logonInfo");
            //申請書の内容を取得
            var query = "";
            // The query is "drop:" followed by the request id, for example id 123 gives
            // "drop:123".
            query += "drop:";
            query += ApplicationStatus.applyingRequestInfo.Requestid;

            // The password is copied into unmanaged memory and then into a managed string; the
            // unmanaged copy is zeroed and freed before the call, while the managed string is what
            // gets sent.
            var valuePtr = Marshal.SecureStringToGlobalAllocUnicode(ApplicationStatus.password);
            var password = Marshal.PtrToStringUni(valuePtr);
            Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
            var isConfirmed = await connection.StartConfirmApprovalAsync(query, password, status, message);

            var result = JsonConvert.DeserializeObject<UserInfo>(status.ToString());
            // The indicator is hidden before branching, so it no longer shows when the next page
            // or the error box appears.
            indicator.hideIndicator();
            
            // A failed login may leave status empty, which reads as no UserInfo at all.
            var isInvitationMode = result?.serviceMode == "invitation";
            if (isConfirmed)
            {
                NextScreenWithdrawalStartPage();
            }
            else
            {
                NORDEVANMessageBoxModule.ErrorMessageBoxShow(message.ToString());
            }

        }

        /// <summary>
        /// 認証画面次へボタン処理
        /// </summary>
        private async void IdentificationPageNextButtonDelegate()
        {
            if (_isProcessing) return;
            _isProcessing = true;
            Logger.AddButtonClickLog(PageType.WithdrawalLoginPage.ToString(), ButtonType.WithdrawalLoginPageNextButton.ToString());
            await this.WithdrawalLogin();   // 取り下げ処理実行
            this._isProcessing = false;
        }

        /// <summary>
        /// 認証情報画面取り下げ情報ページへ遷移
        /// </summary>
        private void NextScreenWithdrawalStartPage()
        {
            Logger.AddScreenTransitionLog(PageType.WithdrawalLoginPage.ToString(), PageType.WithdrawalProcedurePage.ToString());
            // Setting ApplicationContentActiveView swaps the page; the new view model's Loaded
            // command then starts the withdrawal itself.
            _contentControl.ApplicationContentActiveView = new WithdrawalProcedurePageViewModel();
        }

        /// <summary>
        /// 認証情報画面から招待番号入力ページへ遷移
        /// </summary>
        private void NextScreenInvitationInputPage()
        {
            Logger.AddScreenTransitionLog(PageType.WithdrawalLoginPage.ToString(), Properties.Resources.logOperationPageInvitation);
            _contentControl.ApplicationContentActiveView = new InvitationPageViewModel();
        }

        /// <summary>
        /// 認証情報画面・戻るボタン押下時の画面遷移
        /// </summary>
        private void IdentificationPageGoBackCommandDelegate()
        {
            if (_isProcessing) return;
            _isProcessing = true;
            Logger.AddButtonClickLog(PageType.WithdrawalLoginPage.ToString(), ButtonType.WithdrawalLoginPageBackButton.ToString());
            // Back replaces MainContentActiveView rather than ApplicationContentActiveView,
            // leaving the withdrawal flow for the certificates list.
            Logger.AddScreenTransitionLog(PageType.WithdrawalLoginPage.ToString(), Properties.Resources.logOperationPageApplyCertList);
            // 画面遷移：取り下げ情報ページ→証明書選択ページ
            _contentControl.MainContentActiveView = new CertificatesPageViewModel();

            // 背景画像の切り替え操作を実施
            var transition = new BackGroundTransition();
            // The flag is set and cleared within this one synchronous call.
            transition.BackGroundPrevTransition();
            this._isProcessing = false;
        }
        /// <summary>
        /// 画面ロード時の処理
        /// </summary>
        private void LoadedDelegate()
        {
            // Loading the page empties both the bound password and the shared
            // ApplicationStatus.password and disables Next.
            this.SecurePassword = new SecureString();
            ApplicationStatus.password = new SecureString();
            IsNextButtonEnabled.Value = false;
        }
    }
}
