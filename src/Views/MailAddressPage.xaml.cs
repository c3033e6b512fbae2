/*
 * After construction, a queued dispatcher callback focuses the mail address text box and selects
 * all its text, so new input overwrites it.
 */
using System.Windows.Controls;

namespace keymanagerV2win_ver2.Views {
    /// <summary>
    /// MailAddressPage.xaml の相互作用ロジック
    /// </summary>
    public partial class MailAddressPage : UserControl {
        public MailAddressPage() {
            InitializeComponent();

            // initialize フォーカス
            this.Dispatcher.BeginInvoke((System.Action)(() => {
                MailAddressTextBox.Focus();
                MailAddressTextBox.SelectAll();
            }));
        }
    }
}
