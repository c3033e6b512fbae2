/*
 * Code-behind of the URLSchemeResultPage user control; the constructor only loads its XAML via
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace keymanagerV2win_ver2.Views
{
    /// <summary>
    /// URLSchemeResultPage.xaml の相互作用ロジック
    /// </summary>
    public partial class URLSchemeResultPage : UserControl
    {
        public URLSchemeResultPage()
        {
            InitializeComponent();
        }
    }
}
