/*
 * Runs the sign-in step of the URL scheme flow as a single async handler. It shows a busy
 * indicator, checks the host connection, and may ask the user to accept and install the server's
 * CA certificate. It then signs in with the stored user ID and password, and either applies for a
 * certificate or accepts an invitation depending on the returned state. Connection results arrive
 * as JSON text written into StringBuilder buffers and are read with Json.NET; each failure branch
 * hides the indicator, shows the message and clears _isProcessing, while success opens the usage
 * procedure page.
 */
using System;
using System.Text;
using keymanagerV2win_ver2.Modules;
using Reactive.Bindings;
using System.Security;
using System.Windows;
using Newtonsoft.Json;
using System.Runtime.InteropServices;

namespace keymanagerV2win_ver2.ViewModels
{
    class URLSchemeIdentificationPageViewModel : ViewModelBase
    {

        /// <summary>
        /// Re-entry guard; it stays set across the awaits, so clicks that arrive during the network
        /// calls are dropped.
        /// </summary>
        public bool _isProcessing;

        private string _user;

        /// <summary>
        /// 次へボタンを押した際の処理
        /// </summary>
        public DelegateCommand URLSchemeIdentificationPageNextCommand { get; set; }

        /// <summary>
        /// ページ遷移時に処理（ロード時）
        /// </summary>
        public DelegateCommand LoadedCommand { get; set; }
        public ReactiveProperty<bool> IsNextButtonEnabled { get; set; }
        /// <summary>
        /// 画面更新用
        /// </summary>
        public ShowContentControl _contentControl = ShowContentControl.GetInstance();

        /// <summary>
        /// Declared async void so the command can start it without awaiting; the _isProcessing flag
        /// is what keeps two runs from overlapping.
        /// </summary>
        private async void URLSchemeIdentificationPageNextDelegate()
        {
            MessageBoxResult tMessageBosResult;
            String szWarning;
            String szTitle;

            if (_isProcessing)
            {
                return;
            }
            _isProcessing = true;
            Logger.AddButtonClickLog("URLSchemeIdentificationPage", "URLSchemeIdentificationPageNextButton");
            //インジケータを表示する処理
            IndicatorModule indicatorModule = new IndicatorModule();
            indicatorModule.showIndicatorURLSchemeWindow();
            Connection connection = new Connection();
            // Buffer sized by the Connection for an error message; the host check writes a
            // ConnectResult JSON object into it.
            StringBuilder sbConnectResult = connection.GetStringLength("errorMessage");
            // The port is kept as a string and parsed on each call, so a non-numeric port makes
            // uint.Parse throw before any connection is made.
            await connection.StartHostConnectionAndVerifyAsync(ApplicationStatus.host, uint.Parse(ApplicationStatus.port), sbConnectResult);
            ConnectResult connectResult = JsonConvert.DeserializeObject<ConnectResult>(sbConnectResult.ToString());
            if (!connectResult.isConnected)
            {
                indicatorModule.hideIndicatorURLSchemeWindow();
                NORDEVANMessageBoxModule.ErrorMessageBoxShow(connectResult.message);
                _isProcessing = false;
                return;
            }

            //エラーコード[-3]
            if (connectResult.server_cert_verify.isVerified == false || connectResult.server_cert_verify.isTrusted == false)
            {
                // Reached when the server certificate either failed verification or is not
                // trusted; the warning names the host by replacing %host_name% in the resource
                // text.
                szTitle = Properties.Resources.caution;
                string w = Properties.Resources.HTTPSwarning;
                szWarning = w.Replace("%host_name%", ApplicationStatus.host);
                // Defaults to Cancel, so anything other than an explicit OK from the dialog ends
                // the flow.
                tMessageBosResult = MessageBoxResult.Cancel;
                // The dialog runs synchronously on the UI dispatcher; the return inside the lambda
                // only leaves the lambda, so the check that follows is what stops the handler.
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    tMessageBosResult = NORDEVANMessageBoxModule.SelectMessageBoxShow(szWarning, szTitle, "EndContinue");
                    if (tMessageBosResult != MessageBoxResult.OK)
                    {
                        _isProcessing = false;
                        return;
                    }
                }));
                if (tMessageBosResult != MessageBoxResult.OK)
                {
                    indicatorModule.hideIndicatorURLSchemeWindow();
                    _isProcessing = false;
                    return;
                }

