/*
 * Code-behind that gives InvitationTextBox focus with its text selected once the page is built, so
 * typing replaces any existing value.
 */
using keymanagerV2win_ver2.Modules;
using System;
using System.Windows;
using System.Windows.Controls;

namespace keymanagerV2win_ver2.Views
{
    /// <summary>
    /// Interaction logic for UsageProcedureInvitationPage.xaml
    /// </summary>
    public partial class UsageProcedureInvitationPage : UserControl
    {
        public UsageProcedureInvitationPage()
        {
            InitializeComponent();
            // Deferred until after the constructor returns.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                InvitationTextBox.Focus();
                InvitationTextBox.SelectAll();
            }));
        }
    }
}
