/*
 * Collects the resource keys that the window sources use and checks each one against the German
 * and English string files, allowing keys that App.xaml defines. The test finds the source tree by
 * climbing up from its own base directory.
 */
namespace ZalriRo.Tests {
    using System;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Xunit;

    public class ResourceKeyTests {

        private static string[] Matches(string text, string pattern) {
            // Each match yields its first capture group, in order, so every pattern must put the
            // key in group 1.
            return Regex.Matches(text, pattern).Cast<Match>().Select(match => match.Groups[1].Value).ToArray();
        }

        /// <summary>
        /// A key that a window or ResourceString uses and a language lacks makes FindResource
        /// throw, in the middle of a sync.
        /// </summary>
        [Fact]
        public void EveryKeyThatTheWindowsUseIsInBothLanguages() {
            string src = AppDomain.CurrentDomain.BaseDirectory;
            // This climbs one folder at a time until a parent holds src/Resources.
            while (!Directory.Exists(Path.Combine(src, "src", "Resources"))) {
                src = Path.GetDirectoryName(src.TrimEnd(Path.DirectorySeparatorChar));
            }
            src = Path.Combine(src, "src");
            string windows = string.Concat(Directory.GetFiles(Path.Combine(src, "ZalriRo")).Select(File.ReadAllText));
            // Keys appear in markup as a "...Resource key}" extension and in code as the quoted
            // argument of ResourceString or FindResource.
            string[] used = Matches(windows, @"Resource (\w+)\}").Concat(Matches(windows, @"(?:ResourceString|FindResource)\(""(\w+)""\)")).ToArray();
            string[] common = Matches(File.ReadAllText(Path.Combine(src, "ZalriRo", "App.xaml")), @"x:Key=""(\w+)""");

            // This guards the patterns themselves. If they stopped matching, used would be empty
            // and both language checks would pass with nothing checked.
            Assert.Contains("dialog_sync_project___label_complete", used);
            foreach (string language in new[] { "StringsGerman.xaml", "StringsEnglish.xaml" }) {
                string[] keys = Matches(File.ReadAllText(Path.Combine(src, "Resources", language)), @"x:Key=""(\w+)""");
                // Each missing key is prefixed with the file name, so a failure shows which
                // language lacks which key.
                Assert.Empty(used.Except(keys).Except(common).Select(key => language + ": " + key));
            }
        }
    }
}
