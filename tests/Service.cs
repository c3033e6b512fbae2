using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using keymanagerV2win_ver2.Modules;
using Xunit;

// The stand-in's service file, and so the state file beside it, and its log are named by
// process-wide environment variables.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace keymanagerV2win_ver2.Tests
{
    /// <summary>
    /// The stand-in's service file and log for one test. Each test uses user IDs of its own.
    /// </summary>
    internal static class Service
    {
        public const string Host = "localhost";
        public const uint Port = 443;

        private static string _log;

        public static string Password(string user)
        {
            return user + "-pass";
        }

        public static string Code(string user)
        {
            return user + "-code";
        }

        public static string Account(string user, string rule, string noteTitle = "")
        {
            return "account=" + user + "\npassword=" + Password(user) + "\nmail=" + user + "@example.com\nnote.title=" + noteTitle
                + "\ncode=" + Code(user) + "\nrule=" + rule + "\n";
        }

        /// <summary>
        /// Names a new service file (the service at localhost:443, then the given lines) and a new log.
        /// </summary>
        public static void Start(params string[] lines)
        {
            string directory = Path.Combine(Path.GetTempPath(), "keymanagerV2win_ver2.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            string conf = Path.Combine(directory, "service.conf");
            File.WriteAllText(conf, "host=" + Host + "\nport=" + Port + "\n" + string.Concat(lines));
            _log = Path.Combine(directory, "log.txt");
            Environment.SetEnvironmentVariable("KEYMANAGERCTRL_CONF", conf);
            Environment.SetEnvironmentVariable("KEYMANAGERCTRL_LOG", _log);
        }

        public static string Log()
        {
            return File.Exists(_log) ? File.ReadAllText(_log) : "";
        }

        /// <summary>
        /// Applies as the confirmation page does; the newest request of the user in that store.
        /// </summary>
        public static async Task<RequestInfo> Apply(string user, bool strage, string deviceNote = "")
        {
            var connection = new Connection();
            var message = connection.GetStringLength("errorMessage");
            Assert.True(await connection.StartApplyConnectionAsync(Host, Port, user, Password(user), strage, user + "@example.com", "reason",
                deviceNote, null, connection.GetStringLength("state"), message), message.ToString());
            return RequestManager.Instance().GetRequestInfo(Host, user, strage);
        }

        /// <summary>
        /// Applies for a certificate of an account whose rule is approve and installs it, as the
        /// activation pages do.
        /// </summary>
        public static async Task<CertificateInfo> Install(string user, bool strage)
        {
            var request = await Apply(user, strage);
            var connection = new Connection();
            var message = connection.GetStringLength("errorMessage");
            Assert.True(await connection.StartProcedureAsync(request, Password(user), message), message.ToString());
            return CertificateManager.Instance().CertificateItems().Single(info => info.UserID == user);
        }
    }
}
