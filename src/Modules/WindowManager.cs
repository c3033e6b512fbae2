/*
 * Keeps at most one window of each type open through this method, bringing an existing instance to
 * the front instead of opening a duplicate.
 */
using System.Linq;
using System.Windows;

namespace keymanagerV2win_ver2.Modules
{
    /// <summary>
    /// ウィンドウの管理
    /// </summary>
    public static class WindowManager
    {
        /// <summary>
        /// ウィンドウ表示
        /// </summary>
        public static void ShowOrActivate<TWindow>() where TWindow : Window, new()
        {
            // Takes the first open window of exactly type TWindow or a subclass. A new one is
            // constructed and shown only when none exists.
            var window = Application.Current.Windows.OfType<TWindow>().FirstOrDefault();
            if (null == window)
            {
                window = new TWindow();
                window.Show();
            }
            else
            {
                window.Activate();
            }
        }
    }
}
