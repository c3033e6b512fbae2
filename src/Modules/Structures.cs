/*
 * Declares JSON-mapped records for session, server, connection, device and configuration data. It
 * also defines ApplicationStatus, whose static fields hold state shared across pages, and
 * CertificateListInfo, a list row that pairs JSON fields with display state. LeftPaneTransition
 * drives the left-pane progress indicator: it swaps status icons, sets label weights and animates
 * the connecting lines. The current page is always the static ApplicationPageIndex.pageIndex,
 * which ProgressAnimationStart advances. It then copies the value into showPageIndex.
 */
using System.Security;
using System.Web;
using System;
using System.Windows;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using keymanagerV2win_ver2.Views;
using System.Windows.Controls.Primitives;
using keymanagerV2win_ver2.Properties;
using keymanagerV2win_ver2.ViewModels;

namespace keymanagerV2win_ver2.Modules
{
    /// <summary>
    /// The first four members are public fields rather than properties; Newtonsoft.Json maps public
    /// fields as well.
    /// </summary>
    public class UserInfo
    {
        /// <summary>
        /// A dotted name such as session.cookie is one literal JSON key, not a path into a nested
        /// object.
        /// </summary>
        [JsonProperty("session.cookie")]
        public string sessionCookie;
        [JsonProperty("host")]
        public string host;
        [JsonProperty("userId")]
        public string userId;
        [JsonProperty("type")]
        public string type;
        [JsonProperty("serviceMode")]
        public string serviceMode { get; set; }
        [JsonProperty("state")]
        public string state { get; set; }
        [JsonProperty("userMailAddress")]
        public string mailAddress { get; set; }
        [JsonProperty("device.note.title")]
        public string deviceNoteTitle { get; set; }
        [JsonProperty("device.note.value")]
        public string deviceNoteValue { get; set; }
    }
    public class epsapInfo
    {
        [JsonProperty("serviceMode")]
        public string serviceMode { get; set; }
        [JsonProperty("version")]
        public string version { get; set; }
    }
    public class CertInfo
    {
        public string common_name { get; set; }
    }
    /// <summary>
    /// Without JsonProperty attributes, these snake_case C# names must match the JSON keys exactly.
    /// </summary>
    public class ServerCertVerify
    {
        public bool isVerified { get; set; }
        public bool isTrusted { get; set; }
        public Int32 error_code { get; set; }
        public string message { get; set; }
        public CertInfo cert_info { get; set; }
    }
    /// <summary>
    /// One JSON object fills the whole chain: ConnectResult holds a ServerCertVerify, which holds a
    /// CertInfo. A nested object missing from the JSON leaves its property null.
    /// </summary>
    public class ConnectResult
    {
        public bool isConnected { get; set; }
        public Int32 error_code { get; set; }
        public string message { get; set; }
        public ServerCertVerify server_cert_verify { get; set; }
    }
    public class InstallCACertificateResult
    {
        public int countOfInstalledCACertificate { get; set; }
        public string message { get; set; }
    }
    public class MacAddressInfo
    {
        [JsonProperty("macAddress")]
        public string MacAddress { get; set; }
        [JsonProperty("IPaddress")]
        public string IpAddress { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        /// <summary>
        /// Value has no attribute, so it is written under the key "Value", and it is 0 when the
        /// JSON lacks that key.
        /// </summary>
        public int Value { get; set; }
    }
    public class SystemInformation
    {
        /// <summary>
        /// These JSON keys contain spaces, which JsonProperty allows as literal names.
        /// </summary>
        [JsonProperty("computer name")]
        public string computerName { get; set; }
        [JsonProperty("serial number")]
        public string serialNumber { get; set; }
        [JsonProperty("vendor name")]
        public string vendorName { get; set; }
    }
    public class AcceptInvitationInfo
    {
        [JsonProperty("state")]
        public string state { get; set; }
        [JsonProperty("device.note.title")]
        public string deviceNoteTitle { get; set; }
        [JsonProperty("device.note.value")]
        public string deviceNoteValue { get; set; }
    }
    public class MessageBoxParameter
    {
        [JsonProperty("tag")]
        public string tag { get; set; }
        [JsonProperty("param1")]
        public string param1 { get; set; }
        [JsonProperty("param2")]
        public string param2 { get; set; }
        [JsonProperty("param3")]
        public string param3 { get; set; }
        [JsonProperty("param4")]
        public string param4 { get; set; }
    }
    public class ProductInfo
    {
        public string Version { get; set; }
        public string Copyright { get; set; }
    }
    
