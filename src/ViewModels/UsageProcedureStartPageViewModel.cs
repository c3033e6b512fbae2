/*
 * Backs the activation start page, whose Next button runs Connection.StartProcedureAsync with a
 * request and the password while an indicator is shown. The request is
 * ApplicationStatus.applyingRequestInfo, or, when that is null, the one RequestManager returns for
 * the current host, user ID and store. On failure, the text written into the message buffer is
 * shown and the view goes back to the certificate list. On success, the left pane's progress
 * animation runs, and its callback advances ApplicationPageIndex to the next content view.
 * _isProcessing stays set from the click until one of those two endings, so clicks made during the
 * await are ignored.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using keymanagerV2win_ver2.Modules;
using keymanagerV2win_ver2.Properties;

namespace keymanagerV2win_ver2.ViewModels
{
    /// <summary>
    /// Start of the activation. Next installs the certificate of the request being activated, or
    /// of the newest request of this host, user and store.
    /// </summary>
    public class UsageProcedureStartPageViewModel : ViewModelBase
    {
        //二重クリック防止用
        private bool _isProcessing;

        //次ページ遷移コマンド
        public DelegateCommand UsageProcedureStartPageNextCommand { get; }

        //画面初回起動
        public DelegateCommand LoadedCommand { get; set; }

        //画面操作
        ShowContentControl _contentControl = ShowContentControl.GetInstance();

        //コンストラクタ
        public UsageProcedureStartPageViewModel()
        {
            UsageProcedureStartPageNextCommand = new DelegateCommand(UsageProcedureStartPageNextButtonDelegate);
            LoadedCommand = new DelegateCommand(LoadedDelegate);
            _isProcessing = false;
        }

        //ロード時
        private void LoadControll()
        {
            LeftPaneTransition leftPaneTransition = new LeftPaneTransition();
            leftPaneTransition.ApplicationShowPageProgressImageChange(1, false);
        }

        //Nextボタン
        private async void UsageProcedureStartPageNextButtonDelegate()
        {
            if (_isProcessing) return;
            _isProcessing = true;

            Logger.AddButtonClickLog(Resources.logOperationPageProcedure, "UsageProcedureStartPageNextButton");

            var indicator = new IndicatorModule();
            indicator.showIndicator();

            var connection = new Connection();
            // StartProcedureAsync fills this buffer with the error text, which the failure branch
            // reads back with ToString.
            StringBuilder message = connection.GetStringLength("errorMessage");

            // A request chosen in the certificate list, else the one just applied for.
            RequestInfo request = ApplicationStatus.applyingRequestInfo;
            if (request == null)
            {
                request = RequestManager.Instance().GetRequestInfo(ApplicationStatus.host, ApplicationStatus.userID, ApplicationStatus.strageLocation);
            }

            // The SecureString is copied to unmanaged memory and read into a managed string. The
            // unmanaged copy is then zeroed and freed before the await.
            IntPtr valuePointer = Marshal.SecureStringToGlobalAllocUnicode(ApplicationStatus.password);
            string plainString = Marshal.PtrToStringUni(valuePointer);
            Marshal.ZeroFreeGlobalAllocUnicode(valuePointer);

            //利用手続き
            bool isSuccess = await connection.StartProcedureAsync(request, plainString, message);

            indicator.hideIndicator();

            if (!isSuccess)
            {
                NORDEVANMessageBoxModule.ErrorMessageBoxShow(message.ToString());
                // The page has no Back: the request stays in the certificate list, to be tried
                // again from there.
                Logger.AddScreenTransitionLog(Resources.logOperationPageProcedure, Resources.logOperationPageApplyCertList);
                _contentControl.MainContentActiveView = new CertificatesPageViewModel();
                new BackGroundTransition().BackGroundPrevTransition();
                _isProcessing = false;
                return;
            }

            Logger.AddScreenTransitionLog(Resources.logOperationPageProcedure, "UsageProcedureResultPage");
            LeftPaneTransition leftPaneTransition = new LeftPaneTransition();
            // _isProcessing is left set here; TransitionEventNextScreen clears it once the
            // animation calls back.
            leftPaneTransition.ProgressAnimationStart(progressAnimationOperation.next, TransitionEventNextScreen);
        }

        //ページ切り替え
        private void TransitionEventNextScreen(object e, EventArgs _)
        {
            // Moves one entry forward in contentViews from wherever the index currently stands, so
            // the index must still point at this page when the callback fires.
            ApplicationPageIndex.pageIndex += 1;
            _contentControl.ApplicationContentActiveView = ApplicationPageIndex.contentViews[ApplicationPageIndex.pageIndex];
            _isProcessing = false;
        }

        //ロード時 初回起動
        private void LoadedDelegate()
        {
            LoadControll();
        }
    }
}
