// LocalStorage and Preferences are static: the tests take turns.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ZalriRo.Tests {
    using System.IO;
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
    }
}
