// LocalStorage and Preferences are static: the tests take turns.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ZalriRo.Tests {
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using ZalriRo.Projects;

    internal static class TestFolders {

        /// <summary>
        /// Points LocalStorage and Preferences at a new empty temporary folder.
        /// </summary>
        public static string Use() {
            string folder = Path.Combine(Path.GetTempPath(), "ZalriRo.Tests", Path.GetRandomFileName());
            LocalStorage.Folder = Path.Combine(folder, "Projects");
            Preferences.FilePath = Path.Combine(folder, "preferences.json");
            Preferences.Load();
            return folder;
        }

        /// <summary>
        /// A URL of a loopback port where nothing listens.
        /// </summary>
        public static string FreeLoopbackUrl() {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://127.0.0.1:" + port;
        }
    }
}
