/*
 * Drives the main menu, which starts either the new certificate application wizard or the
 * certificate list. Both buttons first reset the shared ApplicationStatus fields through
 * ApplicationStatusInit, so values from an earlier run do not leak into the new one. The
 * application path also loads the server setting from Connection and splits it into host and port
 * with SetHostPort. It then replaces the main view and the wizard's first page on the shared
 * ShowContentControl and starts the background animation.
 */
using keymanagerV2win_ver2.Modules;
using keymanagerV2win_ver2.Properties;
using System.Linq;
using System.Security;
using System.Windows;

namespace keymanagerV2win_ver2.ViewModels
{
    /// <summary>
    /// MainMenuのViewModelクラス
    /// </summary>
    public class MainMenuViewModel : ViewModelBase
    {
        /// <summary>
        /// Same singleton instance that the other view models get from GetInstance, exposed so the
        /// view can bind to its active views.
        /// </summary>
        public ShowContentControl _contentControl = ShowContentControl.GetInstance();

        public ShowContentControl ContentControl
        {
            get
            {
                return _contentControl;
            }
            set
            {
                if (_contentControl != value)
                {
                    _contentControl = value;
                    // Notification is raised only when a different instance is assigned.
                    OnPropertyChanged("ContentControl");
                }
            }
        }

        /// <summary>
        /// 「新規証明書」ボタン
        /// </summary>
        public DelegateCommand ApplicationButton { get; }

        /// <summary>
        /// 「証明書一覧」ボタン
        /// </summary>
        public DelegateCommand CertificatesButton { get; }

        /// <summary>
        /// 初期化です
        /// </summary>		
        public MainMenuViewModel()
        {
            ApplicationButton = new DelegateCommand(ApplicationButtonCommand);
            CertificatesButton = new DelegateCommand(CertificatesButtonCommand);
        }

        /// <summary>
        /// Restores the shared application state to starting values: empty strings, false flags,
        /// null certificate info, a new empty SecureString for the password and port "443". Input
        /// pages read Length on these strings, which relies on them being empty rather than null.
        /// </summary>
        public void ApplicationStatusInit()
        {
            ApplicationStatus.host = "";
            ApplicationStatus.port = "443";
            ApplicationStatus.userID = "";
            ApplicationStatus.password = new System.Security.SecureString();
            ApplicationStatus.strageLocation = false;
            ApplicationStatus.mailAddress = "";
            ApplicationStatus.applyReason = "";
            ApplicationStatus.isInputPassword = false;
            ApplicationStatus.isProccessing = false;
            ApplicationStatus.applyingRequestInfo = null;
            ApplicationStatus.reApplyingCertificateInfo = null;
            ApplicationStatus.invitationCode = "";
            ApplicationStatus.loginInfo = "";
            ApplicationStatus.isConfirmationApply = false;
            ApplicationStatus.isReApplyingProcedure = false;
            ApplicationStatus.isExpiredReApplyCompletion = false;
            ApplicationStatus.deviceNoteTitle = "";
            ApplicationStatus.deviceNoteValue = "";
            ApplicationStatus.deviceNote = false;
            ApplicationStatus.cn = "";
            ApplicationStatus.serialNumber = "";
            ApplicationStatus.expired = "";
            ApplicationStatus.isConfirmationApply = false;
            ApplicationStatus.isReApplyingProcedure = false;
            ApplicationStatus.isUpdateProcedure = false;
            ApplicationStatus.isConversionCompletion = false;
            ApplicationStatus.isExpiredReApplyCompletion = false;
            ApplicationStatus.tmpUserID = "";
            ApplicationStatus.logonInfo = "";
            ApplicationStatus.isURLScheme = false;
            ApplicationStatus.urlSchemeMode = "";
            ApplicationStatus.urlSchemeSerialNumber = "";
            ApplicationStatus.urlSchemeThumbprint = "";
        }

        private void ApplicationButtonCommand()
        {
            Logger.AddButtonClickLog("MainMenu", "New Certificate");
            // 新たに申請ブロックする為、次ページのアイコン等を初期設定
            PageSwitchingOperation page = new PageSwitchingOperation();
            page.ApplicationPageSet();

            // 申請情報を初期化する
            ApplicationStatusInit();

            // 接続先サーバ設定を読み込む
            Connection cn = new Connection();
            // The config is read after ApplicationStatusInit, so the host, port and storage
            // location it supplies are not wiped by the reset.
            CustomConfig customConfig = cn.GetCustomConfig();
            SetHostPort(customConfig);
            // Storage location becomes true only when IsUsingUserStrage is exactly the empty
            // string; any other text, even whitespace, gives false.
            ApplicationStatus.strageLocation = customConfig.IsUsingUserStrage.Equals("");

            // 次ページViewModelへ
            _contentControl.MainContentActiveView = new ApplicationPageDockPanelViewModel();
            // The main view is swapped to the wizard dock panel first, then its inner content is
            // set to the Page1 entry of contentViews.
            _contentControl.ApplicationContentActiveView = ApplicationPageIndex.contentViews[(int)EnumPageNumber.Page1];

            // 背景画像切り替えのアニメーションのを起動する
            BackGroundTransition backGroundAnimation = new BackGroundTransition();
            backGroundAnimation.BackGroundNextTransition();
        }

        /// <summary>
        /// 接続先サーバ設定（"name[:port]"）からホストとポートを設定します
        /// </summary>
        internal static void SetHostPort(CustomConfig customConfig)
        {
            // Example: "name:8443" gives host "name" and port "8443"; "name" gives port "443";
            // ":8443" leaves the host as it was and sets port "8443". Only the first two parts are
            // used, so "a:b:c" gives host "a" and port "b".
            var arrHost = customConfig.Host.Split(':');
            // An empty name part keeps whatever host is already stored, which after
            // ApplicationStatusInit is the empty string.
            if (arrHost[0].Length > 0)
            {
                ApplicationStatus.host = arrHost[0];
            }
            if (arrHost.Count() > 1)
            {
                ApplicationStatus.port = arrHost[1];
            }
            else
            {
                ApplicationStatus.port = "443";
            }
        }

        private void CertificatesButtonCommand()
        {
            Logger.AddButtonClickLog("MainMenu", "CertificatesButton");
            // 申請情報を初期化する
            ApplicationStatusInit();

            // Unlike the application path, no server config is read; the certificate list view
            // replaces the main content directly.
            _contentControl.MainContentActiveView = new CertificatesPageViewModel();

            // 背景画像切り替えのアニメーションを起動する
            BackGroundTransition backGroundAnimation = new BackGroundTransition();
            backGroundAnimation.BackGroundNextTransition();
        }
    }
}
