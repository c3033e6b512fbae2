/*
 * Code-behind for the confirmation page; its constructor only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;


namespace keymanagerV2win_ver2.Views
{
    /// <summary>
    /// ConfirmationPage.xaml の相互作用ロジック
    /// </summary>
    public partial class ConfirmationPage : UserControl
    {
        public ConfirmationPage()
        {
            InitializeComponent();
        }
    }
}
