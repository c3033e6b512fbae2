/*
 * Wraps the native KeyManagerCtrl.dll so the rest of the application can connect to a host, log
 * on, apply for and register certificate requests, and install CA certificates. Every native call
 * returns its results by writing into StringBuilder buffers the caller supplies, sized either by
 * fixed path capacities or by lengths the library reports through getStringLength and
 * getRequestInfoLength_byIndex. The async methods move each blocking native call onto a worker
 * thread with Task.Run, and the NoUI methods repeat the same steps synchronously on the caller's
 * thread. CA installation always runs download, then RemoveSignature to unwrap the signed profile
 * into a plist file, then the native install step that reads that plist.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows;
using System.Runtime.Remoting.Messaging;
using System.IO;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;

namespace keymanagerV2win_ver2.Modules
{
    /// <summary>
    /// Has no fields, so instances are interchangeable; all state lives inside the native library
    /// and in the files it writes, and each method reaches it only through the extern calls below.
    /// </summary>
    class Connection
    {
        /// <summary>
        /// Callback that native code can invoke with two wide-string path buffers; the Plus
        /// procedures bind it to RemoveSignature so the library can have a signed file unwrapped
        /// into a plist mid-operation.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void RemoveSignature_delegate([MarshalAs(UnmanagedType.LPWStr)] StringBuilder path_mobileconfig, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder path_plist);
        /// <summary>
        /// Callback whose int return is a WPF MessageBoxResult cast to int; the Plus procedures
        /// bind it to the MessageBox method.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int MessageBox_delegate([MarshalAs(UnmanagedType.LPWStr)] StringBuilder sbParameter);

        /// <summary>
        /// Plain string parameters and StringBuilders without MarshalAs are marshalled as ANSI,
        /// because DllImport defaults to CharSet.Ansi, while LPWStr buffers are UTF-16. The bool
        /// return is read as a 4-byte Win32 BOOL. The error pointer is passed through untouched.
        /// </summary>
        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool connectHost(string tc_pszHost, uint tl_nPort,
                                              IntPtr tul_pnError, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder tc_pszMessage);

        /// <summary>
        /// Fills the two path buffers with locations of downloaded files; callers size each at 260
        /// characters and hand the same buffers on to RemoveSignature and then to an install
        /// function.
        /// </summary>
        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool downloadCACertificate(string tc_pszHost, uint tl_nPort,
                                                        [MarshalAs(UnmanagedType.LPWStr)] StringBuilder tc_pszPath_signedData,
                                                        [MarshalAs(UnmanagedType.LPWStr)] StringBuilder tc_pszPath_plist,
                                                        [MarshalAs(UnmanagedType.LPWStr)] StringBuilder tc_pszMessage);

        /// <summary>
        /// Reads the plist path that RemoveSignature has just rewritten, so it must only be called
        /// after that step.
        /// </summary>
        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool installCACertificateFromPlist([MarshalAs(UnmanagedType.LPWStr)] StringBuilder tc_pszPath_signedData,
                                                                [MarshalAs(UnmanagedType.LPWStr)] StringBuilder tc_pszPath_plist,
                                                                [MarshalAs(UnmanagedType.LPWStr)] StringBuilder tc_pszMessage);

        /// <summary>
        /// tc_pszLogonInfo carries no MarshalAs, so it is an ANSI buffer while the message buffer
        /// is UTF-16; the native side has to write each in the matching width.
        /// </summary>
        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool logon(string tc_pszHost, uint tl_nPort, string tc_pszUsername, string tc_pszPassword, bool tl_fUseLocalMachineStore,
                                        StringBuilder tc_pszLogonInfo, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder tc_pszMessage);

        /// <summary>
        /// The status buffer is likewise an ANSI buffer, unlike the wide message buffer.
        /// </summary>
        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool applyRequest(string tc_pszHost, uint tl_nPort, string tc_pszUsername, string tc_pszPassword, bool tl_fUseLocalMachineStore,
                                               string tc_pszMailAddress, string tc_pszDescription, string tc_pszdeviceNote, string tc_pszCertificateID, StringBuilder tl_pStatus_RQ,
                                               [MarshalAs(UnmanagedType.LPWStr)] StringBuilder tc_pszMessage);

        /// <summary>
        /// The two delegates reach native code as function pointers, so during this call the
        /// library can call back into managed RemoveSignature and MessageBox on the same thread
        /// that made the call.
        /// </summary>
        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool entryDevicePlus(string tc_pszRequestID, string tc_pszPassword,
                                                  [MarshalAs(UnmanagedType.FunctionPtr)] RemoveSignature_delegate removeSignature,
                                                  [MarshalAs(UnmanagedType.FunctionPtr)] MessageBox_delegate messageBox,
                                                  [MarshalAs(UnmanagedType.LPWStr)] StringBuilder tc_pszMessage);

        /// <summary>
        /// Same registration as entryDevicePlus but without callbacks, so the library can neither
        /// ask for a signature to be removed nor show a dialog.
        /// </summary>
        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool entryDevice(string tc_pszRequestID, string tc_pszPassword,
                                              [MarshalAs(UnmanagedType.LPWStr)] StringBuilder tc_pszMessage);

        /// <summary>
        /// Number of request entries held by the library; callers take count minus one as the index
        /// of the last entry.
        /// </summary>
        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern long getRequestInfoCount();

        /// <summary>
        /// Must be called with the same index before getRequestInfo_byIndex, because its result
        /// becomes the capacity of the buffer that call fills.
        /// </summary>
        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern long getRequestInfoLength_byIndex(uint tl_index);

        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void getRequestInfo_byIndex(uint tl_index, StringBuilder tc_pszCertificateInfo);

        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern long getRequestInfoLength(string tc_pszRequestID);

        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void getRequestInfo(string tc_pszRequestID,
                                                 StringBuilder tc_pszRequestInfo);

        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool confirmRequest(string tc_pszRequestID, string tc_pszPassword,
                                                 StringBuilder tc_pszLogonInfo, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder tc_pszMessage);

        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool dropRequest(string tc_pszRequestID, string tc_pszPassword, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder tc_pszMessage);

        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool deleteRequest(string tc_pszRequestID, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder tc_pszMessage);

        /// <summary>
        /// Returns the buffer capacity the library needs for a named result; the keys used here are
        /// "errorMessage", "certDetail" and "customConf".
        /// </summary>
        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int getStringLength(string tc_pszKey);

        /// <summary>
        /// Writes certificate details as JSON into the supplied buffer, which GetDetailCertificate
        /// then deserializes.
        /// </summary>
        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void getCertificateDetail(bool tl_fUseLocalMachineStore, string tc_pszCertificateID, StringBuilder tc_pszCertificateInfo);

        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void loadCustomConf(StringBuilder tc_pszCustomConf);

        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool acceptInvitation(string tc_pszLogonInfo, string tc_pszInvitationCode, StringBuilder tc_pszAcceptInvitationInfo,
                                                    [MarshalAs(UnmanagedType.LPWStr)] StringBuilder tc_pszMessage);

        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool getEPSapInfo(string tc_pszHost, uint tl_nPort, StringBuilder tc_pszEPSapInfo, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder tc_pszMessage);

        /// <summary>
        /// Unlike connectHost, this returns its outcome only through the single wide result buffer
        /// and has no separate message buffer.
        /// </summary>
        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool connectAndVerifyHost(string tc_pszHost, uint tl_nPort, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder tc_pszConnectResult);

        /// <summary>
        /// Writes its JSON result into the same buffer the managed callers have already filled with
        /// a default result, replacing it when the native call writes.
        /// </summary>
        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool verifyAndInstallCACertificateFromPlist([MarshalAs(UnmanagedType.LPWStr)] StringBuilder tc_pszPath_signedData,
                                                                         [MarshalAs(UnmanagedType.LPWStr)] StringBuilder tc_pszPath_plist,
                                                                         [MarshalAs(UnmanagedType.LPWStr)] StringBuilder tc_pszResultJSON);

        /// <summary>
        /// Returns nothing; Set_DeviceNote_to_Request only calls it when the stored note differs
        /// from the new one.
        /// </summary>
        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void setDeviceNote(string tc_pszRequestID, string tc_pszDeviceNote);
        /// <summary>
        /// Runs the blocking connect on a thread-pool thread so the caller's thread stays free; the
        /// message buffer is written on that worker, so callers should read it only after the await
        /// completes.
        /// </summary>
        public async Task<bool> StartHostConnectionAsync(string host, uint port, IntPtr errorCode, System.Text.StringBuilder message)
        {
            Logger.DebugLog("StartHostConnectionAsync", 0);
            bool ret = await Task.Run(() =>
            {
                return connectHost(host, port, errorCode, message);
            });
            Logger.DebugLog("StartHostConnectionAsync", 1);
            return ret;
        }
        public async Task<bool> StartHostConnectionAndVerifyAsync(string host, uint port, StringBuilder connectResult)
        {
            Logger.DebugLog("StartHostConnectionAndVerifyAsync", 0);
            bool ret = await Task.Run(() =>
            {
                return connectAndVerifyHost(host, port, connectResult);
            });
            Logger.DebugLog("StartHostConnectionAndVerifyAsync", 1);
            return ret;
        }
        /// <summary>
        /// The info and message buffers are filled on the worker thread and are ready once the
        /// returned task completes.
        /// </summary>
        public async Task<bool> StartGetEPSapInfoAsync(string host, uint port, StringBuilder tc_pszEPSapInfo, System.Text.StringBuilder message)
        {
            Logger.DebugLog("StartGetEPSapInfoAsync", 0);
            bool ret = await Task.Run(() =>
            {
                return getEPSapInfo(host, port, tc_pszEPSapInfo, message);
            });
            Logger.DebugLog("StartGetEPSapInfoAsync", 1);
            return ret;
        }
        /// <summary>
        /// Download, unwrap and install all run on one worker thread, and install is attempted only
        /// if the download succeeded. Both native calls share the message buffer, so it ends up
        /// holding text from whichever call wrote last.
        /// </summary>
        public async Task<bool> InstallCACertificationAsync(string host, uint port, System.Text.StringBuilder message)
        {
            Logger.DebugLog("InstallCACertificationAsync", 0);
            bool ret = await Task.Run(() =>
            {
                // 260 is the classic Windows path length limit, and the native download writes the
                // file paths into these buffers.
                StringBuilder path_mobileconfig = new StringBuilder(260);
                StringBuilder path_plist = new StringBuilder(260);
                bool success = downloadCACertificate(host, port, path_mobileconfig, path_plist, message);
                if (success)
                {
                    // Must come before the install call, since it produces the plist file that the
                    // install reads.
                    RemoveSignature(path_mobileconfig, path_plist);
                    success = installCACertificateFromPlist(path_mobileconfig, path_plist, message);
                }
                return success;
            });
            Logger.DebugLog("InstallCACertificationAsync", 1);
            return ret;
        }

        /// <summary>
        /// Unlike InstallCACertificationAsync, this reports its outcome as a JSON result rather
        /// than a plain message, and that JSON is always present when the method returns.
        /// </summary>
        public async Task<bool> VerifyAndInstallCACertificationAsync(string host, uint port, System.Text.StringBuilder resultJSON)
        {
            Logger.DebugLog("VerifyAndInstallCACertificationAsync", 0);
            bool ret = await Task.Run(() =>
            {
                StringBuilder path_mobileconfig = new StringBuilder(260);
                StringBuilder path_plist = new StringBuilder(260);
                bool success;
                // エラーメッセージ取得用なのでdownloadCACertificateの引数には渡さない
                StringBuilder strErrorMessage = GetStringLength("errorMessage");
                success = downloadCACertificate(host, port, path_mobileconfig, path_plist, strErrorMessage);
                InstallCACertificateResult result = new InstallCACertificateResult();
                result.countOfInstalledCACertificate = 0;
                result.message = strErrorMessage.ToString();
                // The buffer is filled before any install step, with count 0 and the download's
                // message, so a failed download still leaves the caller a parseable result. On
                // success the native verify call then receives the same buffer for its own result.
                resultJSON.Clear();
                resultJSON.Append(JsonConvert.SerializeObject(result));
                if (success)
                {
                    RemoveSignature(path_mobileconfig, path_plist);
                    success = verifyAndInstallCACertificateFromPlist(path_mobileconfig, path_plist, resultJSON);
                }
                return success;
            });
            Logger.DebugLog("VerifyAndInstallCACertificationAsync", 1);
            return ret;
        }

        /// <summary>
        /// Reads the whole file at the first path, decodes it as CMS SignedData, and writes the
        /// embedded content as text to the second path, replacing any existing file there.
        /// </summary>
        private void RemoveSignature(StringBuilder pathCACertPHP, StringBuilder pathPlist)
        {
            string strCACertPHP = pathCACertPHP.ToString();
            string strPlist = pathPlist.ToString();
            byte[] bEncodedData;
            using (var fileStream = new FileStream(strCACertPHP, System.IO.FileMode.Open, FileAccess.Read))
            {
                bEncodedData = new byte[fileStream.Length];
                fileStream.Read(bEncodedData, 0, (int)fileStream.Length);
            }

            SignedCms cmsEncode = new SignedCms();
            bool bDecodeSuccess = false;
            try
            {
                // SignedCms.Decode throws CryptographicException for input that is not valid CMS;
                // the catch below swallows any exception so the method still writes an output
                // file.
                cmsEncode.Decode(bEncodedData);
                bDecodeSuccess = true;
            }
            catch (Exception)
            {
                // なにもしない・失敗した場合はContentInfo.Contentの中にデータが入っていない
            }
            if (!bDecodeSuccess)
            {
                cmsEncode.ContentInfo.Content.Initialize();
            }
            // On success this is the payload that was wrapped inside the signed structure. On
            // failure it is whatever content the undecoded SignedCms holds.
            byte[] bPlistData = cmsEncode.ContentInfo.Content;
            // The append argument is false, so any existing file is truncated. Encoding.UTF8
            // carries a preamble, so the written file begins with a UTF-8 byte order mark.
            using (StreamWriter writer = new StreamWriter(strPlist, false, System.Text.Encoding.UTF8))
            {
                // The bytes are decoded as UTF-8 and written back out as UTF-8; any invalid byte
                // sequences are replaced with U+FFFD along the way.
                writer.Write(System.Text.Encoding.UTF8.GetString(bPlistData));
            }
        }


        /// <summary>
        /// strage is passed as tl_fUseLocalMachineStore, and status receives the ANSI logon info.
        /// </summary>
        public async Task<bool> StartUserPasswordConnectionAsync(string host, uint port, string userid, string password, bool strage, StringBuilder status, System.Text.StringBuilder message)
        {
            Logger.DebugLog("StartUserPasswordConnectionAsync", 0);
            bool ret = await Task.Run(() =>
            {
                return logon(host, port, userid, password, strage, status, message);
            });
            Logger.DebugLog("StartUserPasswordConnectionAsync", 1);
            return ret;
        }

        /// <summary>
        /// reason is passed as the request description and caid as the certificate ID.
        /// </summary>
        public async Task<bool> StartApplyConnectionAsync(string host, uint port, string userid, string password, bool strage, string mailaddress, string reason, string deviceNote, string caid, StringBuilder status, System.Text.StringBuilder message)
        {
            Logger.DebugLog("StartApplyConnectionAsync", 0);
            bool ret = await Task.Run(() =>
            {
                return applyRequest(host, port, userid, password, strage, mailaddress, reason, deviceNote, caid, status, message);
            });
            Logger.DebugLog("StartApplyConnectionAsync", 1);
            return ret;
        }

        /// <summary>
        /// Resolves a request ID, using the given RequestInfo or otherwise the last entry the
        /// library holds, then registers the device without callbacks.
        /// </summary>
        public async Task<bool> StartProcedureAsync(RequestInfo requestInfo, string password, System.Text.StringBuilder message)
        {
            Logger.DebugLog("StartProcedureAsync", 0);
            bool ret = await Task.Run(() =>
            {
                string requestID;
                if (requestInfo != null)
                {
                    requestID = requestInfo.Requestid;
                }
                else
                {
                    // The long count is cast to uint and then reduced by one; for example, a count
                    // of 3 gives index 2, the last entry.
                    uint index = (uint)getRequestInfoCount() - 1;
                    StringBuilder result = new StringBuilder((int)getRequestInfoLength_byIndex(index));
                    getRequestInfo_byIndex(index, result);
                    // Each entry is returned as JSON, but only Requestid is used from it.
                    RequestInfo resultInfo = JsonConvert.DeserializeObject<RequestInfo>(result.ToString());
                    requestID = resultInfo.Requestid;
                }
                return entryDevice(requestID, password, message);
            });
            Logger.DebugLog("StartProcedureAsync", 1);
            return ret;
        }

        // SetManagerコールバック定義
        private int MessageBox(StringBuilder sbParameter)
        {
            string sParameter = sbParameter.ToString();
            MessageBoxParameter mbp = JsonConvert.DeserializeObject<MessageBoxParameter>(sParameter);
            // ボタンの規定値の設定
            string szTitle = "";
            string szMessage = "";
            string szType = "";
            string szOption = "";

            if (@"HTTPSwarning".Equals(mbp.tag))
            {
                szTitle = keymanagerV2win_ver2.Properties.Resources.caution;
                string szParam = mbp.param1;
                string szCheckOverall = keymanagerV2win_ver2.Properties.Resources.HTTPSwarning;
                // The warning text comes from resources and its %host_name% placeholder is
                // replaced by param1. For example, if param1 is "srv01" the dialog names srv01 as
                // the host.
                szMessage = szCheckOverall.Replace("%host_name%", szParam);
                szType = "EndContinue";
                szOption = @"warning";
            }


            // 個別のチェック処理実装ここまで

            // NORDEVANMessageBoxを表示
            MessageBoxResult tResult = MessageBoxResult.None;

            // An empty message means no tag was recognised, so no dialog is shown.
            if ("" != szMessage)
            {
                // The callback runs off the UI thread, but WPF windows must be created on the UI
                // thread. Dispatcher.Invoke is synchronous, so tResult is assigned before the
                // return and the native caller waits for the user's choice.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    tResult = NORDEVANMessageBoxModule.MessageBoxShow(szTitle, szMessage, szOption, szType);
                }));
            }
            // The caller receives the WPF enum value, for example 1 for OK, 2 for Cancel, 6 for
            // Yes, 7 for No and 0 when nothing was shown.
            return (int)tResult;
        }

        /// <summary>
        /// Resolves the request ID the same way as StartProcedureAsync, but registers with
        /// callbacks. Because this runs inside Task.Run while the UI thread is awaiting, the
        /// MessageBox callback can marshal its dialog onto the free UI thread.
        /// </summary>
        public async Task<bool> StartProcedurePlusAsync(RequestInfo requestInfo, string password, System.Text.StringBuilder message)
        {
            Logger.DebugLog("StartProcedurePlusAsync", 0);
            bool ret = await Task.Run(() =>
            {
                string requestID;
                if (requestInfo != null)
                {
                    requestID = requestInfo.Requestid;
                }
                else
                {
                    uint index = (uint)getRequestInfoCount() - 1;
                    StringBuilder result = new StringBuilder((int)getRequestInfoLength_byIndex(index));
                    getRequestInfo_byIndex(index, result);
                    RequestInfo resultInfo = JsonConvert.DeserializeObject<RequestInfo>(result.ToString());
                    requestID = resultInfo.Requestid;
                }
                // Method-group conversions create the delegate instances that are marshalled to
                // native function pointers for the call.
                RemoveSignature_delegate removeSignature = RemoveSignature;
                MessageBox_delegate messageBox = MessageBox;
                return entryDevicePlus(requestID, password, removeSignature, messageBox, message);
            });
            Logger.DebugLog("StartProcedurePlusAsync", 1);
            return ret;
        }

        /// <summary>
        /// Only a type string equal to the localized commonComputer resource selects the local
        /// machine store; any other text passes false. The result buffer is sized by the
        /// "certDetail" length.
        /// </summary>
        public CertificateDetail GetDetailCertificate(string certificateID, string type)
        {
            bool useLocalMachineStore = type.Equals(keymanagerV2win_ver2.Properties.Resources.commonComputer);
            StringBuilder result = GetStringLength("certDetail");
            getCertificateDetail(useLocalMachineStore, certificateID, result);
            return JsonConvert.DeserializeObject<CertificateDetail>(result.ToString());
        }

        public async Task<bool> StartConfirmApprovalAsync(string requestID, string password, StringBuilder status, System.Text.StringBuilder message)
        {
            Logger.DebugLog("StartConfirmApprovalAsync", 0);
            bool ret = await Task.Run(() =>
            {
                return confirmRequest(requestID, password, status, message);
            });
            Logger.DebugLog("StartConfirmApprovalAsync", 1);
            return ret;
        }

        public async Task<bool> StartWithDrawnAsync(string requestID, string password, System.Text.StringBuilder message)
        {
            Logger.DebugLog("StartWithDrawnAsync", 0);
            bool ret = await Task.Run(() =>
            {
                return dropRequest(requestID, password, message);
            });
            Logger.DebugLog("StartWithDrawnAsync", 1);
            return ret;
        }

        /// <summary>
        /// The buffer is sized by the "customConf" length before the native call fills it with
        /// JSON.
        /// </summary>
        public CustomConfig GetCustomConfig()
        {
            StringBuilder conf = GetStringLength("customConf");
            loadCustomConf(conf);
            return JsonConvert.DeserializeObject<CustomConfig>(conf.ToString());
        }

        /// <summary>
        /// Unlike most operations here, this one runs synchronously on the caller's thread.
        /// </summary>
        public bool DeleteRequest(string requestID, System.Text.StringBuilder message)
        {
            Logger.DebugLog("deleteRequest", 0);
            bool result = deleteRequest(requestID, message);
            Logger.DebugLog("deleteRequest", 1);
            return result;
        }

        /// <summary>
        /// Returns an empty StringBuilder whose capacity is the length the library reports for the
        /// key, ready for a native call to fill.
        /// </summary>
        public StringBuilder GetStringLength(string key)
        {
            return new StringBuilder(getStringLength(key));
        }

        public async Task<bool> StartAcceptInvitation(string loginInfo, string invitationCode, StringBuilder acceptInvitationInfo, System.Text.StringBuilder message)
        {
            Logger.DebugLog("StartAcceptInvitation", 0);
            bool ret = await Task.Run(() =>
            {
                return acceptInvitation(loginInfo, invitationCode, acceptInvitationInfo, message);
            });
            Logger.DebugLog("StartAcceptInvitation", 1);
            return ret;
        }

        /// <summary>
        /// Targets the last request entry. With count 0 the index becomes -1 and the range check
        /// skips all native calls, so nothing is read or written.
        /// </summary>
        public void Set_DeviceNote_to_Request(string deviceNote)
        {
            int count = (int)getRequestInfoCount();
            int index = count - 1;
            if (0 <= index && index < count)
            {
                StringBuilder result = new StringBuilder((int)getRequestInfoLength_byIndex((uint)index));
                getRequestInfo_byIndex((uint)index, result);
                RequestInfo info = JsonConvert.DeserializeObject<RequestInfo>(result.ToString());
                // String != compares values, so a null stored note and an empty new note still
                // count as different and cause a write.
                if (deviceNote != info.deviceNote)
                {
                    setDeviceNote(info.Requestid, deviceNote);
                }
            }
        }

        /// <summary>
        /// Blocks the caller instead of using Task.Run, but logs under the async method's name, so
        /// log entries from both variants look the same.
        /// </summary>
        public bool NoUIStartHostConnectionAndVerify(string host, uint port, StringBuilder connectResult)
        {
            Logger.DebugLog("StartHostConnectionAndVerifyAsync", 0);
            bool ret;
            ret = connectAndVerifyHost(host, port, connectResult);
            Logger.DebugLog("StartHostConnectionAndVerifyAsync", 1);
            return ret;
        }

        /// <summary>
        /// Follows the same steps as VerifyAndInstallCACertificationAsync, including pre-filling
        /// the default JSON, but runs on the caller's thread; changes to one should be mirrored in
        /// the other.
        /// </summary>
        public bool NoUIVerifyAndInstallCACertification(string host, uint port, System.Text.StringBuilder resultJSON)
        {
            Logger.DebugLog("VerifyAndInstallCACertificationAsync", 0);
            bool ret;
            StringBuilder path_mobileconfig = new StringBuilder(260);
            StringBuilder path_plist = new StringBuilder(260);
            bool success;
            // エラーメッセージ取得用なのでdownloadCACertificateの引数には渡さない
            StringBuilder strErrorMessage = GetStringLength("errorMessage");
            success = downloadCACertificate(host, port, path_mobileconfig, path_plist, strErrorMessage);
            InstallCACertificateResult result = new InstallCACertificateResult();
            result.countOfInstalledCACertificate = 0;
            result.message = strErrorMessage.ToString();
            resultJSON.Clear();
            resultJSON.Append(JsonConvert.SerializeObject(result));
            if (success)
            {
                RemoveSignature(path_mobileconfig, path_plist);
                success = verifyAndInstallCACertificateFromPlist(path_mobileconfig, path_plist, resultJSON);
            }
            ret = success;
            Logger.DebugLog("VerifyAndInstallCACertificationAsync", 1);
            return ret;
        }

        /// <summary>
        /// Synchronous counterpart of StartUserPasswordConnectionAsync with identical native
        /// arguments.
        /// </summary>
        public bool NoUIStartUserPasswordConnection(string host, uint port, string userid, string password, bool strage, StringBuilder status, System.Text.StringBuilder message)
        {
            Logger.DebugLog("StartUserPasswordConnectionAsync", 0);
            bool ret;
            ret = logon(host, port, userid, password, strage, status, message);
            Logger.DebugLog("StartUserPasswordConnectionAsync", 1);
            return ret;
        }

        /// <summary>
        /// Synchronous counterpart of StartApplyConnectionAsync; reason and caid map the same way.
        /// </summary>
        public bool NoUIStartApplyConnection(string host, uint port, string userid, string password, bool strage, string mailaddress, string reason,
                                                  string deviceNote, string caid, StringBuilder status, System.Text.StringBuilder message)
        {
            Logger.DebugLog("StartApplyConnectionAsync", 0);
            bool ret;
            ret = applyRequest(host, port, userid, password, strage, mailaddress, reason, deviceNote, caid, status, message);
            Logger.DebugLog("StartApplyConnectionAsync", 1);
            return ret;
        }

        /// <summary>
        /// Synchronous counterpart of StartAcceptInvitation.
        /// </summary>
        public bool NoUIStartAcceptInvitation(string loginInfo, string invitationCode, StringBuilder acceptInvitationInfo, System.Text.StringBuilder message)
        {
            Logger.DebugLog("StartAcceptInvitation", 0);
            bool ret;
            ret = acceptInvitation(loginInfo, invitationCode, acceptInvitationInfo, message);
            Logger.DebugLog("StartAcceptInvitation", 1);
            return ret;
        }

        /// <summary>
        /// Because this runs on the caller's thread, the native callbacks also run there. If the
        /// caller is the UI thread, Dispatcher.Invoke in MessageBox runs its action inline rather
        /// than queueing it.
        /// </summary>
        public bool NoUIStartProcedurePlus(RequestInfo requestInfo, string password, StringBuilder message)
        {
            Logger.DebugLog("StartProcedurePlusAsync", 0);
            bool ret;
            string requestID;
            if (requestInfo != null)
            {
                requestID = requestInfo.Requestid;
            }
            else
            {
                uint index = (uint)getRequestInfoCount() - 1;
                StringBuilder result = new StringBuilder((int)getRequestInfoLength_byIndex(index));
                getRequestInfo_byIndex(index, result);
                RequestInfo resultInfo = JsonConvert.DeserializeObject<RequestInfo>(result.ToString());
                requestID = resultInfo.Requestid;
            }
            RemoveSignature_delegate removeSignature = RemoveSignature;
            MessageBox_delegate messageBox = MessageBox;
            ret = entryDevicePlus(requestID, password, removeSignature, messageBox, message);
            Logger.DebugLog("StartProcedurePlusAsync", 1);
            return ret;
        }
    }
}
