/*
 * Code-behind of the WithdrawalProcedureResultPage user control; its constructor only loads the
 * XAML through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace keymanagerV2win_ver2.Views
{
    /// <summary>
    /// WithdrawalProcedureResultPage.xaml の相互作用ロジック
    /// </summary>
    public partial class WithdrawalProcedureResultPage : UserControl
    {
        public WithdrawalProcedureResultPage()
        {
            InitializeComponent();
        }
    }
}
