/*
 * Shows a window with a version string. It takes a buffer from Connection, passes it to
 * ConfigWindowViewModel.getVersion, binds its text through a ProductInfo data context, and closes
 * on OK.
 */
using keymanagerV2win_ver2.Modules;
using keymanagerV2win_ver2.ViewModels;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace keymanagerV2win_ver2.Views
{
    /// <summary>
    /// LibraryWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class LibraryWindow : Window
    {
        public LibraryWindow()
        {
            InitializeComponent();
            StringBuilder version = new Connection().GetStringLength("version");
            ConfigWindowViewModel.getVersion(version);
            DataContext = new ProductInfo { Version = version.ToString() };
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
