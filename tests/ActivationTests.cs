/*
 * xUnit tests of the activation calls on Connection. Each test writes a service file with
 * Service.Start and uses an account of its own, whose rule decides the state of its requests.
 * Activating an approved request installs a certificate and removes the request. A held request
 * fails with a message and installs nothing. Passing a null request to StartProcedureAsync
 * installs the user's newest request, which the update test relies on after applying with the old
 * certificate's ID.
 */
using System.Linq;
using System.Threading.Tasks;
using keymanagerV2win_ver2.Modules;
using Newtonsoft.Json;
using Xunit;

namespace keymanagerV2win_ver2.Tests
{
    /// <summary>
    /// The activation of a request from the certificate list: login, then the procedure.
    /// </summary>
    public class ActivationTests
    {
        [Fact]
        public async Task Procedure_InstallsTheCertificateOfAnApprovedRequest()
        {
            Service.Start(Service.Account("act-approved", "approve"));
            var request = await Service.Apply("act-approved", false);
            var connection = new Connection();
            var message = connection.GetStringLength("errorMessage");

            Assert.True(await connection.StartProcedureAsync(request, Service.Password("act-approved"), message), message.ToString());

            var certificate = CertificateManager.Instance().CertificateItems().Single(info => info.UserID == "act-approved");
            Assert.Equal("act-approved", certificate.CN);
            Assert.Equal(Service.Host, certificate.Host);
            // The hex serial must equal the decimal serial parsed and formatted with X; for
            // example, 255 gives FF. ulong.Parse throws if the serial does not fit in 64 bits.
            Assert.Equal(ulong.Parse(certificate.SerialNumber).ToString("X"), certificate.SerialNumberHex);
            Assert.Null(RequestManager.Instance().GetRequestInfo(Service.Host, "act-approved", false));
        }

        [Fact]
        public async Task Update_ReplacesTheCertificateItNames()
        {
            Service.Start(Service.Account("act-update", "approve"));
            // Service.Install applies and activates, so the account already owns one certificate
            // before the update applies.
            var old = await Service.Install("act-update", false);
            var connection = new Connection();
            var message = connection.GetStringLength("errorMessage");
            // The identification page of an update applies with the certificate's ID.
            Assert.True(await connection.StartApplyConnectionAsync(Service.Host, Service.Port, "act-update", Service.Password("act-update"), false, "", "", "",
                old.ID, connection.GetStringLength("state"), message), message.ToString());

            // With null, the procedure installs the newest request, which is the one the update
            // apply just made.
            Assert.True(await connection.StartProcedureAsync(null, Service.Password("act-update"), message), message.ToString());

            // Single requires exactly one certificate of this user afterwards, so the old
            // certificate must have been replaced, not merely joined by a second one.
            Assert.NotEqual(old.ID, CertificateManager.Instance().CertificateItems().Single(info => info.UserID == "act-update").ID);
        }

        [Fact]
        public async Task Procedure_WithoutARequest_InstallsTheNewestRequest()
        {
            Service.Start(Service.Account("act-newest", "approve"));
            await Service.Apply("act-newest", false);
            var connection = new Connection();
            var message = connection.GetStringLength("errorMessage");

            Assert.True(await connection.StartProcedureAsync(null, Service.Password("act-newest"), message), message.ToString());

            Assert.Contains(CertificateManager.Instance().CertificateItems(), info => info.UserID == "act-newest");
        }

        [Fact]
        public async Task Procedure_OnAHeldRequest_FailsWithAMessage()
        {
            Service.Start(Service.Account("act-held", "hold"));
            var request = await Service.Apply("act-held", false);
            var connection = new Connection();
            var message = connection.GetStringLength("errorMessage");

            // The hold rule leaves the request unapproved, so the procedure returns false and
            // writes its reason into message.
            Assert.False(await connection.StartProcedureAsync(request, Service.Password("act-held"), message));

            Assert.NotEmpty(message.ToString());
            Assert.DoesNotContain(CertificateManager.Instance().CertificateItems(), info => info.UserID == "act-held");
        }

        [Fact]
        public async Task ConfirmApproval_GivesTheStateOfTheRequest()
        {
            Service.Start(Service.Account("act-confirm", "hold"));
            var request = await Service.Apply("act-confirm", false);
            var connection = new Connection();
            var message = connection.GetStringLength("errorMessage");
            var status = connection.GetStringLength("logonInfo");

            Assert.True(await connection.StartConfirmApprovalAsync(request.Requestid, Service.Password("act-confirm"), status, message), message.ToString());

            Assert.Equal("requested", JsonConvert.DeserializeObject<UserInfo>(status.ToString()).state);
        }
    }
}
