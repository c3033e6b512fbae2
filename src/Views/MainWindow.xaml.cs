/*
 * Loads the main window's XAML. On a click of the config button, it passes ConfigWindow as the
 * type argument to WindowManager.ShowOrActivate.
 */
using System.Windows;
using System.Windows.Controls;
using keymanagerV2win_ver2.Modules;

namespace keymanagerV2win_ver2.Views
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 設定ボタン押下時に設定画面を表示する
        /// </summary>
        private void ConfigButton_Click(object sender, RoutedEventArgs e)
        {
            WindowManager.ShowOrActivate<ConfigWindow>();
        }
    }
}
