/*
 * Holds shared constants and no logic: integer error codes, the status strings from ready through
 * failure, key names for stored and passed values, and the two epsapInfoValue strings. Keeping
 * them here lets every module use the same spelling for each value.
 */
namespace keymanagerV2win_ver2.Modules
{
    /// <summary>
    /// Backed by int, so these codes can be cast to and from the integer numbers they are written
    /// as in hex.
    /// </summary>
    internal enum ErrorCode : int
    {
        /// <summary>
        /// 接続失敗
        /// </summary>
        ConnectedFailed = 0x2EFD,
        /// <summary>
        /// 証明書インストール失敗・証明書が設備と紐づいていない
        /// </summary>
        InvalidCertificate = 0x2F0D,
    }

    internal static class State
    {
        public const string Ready = "ready";
        public const string Requested = "requested";
        public const string Approved = "approved";
        public const string Dropped = "dropped";
        public const string Rejected = "rejected";
        public const string Falure = "failure";

        //EPAPでは利用しない。UIでの表示用にのみ利用
        public const string invitation = "invitation";
    }

    /// <summary>
    /// Several keys differ from their identifiers, such as customConfig giving "customConf" and
    /// strageUser giving "user", so only the string value matters for lookups.
    /// </summary>
    internal static class StringKey
    {
        public const string errorMessage = "errorMessage";
        public const string apidUser = "apidUser";
        public const string apidComputer = "apidComputer";
        public const string logonInfo = "logonInfo";
        public const string customConfig = "customConf";
        public const string state = "state";
        public const string userMailaddress = "userMailAddress";
        public const string macAddress = "macAddress";
        public const string certDetail = "certDetail";
        public const string strageUser = "user";
        public const string strageComputer = "computer";
        public const string version = "version";
        public const string systemInformation = "systemInformation";
    }

    /// <summary>
    /// Its invitation value is the same string as State.invitation.
    /// </summary>
    internal static class epsapInfoValue
    {
        public const string invitation = "invitation";
        public const string application = "application";
    }
}
