/*
 * Checks the line formats Logger writes into the log file that Service.Start names: a button click
 * as "[0] [UI] page button Click" and a transition as "[0] [Screen] from -> to", each ending in a
 * newline.
 */
using keymanagerV2win_ver2.Modules;
using Xunit;

namespace keymanagerV2win_ver2.Tests
{
    public class LogTests
    {
        [Fact]
        public void ButtonClickAndScreenTransition_WriteTheirFormattedLines()
        {
            Service.Start();

            Logger.AddButtonClickLog("HostPortPage", "HostPortPageNextButton");
            Logger.AddScreenTransitionLog("HostPortPage", "CertificateStorePage");

            string log = Service.Log();
            Assert.Contains("[0] [UI] HostPortPage HostPortPageNextButton Click\n", log);
            Assert.Contains("[0] [Screen] HostPortPage -> CertificateStorePage\n", log);
        }
    }
}
