/*
 * Reads the process command-line arguments and looks for the first one that parses as a URI. If
 * its scheme is the expected one, it decrypts the query and extracts the host, port, user,
 * password, store, code, mode and serial number, and maps the serial number to a certificate
 * thumbprint. It records at most one error message. Init must run before Parse, because the
 * parsing code reads Length on fields that Init is the only code to initialize. After Parse, the
 * getters expose the results.
 */
using System.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using keymanagerV2win_ver2.Properties;

namespace keymanagerV2win_ver2.Modules {
    public class C_Launched_if {
        /// <summary>
        /// Parse results. Init sets every one of these fields, and ParseScheme overwrites only the
        /// fields whose key appears in the decoded query, so any key that is absent keeps its
        /// earlier value.
        /// </summary>
        private bool m_fURLscheme;
        private string m_strError;
        private string m_strScheme;
        private string m_strCommand;
        private string m_strHost;
        private string m_strHTTPSport;
        private string m_strStore;
        private string m_strUserID;
        private string m_strPassword;
        private string m_strInvitationCode;
        private string m_strMode;
        private string m_strSerialNumber;
        private string m_strThumbprint;
        /// <summary>
        /// Required before Parse: ParseScheme and Parse_URLscheme read Length on the user,
        /// password, serial number, host and invitation code fields, and they would be null
        /// otherwise. When no https-port key is given, the port stays "443".
        /// </summary>
        public void Init() {
            m_strScheme = "";
            m_strCommand = "";
            m_strHost = "";
            m_strHTTPSport = "443";
            m_strUserID = "";
            m_strPassword = "";
            m_strSerialNumber = "";
            m_strThumbprint = "";
            m_strStore = "";
            m_strInvitationCode = "";
            m_strMode = "";
            m_fURLscheme = false;
            m_strError = "";
        }
        /// <summary>
        /// Splits the query on '?' and '&amp;'. The first pass keeps the last non-empty code=value.
        /// It returns "" when there is none. The second pass URL-decodes each non-empty segment
        /// that has no '=' and decrypts it with that code, keeping the last non-empty result. For
        /// "?abc&amp;code=k1", the parts are "", "abc" and "code=k1", so "abc" is decoded with k1
        /// and the result is that text plus "&amp;code=k1". Ordinary key=value segments other than
        /// code are dropped. Because the split happens before UrlDecode, an encrypted segment has
        /// to carry any '=' as %3D to be treated as bare.
        /// </summary>
        public string EncodeParameters(string tsz) {
            string[] parts = tsz.Split(new char[] {
                '?',
                '&'
            });
            string decoded = "";
            string code = "";
            string value = "";

            foreach (string part in parts) {
                string[] pair = part.Split(new char[] {
                    '='
                });
                if (2 == pair.Length && pair.GetValue(0).Equals("code")) // code
                {
                    value = pair.GetValue(1).ToString();
                    if (0 < value.Length) {
                        code = pair.GetValue(1).ToString();
                    }
                }
            }

            if (0 == code.Length) {
                return "";
            }

            foreach (string part in parts) {
                string[] pair = part.Split(new char[] {
                    '='
                });
                if (1 == pair.Length) {
                    value = pair.GetValue(0).ToString();
                    if (0 != value.Length) {
                        value = myEncrypter.myAes256CbcEncrypter.decodePassword(HttpUtility.UrlDecode(value), code);
                        if (0 != value.Length) {
                            decoded = value;
                        }
                    }
                }
            }
            if (0 >= decoded.Length) {
                return "";
            }
            return decoded + "&code=" + code;
        }
        /// <summary>
        /// Returns false for "" or for any text the Uri constructor rejects; null also lands in the
        /// catch, through ArgumentNullException. Otherwise it returns true, even when no parameters
        /// are found. A Windows path such as C:\x parses as a file URI and also returns true.
        /// </summary>
        public bool ParseScheme(string szArgv) {
            if ("" == szArgv) {
                return false;
            }
            Uri uri = null;
            try {
                uri = new Uri(szArgv);
            } catch (Exception) {
                return false;
            }

            m_strScheme = uri.Scheme;
            // The URI host part serves as the command, which Parse_URLscheme compares with the
            // lower-case string "interactive".
            m_strCommand = uri.Host;

            string tsz = EncodeParameters(uri.Query);
            // When EncodeParameters returns "", this loop sees one empty segment that matches no
            // key. Because EncodeParameters appends "&code=" last, the invitation code is the same
            // value used for decryption, and it wins over any code key inside the decrypted text.
            // Keys are matched case-sensitively, and a repeated key keeps its last value.
            foreach (string szParam in tsz.Split(new char[] { '?', '&' })) {
                string[] tszParam = szParam.Split(new char[] {
                    '='
                });
                if (tszParam.GetValue(0).Equals("host")) {
                    m_strHost = tszParam.GetValue(1).ToString();
                }
                if (tszParam.GetValue(0).Equals("https-port")) {
                    m_strHTTPSport = tszParam.GetValue(1).ToString();
                }
                if (tszParam.GetValue(0).Equals("user")) {
                    m_strUserID = tszParam.GetValue(1).ToString();
                }
                if (tszParam.GetValue(0).Equals("password")) {
                    m_strPassword = tszParam.GetValue(1).ToString();
                }
                if (tszParam.GetValue(0).Equals("store")) {
                    m_strStore = tszParam.GetValue(1).ToString();
                }
                if (tszParam.GetValue(0).Equals("code")) {
                    m_strInvitationCode = tszParam.GetValue(1).ToString();
                }
                if (tszParam.GetValue(0).Equals("mode")) {
                    m_strMode = tszParam.GetValue(1).ToString();
                }
                if (tszParam.GetValue(0).Equals("sn")) {
                    m_strSerialNumber = tszParam.GetValue(1).ToString();
                }
            }
            // Only the user ID and the password are URL-decoded here; host, store, mode and serial
            // number are used as they appear in the decoded text.
            if ( 0 < m_strUserID.Length) {
                m_strUserID = HttpUtility.UrlDecode(m_strUserID);
            }
            if (0 < m_strPassword.Length) {
                m_strPassword = HttpUtility.UrlDecode(m_strPassword);
            }

/// ------------------------------------------------ Thumbprint ///
            m_strThumbprint = "";
            // The serial number is upper-cased and compared with each certificate's
            // SerialNumberHex. With no match, the thumbprint stays "". With one match, that
            // certificate's ID is used whatever its host. With several matches, the first one
            // whose Host equals the host parameter is used, or "" if none does. Example: sn=0a1b
            // becomes "0A1B"; if two certificates carry it, on hosts a and b, and host=b, the
            // second certificate's ID is taken.
            if (0 < m_strSerialNumber.Length) {
                string tszSerialNumber = m_strSerialNumber.ToUpper();
                List<CertificateInfo> ret = CertificateManager.Instance().CertificateItems();
                List<CertificateInfo> tmpCertificateItems = new List<CertificateInfo>();

                foreach(CertificateInfo info in ret ) {
                    if (info.SerialNumberHex == tszSerialNumber) {
                        tmpCertificateItems.Add(info);
                    }
                }

                if (0 != tmpCertificateItems.Count) {
                    if ( 1 == tmpCertificateItems.Count) {
                        CertificateInfo certInfo = tmpCertificateItems[ 0];
                        m_strThumbprint = certInfo.ID;
                    }
                    else
                        if (2 <= tmpCertificateItems.Count) {
                            foreach (CertificateInfo certInfo in tmpCertificateItems ) {
                                if (certInfo.Host == m_strHost ) {
                                    m_strThumbprint = certInfo.ID;
                                    break;
                                }
                            }
                        }
                }
            }
            return true;
        }
        /// <summary>
        /// Keeps only the first error: once m_strError is non-empty, later checks return at once,
        /// so the order of calls decides which message is reported.
        /// </summary>
        private void CheckNotEmpty(string szItemTitle, string szItemValue) {
            if ( 0 < m_strError.Length) {
                return;
            }
            if (szItemValue.Length == 0) {
                m_strError = Resources.URLschemeMissingParameter.Replace("%parameterTitle%", szItemTitle);
                return;
            }
        }
        /// <summary>
        /// Arguments that ParseScheme rejects are skipped. The first accepted argument has already
        /// written its fields before its scheme is checked, even when that scheme is a different
        /// one.
        /// </summary>
        public void Parse_URLscheme() {
            m_fURLscheme = false;

            if ( null == App.CommandLineArgs) {
                return;
            }
            string talvora_km = "talvora-km";
            string Interactive = "Interactive";
            int cntArg = 0;
            foreach (string szArg in App.CommandLineArgs) {
                if (ParseScheme(szArg)) {
                    if (talvora_km == m_strScheme) {
                        m_fURLscheme = true;
                    }
                    // The first parseable argument with another scheme ends the search, so a later
                    // talvora-km link is ignored.
                    if (!m_fURLscheme) {
                        break;
                    }

                    // Errors are checked in this order: unknown command, host, user ID, invitation
                    // code, then an unmatched serial number. Password and store are never checked.
                    if (m_strError.Length == 0 && Interactive.ToLower() != m_strCommand) {
                        m_strError = Resources.URLschemeUnknownCommand.Replace("%command%", m_strCommand);
                    }
                    CheckNotEmpty("host name", m_strHost);
                    CheckNotEmpty("user ID", m_strUserID);
                    CheckNotEmpty("invitation code", m_strInvitationCode);
                    // The serial number check applies only when an sn value was given, and it
                    // fails when the thumbprint lookup in ParseScheme found nothing.
                    if (m_strError.Length == 0 && 0 < m_strSerialNumber.Length) {
                        if (m_strThumbprint.Length == 0) {
                            m_strError = Resources.URLschemeNotExistSerialNumberValue.Replace("%serialNumberValue%", m_strSerialNumber);
                        }
                    }

                    // Processing stops after the first argument with the expected scheme, whether
                    // it is valid or not.
                    break;
                }
                ++cntArg;
            }
        }
        /// <summary>
        /// Clears the error text only; the other fields keep their values from Init or from an
        /// earlier Parse.
        /// </summary>
        public void Parse() {
            m_strError = "";
            Parse_URLscheme();
        }
        public bool IsURLscheme() {
            return m_fURLscheme;
        }
        public string GetHost() {
            return m_strHost;
        }
        public string GetHTTPSport() {
            return m_strHTTPSport;
        }
        /// <summary>
        /// "store2" selects the computer store and "store1" the user store. Any other value,
        /// including the "" left by Init, makes both methods return false.
        /// </summary>
        public bool IsComputerStore() {
            return m_strStore.Equals("store2");
        }
        public bool IsUserStore() {
            return m_strStore.Equals("store1");
        }
        public string GetUserID() {
            return m_strUserID;
        }
        public string GetPassword() {
            return m_strPassword;
        }
        public string GetInvitationCode() {
            return m_strInvitationCode;
        }
        public string GetMode() {
            return m_strMode;
        }
        public string GetSerialNumber() {
            return m_strSerialNumber;
        }
        public string GetThumbprint() {
            return m_strThumbprint;
        }
        public bool IsExist_Error() {
            return( 0 < m_strError.Length);
        }
        public string GetError() {
            return m_strError;
        }
    }
}
