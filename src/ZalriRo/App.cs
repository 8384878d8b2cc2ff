namespace ZalriRo {
    using System;
    using System.Windows;
    using ZalriRo.Projects;


    /// <summary>
    /// App
    /// </summary>
    public partial class App : global::System.Windows.Application {


        protected override void OnStartup(StartupEventArgs e) {
            base.OnStartup(e);
            Preferences.Load();
            LoadLanguage();
        } // OnStartup


        /// <summary>
        /// Merge the strings of Preferences.LanguageCode: English for "en", German for any other
        /// code, as DialogLanguage checks German then. Open windows follow through DynamicResource.
        /// </summary>
        public static void LoadLanguage() {
            string strings = Preferences.LanguageCode == "en" ? "StringsEnglish.xaml" : "StringsGerman.xaml";
            Current.Resources.MergedDictionaries.Clear();
            Current.Resources.MergedDictionaries.Add(new ResourceDictionary() {
                Source = new Uri("pack://application:,,,/Resources/" + strings)
            });
        } // LoadLanguage
    }
}
