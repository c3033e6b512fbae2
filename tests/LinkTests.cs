/*
 * Checks how C_Launched_if reads a launch link and how the silent connection calls handle an
 * account on hold. Link encrypts a parameter string with myEncrypter.myAes256CbcEncrypter, using
 * the invitation code and the class key. It escapes the result and appends the code as a separate
 * query value, which is the form ParseScheme reads. The Service helper starts accounts with a
 * given state and installs certificates for them, and the connection tests run against
 * Service.Host and Service.Port.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using keymanagerV2win_ver2.Modules;
using Newtonsoft.Json;
using Xunit;

namespace keymanagerV2win_ver2.Tests
{
    public class LinkTests
    {
        private const string Key = "YOUR_32_CHARACTER_AES_KEY_HERE__";
        private const string Code = "INVITE0123456789";

        /// <summary>
        /// The code is used both to encrypt and as the code query value, so a link built with any
        /// code stays consistent with itself.
        /// </summary>
        private static string Link(string parameters, string code = Code)
        {
            string payload = myEncrypter.myAes256CbcEncrypter.Encrypt(parameters, code, Key);
            return "talvora-km://interactive?" + Uri.EscapeDataString(payload) + "&code=" + code;
        }

        [Fact]
        public void ParseScheme_ReadsTheEncryptedParameters()
        {
            var launched = new C_Launched_if();
            launched.Init();

            // password=p%26ss checks that values are URL-decoded after decryption, store=store2
            // makes IsComputerStore true, and with no sn the thumbprint stays empty.
            Assert.True(launched.ParseScheme(Link("host=localhost&https-port=8443&user=alice&password=p%26ss&store=store2&mode=2")));

            Assert.Equal("localhost", launched.GetHost());
            Assert.Equal("8443", launched.GetHTTPSport());
            Assert.Equal("alice", launched.GetUserID());
            Assert.Equal("p&ss", launched.GetPassword());
            Assert.True(launched.IsComputerStore());
            Assert.Equal("2", launched.GetMode());
            Assert.Equal(Code, launched.GetInvitationCode());
            Assert.Equal("", launched.GetThumbprint());
        }

        [Fact]
        public async Task ParseScheme_ResolvesTheSerialOfAnInstalledCertificateInEitherCase()
        {
            Service.Start(Service.Account("link-sn", "approve"));
            var certificate = await Service.Install("link-sn", false);
            var launched = new C_Launched_if();

            // Both the lower-case and the original form of the serial must resolve to the
            // installed certificate's ID; Init runs on each pass, so nothing carries over between
            // them.
            foreach (string sn in new[] { certificate.SerialNumberHex.ToLower(), certificate.SerialNumberHex })
            {
                launched.Init();
                Assert.True(launched.ParseScheme(Link("host=localhost&user=link-sn&sn=" + sn)));
                Assert.Equal(certificate.ID, launched.GetThumbprint());
            }
        }

        [Fact]
        public async Task SilentMode_WithTheAccountsCode_ApprovesAndInstallsForAHeldAccount()
        {
            Service.Start(Service.Account("link-held", "hold"));
            var connection = new Connection();
            var message = connection.GetStringLength("errorMessage");
            var status = connection.GetStringLength("logonInfo");
            // A link's password carries its code, as the silent mode sends it.
            string password = Service.Password("link-held") + "\t1\t" + Service.Code("link-held");

            // With this password, the account on hold is reported approved after the logon, and
            // the apply then leaves an approved request for this host and user.
            Assert.True(connection.NoUIStartUserPasswordConnection(Service.Host, Service.Port, "link-held", password, true, status, message), message.ToString());
            Assert.Equal("approved", JsonConvert.DeserializeObject<UserInfo>(status.ToString()).state);
            Assert.True(connection.NoUIStartApplyConnection(Service.Host, Service.Port, "link-held", password, true, "", "", "", "", status, message), message.ToString());
            var request = RequestManager.Instance().GetRequestInfo(Service.Host, "link-held", true);
            Assert.Equal("approved", request.State);

            // The silent mode's Plus variant passes callbacks Mono cannot marshal; the plain one installs alike.
            Assert.True(await connection.StartProcedureAsync(request, Service.Password("link-held"), message), message.ToString());
            Assert.Single(CertificateManager.Instance().CertificateItems(), info => info.UserID == "link-held");
        }

        [Fact]
        public void ParseScheme_LeavesTheThumbprintOfAnUnknownSerialEmpty()
        {
            var launched = new C_Launched_if();
            launched.Init();

            // sn=00 matches no installed certificate: the serial is kept as given, but no
            // thumbprint is found.
            Assert.True(launched.ParseScheme(Link("host=localhost&user=alice&sn=00")));

            Assert.Equal("00", launched.GetSerialNumber());
            Assert.Equal("", launched.GetThumbprint());
        }

        [Theory]
        [InlineData(Key, "")]
        [InlineData("ANOTHER_32_CHARACTER_AES_KEY____", "&code=" + Code)]
        public void ParseScheme_WithoutCodeOrWithAPayloadThatDoesNotDecrypt_YieldsNoParameters(string key, string code)
        {
            // The first case uses the right key but leaves out the code value, and the second adds
            // the code but encrypts with another key; in both cases ParseScheme still returns true
            // and every parameter stays empty.
            string payload = myEncrypter.myAes256CbcEncrypter.Encrypt("host=localhost&https-port=8443&user=alice", Code, key);
            var launched = new C_Launched_if();
            launched.Init();

            Assert.True(launched.ParseScheme("talvora-km://interactive?" + Uri.EscapeDataString(payload) + code));

            Assert.Equal("", launched.GetHost());
            Assert.Equal("", launched.GetUserID());
            Assert.Equal("", launched.GetInvitationCode());
        }
    }
}
