/*
 * Shows NORDEVANMessageBox with the first visible MainWindow or URLSchemeWindow as its owner. The
 * error variant is OK-only with the Error option. The select variant uses the Warning option with
 * the caller's buttons.
 */
using keymanagerV2win_ver2.Views;
using System.Linq;
using System.Windows;

namespace keymanagerV2win_ver2.Modules
{
    /// <summary>
    /// NORDEVANMessageBoxをメインウィンドウまたはURLスキームウィンドウを親として表示する
    /// </summary>
    public static class NORDEVANMessageBoxModule
    {
        public static MessageBoxResult MessageBoxShow(string title, string message, string option, string buttonType)
        {
            // The owner is null when neither window is visible, for example on a link error at
            // startup.
            Window owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => (w is MainWindow || w is URLSchemeWindow) && w.IsVisible);
            return new NORDEVANMessageBox().show(title, message, option, buttonType, owner);
        }

        public static void ErrorMessageBoxShow(string message)
        {
            MessageBoxShow("", message, NORDEVANMessageBoxOption.Error, SKMMEssageBoxButtonType.OK);
        }

        /// <summary>
        /// The parameters take message before title, the reverse of MessageBoxShow, which takes
        /// title first.
        /// </summary>
        public static MessageBoxResult SelectMessageBoxShow(string message, string title, string buttonType)
        {
            return MessageBoxShow(title, message, NORDEVANMessageBoxOption.Warning, buttonType);
        }
    }
}
