/*
 * Runs a staged connection procedure for the URL-scheme window. A shared progress value moves from
 * 0 to 100 in steps of 25, and the check icons and status message change as each stage finishes.
 * The constructor picks the starting point from ApplicationStatus.deviceNote, then LoadControl
 * runs startProgress on a worker task. startProgress calls the stages in order: server connect,
 * user ID and password logon, invitation, then the usage procedure. A failing stage shows an
 * error, closes the URLSchemeWindow and returns false, which stops the chain. The stages read and
 * write the static ApplicationStatus, and UI property changes go through the dispatcher.
 */
using keymanagerV2win_ver2.Modules;
using keymanagerV2win_ver2.Properties;
using keymanagerV2win_ver2.Views;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace keymanagerV2win_ver2.ViewModels
{
    public class URLSchemeUsageProcedurePageViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds 0 to 100. startProgress reads it to choose which stage runs next, so it also
        /// serves as the resume point for a later run.
        /// </summary>
        private int _prgValue;
        private BitmapImage _firstCheckImage;
        private BitmapImage _secondeCheckImage;
        private BitmapImage _thirdCheckImage;
        private BitmapImage _fourthCheckImage;
        private BitmapImage _fifthCheckImage;
        private string _progressMessage;
        private UserInfo _userInfo;
        /// <summary>
        /// Set only by IsNavigationTarget. Once it is true, OnNavigatedTo runs the stages again.
        /// </summary>
        private bool _deviceNoteInputFlag;
        public BitmapImage FirstCheckImage
        {
            get { return _firstCheckImage; }
            set
            {
                _firstCheckImage = value;
                OnPropertyChanged("FirstCheckImage");
            }
        }
        public BitmapImage SecondCheckImage
        {
            get { return _secondeCheckImage; }
            set
            {
                _secondeCheckImage = value;
                OnPropertyChanged("SecondCheckImage");
            }
        }
        public BitmapImage ThirdCheckImage
        {
            get { return _thirdCheckImage; }
            set
            {
                _thirdCheckImage = value;
                OnPropertyChanged("ThirdCheckImage");
            }
        }
        public BitmapImage FourthCheckImage
        {
            get { return _fourthCheckImage; }
            set
            {
                _fourthCheckImage = value;
                OnPropertyChanged("FourthCheckImage");
            }
        }
        public BitmapImage FifthCheckImage
        {
            get { return _fifthCheckImage; }
            set
            {
                _fifthCheckImage = value;
                OnPropertyChanged("FifthCheckImage");
            }
        }
        public int prgValue
        {
            get { return _prgValue; }
            set
            {
                _prgValue = value;
                OnPropertyChanged("prgValue");
            }
        }
        public string ProgressMessage
        {
            get { return _progressMessage; }
            set
            {
                _progressMessage = value;
                OnPropertyChanged("ProgressMessage");
            }
        }
        public DelegateCommand URLSchemeProcedurePageNextCommand { get; set; }
        public DelegateCommand LoadedCommand { get; set; }
        private ShowContentControl _contentControl = ShowContentControl.GetInstance();
        public URLSchemeUsageProcedurePageViewModel()
        {
            this.URLSchemeProcedurePageNextCommand = new DelegateCommand(this.URLSchemeProcedurePageNextDelegate);
            this.LoadedCommand = new DelegateCommand(this.LoadedDelegate);
            // As the code below uses them, icon_status_04 marks a stage in progress and
            // icon_status_01 a finished one.
            BitmapImage BlueCheckImage = setBitmapImage("../Resources/icon_status_03.png");
            BitmapImage RoundingCheckImage = setBitmapImage("../Resources/icon_status_04.png");
            BitmapImage GreenCheckImage = setBitmapImage("../Resources/icon_status_01.png");
            // With a device note set, the page resumes at 75 with the first three checks done and
            // the fourth in progress. Otherwise it starts at 0 with the first check in progress
            // and the rest pending.
            if (ApplicationStatus.deviceNote == true)
            {
                prgValue = 75;
                FirstCheckImage = GreenCheckImage;
                SecondCheckImage = GreenCheckImage;
                ThirdCheckImage = GreenCheckImage;
                FourthCheckImage = RoundingCheckImage;
                ProgressMessage = Properties.Resources.appBeginningProcedures;
            }
            else
            {
                prgValue = 0;
                FirstCheckImage = RoundingCheckImage;
                SecondCheckImage = BlueCheckImage;
                ThirdCheckImage = BlueCheckImage;
                FourthCheckImage = BlueCheckImage;
            }
            // The fifth check starts pending in both cases, because only reaching 100 in
            // UpdateProgress changes it.
            FifthCheckImage = BlueCheckImage;
            // LoadControl is async void, so the constructor returns before any stage completes.
            LoadControl();
        }
        /// <summary>
        /// Restarts the stages only after IsNavigationTarget has been called. startProgress then
        /// resumes from whatever _prgValue currently holds.
        /// </summary>
        public void OnNavigatedTo()
        {
            if (_deviceNoteInputFlag == true)
            {
                LoadControl();
            }
        }
        /// <summary>
        /// Always accepts reuse of this instance and arms OnNavigatedTo to rerun the stages.
        /// </summary>
        public bool IsNavigationTarget()
        {
            this._deviceNoteInputFlag = true;
            return true;
        }
        public void OnNavigatedFrom()
        {
        }
        /// <summary>
        /// Moves to the result page without looking at the current progress value.
        /// </summary>
        private void URLSchemeProcedurePageNextDelegate()
        {
            Logger.AddScreenTransitionLog("URLSchemeProcedurePage", "URLSchemeProcedureResultPage");
            _contentControl.URLSchemeContentActiveView = new URLSchemeResultPageViewModel();
        }
        /// <summary>
        /// Builds an image from a relative path. UriSource must be assigned between BeginInit and
        /// EndInit for the image to load from it.
        /// </summary>
        private BitmapImage setBitmapImage(string source)
        {
            BitmapImage tBitmapImage = new BitmapImage();
            tBitmapImage.BeginInit();
            tBitmapImage.UriSource = new Uri(source, UriKind.Relative);
            tBitmapImage.EndInit();
            return tBitmapImage;
        }
        /// <summary>
        /// Runs the remaining stages, then routes by where progress stopped: 100 finishes (closing
        /// the window in mode "3", else the result page); anything lower goes to the device-note
        /// page. A failed stage has closed the window already, so nothing follows it.
        /// </summary>
        private async void LoadControl()
        {
            if (!await startProgress()) return;
            // Example: with a device note, startProgress returns true at 75, so this test fails
            // and the user is sent to the description page.
            if (_prgValue == 100)
            {
                if (string.Equals(ApplicationStatus.urlSchemeMode, "3"))
                {
                    Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w is URLSchemeWindow).Close();
                }
                else
                {
                    Logger.AddScreenTransitionLog("URLSchemeProcedurePage", "URLSchemeProcedureResultPage");
                    _contentControl.URLSchemeContentActiveView = new URLSchemeResultPageViewModel();
                }
            }
            else
            {
                Logger.AddScreenTransitionLog("URLSchemeProcedurePage", "URLSchemeDescriptionPage");
                _contentControl.URLSchemeContentActiveView = new URLSchemeDescriptionPageViewModel();
            }
        }
        /// <summary>
        /// Blocks the calling thread while it animates from startValue + 1 to stopValue at 50 ms
        /// per step, so a 25-point stage takes about 1.25 seconds. It is called inside
        /// startProgress's Task.Run, so the sleeps do not freeze the window.
        /// </summary>
        private void UpdateProgress(int startValue, int stopValue)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Marks the stage that just finished as done. Only startValue 0, 25, 50 or 75
                // changes an icon here.
                if (startValue == 0)
                {
                    FirstCheckImage = setBitmapImage("../Resources/icon_status_01.png");
                }
                else if (startValue == 25)
                {
                    SecondCheckImage = setBitmapImage("../Resources/icon_status_01.png");
                }
                else if (startValue == 50)
                {
                    ThirdCheckImage = setBitmapImage("../Resources/icon_status_01.png");
                }
                else if (startValue == 75)
                {
                    FourthCheckImage = setBitmapImage("../Resources/icon_status_01.png");
                }
            });
            // Dispatcher.Invoke is synchronous, so the lambda reads iIndex before the loop moves
            // it on.
            for (int iIndex = startValue + 1; iIndex <= stopValue; iIndex++)
            {
                Thread.Sleep(50);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    prgValue = iIndex;
                    // Reaching 25, 50 or 75 puts the next check in progress and shows that stage's
                    // message. Example: UpdateProgress(75, 100) ends with the fifth check done and
                    // the completion message shown.
                    if (iIndex == 25)
                    {
                        SecondCheckImage = setBitmapImage("../Resources/icon_status_04.png");
                        ProgressMessage = Properties.Resources.URLSchemeActivateUserVerify;
                    }
                    if (iIndex == 50)
                    {
                        ThirdCheckImage = setBitmapImage("../Resources/icon_status_04.png");
                        ProgressMessage = Properties.Resources.URLSchemeActivateApplying;
                    }
                    if (iIndex == 75)
                    {
                        FourthCheckImage = setBitmapImage("../Resources/icon_status_04.png");
                        ProgressMessage = Properties.Resources.appBeginningProcedures;
                    }
                    if (iIndex == 100)
                    {
                        FifthCheckImage = setBitmapImage("../Resources/icon_status_01.png");
                        ProgressMessage = Properties.Resources.URLSchemeActivateComplete;
                    }
                });
            }
        }
        /// <summary>
        /// Runs the stages on a thread-pool task. Each stage is guarded by the _prgValue its
        /// predecessor left, so a run that starts at 75 goes straight to the last stage. It returns
        /// false as soon as a stage fails, by which time that stage has already reported the error
        /// and closed the window.
        /// </summary>
        private async Task<bool> startProgress()
        {
            return await Task.Run(async () =>
            {
                // Only a fresh start sets the first check to in progress and shows the
                // server-connect message.
                if (_prgValue == 0)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        prgValue = 0;
                        ProgressMessage = Properties.Resources.URLSchemeActivateServerConnect;
                        FirstCheckImage = setBitmapImage("../Resources/icon_status_04.png");
                    });
                    if (!await HostPortConnect()) return false;
                    UpdateProgress(0, 25);
                }
                if (_prgValue == 25)
                {
                    if (!await UserIDPasswordConnect()) return false;
                    UpdateProgress(25, 50);
                }
                if (_prgValue == 50)
                {
                    if (!await InvitationConnect()) return false;
                    UpdateProgress(50, 75);
                    // With a device note pending, the run stops at 75. LoadControl sees 75 and
                    // routes to the description page.
                    if (ApplicationStatus.deviceNote == true)
                    {
                        return true;
                    }
                }
                if (_prgValue == 75)
                {
                    if (!await UsageProcedureStart()) return false;
                    UpdateProgress(75, 100);
                }
                // The short pause keeps the final bar position on screen briefly before
                // LoadControl navigates away.
                Thread.Sleep(100);
                return true;
            });
        }
        /// <summary>
        /// Stage one: connects to the configured host and port and reads a JSON result from the
        /// StringBuilder. If the connection fails, it shows the returned message and closes the
        /// window. If the server certificate is unverified or untrusted, it asks the user whether
        /// to continue and, if they do, installs the CA certificate.
        /// </summary>
        private async Task<bool> HostPortConnect()
        {
            Connection tConnection = new Connection();
            StringBuilder connectResultJSONP = tConnection.GetStringLength("errorMessage");
            // UInt32.Parse throws if the port string is not a valid unsigned number.
            await tConnection.StartHostConnectionAndVerifyAsync(ApplicationStatus.host, UInt32.Parse(ApplicationStatus.port), connectResultJSONP);
            string connectResultJSON = connectResultJSONP.ToString();
            ConnectResult connectResult = JsonConvert.DeserializeObject<ConnectResult>(connectResultJSON);
            if (!connectResult.isConnected)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    NORDEVANMessageBoxModule.ErrorMessageBoxShow(connectResult.message);
                    Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w is URLSchemeWindow).Close();
                });
                return false;
            }
            if (!connectResult.server_cert_verify.isVerified || !connectResult.server_cert_verify.isTrusted)
            {
                string szTitle = Properties.Resources.caution;
                string szWarning = Properties.Resources.HTTPSwarning;
                // Fills the %host_name% placeholder in the warning text with the configured host.
                string szWarningRefined = szWarning.Replace("%host_name%", ApplicationStatus.host);
                // Starts as Cancel. The dialog result is copied out of the synchronous dispatcher
                // call.
                MessageBoxResult tMessageBosResult = MessageBoxResult.Cancel;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    tMessageBosResult = NORDEVANMessageBoxModule.SelectMessageBoxShow(szWarningRefined, szTitle, "EndContinue");
                });
                // Declining ends the link, as the "End" button says.
                if (MessageBoxResult.OK != tMessageBosResult)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w is URLSchemeWindow).Close();
                    });
                    return false;
                }
                StringBuilder installCACertificateResultJSONP = tConnection.GetStringLength("errorMessage");
                bool installSucceeded = await tConnection.VerifyAndInstallCACertificationAsync(ApplicationStatus.host, UInt32.Parse(ApplicationStatus.port), installCACertificateResultJSONP);
                string installCACertificateResultJSON = installCACertificateResultJSONP.ToString();
                InstallCACertificateResult installCACertificateResult = JsonConvert.DeserializeObject<InstallCACertificateResult>(installCACertificateResultJSON);
                // Success comes from the call's return value. The JSON is read only for its
                // message.
                if (!installSucceeded)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        NORDEVANMessageBoxModule.ErrorMessageBoxShow(installCACertificateResult.message.ToString());
                        Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w is URLSchemeWindow).Close();
                    });
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Stage two: logs on with the user ID and password, stores the logon JSON in
        /// ApplicationStatus.loginInfo, and records whether a device note is needed. For an
        /// approved user it also applies at once. Any other state returns true and leaves the rest
        /// to InvitationConnect.
        /// </summary>
        private async Task<bool> UserIDPasswordConnect()
        {
            Logger.AddButtonClickLog("URLSchemeProcedurePage", "UserIDPasswordConnect");
            Connection tConnection = new Connection();
            StringBuilder message = tConnection.GetStringLength("errorMessage");
            StringBuilder status = tConnection.GetStringLength("logonInfo");
            // Copies the SecureString into unmanaged memory and then into a managed string for the
            // connection calls.
            IntPtr bstr = Marshal.SecureStringToGlobalAllocUnicode(ApplicationStatus.password);
            string szPassword = Marshal.PtrToStringUni(bstr);
            string szUrlSchemeMode = ApplicationStatus.urlSchemeMode;
            // Any non-empty urlSchemeMode appends tab-separated fields to the password. Example:
            // password P and invitation code C are sent as P, tab, 1, tab, C.
            if (szUrlSchemeMode.Length > 0)
            {
                szPassword = szPassword + "\t" + "1" + "\t" + ApplicationStatus.invitationCode;
            }
            if (await tConnection.StartUserPasswordConnectionAsync(ApplicationStatus.host, UInt32.Parse(ApplicationStatus.port), ApplicationStatus.userID, szPassword, ApplicationStatus.strageLocation, status, message))
            {
                string statusJSON = status.ToString();
                _userInfo = JsonConvert.DeserializeObject<UserInfo>(statusJSON);
                ApplicationStatus.loginInfo = status.ToString();
                // Both device-note fields are cleared first, so values from an earlier logon do
                // not remain when the new reply has no title.
                ApplicationStatus.deviceNoteTitle = "";
                ApplicationStatus.deviceNoteValue = "";
                // A non-empty title turns the device-note step on. That flag later decides whether
                // startProgress stops at 75.
                if (0 < _userInfo.deviceNoteTitle.Length)
                {
                    ApplicationStatus.deviceNote = true;
                    ApplicationStatus.deviceNoteTitle = _userInfo.deviceNoteTitle;
                    ApplicationStatus.deviceNoteValue = _userInfo.deviceNoteValue;
                }
                else
                    ApplicationStatus.deviceNote = false;
                // Only the approved state applies here, passing the device-note value and the
                // URL-scheme thumbprint. The same status and message builders receive the reply.
                if (_userInfo.state.Equals("approved"))
                {
                    if (!await tConnection.StartApplyConnectionAsync(ApplicationStatus.host, UInt32.Parse(ApplicationStatus.port), ApplicationStatus.userID, szPassword,
                                                                ApplicationStatus.strageLocation, "", "", ApplicationStatus.deviceNoteValue, ApplicationStatus.urlSchemeThumbprint, status, message))
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            NORDEVANMessageBoxModule.ErrorMessageBoxShow(message.ToString());
                            Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w is URLSchemeWindow).Close();
                        });
                        return false;
                    }
                }
                else
                {
                    // Not approved yet: return success without applying.
                    return true;
                }
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    NORDEVANMessageBoxModule.ErrorMessageBoxShow(message.ToString());
                    Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w is URLSchemeWindow).Close();
                });
                return false;
            }
            return true;
        }
        /// <summary>
        /// Stage three decides whether the device-note page is shown. In URL-scheme mode, or when
        /// the logon came back approved, it only navigates there if a device note is set. Otherwise
        /// it accepts the invitation using the saved logon info and takes the device-note fields
        /// from that reply.
        /// </summary>
        private async Task<bool> InvitationConnect()
        {
            string urlSchemeMode = ApplicationStatus.urlSchemeMode;
            // A non-empty urlSchemeMode relies on the device-note flag already set by
            // UserIDPasswordConnect.
            if (0 < urlSchemeMode.Length)
            {
                if (ApplicationStatus.deviceNote == true)
                {
                    Logger.AddScreenTransitionLog("URLSchemeProcedurePage", "URLSchemeDescriptionPage");
                    _contentControl.URLSchemeContentActiveView = new URLSchemeDescriptionPageViewModel();
                }
            }
            else
            {
                // The null check matters because an absent state would throw on Equals.
                if (!string.IsNullOrEmpty(_userInfo.state) && _userInfo.state.Equals("approved"))
                {
                    if (ApplicationStatus.deviceNote == true)
                    {
                        Logger.AddScreenTransitionLog("URLSchemeProcedurePage", "URLSchemeDescriptionPage");
                        _contentControl.URLSchemeContentActiveView = new URLSchemeDescriptionPageViewModel();
                    }
                }
                else
                {
                    Connection tConnection = new Connection();
                    StringBuilder message = tConnection.GetStringLength("errorMessage");
                    StringBuilder status = tConnection.GetStringLength("logonInfo");
                    bool accepted = await tConnection.StartAcceptInvitation(ApplicationStatus.loginInfo, ApplicationStatus.invitationCode, status, message);
                    // The reply is parsed before the result is checked, but its fields are only
                    // read when the invitation was accepted.
                    AcceptInvitationInfo _info = JsonConvert.DeserializeObject<AcceptInvitationInfo>(status.ToString());
                    if (accepted)
                    {
                        // Same reset-then-fill pattern as the logon stage, now using the
                        // invitation reply.
                        ApplicationStatus.deviceNoteTitle = "";
                        ApplicationStatus.deviceNoteValue = "";
                        if (0 < _info.deviceNoteTitle.Length)
                        {
                            ApplicationStatus.deviceNote = true;
                            ApplicationStatus.deviceNoteTitle = _info.deviceNoteTitle;
                            ApplicationStatus.deviceNoteValue = _info.deviceNoteValue;
                        }
                        else
                        {
                            ApplicationStatus.deviceNote = false;
                        }
                        if (ApplicationStatus.deviceNote == true)
                        {
                            Logger.AddScreenTransitionLog("URLSchemeProcedurePage", "URLSchemeDescriptionPage");
                            _contentControl.URLSchemeContentActiveView = new URLSchemeDescriptionPageViewModel();
                        }
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            NORDEVANMessageBoxModule.ErrorMessageBoxShow(message.ToString());
                            Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w is URLSchemeWindow).Close();
                        });
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Stage four: builds a request from the shared RequestManager for the host, user ID and
        /// strageLocation flag, then runs the procedure with the plain-text password. A failure
        /// reports the message and closes the window. Success lets startProgress advance to 100.
        /// </summary>
        private async Task<bool> UsageProcedureStart()
        {
            Connection tConnection = new Connection();
            StringBuilder message = tConnection.GetStringLength("errorMessage");
            string host = ApplicationStatus.host;
            string userID = ApplicationStatus.userID;
            bool tokenRegister = ApplicationStatus.strageLocation;
            RequestManager requestMessageInstance = RequestManager.Instance();
            RequestInfo requestMessage = requestMessageInstance.GetRequestInfo(host, userID, tokenRegister);
            IntPtr bstr = Marshal.SecureStringToGlobalAllocUnicode(ApplicationStatus.password);
            string szPassword = Marshal.PtrToStringUni(bstr);
            if (!await tConnection.StartProcedurePlusAsync(requestMessage, szPassword, message))
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    NORDEVANMessageBoxModule.ErrorMessageBoxShow(message.ToString());
                    Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w is URLSchemeWindow).Close();
                });
                return false;
            }
            return true;
        }
        private void LoadedDelegate()
        {
        }
    }
}