    /// <summary>
    /// Every setting is a string, including the port and the flag-like ones, so any check on them
    /// compares text.
    /// </summary>
    public class CustomConfig
    {
        [JsonProperty("host")]
        public string Host { get; set; }
        [JsonProperty("readonly.host")]
        public string IsReadonlyHost { get; set; }
        [JsonProperty("http.port")]
        public string HttpPort { get; set; }
        [JsonProperty("use.user.certificate")]
        public string IsUsingUserStrage { get; set; }
        [JsonProperty("use.computer.certificate")]
        public string IsUsingComputerStrage { get; set; }
        [JsonProperty("hide.tab.SettingNotify")]
        public string IsHiddenSettingNotify { get; set; }
        [JsonProperty("hide.tab.Detail")]
        public string IsHiddenDetail { get; set; }
        [JsonProperty("use.command.Copy")]
        public string IsVisibilityCopyButton { get; set; }
        [JsonProperty("use.command.SendMail")]
        public string IsVisibilityMailButton { get; set; }
    }

    /// <summary>
    /// Derives from Application but holds only static fields, so every page in the process sees and
    /// changes one shared copy. Nothing here resets these fields, which keep their values until
    /// code assigns them again.
    /// </summary>
    public class ApplicationStatus : Application
    {
        public static string host = "";
        /// <summary>
        /// The default port "443" matches the default that C_Launched_if.Init sets.
        /// </summary>
        public static string port = "443";
        public static string userID = "";
        public static bool strageLocation = false;
        /// <summary>
        /// Starts null, unlike the string fields, which start as "".
        /// </summary>
        public static SecureString password;
        public static string mailAddress = "";
        public static string applyReason = "";
        public static bool isInputPassword = false;
        public static bool isProccessing = false;
        public static string invitationCode = "";
        public static string loginInfo = "";
        public static RequestInfo applyingRequestInfo;
        public static CertificateInfo reApplyingCertificateInfo;
        public static bool isReApplyingProcedure = false;
        public static bool isUpdateProcedure = false;
        public static string deviceNoteTitle = "";
        public static string deviceNoteValue = "";
        public static bool deviceNote = false;
        public static string cn = "";
        public static string serialNumber = "";
        public static string expired = "";
        public static bool isConfirmationApply = false;
        public static bool isWithdrawal = false;
        public static bool isConversionCompletion = false;
        public static bool isExpiredReApplyCompletion = false;
        public static string tmpUserID = "";
        public static string logonInfo = "";
        public static bool isURLScheme = false;
        public static string urlSchemeMode = "";
        public static string urlSchemeSerialNumber = "";
        public static string urlSchemeThumbprint = "";
        public static ViewModelBase test;
    }
    public class CertificateListInfo
    {
        [JsonProperty("cn")]
        public string CN { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("expired")]
        public string Expired { get; set; }
        [JsonProperty("host")]
        public string Host { get; set; }
        /// <summary>
        /// The members from here on have no attribute and are filled for display. An unset
        /// Visibility property holds the enum's default value 0, which is Visible.
        /// </summary>
        public string ImageSourceURL { get; set; }
        public string ImageIconURL { get; set; }
        public int ButtonPattern { get; set; }
        public bool IsShowNotifyCertExpired { get; set; }
        public Visibility CertificateVisibility { get; set; }
        public Visibility WithdrawalVisibility { get; set; }
        public Visibility AppledCertificateVisibility { get; set; }
        public Visibility DroppedVisibility { get; set; }
        public Visibility ExpiredVisibility { get; set; }
        public CertificateInfo CertificateInfo { get; set; }
        public RequestInfo RequestInfo { get; set; }
    }
    /// <summary>
    /// Left-pane controls are located by composing ApplicationPageIndex.pageObject[index] with the
    /// suffixes ProgressImage, LabelName and ProgressLine.
    /// </summary>
    public class LeftPaneTransition : FrameworkElement
    {
        /// <summary>
        /// The int status arguments of the methods below use these values.
        /// </summary>
        private enum ProgressStatus
        {
            Waiting = 0,
            Working = 1,
            Completed = 2
        }

