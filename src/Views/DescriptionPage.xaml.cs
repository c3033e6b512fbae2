/*
 * Focuses the description box once the page is shown and selects its text, so typing replaces it.
 */
using keymanagerV2win_ver2.Modules;
using System;
using System.Windows;
using System.Windows.Controls;

namespace keymanagerV2win_ver2.Views
{
    public partial class DescriptionPage
    {
        public DescriptionPage()
        {
            InitializeComponent();

            Dispatcher.BeginInvoke(new Action(() =>
            {//画面表示後フォーカス
                if (string.IsNullOrEmpty(ApplicationStatus.deviceNoteValue))
                {//初期値を入力させたい場合
                    // Going through a non-empty value makes clearing a real text change, even when
                    // the box is already empty.
                    DescriptionTextBox.Text = "Text";
                    DescriptionTextBox.Text = "";
                }
                DescriptionTextBox.Focus();
                DescriptionTextBox.SelectAll();
            }));
        }
    }
}
