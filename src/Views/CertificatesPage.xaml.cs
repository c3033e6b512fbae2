/*
 * Code-behind for a certificate list page whose handlers are wired from XAML. Mouse-wheel input
 * over the list is redirected to the nearest enclosing ScrollViewer. Popups take focus when opened
 * and close on Escape. On load, the widest title TextBlock among the realized list items is
 * published as the MaxLabelWidth resource. Clicks, Enter and Space on an item's toggle button pass
 * that item's CertificateListInfo to the CertificatesPageViewModel held in DataContext.
 */
using keymanagerV2win_ver2.ViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace keymanagerV2win_ver2.Views
{
    /// <summary>
    /// CertificatesPage.xaml の相互作用ロジック
    /// </summary>
    public partial class CertificatesPage : UserControl
    {
        public CertificatesPage()
        {
            InitializeComponent();
        }
        private void CertificateListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Only ListView senders are redirected; for any other sender the event is left
            // unhandled and continues normally.
            if (sender is ListView)
            {
                // 親のScrollViewerを探して、適切にスクロールさせます

                for (UIElement uiElement = sender as UIElement; null != uiElement; uiElement = VisualTreeHelper.GetParent(uiElement) as UIElement)
                {
                    // The walk starts at the ListView itself and climbs through VisualTreeHelper
                    // parents, so the ListView's own inner ScrollViewer, which is a descendant, is
                    // never chosen; the loop ends when a parent is missing or is not a UIElement.
                    if (uiElement is System.Windows.Controls.ScrollViewer)
                    {
                        // Delta is an int, so e.Delta / 3 is integer division: one forward notch
                        // of 120 gives 40 and moves the offset 40 units up toward zero, while a
                        // backward notch of -120 moves it 40 units down.
                        System.Windows.Controls.ScrollViewer scrollViewer = (System.Windows.Controls.ScrollViewer)uiElement;

                        // ListView内のスクロールを無視してスクロール
                        scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta / 3);
                        // Stops at the first ScrollViewer found; the event is handled, so the
                        // ListView does not scroll as well.
                        e.Handled = true;
                        return;
                    }
                }
            }

        }

        /// <summary>
        /// Moving focus into the popup's content when it opens lets key presses inside it bubble up
        /// to the popup, where pUp_KeyDown can react to Escape.
        /// </summary>
        private void pUp_Opened(object sender, EventArgs e)
        {
            (sender as System.Windows.Controls.Primitives.Popup).Child.Focus();
        }

        /// <summary>
        /// Escape closes the popup; other keys are ignored and left unhandled.
        /// </summary>
        private void pUp_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (Key.Escape == e.Key)
            {
                (sender as System.Windows.Controls.Primitives.Popup).IsOpen = false;
            }
        }
        /// <summary>
        /// Runs on Loaded, so only items whose containers already exist are measured;
        /// ContainerFromItem returns null for items without a generated container (for example
        /// virtualized ones), and those items are skipped.
        /// </summary>
        private void CertificateListView_Loaded(object sender, RoutedEventArgs e)
        {
            double maxLabelWidth = 0;
            foreach (var item in CertificateListView.Items)
            {
                ListViewItem lvi = (ListViewItem)CertificateListView.ItemContainerGenerator.ContainerFromItem(item);
                if (lvi != null)
                {
                    // ListView内のテキストが存在するTextBlockをすべて探し出す
                    ContentPresenter templatedParent = FindVisualChild<ContentPresenter>(lvi);
                    // FindName looks up the named elements in the template instance applied to
                    // this ContentPresenter; a name absent from the template yields null, and that
                    // label is skipped below.
                    DataTemplate dataTemplate = templatedParent.ContentTemplate;
                    TextBlock titleCN = (TextBlock)dataTemplate.FindName("titleCN", templatedParent);
                    TextBlock titleUserName = (TextBlock)dataTemplate.FindName("titleUserName", templatedParent);
                    TextBlock titleExpired = (TextBlock)dataTemplate.FindName("titleExpired", templatedParent);
                    TextBlock titleApplicationDate = (TextBlock)dataTemplate.FindName("titleApplicationDate", templatedParent);
                    TextBlock titleStarge = (TextBlock)dataTemplate.FindName("titleStarge", templatedParent);


                    if (titleCN != null)
                    {
                        // Measuring with infinite space gives each TextBlock its natural
                        // single-line width; the running maximum over all five labels in all
                        // measured rows is the result, e.g. widths 80, 120 and 95 give 120.
                        titleCN.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                        maxLabelWidth = Math.Max(maxLabelWidth, titleCN.DesiredSize.Width);
                    }
                    if (titleUserName != null)
                    {
                        titleUserName.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                        maxLabelWidth = Math.Max(maxLabelWidth, titleUserName.DesiredSize.Width);
                    }
                    if (titleExpired != null)
                    {
                        titleExpired.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                        maxLabelWidth = Math.Max(maxLabelWidth, titleExpired.DesiredSize.Width);
                    }
                    if (titleApplicationDate != null)
                    {
                        titleApplicationDate.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                        maxLabelWidth = Math.Max(maxLabelWidth, titleApplicationDate.DesiredSize.Width);
                    }
                    if (titleStarge != null)
                    {
                        titleStarge.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                        maxLabelWidth = Math.Max(maxLabelWidth, titleStarge.DesiredSize.Width);
                    }
                }
            }
            // Stored as a double in this control's resources, replacing any earlier value; if no
            // label was measured it is 0.
            Resources["MaxLabelWidth"] = maxLabelWidth;


        }

        /// <summary>
        /// Depth-first search that tests each child in index order and descends into it before
        /// moving to the next sibling; it returns the first match found, or null when there is
        /// none, and never tests obj itself.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject
        {
            // 子オブジェクト以下を再帰的に探索
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                if (child != null && child is childItem)
                {
                    return (childItem)child;
                }
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);

                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }
        /// <summary>
        /// リストアイテムでマウスクリックされた時に起動する関数
        /// 引数はsenderにトグルボタン、eにイベントデータが入る
        /// </summary>
        private void ToggleButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Runs in the preview phase, before the ToggleButton's own click handling; the event
            // is not marked handled, so the button still toggles afterwards. The button's
            // DataContext is the list item and is cast to CertificateListInfo.
            var toggleButton = sender as System.Windows.Controls.Primitives.ToggleButton;

            if (toggleButton != null)
            {
                ((CertificatesPageViewModel)DataContext).NotificationSettingButtonDelegate((Modules.CertificateListInfo)toggleButton.DataContext);
            }
        }

        /// <summary>
        /// リストアイテムでキー入力された時に起動する関数
        /// 引数はsenderにトグルボタン、eにイベントデータが入る
        /// </summary>
        private void ToggleButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {

            // Enter only notifies the view model; IsChecked is left unchanged and the event
            // continues.
            if (e.Key == Key.Enter)
            {
                var toggleButton = sender as System.Windows.Controls.Primitives.ToggleButton;

                if (toggleButton != null)
                {
                    ((CertificatesPageViewModel)DataContext).NotificationSettingButtonDelegate((Modules.CertificateListInfo)toggleButton.DataContext);
                }
            }
            // For Space the view model is notified and IsChecked is flipped here: true becomes
            // false, and null stays null because negating a null bool? gives null.
            if (e.Key == Key.Space)
            {
                var toggleButton = sender as System.Windows.Controls.Primitives.ToggleButton;

                if (toggleButton != null)
                {
                    ((CertificatesPageViewModel)DataContext).NotificationSettingButtonDelegate((Modules.CertificateListInfo)toggleButton.DataContext);

                    // if this event is not handled, IsChecked value will be update later
                    toggleButton.IsChecked = !toggleButton.IsChecked;
                    e.Handled = true;

                }
            }
        }

    }
}
