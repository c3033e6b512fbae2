/*
 * After construction, a queued dispatcher callback focuses the invitation text box and selects its
 * contents, so typing replaces any existing text.
 */
using System.Windows.Controls;

namespace keymanagerV2win_ver2.Views {
    /// <summary>
    /// InvitationPage.xaml の相互作用ロジック
    /// </summary>
    public partial class InvitationPage : UserControl {

        public InvitationPage() {
            InitializeComponent();

            // initialize フォーカス
            this.Dispatcher.BeginInvoke((System.Action)(() => {
                InvitationTextBox.Focus();
                InvitationTextBox.SelectAll();
            }));
        }
    }
}
