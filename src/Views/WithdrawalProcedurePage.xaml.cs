/*
 * Code-behind of the WithdrawalProcedurePage user control; its constructor only loads the XAML
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace keymanagerV2win_ver2.Views
{
    /// <summary>
    /// WithdrawalProcedurePage.xaml の相互作用ロジック
    /// </summary>
    public partial class WithdrawalProcedurePage : UserControl
    {
        public WithdrawalProcedurePage()
        {
            InitializeComponent();
        }
    }
}
