/*
 * Runs a headless certificate setup against a server. It checks the host connection and server
 * certificate, signs in with user ID and password, accepts an invitation code, submits the usage
 * procedure, and then shuts down the WPF application. Each step creates its own Connection and
 * passes StringBuilder buffers that the call fills with JSON or error text, which JsonConvert then
 * reads back. The steps share state through the static ApplicationStatus and the m_userInfo field,
 * so they must run in order: InvitationConnect sends the loginInfo that UserIDPasswordConnect
 * stored. A failing step logs the message, requests shutdown and returns false, which stops the
 * sequence.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Newtonsoft.Json;

namespace keymanagerV2win_ver2.Modules
{

    public class CertificateInstallProcess
    {
        /// <summary>
        /// Holds the parsed logon result from UserIDPasswordConnect, which is the only method here
        /// that reads it.
        /// </summary>
        private UserInfo m_userInfo;

        public void CertificateInstallStart()
        {
            // ホスト接続・証明書有効性確認
            Logger.AddLog(0, "NoUIMode Info : Start HostPortConnect");
            // Shutdown has already been requested inside a failing step, so returning here only
            // skips the remaining steps.
            if (!HostPortConnect()) return;
            Logger.AddLog(0, "NoUIMode Info : Finish HostPortConnect");
            // ユーザーID・パスワード認証
            Logger.AddLog(0, "NoUIMode Info : Start UserIDPasswordConnect");
            if (!UserIDPasswordConnect()) return;
            Logger.AddLog(0, "NoUIMode Info : Finish UserIDPasswordConnect");
            // 招待メール・メールアドレス認証
            Logger.AddLog(0, "NoUIMode Info : Start InvitationConnect");
            if (!InvitationConnect()) return;
            Logger.AddLog(0, "NoUIMode Info : Finish InvitationConnect");
            // 使用申請
            Logger.AddLog(0, "NoUIMode Info : Start UsageProcedureStart");
            UsageProcedureStart();
            Logger.AddLog(0, "NoUIMode Info : Finish UsageProcedureStart");

            // Reached whether UsageProcedureStart succeeded or failed, because that method returns
            // nothing. On failure Shutdown is therefore requested twice.
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// 宛先設定
        /// </summary>
        private bool HostPortConnect()
        {
            Connection connection = new Connection();

            // ホスト/ポート接続
            StringBuilder connErrorMessage = connection.GetStringLength("errorMessage");
            // UInt32.Parse throws unless port is a decimal number from 0 to 4294967295. The buffer
            // is parsed unconditionally on the next line, so it carries the result JSON in both
            // the connected and failed cases.
            connection.NoUIStartHostConnectionAndVerify(ApplicationStatus.host, UInt32.Parse(ApplicationStatus.port), connErrorMessage);

            ConnectResult connectResult = JsonConvert.DeserializeObject<ConnectResult>(connErrorMessage.ToString());
            if (!connectResult.isConnected)
            {
                Logger.AddLog(0, "NoUIMode Error : " + connectResult.message);
                System.Windows.Application.Current.Shutdown();
                return false;
            }
            // 認証局証明書インストール
            if (!connectResult.server_cert_verify.isVerified || !connectResult.server_cert_verify.isTrusted)
            {
                // Reached only when the server certificate is unverified or untrusted. A
                // certificate that is both verified and trusted skips the CA install and returns
                // true.
                StringBuilder errorMessage = connection.GetStringLength("errorMessage");
                bool ret = connection.NoUIVerifyAndInstallCACertification(ApplicationStatus.host, UInt32.Parse(ApplicationStatus.port), errorMessage);

                // Parsed before ret is checked so that its message is available for the failure
                // log.
                var installCACertificateResult = JsonConvert.DeserializeObject<InstallCACertificateResult>(errorMessage.ToString());
                if (!ret)
                {
                    Logger.AddLog(0, "NoUIMode Error : " + installCACertificateResult.message.ToString());
                    System.Windows.Application.Current.Shutdown();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// ユーザIDパスワード認証
        /// </summary>
        private bool UserIDPasswordConnect()
        {
            Connection connection = new Connection();

            StringBuilder errorMessage = connection.GetStringLength("errorMessage");
            StringBuilder logonInfo = connection.GetStringLength("logonInfo");

            IntPtr ptr = Marshal.SecureStringToGlobalAllocUnicode(ApplicationStatus.password);
            // Converts the SecureString into a plain string because the Connection calls take the
            // password as a string.
            string passwd = Marshal.PtrToStringUni(ptr);

            // パスワードに招待コード付けて送る準備
            string urlSchemeMode = ApplicationStatus.urlSchemeMode;
            // When urlSchemeMode is non-empty, the invitation code is appended to the password,
            // separated by tabs with a "1" in between. For example, "pw" and code "abc" become
            // "pw\t1\tabc". This combined string is also what the apply call receives.
            if (urlSchemeMode.Length > 0)
            {
                var tab = "\t";
                passwd += tab + "1" + tab + ApplicationStatus.invitationCode;
            }

            if (connection.NoUIStartUserPasswordConnection(ApplicationStatus.host, UInt32.Parse(ApplicationStatus.port), ApplicationStatus.userID, passwd, ApplicationStatus.strageLocation, logonInfo, errorMessage))
            {
                string userInfo = logonInfo.ToString();
                m_userInfo = JsonConvert.DeserializeObject<UserInfo>(userInfo);
                // The raw logon JSON is kept so that InvitationConnect can send it on.
                ApplicationStatus.loginInfo = logonInfo.ToString();
                ApplicationStatus.deviceNoteTitle = "";
                ApplicationStatus.deviceNoteValue = "";
                // The device note fields are cleared first, so values from an earlier run never
                // survive. Only a non-empty title turns the note on and copies the title and
                // value.
                ApplicationStatus.deviceNote = 0 < m_userInfo.deviceNoteTitle.Length;
                if (ApplicationStatus.deviceNote)
                {
                    ApplicationStatus.deviceNoteTitle = m_userInfo.deviceNoteTitle;
                    ApplicationStatus.deviceNoteValue = m_userInfo.deviceNoteValue;
                }

                //状態が申請可の場合は申請する
                if (m_userInfo.state.Equals("approved"))
                {
                    // An apply request is sent only when the state is exactly "approved". Two
                    // arguments are sent as empty strings, alongside the device note value set
                    // just above and urlSchemeThumbprint. The same logonInfo and errorMessage
                    // buffers are reused.
                    if (!connection.NoUIStartApplyConnection(ApplicationStatus.host, UInt32.Parse(ApplicationStatus.port), ApplicationStatus.userID, passwd, ApplicationStatus.strageLocation, "", "", ApplicationStatus.deviceNoteValue, ApplicationStatus.urlSchemeThumbprint, logonInfo, errorMessage))
                    {
                        Logger.AddLog(0, "NoUIMode Error : " + errorMessage.ToString());
                        System.Windows.Application.Current.Shutdown();
                        return false;
                    }
                }
            }
            else
            {
                Logger.AddLog(0, "NoUIMode Error : " + errorMessage.ToString());
                System.Windows.Application.Current.Shutdown();
                return false;
            }
            return true;
        }

        /// <summary>
        /// 招待メール認証
        /// </summary>
        private bool InvitationConnect()
        {
            Connection connection = new Connection();
            StringBuilder errorMessage = connection.GetStringLength("errorMessage");
            StringBuilder logonInfo = connection.GetStringLength("logonInfo");

            bool ret = connection.NoUIStartAcceptInvitation(
                ApplicationStatus.loginInfo,
                ApplicationStatus.invitationCode,
                logonInfo,
                errorMessage);
            // Parsed before ret is checked, but its fields are used only on success.
            var acceptInvitationInfo = JsonConvert.DeserializeObject<AcceptInvitationInfo>(logonInfo.ToString());
            if (ret)
            {
                ApplicationStatus.deviceNoteTitle = "";
                ApplicationStatus.deviceNoteValue = "";
                // Uses the same reset-then-copy pattern as UserIDPasswordConnect, so the
                // invitation's device note replaces the one taken from the logon.
                ApplicationStatus.deviceNote = 0 < acceptInvitationInfo.deviceNoteTitle.Length;
                if (ApplicationStatus.deviceNote)
                {
                    ApplicationStatus.deviceNoteTitle = acceptInvitationInfo.deviceNoteTitle;
                    ApplicationStatus.deviceNoteValue = acceptInvitationInfo.deviceNoteValue;
                }
            }
            else
            {
                Logger.AddLog(0, "NoUIMode Error : " + errorMessage.ToString());
                System.Windows.Application.Current.Shutdown();
                return false;
            }
            return true;
        }

        /// <summary>
        /// 使用申請処理
        /// </summary>
        private void UsageProcedureStart()
        {
            Connection connection = new Connection();
            StringBuilder errorMessage = connection.GetStringLength("errorMessage");

            string host = ApplicationStatus.host;
            string userID = ApplicationStatus.userID;
            bool strageLocation = ApplicationStatus.strageLocation;

            RequestManager rm = RequestManager.Instance();
            // Fetches the stored request from the RequestManager singleton, keyed by host, user ID
            // and storage location.
            RequestInfo reqInfo = rm.GetRequestInfo(host, userID, strageLocation);

            IntPtr ptr = Marshal.SecureStringToGlobalAllocUnicode(ApplicationStatus.password);
            string passwd = Marshal.PtrToStringUni(ptr);

            // On failure the method logs the error and requests shutdown, but it still returns
            // normally to the caller.
            if (!connection.NoUIStartProcedurePlus(reqInfo, passwd, errorMessage))
            {
                Logger.AddLog(0, "NoUIMode Error : " + errorMessage.ToString());
                System.Windows.Application.Current.Shutdown();
            }
        }
    }
}
