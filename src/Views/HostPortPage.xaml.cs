using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace keymanagerV2win_ver2.Views
{
    public partial class HostPortPage
    {
        public HostPortPage()
        {
            InitializeComponent();

            Dispatcher.BeginInvoke(new Action(() =>
            {//画面表示後フォーカス
                hostTextBox.Focus();
                hostTextBox.SelectAll();
            }));
        }

        private void portTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {//文字列検証
            var box = sender as TextBox;
            // Each assignment to Text raises this handler again, so every rewrite below must
            // settle to a value that the next call leaves as it is.
            box.Text = Regex.Replace(box.Text, @"\s", "");//空白除去
            if (int.TryParse(box.Text, out _))
            {//数字
                // Clamps the value to the port range 0 to 65535.
                if (int.Parse(box.Text) < 0) box.Text = "0";
                if (int.Parse(box.Text) > 65535) box.Text = "65535";
            }
            else
            {//数字以外
                box.Text = Regex.Replace(box.Text, @"[^0-9]", "");//数字以外は消す
                // Input with no digits left falls back to 443; digits too many for an int are
                // past the top of the port range.
                if (string.IsNullOrEmpty(box.Text) || box.Text.Equals(" ")) box.Text = "443";
                else if (!int.TryParse(box.Text, out _)) box.Text = "65535";
            }
        }
    }
}
