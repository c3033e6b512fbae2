/*
 * Code-behind that puts keyboard focus on CertificateStorePageUserButton once the page is built.
 */
using keymanagerV2win_ver2.Modules;
using System;
using System.Windows;
using System.Windows.Controls;

namespace keymanagerV2win_ver2.Views
{
    /// <summary>
    /// Interaction logic for URLSchemeCertificateStorePage.xaml
    /// </summary>
    public partial class URLSchemeCertificateStorePage : UserControl
    {
        public URLSchemeCertificateStorePage()
        {
            InitializeComponent();
            // Queued on the dispatcher so focus runs after the constructor returns, not
            // mid-initialization.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                CertificateStorePageUserButton.Focus();
            }));
        }
    }
}
