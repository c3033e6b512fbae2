/*
 * Reads the certificates on this device from the native KeyManagerCtrl library. It asks for the
 * count, then for each index gets the text length, fills a buffer of that capacity, and parses the
 * text as JSON into a CertificateInfo. One shared instance is reached through Instance().
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Newtonsoft.Json;

namespace keymanagerV2win_ver2.Modules
{
    /// <summary>
    /// 端末にある証明書の一覧をライブラリから読み込む
    /// </summary>
    public class CertificateManager
    {
        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern long getCertificateInfoCount();

        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern long getCertificateInfoLength_byIndex(uint tl_index);

        [DllImport("KeyManagerCtrl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void getCertificateInfo_byIndex(uint tl_index, StringBuilder tc_pszCertificateInfo);

        private static readonly CertificateManager _instance = new CertificateManager();

        /// <summary>
        /// Returns the one instance created when the class is first used.
        /// </summary>
        public static CertificateManager Instance()
        {
            return _instance;
        }

        /// <summary>
        /// Reads the list afresh on every call; an empty list when there is no certificate.
        /// </summary>
        public List<CertificateInfo> CertificateItems()
        {
            List<CertificateInfo> items = new List<CertificateInfo>();
            long count = getCertificateInfoCount();
            // The index is a uint compared with a long count, so a count of zero or less gives an
            // empty list.
            for (uint index = 0; index < count; index++)
            {
                // The buffer capacity is the length the library reports for this index, cast from
                // long to int.
                StringBuilder result = new StringBuilder((int)getCertificateInfoLength_byIndex(index));
                getCertificateInfo_byIndex(index, result);
                // Each index yields one JSON object, and the objects are added in library index
                // order.
                items.Add(JsonConvert.DeserializeObject<CertificateInfo>(result.ToString()));
            }
            return items;
        }
    }
}
