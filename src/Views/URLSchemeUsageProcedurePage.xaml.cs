/*
 * Code-behind of the URLSchemeUsageProcedurePage user control; its constructor only loads the XAML
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace keymanagerV2win_ver2.Views
{
    /// <summary>
    /// URLSchemeUsageProcedurePage.xaml の相互作用ロジック
    /// </summary>
    public partial class URLSchemeUsageProcedurePage : UserControl
    {
        public URLSchemeUsageProcedurePage()
        {
            InitializeComponent();
        }
    }
}
