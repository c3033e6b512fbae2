/*
 * Code-behind of the NotifyStartPage user control; the constructor only loads its XAML through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace keymanagerV2win_ver2.Views
{
    /// <summary>
    /// NotifyStartPage.xaml の相互作用ロジック
    /// </summary>
    public partial class NotifyStartPage : UserControl
    {
        public NotifyStartPage()
        {
            InitializeComponent();
        }
    }
}
