/*
 * Hooks the Completed events of the next-slide and previous-slide storyboards kept in this
 * dictionary's transition templates, plus a state-change event on the previous-slide one. When a
 * slide finishes, it adds a single acrylic ContentControl overlay to the main window grid if a
 * page dock panel or the certificates page is present. It then clears the content template of the
 * main content control. When the previous-slide clock changes state and neither page is present,
 * the overlay is removed. The _acrylicPanel field is the state shared by both handlers.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using keymanagerV2win_ver2.Modules;
using keymanagerV2win_ver2.Views;

namespace keymanagerV2win_ver2.ResourceDictionaries
{
    /// <summary>
    /// MainFrameResourceのイベントハンドラ定義用のpartialクラス
    /// </summary>
    public partial class MainFrameResource
    {
        /// <summary>
        /// Overlay created by Storyboard_Completed; non-null means it has been added to
        /// MainWindowGrid, which keeps it from being added twice and lets Storyboard_Started find
        /// it to remove.
        /// </summary>
        private ContentControl _acrylicPanel;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MainFrameResource()
        {
            // InitializeComponent must run first so that the DataTemplates and their storyboard
            // resources exist before the indexer looks them up.
            InitializeComponent();
            ((Storyboard)((DataTemplate)this["NextSlideTransition"]).Resources["NextSlideStoryboard"]).Completed += Storyboard_Completed;

            var storyboard = (Storyboard)((DataTemplate)this["PrevSlideTransition"]).Resources["PrevSlideStoryboard"];
            storyboard.Completed += Storyboard_Completed;
            // CurrentStateInvalidated fires whenever the clock's state changes, including when it
            // begins, so the overlay check runs at the start of a backward slide; only the
            // previous-slide storyboard gets this handler.
            storyboard.CurrentStateInvalidated += Storyboard_Started;
        }
        /// <summary>
        /// App.Windows.MainWindowにあるMainFrame.MainThemeの背景画像・
        /// クリアボタン・<br/>
        /// ページ進捗画面の削除
        /// </summary>
        public void Storyboard_Completed(object sender, EventArgs e)
        {
            var ts = (Storyboard)((ClockGroup)sender).Timeline;
            var name = ts.Name;

            // メニュー系ページではAcril Panelは不要
            var panel = UIHelper.FindChild<ApplicationPageDockPanel>(Application.Current.MainWindow, "ApplicationDockPanel");   // ページ進捗画像Panel
            var certificates = UIHelper.FindChild<CertificatesPage>(Application.Current.MainWindow, "CertificatesPageUserControl");// 証明書選択ページ
            var window = (MainWindow)Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w is MainWindow);
            var mainWindowGrid = (Grid)window.FindName("MainWindowGrid");
            // The overlay is added only while one of these pages is found in the main window.
            if (panel != null || certificates != null)
            {
                if (_acrylicPanel == null)
                {
                    // The style is loaded from the CommonStyleResource dictionary by pack URI each
                    // time a new overlay is built.
                    var contentControlStyleDic = new ResourceDictionary
                    {
                        Source = new Uri("pack://application:,,,/Resources/CommonStyleResource.xaml", UriKind.Absolute)
                    };
                    var contentControlStyle = (Style)contentControlStyleDic["FWMainContentBackgroundAcrylicStyle"];
                    // IsEnabled is false and the z-index is 1, so the overlay draws above children
                    // left at the default z-index of 0.
                    _acrylicPanel = new ContentControl
                    {
                        Name = "Acril",
                        Style = contentControlStyle,
                        IsEnabled = false
                    };
                    // パネルのZ-Index設定
                    Panel.SetZIndex(_acrylicPanel, 1);
                    // パネルを追加
                    mainWindowGrid.Children.Add(_acrylicPanel);
                }
            }
            var contentControl = (ContentControl)window.MainWindowContentControl.FindName("MainWindowContentControl");
            // Clearing ContentTemplate removes the transition template from the content control
            // once the slide has finished.
            contentControl.ContentTemplate = null;
        }

        public void Storyboard_Started(object sender, EventArgs e)
        {
            var panel = UIHelper.FindChild<ApplicationPageDockPanel>(Application.Current.MainWindow, "ApplicationDockPanel");   // ページ進捗画像Panel
            var certificates = UIHelper.FindChild<CertificatesPage>(Application.Current.MainWindow, "CertificatesPageUserControl");// 証明書選択ページ
            var window = (MainWindow)Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w is MainWindow);
            var mainWindowGrid = (Grid)window.FindName("MainWindowGrid");
            if (certificates == null && panel == null && _acrylicPanel != null)
            {
                mainWindowGrid.Children.Remove(_acrylicPanel);
                _acrylicPanel = null;
            }
        }
    }
}
