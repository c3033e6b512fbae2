/*
 * Code-behind of the URLSchemeWindow window, whose constructor only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace keymanagerV2win_ver2.Views
{
    /// <summary>
    /// URLSchemeWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class URLSchemeWindow : Window
    {
        public URLSchemeWindow()
        {
            InitializeComponent();
        }
    }
}
