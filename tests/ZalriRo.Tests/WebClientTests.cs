/*
 * Checks that WebClient reports an unreachable server as null or false instead of throwing.
 */
namespace ZalriRo.Tests {
    using Xunit;
    using ZalriRo.Projects;
    using WebClient = ZalriRo.Projects.WebClient;

    public class WebClientTests {

        [Fact]
        public void NoServerGivesNullAndFalse() {
            TestFolders.Use();
            // This loopback port was free a moment ago, so every request fails to connect.
            Preferences.ServerUrl = TestFolders.FreeLoopbackUrl();

            Assert.Null(WebClient.SendGETWithResponse<string[]>("/api/Projekt/GetProjectInfos?FirmID=firm-1"));
            Assert.Null(WebClient.SendPOSTWithResponse<string[]>("/api/ApiLoginController/Login"));
            Assert.False(WebClient.SendPOST("/api/Projekt/WriteProject", new { id = "p-1" }));
        }
    }
}
