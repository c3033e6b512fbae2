/*
 * Code-behind for the page indicator control; its constructor only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace keymanagerV2win_ver2.Views
{
    /// <summary>
    /// CertificatesPageIndicator.xaml の相互作用ロジック
    /// </summary>
    public partial class CertificatesPageIndicator : UserControl
    {
        public CertificatesPageIndicator()
        {
            InitializeComponent();
        }
    }
}
