/*
 * Checks how ProjectFile compares its local folder with its cloud copy. GetStatus is walked
 * through the company, download, file and change checks in turn, and the two missing-image lists
 * compare ids in both directions. Files are written into the project folder directly, so each test
 * controls what is on disk.
 */
namespace ZalriRo.Tests {
    using System.IO;
    using System.Linq;
    using Xunit;
    using ZalriRo.Projects;
    using static ZalriRo.Projects.ProjectFile.SyncStatus;

    public class ProjectFileTests {

        /// <summary>
        /// This writes a one-byte file into the project's folder under LocalStorage.Folder. The
        /// folder must already exist, so callers Save the project first.
        /// </summary>
        private static void AddLocalFile(ProjectFile project, string name) {
            File.WriteAllBytes(Path.Combine(LocalStorage.Folder, project.Uuid, name), new byte[] { 1 });
        }

        [Fact]
        public void GetStatusChecksLoginCompanyCloudFolderThenChanges() {
            TestFolders.Use();
            var cloudProject = new IProjectsCloud.CloudProject("p-1", "Haus", false, 1000, ["img-1"]);
            var project = new ProjectFile(cloudProject, "firm-1");

            // An empty company id gives CLOUD_NOT_USED before any other check.
            Assert.Equal(CLOUD_NOT_USED, project.GetStatus(""));
            Assert.Equal(DIFFERENT_COMPANY_ID, project.GetStatus("firm-2"));
            // The company matches, but Save has not yet created a local folder.
            Assert.Equal(NOT_DOWNLOADED, project.GetStatus("firm-1"));
            LocalStorage.Save(project);
            Assert.Equal(NEEDS_SYNC, project.GetStatus("firm-1"));
            AddLocalFile(project, "img-1.png");
            // Local img-1.png matches the cloud's only id, img-1, so the status becomes
            // SYNC_TO_CLOUD.
            Assert.Equal(SYNC_TO_CLOUD, project.GetStatus("firm-1"));
            AddLocalFile(project, "img-2.png");
            // A local image the cloud lacks gives NEEDS_SYNC again.
            Assert.Equal(NEEDS_SYNC, project.GetStatus("firm-1"));
            cloudProject.files.Add("img-2");
            project.LastChanged = 2000;
            // Even with both ids matching, LastChanged 2000 against the cloud's 1000 still gives
            // NEEDS_SYNC.
            Assert.Equal(NEEDS_SYNC, project.GetStatus("firm-1"));
            project.CloudProject = null;
            Assert.Equal(NOT_IN_CLOUD, project.GetStatus("firm-1"));
        }

        [Fact]
        public void MissingImagesCompareImageIdsWithTheCloudCopy() {
            TestFolders.Use();
            var project = new ProjectFile(new IProjectsCloud.CloudProject("p-1", "Haus", false, 1000, ["a", "b"]), "firm-1");
            LocalStorage.Save(project);
            AddLocalFile(project, "a.png");
            AddLocalFile(project, "c.v2.jpg");

            // Local names are returned whole and cloud ids bare. Here a.png matches cloud id a,
            // c.v2.jpg matches nothing, and cloud id b has no local file.
            Assert.Equal(new[] { "c.v2.jpg" }, project.GetMissingCloudImages());
            Assert.Equal(new[] { "b" }, project.GetMissingLocalImages());

            project.CloudProject = null;
            // With no cloud copy, every local file counts as missing from the cloud, in no fixed
            // order, and nothing counts as missing locally.
            Assert.Equal(new[] { "a.png", "c.v2.jpg" }, project.GetMissingCloudImages().OrderBy(name => name));
            Assert.Empty(project.GetMissingLocalImages());
        }
    }
}
