/*
 * Drives the confirmation step of a certificate application. Its read-only properties show values
 * gathered on earlier pages, read live from ApplicationStatus, and its commands either send the
 * application or step back. Next shows a busy indicator, turns the stored SecureString password
 * into plain text and awaits Connection.StartApplyConnectionAsync. On success it starts a progress
 * animation whose callback advances the shared ApplicationPageIndex.pageIndex and swaps the active
 * view. Back lowers the same counter and shows the previous view at once, and _isProcessing stops
 * Next and Back from running at the same time.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using keymanagerV2win_ver2.Modules;
using keymanagerV2win_ver2.Properties;
namespace keymanagerV2win_ver2.ViewModels
{
    public class ConfirmationPageViewModel : ViewModelBase
    {
        //二重クリック防止用
        private bool _isProcessing;

        //ホスト名
        private string _host;

        //ポート
        private string _port;

        //ユーザID
        private string _userid;

        //保存場所
        private string _strage;

        //メールアドレス
        private string _mailaddress;

        //申請理由
        private string _reason;

        //デバイス説明タイトル
        private string _descriptionTitle;

        //デバイス説明値
        private string _descriptionValue;

        //デバイス説明表示
        private Visibility _descriptionVisibility;

        //確認画面再戻りコマンド
        public DelegateCommand ConfirmationPageGoBackCommand { get; set; }

        //次ページ遷移コマンド
        public DelegateCommand ConfirmationPageNextCommand { get; }

        //画面初回起動
        public DelegateCommand LoadedCommand { get; set; }

        /// <summary>
        /// Each getter re-reads ApplicationStatus and stores the value in its backing field before
        /// returning it, so the field only mirrors the last read; none of these properties raise
        /// change notification themselves.
        /// </summary>
        public string Host
        {
            get
            {
                return _host =  ApplicationStatus.host;
            }
        }

        public string Port
        {
            get
            {
                return _port = ApplicationStatus.port;
            }
        }

        public string UserID
        {
            get
            {
                return _userid = ApplicationStatus.userID;
            }
        }

        /// <summary>
        /// A true strageLocation shows the commonComputer text and false shows commonUser; the flag
        /// itself is sent unchanged to the apply call.
        /// </summary>
        public string Strage
        {
            get
            {
                if (ApplicationStatus.strageLocation)
                {
                    _strage = Resources.commonComputer;            
                }
                else
                {
                    _strage = Resources.commonUser;
                }
                return _strage;

            }
        }

        public string Mailaddress
        {
            get
            {
                return _mailaddress = ApplicationStatus.mailAddress;
            }
        }

        public string Reason
        {
            get
            {
                return _reason = ApplicationStatus.applyReason;
            }
        }

        public string DescriptionTitle
        {
            get
            {
                return _descriptionTitle = ApplicationStatus.deviceNoteTitle;
            }
        }

        public string DescriptionValue
        {
            get
            {
                return _descriptionValue = ApplicationStatus.deviceNoteValue; 
            }
        }

        /// <summary>
        /// The device note row is shown only when ApplicationStatus.deviceNote is true and is
        /// collapsed, taking no layout space, otherwise.
        /// </summary>
        public Visibility DescriptionVisibility
        {
            get
            {
                if (ApplicationStatus.deviceNote)
                {
                    _descriptionVisibility = Visibility.Visible;
                }
                else
                {
                    _descriptionVisibility = Visibility.Collapsed;
                }
                return _descriptionVisibility;
            }
        }

        //画面操作
        ShowContentControl _contentControl = ShowContentControl.GetInstance();

        
        //コンストラクタ
        public ConfirmationPageViewModel() 
        {
            ConfirmationPageNextCommand = new DelegateCommand(ConfirmationPageNextButtonDelegate);
            ConfirmationPageGoBackCommand = new DelegateCommand(ConfirmationPageBackCommandDelegate);
            LoadedCommand = new DelegateCommand(LoadedDelegate);
            _isProcessing = false;
        }

        //ロード時
        private void LoadControll()
        {
            LeftPaneTransition leftPaneTransition = new LeftPaneTransition();
            // Only sets the left pane progress image to the confirmation step, passing false as
            // the second argument.
            leftPaneTransition.ApplicationShowPageProgressImageChange(PageProgressImageChoice.circleStatusBarApplyConfirmation, false);
        }

        //前に戻るボタン
        private void BackControll()
        {
            // The page that led here depends on deviceNote: with a device note it is the device
            // note page, otherwise the reason page, so the transition log names that page.
            if (ApplicationStatus.deviceNote)
            {
                Logger.AddScreenTransitionLog(Resources.logOperationPageConfirm, Resources.logOperationPageDeviceNote);
            }
            else
            {
                Logger.AddScreenTransitionLog(Resources.logOperationPageConfirm, Resources.logOperationPageInputReason);
            }
            //内部ページカウンタを戻す
            ApplicationPageIndex.pageIndex -= 1;
            // The counter was lowered just above, so the contentViews lookup below selects the
            // previous view; the back animation gets no callback because the view is switched
            // right away.
            LeftPaneTransition leftPaneTransition = new LeftPaneTransition();
            leftPaneTransition.ProgressAnimationStart(progressAnimationOperation.back, null, PageProgressImageChoice.circleStatusBarInputUserIDPassword);

            //前ページに切り替え
            _contentControl.ApplicationContentActiveView = ApplicationPageIndex.contentViews[ApplicationPageIndex.pageIndex];
        }

        //Nextボタン
        private async void ConfirmationPageNextButtonDelegate()
        {
            // Clicks are ignored while an earlier Next or Back is running; on success the flag
            // stays true until TransitionEventNextScreen clears it after the animation.
            if (_isProcessing) return;
            _isProcessing = true;

            Logger.AddButtonClickLog(Resources.logOperationPageConfirm, "ConfirmationPageNextButton");

            
            var indicator = new IndicatorModule();
            indicator.showIndicator();

            var connection = new Connection();

            //実行結果
            StringBuilder sbMessage = connection.GetStringLength("errorMessage");

            // Both buffers come from GetStringLength and are filled by StartApplyConnectionAsync;
            // only sbMessage is read afterwards, for the error dialog.
            StringBuilder sbState = connection.GetStringLength("state");
            string actual_email = null;
            // Only during an update procedure with certificate info present is that certificate's
            // ID sent as actual_email; otherwise null is sent.
            if (ApplicationStatus.isUpdateProcedure && ApplicationStatus.reApplyingCertificateInfo != null 
                && ApplicationStatus.reApplyingCertificateInfo.ID.Length >= 0)
            {
                actual_email = ApplicationStatus.reApplyingCertificateInfo.ID;
            }

            IntPtr valuePointer = IntPtr.Zero;
            // The SecureString is copied into unmanaged Unicode memory, read into a managed
            // string, and the unmanaged buffer is zeroed and freed before the network call.
            valuePointer = Marshal.SecureStringToGlobalAllocUnicode(ApplicationStatus.password);
            string plainString = Marshal.PtrToStringUni(valuePointer);
            Marshal.ZeroFreeGlobalAllocUnicode(valuePointer);

            bool isSuccess = await connection.StartApplyConnectionAsync(ApplicationStatus.host, uint.Parse(ApplicationStatus.port), ApplicationStatus.userID,
                plainString, ApplicationStatus.strageLocation, ApplicationStatus.mailAddress, ApplicationStatus.applyReason, ApplicationStatus.deviceNoteValue,
                actual_email, sbState, sbMessage);

            indicator.hideIndicator();

            // On failure the user stays on this page and the flag is cleared so Next or Back can
            // be pressed again.
            if (!isSuccess)
            {
                NORDEVANMessageBoxModule.ErrorMessageBoxShow(sbMessage.ToString());

                _isProcessing = false;
                return;
            }
            Logger.AddScreenTransitionLog(Resources.logOperationPageConfirm, Resources.logOperationPageApplyComplete);

            //最終ページに切り替え
            LeftPaneTransition leftPaneTransition = new LeftPaneTransition();
            // When the nextApplyComplete animation ends it calls TransitionEventNextScreen, which
            // performs the actual page switch.
            leftPaneTransition.ProgressAnimationStart(progressAnimationOperation.nextApplyComplete, TransitionEventNextScreen, PageProgressImageChoice.circleStatusBarApplyComplete);
        }
        //ページ切り替え
        private void TransitionEventNextScreen(object e, EventArgs _)
        {
            // Raises the shared counter by one and shows that view; clearing the flag last keeps
            // both buttons locked until the new page is active.
            ApplicationPageIndex.pageIndex += 1;
            _contentControl.ApplicationContentActiveView = ApplicationPageIndex.contentViews[ApplicationPageIndex.pageIndex];
            _isProcessing = false;
        }

        //戻るボタン
        private void ConfirmationPageBackCommandDelegate()
        {
            // Back runs synchronously, so the flag is set and cleared within this call; its main
            // effect is to refuse Back while Next is still awaiting.
            if (_isProcessing) return;
            _isProcessing = true;
            Logger.AddButtonClickLog(Resources.logOperationPageConfirm, "ConfirmationPageBackButton");
            BackControll();
            _isProcessing = false;
        }

        //ロード時 初回起動
        private void LoadedDelegate()
        {       
            LoadControll();
        }

    }
}
