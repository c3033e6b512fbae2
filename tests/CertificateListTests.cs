/*
 * Tests Connection.GetDetailCertificate and GetCustomConfig. The detail of an installed
 * certificate is looked up by its ID and store type, and must match that certificate, whose ID
 * equals the thumbprint. An unknown ID gives isExist false with a message. The configuration test
 * writes custom keys into the service file and expects each value back unchanged as a string.
 */
using System.Threading.Tasks;
using keymanagerV2win_ver2.Modules;
using Xunit;

namespace keymanagerV2win_ver2.Tests
{
    /// <summary>
    /// What the certificate list reads: the detail of a certificate and the custom configuration.
    /// </summary>
    public class CertificateListTests
    {
        [Fact]
        public async Task DetailCertificate_OfAnInstalledCertificate()
        {
            Service.Start(Service.Account("list-detail", "approve"));
            var certificate = await Service.Install("list-detail", true);

            var detail = new Connection().GetDetailCertificate(certificate.ID, certificate.Type);

            Assert.True(detail.isExist, detail.message);
            Assert.Equal("list-detail", detail.CN);
            Assert.Equal(certificate.SerialNumberHex, detail.SerialNumberHex);
            Assert.Equal(certificate.ID, detail.Thumbprint);
        }

        [Fact]
        public void DetailCertificate_OfAnUnknownID_DoesNotExist()
        {
            Service.Start();

            var detail = new Connection().GetDetailCertificate("0000", "User");

            Assert.False(detail.isExist);
            Assert.NotEmpty(detail.message);
        }

        [Fact]
        public void CustomConfig_GivesTheServiceFilesValues()
        {
            Service.Start("custom.host=svc.example:8443\ncustom.readonly.host=yes\ncustom.http.port=8080\ncustom.use.user.certificate=no\n"
                + "custom.use.computer.certificate=yes\ncustom.hide.tab.SettingNotify=1\ncustom.hide.tab.Detail=2\ncustom.use.command.Copy=3\n"
                + "custom.use.command.SendMail=4\n");

            var config = new Connection().GetCustomConfig();

            // The arrays are compared position by position, so each expected string pairs with the
            // property at the same index; because every value differs, two swapped mappings would
            // fail the test.
            Assert.Equal(new[] { "svc.example:8443", "yes", "8080", "no", "yes", "1", "2", "3", "4" },
                new[] { config.Host, config.IsReadonlyHost, config.HttpPort, config.IsUsingUserStrage, config.IsUsingComputerStrage,
                        config.IsHiddenSettingNotify, config.IsHiddenDetail, config.IsVisibilityCopyButton, config.IsVisibilityMailButton });
        }
    }
}