                StringBuilder installCACertificateResultJSON = connection.GetStringLength("errorMessage");
                // Fetches and installs the CA certificate; the boolean decides success and the
                // JSON supplies the error text.
                Boolean verifiedAndInstallCACertResult = await connection.VerifyAndInstallCACertificationAsync(ApplicationStatus.host, uint.Parse(ApplicationStatus.port), installCACertificateResultJSON);
                InstallCACertificateResult installCACertificateResult = JsonConvert.DeserializeObject<InstallCACertificateResult>(installCACertificateResultJSON.ToString());
                if (!verifiedAndInstallCACertResult)
                {
                    indicatorModule.hideIndicatorURLSchemeWindow();
                    NORDEVANMessageBoxModule.ErrorMessageBoxShow(installCACertificateResult.message.ToString());
                    _isProcessing = false;
                    return;
                }
            }

            StringBuilder message = connection.GetStringLength("errorMessage");
            StringBuilder status = connection.GetStringLength("logonInfo");
            var valuePtr = IntPtr.Zero;
            // Copies the SecureString into unmanaged memory, reads it back as a managed string,
            // then zeroes and frees the unmanaged copy; szPassword is then passed to both sign-in
            // calls.
            valuePtr = Marshal.SecureStringToGlobalAllocUnicode(ApplicationStatus.password);
            string szPassword = Marshal.PtrToStringUni(valuePtr);
            Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
            Boolean connectionResult = await connection.StartUserPasswordConnectionAsync(ApplicationStatus.host, uint.Parse(ApplicationStatus.port), ApplicationStatus.userID, szPassword, ApplicationStatus.strageLocation, status, message);
            UserInfo userInfo = JsonConvert.DeserializeObject<UserInfo>(status.ToString());
            // The raw logon JSON is kept in ApplicationStatus.loginInfo, and the invitation branch
            // passes it on.
            ApplicationStatus.loginInfo = status.ToString();
            if (connectionResult)
            {
                // "approved" lets the account request a certificate directly; any other state goes
                // through the invitation code instead.
                if (userInfo.state.Equals("approved"))
                {
                    //識別情報入力結果画面を表示
                    bool requestThumbprint = await connection.StartApplyConnectionAsync(ApplicationStatus.host, uint.Parse(ApplicationStatus.port), ApplicationStatus.userID, szPassword, ApplicationStatus.strageLocation, "", "", ApplicationStatus.deviceNoteValue, ApplicationStatus.urlSchemeThumbprint, status, message);

                    // The apply call carries the chosen store flag, the device note and the URL
                    // scheme thumbprint, with two empty strings between them; the indicator is
                    // hidden before the result is checked, so it closes on success and failure
                    // alike.
                    indicatorModule.hideIndicatorURLSchemeWindow();
                    if (!requestThumbprint)
                    {
                        NORDEVANMessageBoxModule.ErrorMessageBoxShow(message.ToString());
                        _isProcessing = false;
                        return;
                    }
                }
                else
                {

                    // Accepts the invitation with the stored logon JSON and invitation code,
                    // reusing the same status and message buffers.
                    Boolean invitationResult = await connection.StartAcceptInvitation(ApplicationStatus.loginInfo, ApplicationStatus.invitationCode, status, message);
                    indicatorModule.hideIndicatorURLSchemeWindow();
                    if (!invitationResult)
                    {
                        NORDEVANMessageBoxModule.ErrorMessageBoxShow(message.ToString());
                        _isProcessing = false;
                        return;
                    }

                }
            }
            else
            {
                // Sign-in failed; shows the message buffer filled by
                // StartUserPasswordConnectionAsync.
                indicatorModule.hideIndicatorURLSchemeWindow();
                NORDEVANMessageBoxModule.ErrorMessageBoxShow(message.ToString());
                _isProcessing = false;
                return;
            }

            Logger.AddScreenTransitionLog("URLSchemeIdentificationPage", "URLSchemeProcedurePage");
            _contentControl.URLSchemeContentActiveView = new URLSchemeUsageProcedurePageViewModel();
            _isProcessing = false;
        }

        public string User
        {
            // Reads the shared user ID; the setter only keeps a local copy, so typed text is not
            // written back to ApplicationStatus here.
            get => _user = ApplicationStatus.userID;
            set
            {
                _user = value;
            }
        }

        /// <summary>
        /// Only the view side sets it; the getter is private.
        /// </summary>
        public SecureString SecurePassword { private get; set; }

        /// <summary>
        /// コンストラクター
        /// </summary>
        public URLSchemeIdentificationPageViewModel()
        {
            URLSchemeIdentificationPageNextCommand = new DelegateCommand(URLSchemeIdentificationPageNextDelegate);
            LoadedCommand = new DelegateCommand(LoadedDelegate);
            IsNextButtonEnabled = new ReactiveProperty<bool>();
            IsNextButtonEnabled.Value = false; 
            _isProcessing = false;
        }

        /// <summary>
        /// 呼び出し時処理
        /// </summary>
        void LoadedDelegate()
        {
            // Each load replaces both password holders with empty SecureStrings, so no password
            // from a previous visit is reused, and Next starts disabled.
            SecurePassword = new SecureString();
            ApplicationStatus.password = new SecureString();
            IsNextButtonEnabled.Value = false;
        }
    }
}
