/*
 * On each password change, copies the PasswordBox's SecureString to the view model and to
 * ApplicationStatus.password. It then enables the view model's Next button only if
 * ApplicationStatus holds a non-empty user ID and a non-empty password.
 */
using keymanagerV2win_ver2.Modules;
using keymanagerV2win_ver2.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace keymanagerV2win_ver2.Views
{
    /// <summary>
    /// WithdrawalLoginPage.xaml の相互作用ロジック
    /// </summary>
    public partial class WithdrawalLoginPage : UserControl
    {
        public WithdrawalLoginPage()
        {
            InitializeComponent();
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // The DataContext is expected to be a WithdrawalLoginPageViewModel; any other type
            // gives null here, and reading _isProcessing on the next line then fails.
            WithdrawalLoginPageViewModel viewModel = this.DataContext as WithdrawalLoginPageViewModel;
            // Input made during processing is ignored, as on the other login pages.
            if (viewModel._isProcessing) { return; }
            PasswordBox passwordBox = (PasswordBox)sender;
            viewModel.SecurePassword = passwordBox.SecurePassword;
            // The withdrawal reads the password from ApplicationStatus.
            ApplicationStatus.password = passwordBox.SecurePassword;
            // Both the user ID and the password length are checked, so emptying the box turns Next
            // off even when a user ID is set.
            if (!String.IsNullOrEmpty(ApplicationStatus.userID) && ApplicationStatus.password != null && ApplicationStatus.password.Length > 0)
            {
                viewModel.IsNextButtonEnabled.Value = true;
            }
            else
            {
                viewModel.IsNextButtonEnabled.Value = false;
            }
        }
    }
}
