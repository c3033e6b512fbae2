/*
 * View model that carries out the withdrawal as soon as its page loads. LoadControll sets the
 * progress image to step 1 and awaits WithDrawnAsync, which sends the request id and stored
 * password through Connection.StartWithDrawnAsync. On success it shows progress step 2 and starts
 * the line color change, whose callback TransitionEventNextScreen advances the page index and
 * opens the result page. On failure WithDrawnAsync has already shown the error text, and the view
 * returns to the sign-in page.
 */
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Controls;
using keymanagerV2win_ver2.Modules;
using keymanagerV2win_ver2.Views;
using Reactive.Bindings;

namespace keymanagerV2win_ver2.ViewModels
{
    /// <summary>
    /// 取り下げ実行画面のViewModel
    /// </summary>
    public class WithdrawalProcedurePageViewModel : ViewModelBase
    {

        public DelegateCommand LoadedCommand { get; set; }        // 取り下げ実行画面・表示用

        private ShowContentControl _contentControl = ShowContentControl.GetInstance();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WithdrawalProcedurePageViewModel()
        {
            LoadedCommand = new DelegateCommand(LoadedDelegate);
        }

        /// <summary>
        /// 申請の取り下げ処理
        /// </summary>
        private async Task<bool> WithDrawnAsync()
        {
            var connection = new Connection();
            var message = connection.GetStringLength("errorMessage");

            // Same password handling as sign-in: unmanaged copy zeroed and freed, managed string
            // passed to the call.
            var valuePtr = Marshal.SecureStringToGlobalAllocUnicode(ApplicationStatus.password);
            var strPassword = Marshal.PtrToStringUni(valuePtr);
            Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);

            var status = await connection.StartWithDrawnAsync(
                ApplicationStatus.applyingRequestInfo.Requestid,
                strPassword,
                message
            );

            // Both paths return the same status; the false path shows the connection's error
            // message first.
            if (!status)
            {
                // ネットワークエラーと取り下げエラー
                NORDEVANMessageBoxModule.ErrorMessageBoxShow(message.ToString());
                return status;
            }
            return status;
        }
        /// <summary>
        /// 画面の追加処理
        /// </summary>
        private async void LoadControll()
        {
            var leftPaneTransition = new LeftPaneTransition();
            // ページ進捗画像変更（取り下げ実行画面でのページ進捗画像）
            leftPaneTransition.ApplicationShowPageProgressImageChange(1, false);

            // 取り下げ処理に成功すれば
            if (await WithDrawnAsync())
            {
                // Moving to the result page is not done here but in TransitionEventNextScreen,
                // passed as the handler for the line color change.
                Logger.AddScreenTransitionLog(PageType.WithdrawalProcedurePage.ToString(), PageType.WithdrawalProcedureResultPage.ToString());
                // ページ進捗画像変更（取り下げ結果表示画面でのページ進捗画像）
                leftPaneTransition.ApplicationShowPageProgressImageChange(2, false);
                // ライン色変更（取り下げ内容入力画面→取り下げ結果表示画面へのライン）
                leftPaneTransition.ApplicationLineColorChange(1, TransitionEventNextScreen);
            }
            // 取り下げ処理に失敗すれば
            else
            {
                Logger.AddScreenTransitionLog(PageType.WithdrawalProcedurePage.ToString(), PageType.WithdrawalLoginPage.ToString());
                // Going back to the sign-in page clears the stored password when that page loads.
                _contentControl.ApplicationContentActiveView = new WithdrawalLoginPageViewModel();
            }
        }

        /// <summary>
        /// 取り下げ結果画面への遷移処理
        /// </summary>
        private void TransitionEventNextScreen(object sender, System.EventArgs e)
        {
            // The shared page index is advanced before the result view is set.
            ApplicationPageIndex.pageIndex++;
            _contentControl.ApplicationContentActiveView = new WithdrawalProcedureResultPageViewModel();
        }
        /// <summary>
        /// 画面ロード時の処理
        /// </summary>
        private void LoadedDelegate()
        {
            LoadControll();
        }

    }
}