        public LeftPaneTransition() { }
        /// <summary>
        /// Counts only Image children and returns the one whose position among the images equals
        /// pageIndex, or null if there are fewer images. Example: for children Image, Rectangle,
        /// Image, Label and pageIndex 1, it returns the second Image.
        /// </summary>
        private Image GetChildProgressImage( StackPanel stackPanel)
        {
            int currentPageIndex = ApplicationPageIndex.pageIndex;
            int imageIndex = 0;
            foreach(object child in stackPanel.Children)
            {
                if(child.GetType() == typeof(Image))
                {
                    if(currentPageIndex == imageIndex)
                    {
                        return (Image)child;
                    }
                    imageIndex++;
                }
            }
            return null;
        }

        /// <summary>
        /// A Waiting status changes the next page's icon (pageIndex + 1), so a page must follow the
        /// current one. The Working and Completed statuses change the current page's icon. The
        /// label is always the current page's. Example: with pageIndex 2 and Waiting,
        /// pageObject[3]'s icon is set and pageObject[2]'s label becomes Regular.
        /// </summary>
        public void ApplicationShowPageProgressImageChange(int status, bool isFinish = false)
        {
            StackPanel   stackPanel   = (StackPanel)UIHelper.FindChild<ApplicationPageDockPanel>(Application.Current.MainWindow, "ApplicationDockPanel").FindName("LeftPaneProgressStackPanel");

            Image image;
            if(status == (int)ProgressStatus.Waiting) {
                // Completeの画像
                image = UIHelper.FindChild<Image>(stackPanel, ApplicationPageIndex.pageObject[ApplicationPageIndex.pageIndex + 1] + "ProgressImage");
            }
            else {
                // Working, Completedの画像
                image = UIHelper.FindChild<Image>(stackPanel, ApplicationPageIndex.pageObject[ApplicationPageIndex.pageIndex] + "ProgressImage");
            }
            Label label = UIHelper.FindChild<Label>(stackPanel, ApplicationPageIndex.pageObject[ApplicationPageIndex.pageIndex] + "LabelName");
            // UriSource has to be set between BeginInit and EndInit. An unknown status reaches
            // default, which never calls EndInit and leaves the image and label unchanged.
            BitmapImage statusBitmap = new BitmapImage();
            statusBitmap.BeginInit();
            switch(status)
            {
                case (int)ProgressStatus.Waiting:
                    statusBitmap.UriSource = new Uri("../Resources/icon_status_02.png", UriKind.Relative);
                    statusBitmap.EndInit();
                    image.Source = statusBitmap;
                    label.FontWeight = FontWeights.Regular;
                    break;
                case (int)ProgressStatus.Working:
                    statusBitmap.UriSource = new Uri("../Resources/icon_status_04.png", UriKind.Relative);
                    statusBitmap.EndInit();
                    image.Source = statusBitmap;
                    label.FontWeight = FontWeights.Bold;
                    break;
                case (int)ProgressStatus.Completed:
                    statusBitmap.UriSource = new Uri("../Resources/icon_status_01.png", UriKind.Relative);
                    statusBitmap.EndInit();
                    image.Source = statusBitmap;
                    // isFinish keeps the current label bold even though its icon shows completed.
                    if( true == isFinish) {
                        label.FontWeight = FontWeights.Bold;
                    }
                    else {
                        label.FontWeight = FontWeights.Regular;
                    }
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Animates the Offset of GradientStops[0] and GradientStops[1] in the current page's
        /// ProgressLine fill. The fill must therefore be a LinearGradientBrush with at least two
        /// stops. For Working, both offsets go from 0 to 1 over 0.3 s, and the first starts 0.15 s
        /// later, so the band sweeps along the line and the storyboard completes after 0.45 s. For
        /// any other status, both offsets drop from 1 to 0 at once.
        /// </summary>
        public void ApplicationLineColorChange(int status, EventHandler eventHandler = null)
        {
            StackPanel LeftPaneProgressStackPanel = (StackPanel)UIHelper.FindChild<ApplicationPageDockPanel>(Application.Current.MainWindow, "ApplicationDockPanel").FindName("LeftPaneProgressStackPanel");
            Rectangle rectangle = UIHelper.FindChild<Rectangle>(LeftPaneProgressStackPanel, ApplicationPageIndex.pageObject[ApplicationPageIndex.pageIndex] + "ProgressLine");
            
            // アニメーション
            System.Windows.Media.Animation.DoubleAnimation animationStart = new System.Windows.Media.Animation.DoubleAnimation();
            System.Windows.Media.Animation.Storyboard.SetTarget(animationStart, rectangle);
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(animationStart,
              new PropertyPath("(0).(1)[0].(2)",
                Rectangle.FillProperty,
                LinearGradientBrush.GradientStopsProperty,
                GradientStop.OffsetProperty));
            
            System.Windows.Media.Animation.DoubleAnimation animationEnd = new System.Windows.Media.Animation.DoubleAnimation();
            System.Windows.Media.Animation.Storyboard.SetTarget(animationEnd, rectangle);
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(animationEnd,
              new PropertyPath("(0).(1)[1].(2)",
                Rectangle.FillProperty,
                LinearGradientBrush.GradientStopsProperty,
                GradientStop.OffsetProperty));

            System.Windows.Media.Animation.Storyboard sb = new System.Windows.Media.Animation.Storyboard();
            if(status == (int)ProgressStatus.Working)
            {
                animationStart.From = 0.0;
                animationStart.To = 1.0;
                animationStart.Duration = TimeSpan.FromSeconds(0.3);
                animationStart.BeginTime = TimeSpan.FromSeconds(0.15);
                animationEnd.From = 0.0;
                animationEnd.To = 1.0;
                animationEnd.Duration = TimeSpan.FromSeconds(0.3);
            }
            else
            {
                animationStart.From = 1.0;
                animationStart.To = 0.0;
                animationStart.Duration = TimeSpan.FromSeconds(0.0);
                animationEnd.From = 1.0;
                animationEnd.To = 0.0;
                animationEnd.Duration = TimeSpan.FromSeconds(0.0);
            }
            sb.Children.Add(animationStart);
            sb.Children.Add(animationEnd);
            // The handler fires once, when the whole storyboard ends, which means after the later
            // of the two animations.
            if(eventHandler != null) {
                sb.Completed += eventHandler;
            }
            rectangle.BeginStoryboard(sb);
        }

        /// <summary>
        /// Runs skipPage + 1 times. Each pass updates the current page's icon. A Completed status
        /// fills that page's line, and any other status resets it. Every pass except the last also
        /// advances pageIndex. Only the last line animation receives eventHandler. Example:
        /// pageIndex 1, skipPage 2, Completed updates pages 1, 2 and 3, and leaves pageIndex and
        /// showPageIndex at 3. isFinish is never passed, so completed labels become Regular.
        /// </summary>
        public void ProgressAnimationStart(int status, EventHandler eventHandler = null, int skipPage = 0)
        {
            for(int skipPageIndex = 0; skipPageIndex <= skipPage; skipPageIndex++) {
                ApplicationShowPageProgressImageChange(status);

                if(skipPageIndex == skipPage) {
                    if(status == (int)ProgressStatus.Completed) {
                        ApplicationLineColorChange((int)ProgressStatus.Working, eventHandler);
                    }
                    else {
                        ApplicationLineColorChange((int)ProgressStatus.Waiting, eventHandler);
                    }
                }
                else {
                    if(status == (int)ProgressStatus.Completed) {
                        ApplicationLineColorChange((int)ProgressStatus.Working);
                    }
                    else {
                        ApplicationLineColorChange((int)ProgressStatus.Waiting);
                    }
                    ApplicationPageIndex.pageIndex++;
                }
            }
            ApplicationPageIndex.showPageIndex = ApplicationPageIndex.pageIndex;
        }
    }
}
