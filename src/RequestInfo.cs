/*
 * Maps one certificate request record from JSON, and JsonProperty binds each property to a
 * camel-case key.
 */
using Newtonsoft.Json;

namespace keymanagerV2win_ver2.Modules
{
    public class RequestInfo
    {
        [JsonProperty("id")]
        public string ID { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("host")]
        public string Host { get; set; }
        [JsonProperty("state")]
        public string State { get; set; }
        [JsonProperty("userId")]
        public string UserID { get; set; }
        /// <summary>
        /// Requestid is read from requestId, separately from ID read from id, so a record carries
        /// two distinct identifier values.
        /// </summary>
        [JsonProperty("requestId")]
        public string Requestid { get; set; }
        [JsonProperty("serialNumber")]
        public string SerialNumber { get; set; }
        [JsonProperty("lastUpdate")]
        public string LastUpdate { get; set; }
        [JsonProperty("deviceNote")]
        public string deviceNote { get; set; }
    }
}
