/*
 * Builds the ordered page sequence for each application flow and draws the matching progress list
 * in the left pane. Each *PageSet method sets the left-pane title on the ShowContentControl
 * instance, replaces ApplicationPageIndex.pageObject and contentViews with fresh lists, and resets
 * pageIndex to 0. The two lists are filled in the same order, so a position in one names the page
 * whose new view model sits at that position in the other. ApplicationProgressItemArrangement
 * takes such a name list plus the current position and rebuilds one row per page, with
 * LeftPaneSetLabel turning each name into resource text.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using keymanagerV2win_ver2.Properties;
using keymanagerV2win_ver2.ViewModels;
using keymanagerV2win_ver2.Views;

namespace keymanagerV2win_ver2.Modules
{
    /// <summary>
    /// Keeps no flow state of its own; everything lives in ApplicationPageIndex, so calling any
    /// PageSet method discards whatever flow was in progress.
    /// </summary>
    public class PageSwitchingOperation
    {
        /// <summary>
        /// Page identifiers stored in pageObject; the same strings are matched in LeftPaneSetLabel
        /// and prefixed onto generated control names, so renaming one changes both the label lookup
        /// and those names.
        /// </summary>
        private string HostPortPageName = "HostPortPage";
        private string CertificateStorePageName = "CertificateStorePage";
        private string IdentificationPageName = "IdentificationPage";
        private string MailAddressPageName = "MailAddressPage";
        private string ReasonRequestPageName = "ReasonRequestPage";
        private string DescriptionPageName = "DescriptionPage";
        private string ConfirmationPageName = "ConfirmationPage";
        private string ResultPageName = "ResultPage";
        private string InvitationPageName = "InvitationPage";
        private string UsageProcedureStartPageName = "UsageProcedureStartPage";
        private string UsageProcedureLoginPageName = "UsageProcedureLoginPage";
        private string UsageProcedureResultPageName = "UsageProcedureResultPage";
        private string WithdrawalLoginPageName = "WithdrawalLoginPage";
        private string WithdrawalProcedurePageName = "WithdrawalProcedurePage";
        private string WithdrawalResultPageName = "WithdrawalResultPage";
        private string NotifyStartPageName = "NotifyStartPage";
        /// <summary>
        /// 左ペインのラベル設定
        /// </summary>
        /// <param name="pageName"></param>
        /// <returns></returns>
        private string LeftPaneSetLabel(string pageName)
        {
            // Each of the sixteen page-name fields is matched below; any other name yields an
            // empty label, and a null pageName throws at the first ordinal, case-sensitive Equals.
            string setValue = "";
            if (pageName.Equals(HostPortPageName))
            {
                setValue = Resources.HostPortTitle;
            }
            else if (pageName.Equals(CertificateStorePageName))
            {
                setValue = Resources.leftCertificateStrageLocation;
            }
            else if (pageName.Equals(IdentificationPageName))
            {
                // Identification, UsageProcedureLogin, WithdrawalLogin and WithdrawalProcedure
                // pages all show this same IdentificationTitle text.
                setValue = Resources.IdentificationTitle;
            }
            else if (pageName.Equals(MailAddressPageName))
            {
                setValue = Resources.appSetNotificationMailAddress;
            }
            else if (pageName.Equals(ReasonRequestPageName))
            {
                setValue = Resources.leftReasonApply;
            }
            else if (pageName.Equals(DescriptionPageName))
            {
                setValue = Resources.leftDeviceNote;
            }
            else if (pageName.Equals(ConfirmationPageName))
            {
                setValue = Resources.leftConfirmContent;
            }
            else if (pageName.Equals(ResultPageName))
            {
                setValue = Resources.ResultTitle;
            }
            else if (pageName.Equals(UsageProcedureLoginPageName))
            {
                setValue = Resources.IdentificationTitle;
            }
            else if (pageName.Equals(UsageProcedureResultPageName))
            {
                setValue = Resources.ActivationResult;
            }
            else if (pageName.Equals(UsageProcedureStartPageName))
            {
                setValue = Resources.ActivationRequestTitle;
            }
            else if (pageName.Equals(InvitationPageName))
            {
                setValue = Resources.appInputInvitationCode;
            }
            else if (pageName.Equals(WithdrawalLoginPageName))
            {
                setValue = Resources.IdentificationTitle;
            }
            else if (pageName.Equals(WithdrawalResultPageName))
            {
                setValue = Resources.WithdrawalResultTitle;
            }
            else if (pageName.Equals(NotifyStartPageName))
            {
                setValue = Resources.ConfirmUpdateCertificate;
            }
            else if (pageName.Equals(WithdrawalProcedurePageName))
            {
                setValue = Resources.IdentificationTitle;
            }

            return setValue;
        }

        /// <summary>
        /// 左ペイン配置
        /// </summary>
        /// <param name="pageObject"></param>
        /// <param name="workingPageIndex"></param>
        public void ApplicationProgressItemArrangement(List<string> pageObject, int workingPageIndex = 0)
        {
            // Finds the ApplicationPageDockPanel named ApplicationDockPanel under the main window,
            // then resolves LeftPaneProgressStackPanel by name inside it; a missing element leaves
            // null and Clear then throws.
            var progressStackPanel =
                (StackPanel)
                    UIHelper.FindChild<ApplicationPageDockPanel>(System.Windows.Application.Current.MainWindow,
                        "ApplicationDockPanel").FindName("LeftPaneProgressStackPanel");
            // Clearing first makes this a full redraw, so calling it again with a new
            // workingPageIndex replaces the rows instead of appending a second set.
            progressStackPanel.Children.Clear();

            // A throwaway panel instance is created only to reach its resource styles;
            // TryFindResource returns null for a missing key, leaving that element on its default
            // style.
            var applicationPageDockPanel = new ApplicationPageDockPanel();
            var leftPaneImageStyle =
                (Style)
                    applicationPageDockPanel.TryFindResource("LeftPaneImage");
            var leftPaneLineGridStyle =
                (Style)
                    applicationPageDockPanel.TryFindResource("LeftPaneLineGrid");
            var leftPaneLineRectangleStyle =
                (Style)
                    applicationPageDockPanel.TryFindResource("LeftPageLineRectangle");
            var leftPaneLabelStyle =
                (Style)
                    applicationPageDockPanel.TryFindResource("LeftPaneLabel");


            // Row position compared with workingPageIndex: lower is finished, equal is current,
            // higher is pending. The default 0 makes the first row current; a value at or past the
            // list length marks every row finished and none bold.
            var index = 0;
            foreach (var s in pageObject)
            {
                var targetGrid = new Grid();
                targetGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
                // Each page becomes a 50-unit-high row holding a 30-wide canvas for the connector
                // and status icon, plus a label.
                targetGrid.Height = 50;
                var targetCanvas = new Canvas();
                targetCanvas.HorizontalAlignment = HorizontalAlignment.Left;
                targetCanvas.VerticalAlignment = VerticalAlignment.Stretch;
                targetCanvas.Width = 30;
                // The last row gets no connector, so N pages draw N-1 lines; the seven-page
                // issuance flow draws six.
                if (index != pageObject.Count - 1)
                {
                    var rectangle = new Rectangle();
                    rectangle.Style = leftPaneLineRectangleStyle;
                    rectangle.Name = s + "ProgressLine";
                    // Only connectors below finished rows get a fill here; the rest keep whatever
                    // the rectangle style supplies.
                    if (index < workingPageIndex)
                    {
                        LinearGradientBrush lgb = new LinearGradientBrush();
                        lgb.StartPoint = new Point(0, 0);
                        lgb.EndPoint = new Point(1, 1);

                        // Diagonal green-to-gray gradient whose gray stop sits at offset 1.1, past
                        // the end of the 0..1 axis, so the far corner is only 1.0/1.1, about 91%,
                        // of the way to gray.
                        lgb.GradientStops.Add(new GradientStop(Color.FromRgb(0x6D, 0xC3, 0x66), 0.0));
                        lgb.GradientStops.Add(new GradientStop(Colors.Gray, 1.1));
                        rectangle.Fill = lgb;
                    }

                    var lineGrid = new Grid();
                    lineGrid.Style = leftPaneLineGridStyle;
                    lineGrid.Children.Add(rectangle);
                    // Matches the row height so the connector runs the full 50 units.
                    lineGrid.Height = targetGrid.Height;

                    targetCanvas.Children.Add(lineGrid);
                }

                var image = new System.Windows.Controls.Image();
                image.Style = leftPaneImageStyle;
                BitmapImage bi = new BitmapImage();
                // UriSource must be set between BeginInit and EndInit for the bitmap to load from
                // it.
                bi.BeginInit();
                // With workingPageIndex 2 and five rows, rows 0-1 get icon_status_01, row 2 gets
                // icon_status_04 and rows 3-4 get icon_status_02.
                if (index == workingPageIndex)
                {
                    bi.UriSource = new Uri(@"../Resources/icon_status_04.png", UriKind.Relative);
                }
                else if (index < workingPageIndex)
                {
                    bi.UriSource = new Uri(@"../Resources/icon_status_01.png", UriKind.Relative);
                }
                else
                {
                    bi.UriSource = new Uri(@"../Resources/icon_status_02.png", UriKind.Relative);
                }
                bi.EndInit();
                image.Source = bi;
                // Control names are the page name plus a suffix, so a page listed twice yields two
                // rows sharing each Name.
                image.Name = s + "ProgressImage";
                targetCanvas.Children.Add(image);

                targetGrid.Children.Add(targetCanvas);

                var newLabel = new Label();
                newLabel.Name = s + "LabelName";
                newLabel.Style = leftPaneLabelStyle;
                // An unknown page name shows an empty label here rather than failing.
                newLabel.Content = LeftPaneSetLabel(s);
                // Only the current row is bold, a second cue alongside its icon.
                if (index == workingPageIndex)
                {
                    newLabel.FontWeight = FontWeights.Bold;
                }
                else
                {
                    newLabel.FontWeight = FontWeights.Regular;
                }
                targetGrid.Children.Add(newLabel);
                progressStackPanel.Children.Add(targetGrid);

                index = index + 1;
            }
        }

        /// <summary>
        /// 証明書発行メニュー押下時のページ設定
        /// </summary>
        public void ApplicationPageSet()
        {
            //左ペイン制御文字
            ShowContentControl showContentControl = ShowContentControl.GetInstance();
            //証明書発行フロー時は表示なし
            if (ApplicationStatus.isReApplyingProcedure)
            {
                // Re-application shows no title in this flow, unlike the device-note and
                // invitation flows, which show reApplyTitle in that case.
                showContentControl.LeftPaneTitle = "";
            }
            else
            {
                showContentControl.LeftPaneTitle = Resources.TopNewCertificate;
            }

            // A new list replaces the shared one, so anything still holding the previous list
            // keeps the old pages.
            ApplicationPageIndex.pageObject = new List<string>();
            ApplicationPageIndex.pageObject.Clear();
            // Starting at 0 puts navigation on the first page of the new sequence; the index must
            // stay within both lists below.
            ApplicationPageIndex.pageIndex = 0;
            // Seven-step issuance flow: host/port, certificate store, identification, mail
            // address, reason, confirmation, result.
            ApplicationPageIndex.pageObject.Add(HostPortPageName);
            ApplicationPageIndex.pageObject.Add(CertificateStorePageName);
            ApplicationPageIndex.pageObject.Add(IdentificationPageName);
            ApplicationPageIndex.pageObject.Add(MailAddressPageName);
            ApplicationPageIndex.pageObject.Add(ReasonRequestPageName);
            ApplicationPageIndex.pageObject.Add(ConfirmationPageName);
            ApplicationPageIndex.pageObject.Add(ResultPageName);

            // New view model instances are created on every call, in the same order as the names
            // above.
            ApplicationPageIndex.contentViews = new List<ViewModelBase>();
            ApplicationPageIndex.contentViews.Clear();
            ApplicationPageIndex.contentViews.Add(new HostPortPageViewModel());
            ApplicationPageIndex.contentViews.Add(new CertificateStorePageViewModel());
            ApplicationPageIndex.contentViews.Add(new IdentificationPageViewModel());
            ApplicationPageIndex.contentViews.Add(new MailAddressPageViewModel());
            ApplicationPageIndex.contentViews.Add(new ReasonRequestPageViewModel());
            ApplicationPageIndex.contentViews.Add(new ConfirmationPageViewModel());
            ApplicationPageIndex.contentViews.Add(new ResultPageViewModel());
        }
        /// <summary>
        /// 現場NOTE付き証明書発行時のページ設定
        /// </summary>
        public void ApplicationDeviceNotePageSet(string state)
        {
            //左ペイン制御文字 
            ShowContentControl showContentControl = ShowContentControl.GetInstance();
            if (ApplicationStatus.isReApplyingProcedure)
            {
                showContentControl.LeftPaneTitle = Resources.reApplyTitle;
            }
            else
            {
                showContentControl.LeftPaneTitle = Resources.TopNewCertificate;
            }

            ApplicationPageIndex.pageObject = new List<string>();
            ApplicationPageIndex.pageObject.Clear();
            ApplicationPageIndex.pageIndex = 0;
            // Common first three pages; the state check then decides the rest. State "approved"
            // adds only the description page, giving four pages with no confirmation or result
            // page; any other value gives all eight with description after reason. A null state
            // throws.
            ApplicationPageIndex.pageObject.Add(HostPortPageName);
            ApplicationPageIndex.pageObject.Add(CertificateStorePageName);
            ApplicationPageIndex.pageObject.Add(IdentificationPageName);
            //現場NOTEのみの場合
            if (state.Equals("approved"))
            {
                ApplicationPageIndex.pageObject.Add(DescriptionPageName);
            }
            else
            {
                ApplicationPageIndex.pageObject.Add(MailAddressPageName);
                ApplicationPageIndex.pageObject.Add(ReasonRequestPageName);
                ApplicationPageIndex.pageObject.Add(DescriptionPageName);
                ApplicationPageIndex.pageObject.Add(ConfirmationPageName);
                ApplicationPageIndex.pageObject.Add(ResultPageName);
            }

            ApplicationPageIndex.contentViews = new List<ViewModelBase>();
            ApplicationPageIndex.contentViews.Clear();
            // The view-model branch repeats the same state test as the name branch so both lists
            // stay the same length; DescriptionPageViewModel receives the state value itself.
            ApplicationPageIndex.contentViews.Add(new HostPortPageViewModel());
            ApplicationPageIndex.contentViews.Add(new CertificateStorePageViewModel());
            ApplicationPageIndex.contentViews.Add(new IdentificationPageViewModel());
            //現場NOTEのみの場合
            if (state.Equals("approved"))
            {
                ApplicationPageIndex.contentViews.Add(new DescriptionPageViewModel(state));
            }
            else
            {
                ApplicationPageIndex.contentViews.Add(new MailAddressPageViewModel());
                ApplicationPageIndex.contentViews.Add(new ReasonRequestPageViewModel());
                ApplicationPageIndex.contentViews.Add(new DescriptionPageViewModel(state));
                ApplicationPageIndex.contentViews.Add(new ConfirmationPageViewModel());
                ApplicationPageIndex.contentViews.Add(new ResultPageViewModel());
            }
        }
        /// <summary>
        /// 起動手順メニュー押下時のページ設定
        /// </summary>
        public void ApplicationProcedurePageSet()
        {
            //左ペイン制御文字
            ShowContentControl showContentControl = ShowContentControl.GetInstance();
            // Two-page activation flow with no login page; ApprovalConfirmPageSet builds the same
            // flow with a login page in front.
            showContentControl.LeftPaneTitle = Resources.Activation;

            ApplicationPageIndex.pageObject = new List<string>();
            ApplicationPageIndex.pageObject.Clear();
            ApplicationPageIndex.pageIndex = 0;

            ApplicationPageIndex.pageObject.Add(UsageProcedureStartPageName);
            ApplicationPageIndex.pageObject.Add(UsageProcedureResultPageName);
           
            ApplicationPageIndex.contentViews = new List<ViewModelBase>();
            ApplicationPageIndex.contentViews.Clear();
            ApplicationPageIndex.contentViews.Add(new UsageProcedureStartPageViewModel());
            ApplicationPageIndex.contentViews.Add(new UsageProcedureResultPageViewModel());
        }

        /// <summary>
        /// 招待コード利用時のページ設定
        /// </summary>
        public void ApplicationInvitationPageSet()
        {
            ShowContentControl showContentControl = ShowContentControl.GetInstance();
            if (ApplicationStatus.isReApplyingProcedure)
            {
                showContentControl.LeftPaneTitle = Resources.reApplyTitle;
            }
            else
            {
                showContentControl.LeftPaneTitle = Resources.TopNewCertificate;
            }

            ApplicationPageIndex.pageObject = new List<string>();
            ApplicationPageIndex.pageObject.Clear();
            ApplicationPageIndex.pageIndex = 0;
            ApplicationPageIndex.pageObject.Add(HostPortPageName);
            ApplicationPageIndex.pageObject.Add(CertificateStorePageName);
            ApplicationPageIndex.pageObject.Add(IdentificationPageName);
            // The invitation page takes the place of the mail-address, reason, confirmation and
            // result pages, so the flow ends there unless ApplicationStatus.deviceNote adds a
            // description page, giving four or five pages.
            ApplicationPageIndex.pageObject.Add(InvitationPageName);
            if (ApplicationStatus.deviceNote)
            {
                ApplicationPageIndex.pageObject.Add(DescriptionPageName);
            }

            ApplicationPageIndex.contentViews = new List<ViewModelBase>();
            ApplicationPageIndex.contentViews.Clear();
            ApplicationPageIndex.contentViews.Add(new HostPortPageViewModel());
            ApplicationPageIndex.contentViews.Add(new CertificateStorePageViewModel());
            ApplicationPageIndex.contentViews.Add(new IdentificationPageViewModel());
            ApplicationPageIndex.contentViews.Add(new InvitationPageViewModel());

            // deviceNote is read again here and must give the same answer as above to keep the two
            // lists aligned.
            if (ApplicationStatus.deviceNote)
            {
                // The description view model gets the literal "approved" here, the same value the
                // device-note flows pass in their short branch.
                ApplicationPageIndex.contentViews.Add(new DescriptionPageViewModel("approved"));
            }
        }

        /// <summary>
        /// Three-page activation flow starting on UsageProcedureLoginPage; title and remaining
        /// pages match ApplicationProcedurePageSet.
        /// </summary>
        public void ApprovalConfirmPageSet()
        {
            ShowContentControl showContentControl = ShowContentControl.GetInstance();
            showContentControl.LeftPaneTitle = Resources.Activation;

            ApplicationPageIndex.pageObject = new List<string>();
            ApplicationPageIndex.pageObject.Clear();
            ApplicationPageIndex.pageIndex = 0;
            
            ApplicationPageIndex.pageObject.Add(UsageProcedureLoginPageName);
            ApplicationPageIndex.pageObject.Add(UsageProcedureStartPageName);
            ApplicationPageIndex.pageObject.Add(UsageProcedureResultPageName);

            ApplicationPageIndex.contentViews = new List<ViewModelBase>();
            ApplicationPageIndex.contentViews.Clear();
            ApplicationPageIndex.contentViews.Add(new UsageProcedureLoginPageViewModel());
            ApplicationPageIndex.contentViews.Add(new UsageProcedureStartPageViewModel());
            ApplicationPageIndex.contentViews.Add(new UsageProcedureResultPageViewModel());
        }

        /// <summary>
        /// 取消申請ページセット
        /// </summary>
        public void WithdrawalPageSet()
        {
            ShowContentControl showContentControl = ShowContentControl.GetInstance();
            showContentControl.LeftPaneTitle = Resources.WithdrawalTitle;

            ApplicationPageIndex.pageObject = new List<string>();
            ApplicationPageIndex.pageObject.Clear();
            ApplicationPageIndex.pageIndex = 0;

            // Login then result; the result page's view model is
            // WithdrawalProcedureResultPageViewModel, the same type the invitation withdrawal flow
            // ends with.
            ApplicationPageIndex.pageObject.Add(WithdrawalLoginPageName);
            ApplicationPageIndex.pageObject.Add(WithdrawalResultPageName);

            ApplicationPageIndex.contentViews = new List<ViewModelBase>();
            ApplicationPageIndex.contentViews.Clear();
            ApplicationPageIndex.contentViews.Add(new WithdrawalLoginPageViewModel());
            ApplicationPageIndex.contentViews.Add(new WithdrawalProcedureResultPageViewModel());
        }

        /// <summary>
        /// 招待コード利用取消申請ページセット
        /// </summary>
        public void WithdrawalInvitationPageSet()
        {
            ShowContentControl showContentControl = ShowContentControl.GetInstance();
            showContentControl.LeftPaneTitle = Resources.WithdrawalTitle;

            ApplicationPageIndex.pageObject = new List<string>();
            ApplicationPageIndex.pageObject.Clear();
            ApplicationPageIndex.pageIndex = 0;

            // Starts on WithdrawalProcedurePage instead of the login page, though its left-pane
            // label is still IdentificationTitle.
            ApplicationPageIndex.pageObject.Add(WithdrawalProcedurePageName);
            ApplicationPageIndex.pageObject.Add(WithdrawalResultPageName);

            ApplicationPageIndex.contentViews = new List<ViewModelBase>();
            ApplicationPageIndex.contentViews.Clear();
            ApplicationPageIndex.contentViews.Add(new WithdrawalProcedurePageViewModel());
            ApplicationPageIndex.contentViews.Add(new WithdrawalProcedureResultPageViewModel());
        }
        /// <summary>
        /// 再申請ページセット
        /// </summary>
        public void ReApplyPageSet()
        {
            //左ペイン制御文字
            ShowContentControl showContentControl = ShowContentControl.GetInstance();
            //アップデート手順の場合は証明書更新と記載
            if (ApplicationStatus.isUpdateProcedure)
            {
                showContentControl.LeftPaneTitle = Resources.CertificateUpdate;
            }
            else
            {
                showContentControl.LeftPaneTitle = Resources.reApplyTitle;
            }

            ApplicationPageIndex.pageObject = new List<string>();
            ApplicationPageIndex.pageObject.Clear();
            ApplicationPageIndex.pageIndex = 0;
            // The issuance flow's final five steps, beginning at identification; host/port and
            // certificate store are not revisited.
            ApplicationPageIndex.pageObject.Add(IdentificationPageName);
            ApplicationPageIndex.pageObject.Add(MailAddressPageName);
            ApplicationPageIndex.pageObject.Add(ReasonRequestPageName);
            ApplicationPageIndex.pageObject.Add(ConfirmationPageName);
            ApplicationPageIndex.pageObject.Add(ResultPageName);

            ApplicationPageIndex.contentViews = new List<ViewModelBase>();
            ApplicationPageIndex.contentViews.Clear();
            ApplicationPageIndex.contentViews.Add(new IdentificationPageViewModel());
            ApplicationPageIndex.contentViews.Add(new MailAddressPageViewModel());
            ApplicationPageIndex.contentViews.Add(new ReasonRequestPageViewModel());
            ApplicationPageIndex.contentViews.Add(new ConfirmationPageViewModel());
            ApplicationPageIndex.contentViews.Add(new ResultPageViewModel());
        }
        /// <summary>
        /// Device-note variant of ReApplyPageSet: state "approved" gives identification then
        /// description, two pages; any other value gives six pages with description after reason. A
        /// null state throws at the first Equals.
        /// </summary>
        public void ReApplyDeviceNotePageSet(string state)
        {
            //左ペイン制御文字
            ShowContentControl showContentControl = ShowContentControl.GetInstance();
            //アップデート手順の場合は証明書更新と記載
            if (ApplicationStatus.isUpdateProcedure)
            {
                showContentControl.LeftPaneTitle = Resources.CertificateUpdate;

            }
            else
            {
                showContentControl.LeftPaneTitle = Resources.reApplyTitle;
            }

            ApplicationPageIndex.pageObject = new List<string>();
            ApplicationPageIndex.pageObject.Clear();
            ApplicationPageIndex.pageIndex = 0;
            ApplicationPageIndex.pageObject.Add(IdentificationPageName);
            //現場NOTEのみの場合
            if (state.Equals("approved"))
            {
                ApplicationPageIndex.pageObject.Add(DescriptionPageName);
            }
            else
            {
                ApplicationPageIndex.pageObject.Add(MailAddressPageName);
                ApplicationPageIndex.pageObject.Add(ReasonRequestPageName);
                ApplicationPageIndex.pageObject.Add(DescriptionPageName);
                ApplicationPageIndex.pageObject.Add(ConfirmationPageName);
                ApplicationPageIndex.pageObject.Add(ResultPageName);
            }

            // Mirrors the name branches above one for one; changing one branch without the other
            // misaligns pageObject and contentViews.
            ApplicationPageIndex.contentViews = new List<ViewModelBase>();
            ApplicationPageIndex.contentViews.Clear();
            ApplicationPageIndex.contentViews.Add(new IdentificationPageViewModel());
            //現場NOTEのみの場合
            if (state.Equals("approved"))
            {
                ApplicationPageIndex.contentViews.Add(new DescriptionPageViewModel(state));
            }
            else
            {
                ApplicationPageIndex.contentViews.Add(new MailAddressPageViewModel());
                ApplicationPageIndex.contentViews.Add(new ReasonRequestPageViewModel());
                ApplicationPageIndex.contentViews.Add(new DescriptionPageViewModel(state));
                ApplicationPageIndex.contentViews.Add(new ConfirmationPageViewModel());
                ApplicationPageIndex.contentViews.Add(new ResultPageViewModel());
            }
        }

        /// <summary>
        /// 通知画面ページセット
        /// </summary>
        public void NotifyApplicationPageSet(string state)
        {
            ShowContentControl showContentControl = ShowContentControl.GetInstance();
            // Always titled CertificateUpdate, whatever the update or re-apply flags hold.
            showContentControl.LeftPaneTitle = Resources.CertificateUpdate;

            ApplicationPageIndex.pageObject = new List<string>();
            ApplicationPageIndex.pageObject.Clear();
            ApplicationPageIndex.pageIndex = 0;

            // Page count depends on two inputs: "approved" with deviceNote gives 3 (notify start,
            // identification, description), "approved" without it gives 2, and any other state
            // gives 7 with deviceNote and 6 without.
            ApplicationPageIndex.pageObject.Add(NotifyStartPageName);
            ApplicationPageIndex.pageObject.Add(IdentificationPageName);
            if (state.Equals("approved"))
            {
                if (ApplicationStatus.deviceNote)
                {
                    ApplicationPageIndex.pageObject.Add(DescriptionPageName);
                }
            }
            else
            {
                ApplicationPageIndex.pageObject.Add(MailAddressPageName);
                ApplicationPageIndex.pageObject.Add(ReasonRequestPageName);

                if (ApplicationStatus.deviceNote)
                {
                    ApplicationPageIndex.pageObject.Add(DescriptionPageName);
                }
                ApplicationPageIndex.pageObject.Add(ConfirmationPageName);
                ApplicationPageIndex.pageObject.Add(ResultPageName);
            }

            // Both the state test and the deviceNote test are repeated here so the view models
            // line up with the names above.
            ApplicationPageIndex.contentViews = new List<ViewModelBase>();
            ApplicationPageIndex.contentViews.Clear();
            ApplicationPageIndex.contentViews.Add(new NotifyStartPageViewModel());
            ApplicationPageIndex.contentViews.Add(new IdentificationPageViewModel());

            if (state.Equals("approved"))
            {
                if (ApplicationStatus.deviceNote)
                {
                    ApplicationPageIndex.contentViews.Add(new DescriptionPageViewModel(state));
                }
            }
            else
            {
                ApplicationPageIndex.contentViews.Add(new MailAddressPageViewModel());
                ApplicationPageIndex.contentViews.Add(new ReasonRequestPageViewModel());
                if (ApplicationStatus.deviceNote)
                {
                    ApplicationPageIndex.contentViews.Add(new DescriptionPageViewModel(state));
                }
                ApplicationPageIndex.contentViews.Add(new ConfirmationPageViewModel());
                ApplicationPageIndex.contentViews.Add(new ResultPageViewModel());
            }
        }
    }
}
