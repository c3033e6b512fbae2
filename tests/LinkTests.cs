using System;
using System.Threading.Tasks;
using keymanagerV2win_ver2.Modules;
using Xunit;

namespace keymanagerV2win_ver2.Tests
{
    public class LinkTests
    {
        private const string Key = "YOUR_32_CHARACTER_AES_KEY_HERE__";
        private const string Code = "INVITE0123456789";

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

            foreach (string sn in new[] { certificate.SerialNumberHex.ToLower(), certificate.SerialNumberHex })
            {
                launched.Init();
                Assert.True(launched.ParseScheme(Link("host=localhost&user=link-sn&sn=" + sn)));
                Assert.Equal(certificate.ID, launched.GetThumbprint());
            }
        }

        [Fact]
        public void ParseScheme_LeavesTheThumbprintOfAnUnknownSerialEmpty()
        {
            var launched = new C_Launched_if();
            launched.Init();

            Assert.True(launched.ParseScheme(Link("host=localhost&user=alice&sn=00")));

            Assert.Equal("00", launched.GetSerialNumber());
            Assert.Equal("", launched.GetThumbprint());
        }

        [Theory]
        [InlineData(Key, "")]
        [InlineData("ANOTHER_32_CHARACTER_AES_KEY____", "&code=" + Code)]
        public void ParseScheme_WithoutCodeOrWithAPayloadThatDoesNotDecrypt_YieldsNoParameters(string key, string code)
        {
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
