using System.Windows;
using System.Windows.Controls;

namespace keymanagerV2win_ver2.Views
{
    /// <summary>
    /// WithdrawalLoginPage.xaml の相互作用ロジック
    /// </summary>
    public partial class WithdrawalLoginPage : UserControl
    {
        public WithdrawalLoginPage()
        {
            InitializeComponent();
        }
    }
}
