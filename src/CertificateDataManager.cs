/*
 * Declares two JSON-mapped records. CertificateInfo is one item of the list returned by
 * CertificateManager.Instance().CertificateItems(). CertificateDetail describes a single
 * certificate with its validity dates and thumbprint. The JsonProperty attributes fix the JSON key
 * names, so renaming a C# property leaves the JSON format unchanged, while editing an attribute
 * string changes which key is read.
 */
using Newtonsoft.Json;

namespace keymanagerV2win_ver2.Modules
{
    public class CertificateInfo
    {
        [JsonProperty("cn")]
        public string CN { get; set; }
        /// <summary>
        /// C_Launched_if.ParseScheme copies ID into the thumbprint it reports for a matching serial
        /// number.
        /// </summary>
        [JsonProperty("id")]
        public string ID { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("host")]
        public string Host { get; set; }
        [JsonProperty("userId")]
        public string UserID { get; set; }
        [JsonProperty("expired")]
        public string Expired { get; set; }
        [JsonProperty("expiredNotification")]
        public bool ExpiredNotification { get; set; }
        [JsonProperty("beforeExpiration")]
        public bool BeforeExpiration { get; set; }
        [JsonProperty("daysBeforeExpired")]
        public uint DaysBeforeExpired { get; set; }
        [JsonProperty("serialNumber")]
        public string SerialNumber { get; set; }
        /// <summary>
        /// ParseScheme matches this value by ordinal equality against the upper-cased sn parameter,
        /// so a match requires upper-case hex here.
        /// </summary>
        [JsonProperty("serialNumberHex")]
        public string SerialNumberHex { get; set; }
        [JsonProperty("inRequestList")]
        public bool InRequestList { get; set; }
        [JsonProperty("showNotifyCertExpired")]
        public bool IsShowNotifyCertExpired { get; set; }
        /// <summary>
        /// From here on no JsonProperty is given, so Newtonsoft.Json reads and writes these
        /// properties under their exact C# names, including the lower-case ones.
        /// </summary>
        public bool IsDeletePossible { get; set; }
        public string isEnabledCertificate { get; set; }
        public string IsExpiring { get; set; }
        public string issuedDate { get; set; }
        public string issuer { get; set; }
        public bool isExpanded { get; set; }
    }
    public class CertificateDetail
    {
        [JsonProperty("isExist")]
        public bool isExist { get; set; }
        [JsonProperty("message")]
        public string message { get; set; }
        /// <summary>
        /// The JSON key here is commonName, whereas CertificateInfo maps its CN from cn, so one
        /// type's JSON does not fill the other's CN.
        /// </summary>
        [JsonProperty("commonName")]
        public string CN { get; set; }
        [JsonProperty("serialNumber")]
        public string SerialNumber { get; set; }
        [JsonProperty("serialNumberHex")]
        public string SerialNumberHex { get; set; }
        [JsonProperty("thumbprint")]
        public string Thumbprint { get; set; }
        [JsonProperty("notBefore")]
        public string NotBefore { get; set; }
        [JsonProperty("notAfter")]
        public string NotAfter { get; set; }
        [JsonProperty("issuer")]
        public string issuer { get; set; }
    }
}
