/*
 * Code-behind of the UnApprovedPage user control; the constructor only loads its XAML via
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace keymanagerV2win_ver2.Views
{
    /// <summary>
    /// UnApprovedPage.xaml の相互作用ロジック
    /// </summary>
    public partial class UnApprovedPage : UserControl
    {
        public UnApprovedPage()
        {
            InitializeComponent();
        }
    }
}
