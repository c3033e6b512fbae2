/*
 * Code-behind of the SystemInformationWindow window; its constructor only loads the XAML through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace keymanagerV2win_ver2.Views
{
    /// <summary>
    /// SystemInformationWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SystemInformationWindow : Window
    {
        public SystemInformationWindow()
        {
            InitializeComponent();
        }
    }
}
