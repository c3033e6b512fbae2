/*
 * Code-behind for a settings window with a close button and dragging by the left mouse button. A
 * TextBox handler keeps numeric input between 1 and 120 inclusive.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Text.RegularExpressions;
using System.Windows.Input;



namespace keymanagerV2win_ver2.Views
{
    public partial class ConfigWindow : Window
    {

        public ConfigWindow()
        {

            InitializeComponent();

        }

        private void ConfigCloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove keeps the window following the mouse until the left button is released.
            DragMove();
        }

        /// <summary>
        /// Clamps the text to 1..120: "0" or "-5" becomes "1", "500" becomes "120", and "abc"
        /// becomes "1". Each assignment to Text raises TextChanged again, so the handler re-runs on
        /// the corrected text, which then passes unchanged.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox target = sender as TextBox;
            Int32 tempInt;
            if (Int32.TryParse(target.Text, out tempInt))
            {
                if (Int32.Parse(target.Text) < 1)
                {
                    target.Text = "1";
                }
                if (Int32.Parse(target.Text) > 120)
                {
                    target.Text = "120";
                }
            }
            else//数値でない場合の挙動
            {
                // Removes every character except digits (for example "1.5" becomes "15").
                target.Text = Regex.Replace(target.Text, @"[^0-9]", "");
                // An empty result is replaced with "1", so the box never stays empty; digits too
                // many for an Int32 are past the upper bound.
                if (String.IsNullOrEmpty(target.Text) || target.Text.Equals(" "))
                {
                    target.Text = "1";
                }
                else if (!Int32.TryParse(target.Text, out tempInt))
                {
                    target.Text = "120";
                }
            }
        }

    }
}
