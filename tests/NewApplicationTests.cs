/*
 * Tests the new-application calls on Connection against a service file from Service.Start. Connect
 * runs StartHostConnectionAndVerifyAsync and reads a ConnectResult from the JSON left in its
 * buffer. That result says whether the host answered and whether its server certificate is
 * trusted, which becomes true after VerifyAndInstallCACertificationAsync. The logon tests check
 * that a wrong password fails with a message and a right one returns the account's state and mail.
 * The apply and note tests check which store and which request receive the result.
 */
using System.Threading.Tasks;
using keymanagerV2win_ver2.Modules;
using Newtonsoft.Json;
using Xunit;

namespace keymanagerV2win_ver2.Tests
{
    /// <summary>
    /// The calls of the new application, in the order and with the buffers of the host, identification,
    /// confirmation and description pages.
    /// </summary>
    public class NewApplicationTests
    {
        private static async Task<ConnectResult> Connect(string host)
        {
            var connection = new Connection();
            var result = connection.GetStringLength("errorMessage");
            // The bool result is ignored; the JSON left in the buffer carries the outcome, which
            // is how the unknown-host test still gets its message.
            await connection.StartHostConnectionAndVerifyAsync(host, Service.Port, result);
            return JsonConvert.DeserializeObject<ConnectResult>(result.ToString());
        }

        [Fact]
        public async Task HostConnection_ToAnUnknownHost_IsNotConnected()
        {
            Service.Start();

            var result = await Connect("unknown.example");

            Assert.False(result.isConnected);
            Assert.NotEmpty(result.message);
        }

        [Fact]
        public async Task HostConnection_ToTheService_IsConnectedButNotTrusted()
        {
            Service.Start();

            var result = await Connect(Service.Host);

            Assert.True(result.isConnected);
            // Before any CA certificate is installed, the service answers but its certificate is
            // not yet trusted.
            Assert.False(result.server_cert_verify.isTrusted);
        }

        [Fact]
        public async Task VerifyAndInstallCACertification_MakesTheServiceTrusted()
        {
            Service.Start();
            var connection = new Connection();
            var resultJSON = connection.GetStringLength("errorMessage");

            Assert.True(await connection.VerifyAndInstallCACertificationAsync(Service.Host, Service.Port, resultJSON), resultJSON.ToString());

            // At least one installed CA certificate is required, and a fresh Connect afterwards
            // must report the server certificate as trusted.
            Assert.True(JsonConvert.DeserializeObject<InstallCACertificateResult>(resultJSON.ToString()).countOfInstalledCACertificate >= 1);
            Assert.True((await Connect(Service.Host)).server_cert_verify.isTrusted);
        }

        [Fact]
        public async Task UserPasswordConnection_WithAWrongPassword_FailsWithAMessage()
        {
            Service.Start(Service.Account("new-wrong", "approve"));
            var connection = new Connection();
            var message = connection.GetStringLength("errorMessage");

            Assert.False(await connection.StartUserPasswordConnectionAsync(Service.Host, Service.Port, "new-wrong", "wrong", false,
                connection.GetStringLength("logonInfo"), message));

            Assert.NotEmpty(message.ToString());
        }

        [Fact]
        public async Task UserPasswordConnection_GivesTheUserInfoWithTheAccountsState()
        {
            Service.Start(Service.Account("new-logon", "approve"));
            var connection = new Connection();
            var message = connection.GetStringLength("errorMessage");
            var status = connection.GetStringLength("logonInfo");

            Assert.True(await connection.StartUserPasswordConnectionAsync(Service.Host, Service.Port, "new-logon", Service.Password("new-logon"), false,
                status, message), message.ToString());

            var userInfo = JsonConvert.DeserializeObject<UserInfo>(status.ToString());
            Assert.Equal("approved", userInfo.state);
            Assert.Equal("new-logon@example.com", userInfo.mailAddress);
        }

        [Fact]
        public async Task ApplyConnection_MakesARequestOfItsStoreWithTheStateOfTheAccountsRule()
        {
            Service.Start(Service.Account("new-apply", "hold"));
            // Both applies use store true, so the returned request is the second, newer one, and
            // store false has no request for this user.
            await Service.Apply("new-apply", true, "first");

            var request = await Service.Apply("new-apply", true, "second");

            Assert.Equal("requested", request.State);
            Assert.Equal("second", request.deviceNote);
            Assert.Null(RequestManager.Instance().GetRequestInfo(Service.Host, "new-apply", false));
        }

        [Fact]
        public async Task SetDeviceNoteToRequest_ChangesTheNoteOfTheNewestRequest()
        {
            Service.Start(Service.Account("new-note-older", "approve", "Device name"), Service.Account("new-note-newest", "approve", "Device name"));
            await Service.Apply("new-note-older", false);
            await Service.Apply("new-note-newest", false);

            // Set_DeviceNote_to_Request takes no user, so it writes to whichever request is
            // newest, here new-note-newest; the older request keeps its empty note.
            new Connection().Set_DeviceNote_to_Request("Desk 7");

            Assert.Equal("Desk 7", RequestManager.Instance().GetRequestInfo(Service.Host, "new-note-newest", false).deviceNote);
            Assert.Equal("", RequestManager.Instance().GetRequestInfo(Service.Host, "new-note-older", false).deviceNote);
        }
    }
}
