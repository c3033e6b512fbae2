/*
 * Shows the details of a pending or failed certificate request held in
 * ApplicationStatus.applyingRequestInfo: host, user ID, store type, last update date, a message
 * and a status label. Each getter reads the shared request info on every call, and the message and
 * status texts are picked from resources according to the request's State string. Loading the page
 * updates the left pane progress image. The Next button returns to the certificate list, resets
 * the page index and clears the stored page objects.
 */
using System;
using keymanagerV2win_ver2.Modules;
using keymanagerV2win_ver2.Properties;
namespace keymanagerV2win_ver2.ViewModels
{
    public class UnApprovedPageViewModel : ViewModelBase
    {

        private bool _isProcessing;
        public DelegateCommand ResultPageNextCommand { get; private set; }
        public DelegateCommand LoadedCommand { get; set; }
        ShowContentControl _contentControl = ShowContentControl.GetInstance();
        string _host = null;
        /// <summary>
        /// Each of these getters copies the shared value into its field and returns it, so the page
        /// shows applyingRequestInfo as it stands at the moment of binding.
        /// </summary>
        public string Host { get => _host = ApplicationStatus.applyingRequestInfo.Host; }
        string _userid = null;
        public string UserID { get => _userid = ApplicationStatus.applyingRequestInfo.UserID; }
        string _strage = null;
        public string Strage
        {
            get
            {
                // Type is compared with the localized computer label, so only that exact text maps
                // to computer; any other value is shown as the user store.
                if (ApplicationStatus.applyingRequestInfo.Type.Equals(Properties.Resources.commonComputer))
                {
                    _strage = Properties.Resources.commonComputer;
                }
                else
                {
                    _strage = Properties.Resources.commonUser;
                }
                return _strage;
            }
        }
        string _message = null;
        public string Message
        {
            // States map to messages: "rejected" gives the rejected text, "requested" gives the
            // waiting description, and any other state, such as "failure" or "dropped", gives the
            // CA certificate failure text.
            get
            {
                //不許可の場合の表示の文言を変更する。
                if (ApplicationStatus.applyingRequestInfo.State.Equals("rejected"))
                {
                    _message = Properties.Resources.currentlyPendingRejected;
                }
                else if (ApplicationStatus.applyingRequestInfo.State.Equals("requested"))
                {
                    _message = Properties.Resources.UnApprovedDescription;
                }
                else
                {
                    _message = Properties.Resources.failedGetCACertificate;
                }
                return _message;
            }
        }

        string _applyDate = null;
        public string ApplyDate { get => _applyDate = ApplicationStatus.applyingRequestInfo.LastUpdate; }
        string _applyStatus = null;
        public string ApplyStatus
        {
            get
            {
                // The status labels follow a different mapping from the message: "dropped" and
                // "failure" get their own labels, and any other state, including "requested",
                // shows waiting for approval.
                if (ApplicationStatus.applyingRequestInfo.State.Equals("rejected"))
                {
                    _applyStatus = Properties.Resources.btnRejected;
                }
                else if (ApplicationStatus.applyingRequestInfo.State.Equals("dropped"))
                {
                    _applyStatus = Properties.Resources.btnWithdraw;
                }
                else if (ApplicationStatus.applyingRequestInfo.State.Equals("failure"))
                {
                    _applyStatus = Properties.Resources.failure;
                }
                else
                {
                    _applyStatus = Properties.Resources.btnWaitingApproval;
                }
                return _applyStatus;
            }
        }


        public UnApprovedPageViewModel()
        {
            ResultPageNextCommand = new DelegateCommand(ResultPageNextButtonDelegate);
            LoadedCommand = new DelegateCommand(LoadedDelegate);
            _isProcessing = false;
        }

        void LoadControll()
        {
            LeftPaneTransition leftPaneTransition = new LeftPaneTransition();
            // Sets the progress image for step 1 with the flag false; what both arguments mean is
            // decided inside LeftPaneTransition.
            leftPaneTransition.ApplicationShowPageProgressImageChange(1, false);
        }
        /// <summary>
        /// 証明書申請一覧へ戻る
        /// </summary>
        void ResultPageNextButtonDelegate()
        {
            if (_isProcessing)
            {
                return;
            }

            _isProcessing = true;

            Logger.AddButtonClickLog("UnApprovedPage", "UnApprovedPageNextButton");

            Logger.AddScreenTransitionLog("UnApprovedPage", Resources.logOperationPageApplyCertList);

            // Swaps the main content back to the certificate list before the background transition
            // runs.
            _contentControl.MainContentActiveView = new CertificatesPageViewModel();

            BackGroundTransition backGroundTransition = new BackGroundTransition();

            backGroundTransition.BackGroundPrevTransition();
            // Resets navigation to the first page and drops the stored page objects, so a later
            // forward move starts from an empty history.
            ApplicationPageIndex.pageIndex = 0;
            ApplicationPageIndex.pageObject.Clear();
            _isProcessing = false;

        }

        void LoadedDelegate()
        {
            LoadControll();
        }
    }
}
