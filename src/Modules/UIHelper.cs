/*
 * Provides two view helpers. FindChild searches the visual tree depth-first for an element of a
 * given type and Name. The LoadedCommand attached property runs a bound command each time its
 * element raises Loaded.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace keymanagerV2win_ver2.Modules
{
    /// <summary>
    /// ビジュアルツリー操作とビューからのコマンド実行の補助
    /// </summary>
    public static class UIHelper
    {
        /// <summary>
        /// 名前はコードで設定されるため、名前スコープではなくビジュアルツリーを深さ優先で探す
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            // A null parent ends the search with null.
            if (parent == null)
            {
                return null;
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                // Both the type and the Name must match; an element with the right name but the
                // wrong type is not returned, and its children are still searched.
                if (child is T found && child is FrameworkElement element && element.Name == childName)
                {
                    return found;
                }
                // A child's whole subtree is searched before the next sibling, so the first match
                // in that depth-first order wins.
                T result = FindChild<T>(child, childName);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// 要素の読み込み時に実行するコマンド（ビューのLoadedCommandにバインドする）
        /// </summary>
        public static readonly DependencyProperty LoadedCommandProperty =
            DependencyProperty.RegisterAttached("LoadedCommand", typeof(ICommand), typeof(UIHelper), new PropertyMetadata(null, OnLoadedCommandChanged));

        /// <summary>
        /// Getter required for the attached property to be used from XAML.
        /// </summary>
        public static ICommand GetLoadedCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(LoadedCommandProperty);
        }

        public static void SetLoadedCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(LoadedCommandProperty, value);
        }

        private static void OnLoadedCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // The Loaded handler is added only when the old value is null, so replacing one
            // command with another does not add a second handler.
            if (obj is FrameworkElement element && e.OldValue == null)
            {
                // The command is read when Loaded fires, so the current value runs, and a null
                // value does nothing.
                element.Loaded += (sender, args) => GetLoadedCommand(element)?.Execute(null);
            }
        }
    }
}
