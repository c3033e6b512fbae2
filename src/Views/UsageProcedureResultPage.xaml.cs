/*
 * Code-behind of the UsageProcedureResultPage user control; its constructor only loads the XAML
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace keymanagerV2win_ver2.Views
{
    /// <summary>
    /// UsageProcedureResultPage.xaml の相互作用ロジック
    /// </summary>
    public partial class UsageProcedureResultPage : UserControl
    {
        public UsageProcedureResultPage()
        {
            InitializeComponent();
        }
    }
}
