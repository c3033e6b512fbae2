/*
 * Writes application log lines through a native logging function, building UI, button-click and
 * screen-transition messages from resource format strings before passing them on with a numeric
 * level. Every public method ends in the same native call, so the layout of each message is
 * decided by the resource templates rather than here.
 */
using System;
using System.Runtime.InteropServices;

namespace keymanagerV2win_ver2.Modules
{
    public static class Logger
    {
        private const string HostPortPageName = "HostPortPage";
        private const string CertificateDownloadPageName = "CertificateDownloadPage";
        private const string CertificateStorePageName = "CertificateStorePage";
        private const string IdentificationPageName = "IdentificationPage";
        private const string MailAddressPageName = "MailAddressPage";
        private const string ReasonRequestPageName = "ReasonRequestPage";
        private const string DescriptionPageName = "DescriptionPage";
        private const string ConfirmationPageName = "ConfirmationPage";
        private const string ResultPageName = "ResultPage";
        private const string InvitationPageName = "InvitationPage";
        private const string UsageProcedureStartPageName = "UsageProcedureStartPage";
        private const string UsageProcedurePageName = "UsageProcedurePage";
        private const string UsageProcedureLoginPageName = "UsageProcedureLoginPage";
        private const string UsageProcedureResultPageName = "UsageProcedureResultPage";
        private const string WithdrawalLoginPageName = "WithdrawalLoginPage";
        private const string WithdrawalProcedurePageName = "WithdrawalProcedurePage";
        private const string WithdrawalResultPageName = "WithdrawalResultPage";
        private const string NotifyStartPageName = "NotifyStartPage";
        private const string IndicaterPageName = "IndicaterPage";

        /// <summary>
        /// Native entry point that the methods below funnel into; the level is passed through
        /// unchecked and the string uses the default platform-invoke marshalling.
        /// </summary>
        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void addLog(UInt32 tl_level, string tc_pszMessage);

        /// <summary>
        /// Formats page, obj and action into logUIFormat as its first three arguments; the template
        /// decides where each appears in the final line.
        /// </summary>
        public static void AddUILog(UInt32 level, string page, string obj, string action)
        {
            string message = string.Format(Properties.Resources.logUIFormat, page, obj, action);
            addLog(level, message);
        }

        /// <summary>
        /// Same template as AddUILog, with the action fixed to the button-click resource text and
        /// the level fixed at 0.
        /// </summary>
        public static void AddButtonClickLog(string page, string obj)
        {
            string message =
                string.Format(Properties.Resources.logUIFormat, page, obj, Properties.Resources.logOperationButtonClick);
            addLog(0, message);
        }
        /// <summary>
        /// Level 0 line built from logScreenTransitionFormat, with page and nextPage as its two
        /// arguments.
        /// </summary>
        public static void AddScreenTransitionLog(string page, string nextPage)
        {
            string message =
                string.Format(Properties.Resources.logScreenTransitionFormat, page, nextPage);
            addLog(0, message);
        }
        /// <summary>
        /// Status 0 prepends "Start" and 1 prepends "Finish" with no separator, so "Load" becomes
        /// "StartLoad"; any other status logs the message unchanged, always at level 3.
        /// </summary>
        public static void DebugLog(string message, int status)
        {
            string writeMessage = message;

            if(status == 0)
            {
                writeMessage = "Start" + message;
            }
            else if (status == 1)
            {
                writeMessage = "Finish" + message;
            }
            addLog(3, writeMessage);
        }
        public static void AddLog(UInt32 level, string message)
        {
            addLog(level, message);
        }
        private static string OperationPage(string displayName)
        {
            return "";
        }
    }
}
