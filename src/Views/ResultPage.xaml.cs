/*
 * Code-behind of the ResultPage user control, whose constructor only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace keymanagerV2win_ver2.Views
{
    /// <summary>
    /// ResultPage.xaml の相互作用ロジック
    /// </summary>
    public partial class ResultPage : UserControl
    {
        public ResultPage()
        {
            InitializeComponent();
        }
    }
}
