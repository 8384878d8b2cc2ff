/*
 * Checks that Preferences writes its four values to its file and reads them back, and that Load
 * with no file leaves the values empty.
 */
namespace ZalriRo.Tests {
    using System.IO;
    using Xunit;
    using ZalriRo.Projects;

    public class PreferencesTests {

        [Fact]
        public void SaveThenLoadGivesTheValuesBackAndNoFileGivesEmptyValues() {
            TestFolders.Use();
            Preferences.LanguageCode = "en";
            Preferences.ServerUrl = "http://127.0.0.1:5080";
            Preferences.UserName = "demo";
            Preferences.Password = "geheim";
            Preferences.Save();
            // Blanking the values first proves that Load, not the earlier assignments, supplies
            // them.
            Preferences.LanguageCode = Preferences.ServerUrl = Preferences.UserName = Preferences.Password = "";

            Preferences.Load();
            Assert.Equal(new[] { "en", "http://127.0.0.1:5080", "demo", "geheim" },
                new[] { Preferences.LanguageCode, Preferences.ServerUrl, Preferences.UserName, Preferences.Password });

            // With the file removed, Load sets the language and server values back to empty
            // strings instead of keeping the loaded ones.
            File.Delete(Preferences.FilePath);
            Preferences.Load();
            Assert.Equal("", Preferences.LanguageCode);
            Assert.Equal("", Preferences.ServerUrl);
        }
    }
}
