/*
 * Starts the program in one of two ways, decided by parsing the command line with C_Launched_if.
 * On a normal launch, MainWindow opens with the main menu. If a certificate is flagged for expiry
 * notice and is not in the request list, the program goes straight into its re-apply pages. On a
 * link launch, link errors are shown and the program shuts down; otherwise the link values are
 * copied into the static ApplicationStatus fields. Mode "1" then installs without a window, and
 * any other mode opens URLSchemeWindow on a page chosen by store and mode. On exit, the program
 * can start itself again without arguments.
 */
using System.Diagnostics;
using System.Linq;
using System.Security;
using System.Windows;
using keymanagerV2win_ver2.Modules;
using keymanagerV2win_ver2.ViewModels;
using keymanagerV2win_ver2.Views;

namespace keymanagerV2win_ver2
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Filled from the startup arguments before the link parser is created and run.
        /// </summary>
        public static string[] CommandLineArgs;
        /// <summary>
        /// Read only in OnExit; when true, a new process of this program is started as this one
        /// exits.
        /// </summary>
        public static bool reStartApplicationFlag;

        /// <summary>
        /// 起動時処理（通常起動はメイン画面、リンク起動はモードに応じた処理）
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            CommandLineArgs = e.Args;
            C_Launched_if launched = new C_Launched_if();
            // Init runs before Parse, and every IsURLscheme, IsExist_Error and Get call below
            // reads the parsed result.
            launched.Init();
            launched.Parse();
            ShowContentControl contentControl = ShowContentControl.GetInstance();

            // 通常起動
            if (!launched.IsURLscheme())
            {
                MainMenuViewModel mainMenu = new MainMenuViewModel();
                // The menu view model is placed in the shared content holder before MainWindow is
                // created, and is kept in a local so its status reset can be called below.
                contentControl.MainContentActiveView = mainMenu;
                new MainWindow().Show();

                // 有効期限切れの通知対象の証明書があれば、最初の1件の再申請を始める
                CertificateInfo certificateInfo = CertificateManager.Instance().CertificateItems().FirstOrDefault(item => item.IsShowNotifyCertExpired && !item.InRequestList);
                if (certificateInfo != null)
                {
                    // Status is reset first because SetHostPort and the lines after it fill fields
                    // that the reset would otherwise clear.
                    mainMenu.ApplicationStatusInit();
                    // ポートは接続先サーバ設定から読み、ホストは証明書のものを使う
                    MainMenuViewModel.SetHostPort(new Connection().GetCustomConfig());
                    ApplicationStatus.reApplyingCertificateInfo = certificateInfo;
                    // Overwrites the host that SetHostPort wrote, so only the configured port is
                    // kept from the server settings.
                    ApplicationStatus.host = certificateInfo.Host;
                    ApplicationStatus.userID = certificateInfo.UserID;
                    // True when the certificate's type text equals the commonComputer resource
                    // string, i.e. the computer store; any other text gives false.
                    ApplicationStatus.strageLocation = certificateInfo.Type.Equals(keymanagerV2win_ver2.Properties.Resources.commonComputer);
                    ApplicationStatus.isUpdateProcedure = true;
                    ApplicationStatus.isExpiredReApplyCompletion = true;
                    // Builds the page list that the dock panel and contentViews index into, so it
                    // must run before the two view assignments below.
                    new PageSwitchingOperation().NotifyApplicationPageSet("");
                    contentControl.MainContentActiveView = new ApplicationPageDockPanelViewModel();
                    // Shows the first page of the list just built; Page1 is index 0.
                    contentControl.ApplicationContentActiveView = ApplicationPageIndex.contentViews[(int)EnumPageNumber.Page1];
                    new BackGroundTransition().BackGroundNextTransition();
                }
                // Ends here so a normal launch never reaches the link handling below.
                return;
            }
            // リンクの誤り
            if (launched.IsExist_Error())
            {
                // No window has been opened on this path, so the message box gets no owner.
                NORDEVANMessageBoxModule.ErrorMessageBoxShow(launched.GetError());
                Shutdown();
                return;
            }

            // リンクの内容を申請情報に設定する
            ApplicationStatus.isURLScheme = true;
            ApplicationStatus.host = launched.GetHost();
            ApplicationStatus.port = launched.GetHTTPSport();
            ApplicationStatus.userID = launched.GetUserID();
            // A new SecureString is filled one character at a time from the link's password text.
            ApplicationStatus.password = new SecureString();
            foreach (char c in launched.GetPassword())
            {
                ApplicationStatus.password.AppendChar(c);
            }
            ApplicationStatus.invitationCode = launched.GetInvitationCode();
            ApplicationStatus.urlSchemeMode = launched.GetMode();
            ApplicationStatus.urlSchemeSerialNumber = launched.GetSerialNumber();
            ApplicationStatus.urlSchemeThumbprint = launched.GetThumbprint();
            // True for the computer store; IsComputerStore and IsUserStore can both be false,
            // which the page choice below handles.
            ApplicationStatus.strageLocation = launched.IsComputerStore();

            // モード1は画面なしでインストールまで行う
            if (launched.GetMode().Equals("1"))
            {
                new CertificateInstallProcess().CertificateInstallStart();
                // No window is opened on this path.
                return;
            }
            // Page choice, for example: no store given leads to the store selection page; a store
            // with mode "2" leads to the usage procedure page; a store with an empty mode leads to
            // the identification page.
            if (!launched.IsComputerStore() && !launched.IsUserStore())
            {
                contentControl.URLSchemeContentActiveView = new URLSchemeCertificateStorePageViewModel();
            }
            else if (launched.GetMode().Length > 0)
            {
                contentControl.URLSchemeContentActiveView = new URLSchemeUsageProcedurePageViewModel();
            }
            else
            {
                contentControl.URLSchemeContentActiveView = new URLSchemeIdentificationPageViewModel();
            }
            new URLSchemeWindow().Show();
        }

        /// <summary>
        /// 終了時処理（「アプリを開く」の場合は引数なしで再起動する）
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            if (reStartApplicationFlag)
            {
                // Starts this program's own assembly with no arguments, so the new process takes
                // the normal launch path.
                Process.Start(ResourceAssembly.Location);
            }
        }
    }
}
