using keymanagerV2win_ver2.Modules;
using keymanagerV2win_ver2.Properties;

namespace keymanagerV2win_ver2.ViewModels
{
    /// <summary>
    /// Invitation code step of the activation. It accepts the code as the invitation page does,
    /// then goes on to the device note page when the service asks for one, or else to the start
    /// page.
    /// </summary>
    public class UsageProcedureInvitationPageViewModel : InvitationPageViewModel
    {
        protected override void NextScreen()
        {
            //現場NOTEありの場合
            if (ApplicationStatus.deviceNote)
            {
                // The device note page is not in the page list; its Next moves on to the start
                // page.
                Logger.AddScreenTransitionLog(Resources.logOperationPageInvitation, Resources.logOperationPageDeviceNote);
                _contentControl.ApplicationContentActiveView = new UsageProcedureDescriptionPageViewModel();
                _isProcessing = false;
            }
            else
            {
                Logger.AddScreenTransitionLog(Resources.logOperationPageInvitation, Resources.logOperationPageProcedure);
                LeftPaneTransition leftPaneTransition = new LeftPaneTransition();
                leftPaneTransition.ProgressAnimationStart(progressAnimationOperation.next, TransitionEventNextScreen);
            }
        }

        protected override void BackScreen()
        {
            //認証ページ（pageIndexのページ）に切り替え
            _contentControl.ApplicationContentActiveView = ApplicationPageIndex.contentViews[ApplicationPageIndex.pageIndex];
        }
    }
}
