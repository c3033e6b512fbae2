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
        }
    }
}
