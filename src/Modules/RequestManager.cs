/*
 * Reads the request list through Connection's native calls, the same way certificates are read:
 * count, then a length and a JSON text per index, each parsed into RequestInfo. GetRequestInfo
 * filters that list by host, user ID and store type and returns the last match. One shared
 * instance is reached through Instance().
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using keymanagerV2win_ver2.Properties;
using Newtonsoft.Json;

namespace keymanagerV2win_ver2.Modules
{
    /// <summary>
    /// 申請の一覧をライブラリから読み込む
    /// </summary>
    public class RequestManager
    {
        private static readonly RequestManager _instance = new RequestManager();

        public static RequestManager Instance()
        {
            return _instance;
        }

        /// <summary>
        /// Reads the list afresh on every call, oldest first: the library adds a new request at
        /// the last index.
        /// </summary>
        public List<RequestInfo> RequestItems()
        {
            List<RequestInfo> items = new List<RequestInfo>();
            long count = Connection.getRequestInfoCount();
            // A count of zero or less gives an empty list.
            for (uint index = 0; index < count; index++)
            {
                StringBuilder result = new StringBuilder((int)Connection.getRequestInfoLength_byIndex(index));
                Connection.getRequestInfo_byIndex(index, result);
                items.Add(JsonConvert.DeserializeObject<RequestInfo>(result.ToString()));
            }
            return items;
        }

        /// <summary>
        /// 最新の申請（ホスト・ユーザID・保存先が一致するもの）、なければnull
        /// </summary>
        public RequestInfo GetRequestInfo(string host, string userID, bool strageLocation)
        {
            // true maps to the commonComputer resource string and false to commonUser, matching
            // the Type text stored on each request.
            string type = strageLocation ? Resources.commonComputer : Resources.commonUser;
            // LastOrDefault returns the newest match and null when none matches; for example, if
            // matches sit at indices 1 and 4, the request at index 4 is returned.
            return RequestItems().LastOrDefault(request => request.Host == host && request.UserID == userID && request.Type == type);
        }
    }
}
