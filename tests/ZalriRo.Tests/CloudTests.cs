/*
 * Runs WebAPI against the in-process cloud server on a free loopback port, checking login, project
 * and item round trips and the full upload-then-download sync. xUnit builds a new instance for
 * each test, so each test gets its own empty server and fresh login preferences, and Dispose stops
 * that server. Preferences is static and shared, so the constructor must reset it; a test that
 * changes the password affects only itself.
 */
namespace ZalriRo.Tests {
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using Xunit;
    using ZalriRo.Projects;
    using static ZalriRo.Projects.ProjectFile.SyncStatus;
    using Server = CloudServer.CloudServer;

    /// <summary>
    /// WebAPI and the sync against the cloud server stand-in in stubs/, on a loopback port.
    /// </summary>
    public class CloudTests : IDisposable {

        private readonly Server mServer;
        private readonly string mFolder;

        public CloudTests() {
            mFolder = TestFolders.Use();
            string url = TestFolders.FreeLoopbackUrl();
            // HttpListener prefixes must end in '/', while Preferences.ServerUrl takes the URL
            // without it; user demo is in firm-1 with group 1, which maps to Administrator.
            mServer = new Server(url + "/", ["demo:secret:firm-1:1", "gast:gast:firm-2:2"]);
            mServer.Start();
            Preferences.ServerUrl = url;
            Preferences.UserName = "demo";
            Preferences.Password = "secret";
        }

        public void Dispose() {
            mServer.Stop();
        }

        /// <summary>
        /// Builds a blank PNG of the given size; that size is what the download tests check after
        /// the round trip.
        /// </summary>
        private static string PngAsBase64(int width, int height) {
            var png = new MemoryStream();
            new Bitmap(width, height).Save(png, ImageFormat.Png);
            return Convert.ToBase64String(png.ToArray());
        }

        [Fact]
        public void LoginSetsCompanyAndRoleOrClearsThem() {
            Assert.True(WebAPI.Login());
            Assert.Equal(("firm-1", "Administrator"), (WebAPI.CompanyID, WebAPI.TextUserRole));

            // A wrong password gets a 401, so Login must fail and clear the company ID and role
            // rather than keep those from the last login.
            Preferences.Password = "falsch";
            Assert.False(WebAPI.Login());
            Assert.Equal(("", "Undefined"), (WebAPI.CompanyID, WebAPI.TextUserRole));
        }

        [Fact]
        public void WrittenProjectAndTextItemsComeBack() {
            Assert.True(WebAPI.Login());
            // The umlauts and '½' check that names and item data survive the base64 round trip as
            // UTF-8.
            Assert.True(WebAPI.WriteProject("p-1", "Küche Süd", true, WebAPI.CompanyID));
            Assert.True(WebAPI.WriteTextItemList("p-1", [new("o-1", "Wand 3 m"), new("o-2", "Tür ½")]));

            var listed = Assert.Single(WebAPI.GetProjectsList());
            Assert.Equal(("p-1", "Küche Süd", true), (listed.uuid, listed.name, listed.isFavorite));
            Assert.Equal("Küche Süd", WebAPI.GetProject("p-1").name);
            var downloaded = WebAPI.DownloadProject("p-1");
            // Both values come from the same server change time, because nothing is written
            // between the two calls.
            Assert.Equal(listed.lastChanged, downloaded.lastChanged);
            Assert.Equal(new[] { "Wand 3 m", "Tür ½" }, downloaded.objectList.Select(o => o.data));
            Assert.Null(WebAPI.GetProject("p-2"));
        }

        [Fact]
        public void UploadedImageComesBackAndTextItemIsNoImage() {
            Assert.True(WebAPI.Login());
            Assert.True(WebAPI.WriteProject("p-1", "Bad", false, WebAPI.CompanyID));
            Assert.True(WebAPI.WriteTextItemList("p-1", [new("o-1", "Fliese")]));
            Assert.True(WebAPI.UploadImage("p-1", "img-1.png", PngAsBase64(3, 2)));

            // The image is fetched by its id, which is the upload name up to the first '.'.
            Image image = WebAPI.DownloadImage("p-1", "img-1");
            Assert.Equal((3, 2), (image.Width, image.Height));
            Assert.Null(WebAPI.DownloadImage("p-1", "o-1"));
        }

