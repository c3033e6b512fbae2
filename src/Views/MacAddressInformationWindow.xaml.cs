/*
 * Code-behind of the MacAddressInformationWindow window; its constructor only loads the XAML
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace keymanagerV2win_ver2.Views
{
    /// <summary>
    /// MacAddressInformationWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MacAddressInformationWindow : Window
    {
        public MacAddressInformationWindow()
        {
            InitializeComponent();
        }
    }
}
