namespace ZalriRo.Tests {
    using System.Net;
    using System.Net.Sockets;
    using Xunit;
    using ZalriRo.Projects;
    using WebClient = ZalriRo.Projects.WebClient;

    public class WebClientTests {

        [Fact]
        public void NoServerGivesNullAndFalse() {
            TestFolders.Use();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Preferences.ServerUrl = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            Assert.Null(WebClient.SendGETWithResponse<string[]>("/api/Projekt/GetProjectInfos?FirmID=firm-1"));
            Assert.Null(WebClient.SendPOSTWithResponse<string[]>("/api/ApiLoginController/Login"));
            Assert.False(WebClient.SendPOST("/api/Projekt/WriteProject", new { id = "p-1" }));
        }
    }
}
