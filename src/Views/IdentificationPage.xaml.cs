/*
 * Code-behind for the identification page: it focuses the user ID box, or the password box when
 * that box is disabled, and copies every password edit into the view model and the shared
 * application status to enable or disable Next.
 */
using System.Windows.Controls;
using keymanagerV2win_ver2.ViewModels;

namespace keymanagerV2win_ver2.Views {
    /// <summary>
    /// IdentificationPage.xaml の相互作用ロジック
    /// </summary>
    public partial class IdentificationPage : UserControl {
        public IdentificationPage() {
            InitializeComponent();

            // initialize フォーカス
            this.Dispatcher.BeginInvoke((System.Action)(() => {
                if (UserIDTextBox.IsEnabled) {
                    UserIDTextBox.Focus();
                    UserIDTextBox.SelectAll();
                }
                else {
                    IdentificationPagePasswordbox.Focus();
                    IdentificationPagePasswordbox.SelectAll();
                }
                
            }));
        }


        private void PasswordBox_PasswordChanged(object sender, System.Windows.RoutedEventArgs e) {
            // This method is called when the password box is changed.
   
            var vm = this.DataContext as IdentificationPageViewModel;
            // Edits made while the view model is processing are ignored entirely, which leaves
            // both stored passwords and the button state unchanged.
            if(vm._isProcessing) return;
            PasswordBox box = (PasswordBox)sender;
            vm.SecurePassword = box.SecurePassword;

            Modules.ApplicationStatus.password = box.SecurePassword;

            // The user ID is read from the shared status, not from the text box, so an empty
            // stored ID keeps Next disabled even after a password is typed.
            if (!string.IsNullOrEmpty(Modules.ApplicationStatus.userID) && Modules.ApplicationStatus.password != null && Modules.ApplicationStatus.password.Length > 0) {
                vm.IsNextButtonEnabled.Value = true;
            }  else {
                vm.IsNextButtonEnabled.Value = false;
            }
        }

    }


}
