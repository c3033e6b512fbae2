/*
 * String constants for the message box: NORDEVANMessageBoxOption holds the option values that
 * choose its icon, and SKMMEssageBoxButtonType holds strings for show's buttonType argument.
 */
using System.Windows;

namespace keymanagerV2win_ver2.Views {

    public class NORDEVANMessageBoxOption {
        public const string Info = "info";
        public const string Error = "error";
        public const string Warning = "warning";
    }

    public class SKMMEssageBoxButtonType {
        public const string OK = "OK";
        public const string CancelOK = "CancelOK";
        public const string Delete = "Delete";
        public const string Withdrown = "Withdrown";
        public const string YesNo = "YesNo";
        public const string EndContinue = "EndContinue";
        public const string GetDiag = "GetDiag";
    }

}
