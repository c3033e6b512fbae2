/*
 * After construction, a queued dispatcher callback focuses the reason text box and selects all its
 * text, so new input overwrites whatever is there.
 */
using System.Windows.Controls;

namespace keymanagerV2win_ver2.Views {
    /// <summary>
    /// ReasonRequestPage.xaml の相互作用ロジック
    /// </summary>
    public partial class ReasonRequestPage : UserControl {
        public ReasonRequestPage() {
            InitializeComponent();

            // initialize フォーカス
            this.Dispatcher.BeginInvoke((System.Action)(() => {
                ReasonTextBox.Focus();
                ReasonTextBox.SelectAll();
            }));
        }
    }
}
