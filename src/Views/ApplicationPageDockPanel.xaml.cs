/*
 * Code-behind of the ApplicationPageDockPanel user control; it only loads its XAML through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace keymanagerV2win_ver2.Views
{
    /// <summary>
    /// ApplicationPageDockPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class ApplicationPageDockPanel : UserControl
    {
        public ApplicationPageDockPanel()
        {
            InitializeComponent();
        }
    }
}