        /// <summary>
        /// The calls of DialogSyncProject.ProcessSyncProject: an upload, then a download into an
        /// empty local folder.
        /// </summary>
        [Fact]
        public void SyncUploadsALocalProjectAndDownloadsItElsewhere() {
            Assert.True(WebAPI.Login());
            var project = new ProjectFile() { Uuid = "p-1", Name = "Dachgeschoß", CompanyID = WebAPI.CompanyID, LastChanged = 1 };
            project.ObjectList.Add(new ProjectFileObject() { uuid = "o-1", data = "Wand" });
            project.ObjectList.Add(new ProjectFileObject() { uuid = "o-2", data = "Fenster" });
            LocalStorage.Save(project);
            File.WriteAllBytes(Path.Combine(LocalStorage.Folder, "p-1", "img-1.png"), Convert.FromBase64String(PngAsBase64(3, 2)));
            File.WriteAllBytes(Path.Combine(LocalStorage.Folder, "p-1", "img-2.png"), Convert.FromBase64String(PngAsBase64(4, 4)));

            // Nothing has been written yet, so the cloud copy is null and GetStatus stops at
            // NOT_IN_CLOUD; GetMissingCloudImages then returns both local images, since
            // project.json is not counted.
            project.CloudProject = WebAPI.GetProject(project.Uuid);
            Assert.Equal(NOT_IN_CLOUD, project.GetStatus(WebAPI.CompanyID));
            Assert.True(WebAPI.WriteProject(project.Uuid, project.Name, project.isFavorite, project.CompanyID));
            Assert.True(WebAPI.WriteTextItemList(project.Uuid, project.ObjectList.Select(o => o.ToCloudProjectObject()).ToList()));
            foreach (string imageName in project.GetMissingCloudImages()) {
                Assert.True(WebAPI.UploadImage(project.Uuid, imageName, LocalStorage.GetImageAsBase64(project.Uuid, imageName)));
            }

            // Pointing LocalStorage at an empty folder acts as a second machine: with no project
            // folder there, the status becomes NOT_DOWNLOADED.
            LocalStorage.Folder = Path.Combine(mFolder, "Other");
            var listed = new ProjectFile(Assert.Single(WebAPI.GetProjectsList()), WebAPI.CompanyID);
            listed.CloudProject = WebAPI.GetProject(listed.Uuid);
            Assert.Equal(NOT_DOWNLOADED, listed.GetStatus(WebAPI.CompanyID));
            var downloaded = new ProjectFile(WebAPI.DownloadProject(listed.Uuid), WebAPI.CompanyID);
            LocalStorage.Save(downloaded);
            foreach (string imageId in downloaded.GetMissingLocalImages()) {
                // The images are saved under their ids with no extension, which is why the file
                // names checked below are img-1 and img-2.
                LocalStorage.SaveImage(downloaded.Uuid, imageId, WebAPI.DownloadImage(downloaded.Uuid, imageId));
            }

            downloaded.CloudProject = WebAPI.GetProject(downloaded.Uuid);
            // The local and cloud change times match and the image ids match in both directions,
            // so none of the NEEDS_SYNC checks fires.
            Assert.Equal(SYNC_TO_CLOUD, downloaded.GetStatus(WebAPI.CompanyID));
            Assert.Equal("Dachgeschoß", downloaded.Name);
            Assert.Equal(new[] { "Wand", "Fenster" }, downloaded.ObjectList.Select(o => o.data));
            Assert.Equal(new[] { "img-1", "img-2" }, LocalStorage.GetProjectFileList(downloaded).OrderBy(name => name));
        }
    }
}
