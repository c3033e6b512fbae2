/*
 * Code-behind of the UsageProcedureStartPage user control; its constructor only loads the XAML
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace keymanagerV2win_ver2.Views
{
    /// <summary>
    /// UsageProcedureStartPage.xaml の相互作用ロジック
    /// </summary>
    public partial class UsageProcedureStartPage : UserControl
    {
        public UsageProcedureStartPage()
        {
            InitializeComponent();
        }
    }
}
