/*
 * Code-behind that, once the page is built, resets the description box when no device note is
 * stored, then focuses it with all text selected.
 */
using keymanagerV2win_ver2.Modules;
using System;
using System.Windows;
using System.Windows.Controls;

namespace keymanagerV2win_ver2.Views
{
    /// <summary>
    /// Interaction logic for UsageProcedureDescriptionPage.xaml
    /// </summary>
    public partial class UsageProcedureDescriptionPage : UserControl
    {
        public UsageProcedureDescriptionPage()
        {
            InitializeComponent();
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Writing a non-empty value then clearing it makes Text change twice, even if it
                // was already empty.
                if (String.IsNullOrEmpty(ApplicationStatus.deviceNoteValue))
                {
                    //プレースホルダー機能がエラーを吐くため
                    DescriptionTextBox.Text = "Text";
                    DescriptionTextBox.Text = "";
                }


                DescriptionTextBox.Focus();
                DescriptionTextBox.SelectAll();
            }));
        }
    }
}
