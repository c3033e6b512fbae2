/*
 * Tests Connection.StartAcceptInvitation against a service file set to service.mode=invitation.
 * Logon signs in with the user's password, checks that serviceMode is invitation and returns the
 * raw logon-info JSON. The tests then pass that JSON together with a code. The account's own code
 * approves the request and returns its note title; a wrong code fails with a message but still
 * leaves parsable JSON in the status buffer.
 */
using System.Threading.Tasks;
using keymanagerV2win_ver2.Modules;
using Newtonsoft.Json;
using Xunit;

namespace keymanagerV2win_ver2.Tests
{
    /// <summary>
    /// The invitation page: the logon info of the identification page and the code go to acceptInvitation.
    /// </summary>
    public class InvitationTests
    {
        private static async Task<string> Logon(string user)
        {
            var connection = new Connection();
            var message = connection.GetStringLength("errorMessage");
            var status = connection.GetStringLength("logonInfo");
            Assert.True(await connection.StartUserPasswordConnectionAsync(Service.Host, Service.Port, user, Service.Password(user), false,
                status, message), message.ToString());
            // Each invitation test first requires that the logon itself reports the invitation
            // mode, so a service file without that line fails here rather than at the accept call.
            Assert.Equal("invitation", JsonConvert.DeserializeObject<UserInfo>(status.ToString()).serviceMode);
            return status.ToString();
        }

        [Fact]
        public async Task AcceptInvitation_WithTheAccountsCode_ApprovesTheKeptRequestWhichTakesTheDeviceNote()
        {
            Service.Start("service.mode=invitation\n", Service.Account("inv-accept", "hold", "Device name"), Service.Account("inv-other", "hold"));
            // A held request chosen in the certificate list, with a newer one of another user after it.
            await Service.Apply("inv-accept", false);
            await Service.Apply("inv-other", false);
            // Logon runs after both applies, so at this point the newest request belongs to
            // inv-other, not to the user accepting the invitation.
            string loginInfo = await Logon("inv-accept");
            var connection = new Connection();
            var message = connection.GetStringLength("errorMessage");
            var status = connection.GetStringLength("logonInfo");

            Assert.True(await connection.StartAcceptInvitation(loginInfo, Service.Code("inv-accept"), status, message), message.ToString());

            var info = JsonConvert.DeserializeObject<AcceptInvitationInfo>(status.ToString());
            Assert.Equal("approved", info.state);
            Assert.Equal("Device name", info.deviceNoteTitle);
            // The description page that follows writes the note to the last request.
            connection.Set_DeviceNote_to_Request("Desk 7");
            // The note lands on inv-accept's request even though inv-other applied later, and
            // inv-other keeps its empty note.
            Assert.Equal("Desk 7", RequestManager.Instance().GetRequestInfo(Service.Host, "inv-accept", false).deviceNote);
            Assert.Equal("", RequestManager.Instance().GetRequestInfo(Service.Host, "inv-other", false).deviceNote);
            // A count of 2, one request per apply, shows that accepting the invitation made no
            // extra request.
            Assert.Equal(2, RequestManager.Instance().RequestItems().Count);
        }

        [Fact]
        public async Task AcceptInvitation_WithAWrongCode_FailsWithAMessage()
        {
            Service.Start("service.mode=invitation\n", Service.Account("inv-wrong", "hold"));
            string loginInfo = await Logon("inv-wrong");
            var connection = new Connection();
            var message = connection.GetStringLength("errorMessage");
            var status = connection.GetStringLength("logonInfo");

            Assert.False(await connection.StartAcceptInvitation(loginInfo, "wrong", status, message));

            Assert.NotEmpty(message.ToString());
            // The link's page reads the answer before it looks at the result.
            Assert.NotNull(JsonConvert.DeserializeObject<AcceptInvitationInfo>(status.ToString()));
        }
    }
}
