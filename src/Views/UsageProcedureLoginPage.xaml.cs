/*
 * Code-behind for a login page: it focuses and selects the password box, mirrors each password
 * change into the view model and ApplicationStatus.password, and enables Next from that state.
 */
using keymanagerV2win_ver2.Modules;
using keymanagerV2win_ver2.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace keymanagerV2win_ver2.Views
{
    /// <summary>
    /// Interaction logic for UsageProcedureLoginPage.xaml
    /// </summary>
    public partial class UsageProcedureLoginPage : UserControl
    {
        public UsageProcedureLoginPage()
        {
            InitializeComponent();
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                UsageProcedurePasswordBox.Focus();
                UsageProcedurePasswordBox.SelectAll();
            }));
        }

        /// <summary>
        /// For example, with userID set, one typed character enables Next, while clearing the box
        /// or an empty userID disables it.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            UsageProcedureLoginPageViewModel viewModel = this.DataContext as UsageProcedureLoginPageViewModel;
            // While processing, edits are ignored, so the stored password and button state stay as
            // they were before processing began.
            if (viewModel._isProcessing) { return; }
            PasswordBox passwordBox = (PasswordBox)sender;
            viewModel.SecurePassword = passwordBox.SecurePassword;
            ApplicationStatus.password = passwordBox.SecurePassword;
            // メルアドとパスワードの入力チェック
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
