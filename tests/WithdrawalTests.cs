/*
 * Tests withdrawing a request against a service each test starts with one account held for
 * approval. Each test applies a request, then drives Connection calls that write into the
 * "errorMessage" and "logonInfo" objects, whose text is read back with ToString. RequestManager is
 * then queried to check the request's stored state after each step.
 */
using System.Threading.Tasks;
using keymanagerV2win_ver2.Modules;
using Newtonsoft.Json;
using Xunit;

namespace keymanagerV2win_ver2.Tests
{
    /// <summary>
    /// The withdrawal of a request: its login page asks with "drop:" and the request ID, its
    /// procedure page withdraws, and the certificate list deletes the request.
    /// </summary>
    public class WithdrawalTests
    {
        [Fact]
        public async Task Withdrawal_DropsTheRequestAndDeleteRemovesIt()
        {
            Service.Start(Service.Account("wd-drop", "hold"));
            var request = await Service.Apply("wd-drop", false);
            var connection = new Connection();
            // The message text is passed as each assertion's failure text, so a failing call shows
            // the service's reason.
            var message = connection.GetStringLength("errorMessage");
            var status = connection.GetStringLength("logonInfo");

            // Logging in for a withdrawal must leave the request "requested"; only the withdrawal
            // call itself changes the state.
            Assert.True(await connection.StartConfirmApprovalAsync("drop:" + request.Requestid, Service.Password("wd-drop"), status, message), message.ToString());
            Assert.Equal("requested", JsonConvert.DeserializeObject<UserInfo>(status.ToString()).state);
            Assert.True(await connection.StartWithDrawnAsync(request.Requestid, Service.Password("wd-drop"), message), message.ToString());
            // The state is read from the RequestManager record for this host and account.
            Assert.Equal("dropped", RequestManager.Instance().GetRequestInfo(Service.Host, "wd-drop", false).State);
            // Deletion comes after the drop, and afterwards the record lookup returns null rather
            // than an entry.
            Assert.True(connection.DeleteRequest(request.Requestid, message), message.ToString());

            Assert.Null(RequestManager.Instance().GetRequestInfo(Service.Host, "wd-drop", false));
        }

        [Fact]
        public async Task Withdrawal_InInvitationMode_HasNoPasswordToGive()
        {
            // The configuration text comes before the account, switching the service into
            // invitation mode.
            Service.Start("service.mode=invitation\n", Service.Account("wd-invited", "hold"));
            var request = await Service.Apply("wd-invited", false);
            var message = new Connection().GetStringLength("errorMessage");

            // Its page set has no login page, so the password is empty.
            Assert.True(await new Connection().StartWithDrawnAsync(request.Requestid, "", message), message.ToString());

            Assert.Equal("dropped", RequestManager.Instance().GetRequestInfo(Service.Host, "wd-invited", false).State);
        }

        [Fact]
        public async Task WithdrawalLogin_WithAWrongPassword_FailsWithAMessage()
        {
            Service.Start(Service.Account("wd-wrong", "hold"));
            var request = await Service.Apply("wd-wrong", false);
            var connection = new Connection();
            var message = connection.GetStringLength("errorMessage");
            var status = connection.GetStringLength("logonInfo");

            // With a wrong password the login call returns false but still fills both the message
            // and the status.
            Assert.False(await connection.StartConfirmApprovalAsync("drop:" + request.Requestid, "wrong", status, message));

            Assert.NotEmpty(message.ToString());
            // The login page reads the service mode of the answer before it looks at the result.
            Assert.NotNull(JsonConvert.DeserializeObject<UserInfo>(status.ToString()).serviceMode);
            // A failed login leaves the request state unchanged.
            Assert.Equal("requested", RequestManager.Instance().GetRequestInfo(Service.Host, "wd-wrong", false).State);
        }
    }
}
