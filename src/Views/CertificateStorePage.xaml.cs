/*
 * Sets up the certificate store choice page: after construction, focus goes to the user store
 * radio button, or to the machine store button when the user one is disabled. Pressing Return on a
 * radio button checks it, so a store can be picked from the keyboard alone.
 */
using keymanagerV2win_ver2.Modules;
using System;
using System.Windows.Input;


namespace keymanagerV2win_ver2.Views
{
    public partial class CertificateStorePage
    {
        public CertificateStorePage()
        {
            InitializeComponent();
            Dispatcher.BeginInvoke(new Action(() =>
            {//最初からタブキーのみで操作できるようにする
                if (CertificateStorePageUserButton.IsEnabled)
                {
                    CertificateStorePageUserButton.Focus();
                }
                else
                {
                    CertificateStorePageMachineButton.Focus();
                }
            }));
        }

        private void CertificateStorePageRadioButton_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (sender == CertificateStorePageUserButton)
                {
                    CertificateStorePageUserButton.IsChecked = true;
                }
                else
                {
                    // Any sender other than the user button is taken to be the machine button.
                    CertificateStorePageMachineButton.IsChecked = true;
                }
            }
        }
    }
}
