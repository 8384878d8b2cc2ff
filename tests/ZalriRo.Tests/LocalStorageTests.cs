/*
 * Checks that LocalStorage gives back what it wrote to a fresh temporary folder. A saved project
 * returns with its fields and objects but without its cloud copy. A saved image is listed under
 * its project and comes back as Base64 in its original format. Each test starts with
 * TestFolders.Use, so it sees an empty folder.
 */
namespace ZalriRo.Tests {
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using Xunit;
    using ZalriRo.Projects;

    public class LocalStorageTests {

        [Fact]
        public void SavedProjectsAreReadBackWithoutTheirCloudCopy() {
            TestFolders.Use();
            // The folder is new, so nothing loads yet, and the Assert.Single below proves exactly
            // one project was written.
            Assert.Empty(LocalStorage.LoadProjects());
            var project = new ProjectFile(new IProjectsCloud.CloudProject("p-1", "Küche", true, 1234, []), "firm-1");
            project.ObjectList.Add(new ProjectFileObject() { uuid = "o-1", data = "Wand 3 m" });
            LocalStorage.Save(project);

            ProjectFile loaded = Assert.Single(LocalStorage.LoadProjects());
            Assert.Equal(("p-1", "Küche", true, "firm-1", 1234L), (loaded.Uuid, loaded.Name, loaded.isFavorite, loaded.CompanyID, loaded.LastChanged));
            Assert.Equal("Wand 3 m", Assert.Single(loaded.ObjectList).data);
            // The cloud copy is not stored on disk. The reloaded project has none, and its folder
            // exists but holds no files, so the list is empty rather than null.
            Assert.Null(loaded.CloudProject);
            Assert.Empty(LocalStorage.GetProjectFileList(loaded));
        }

        [Fact]
        public void SaveImageKeepsTheFormatAndGetImageAsBase64ReadsItBack() {
            TestFolders.Use();
            var project = new ProjectFile() { Uuid = "p-1", Name = "Bad" };
            // Before Save the project has no folder, and the file list is null rather than empty.
            Assert.Null(LocalStorage.GetProjectFileList(project));
            LocalStorage.Save(project);
            var png = new MemoryStream();
            // This is a 3×2 PNG kept in memory. SaveImage must keep it as PNG, which the RawFormat
            // GUID comparison checks.
            new Bitmap(3, 2).Save(png, ImageFormat.Png);

            LocalStorage.SaveImage("p-1", "img-1", Image.FromStream(png));

            Assert.Equal(new[] { "img-1" }, LocalStorage.GetProjectFileList(project));
            Image image = Image.FromStream(new MemoryStream(Convert.FromBase64String(LocalStorage.GetImageAsBase64("p-1", "img-1"))));
            Assert.Equal((3, 2), (image.Width, image.Height));
            Assert.Equal(ImageFormat.Png.Guid, image.RawFormat.Guid);
            // An image id that was never saved gives null.
            Assert.Null(LocalStorage.GetImageAsBase64("p-1", "img-2"));
        }
    }
}
