namespace ZalriRo {
    using System.Windows;
    using ZalriRo.Projects;


    /// <summary>
    /// DialogLanguage
    /// </summary>
    public partial class DialogLanguage : Window {


        public DialogLanguage() {
            InitializeComponent();
            InitRadioGroup();
        } // DialogLanguage


        /// <summary>
        /// Check the radio button of the current language.
        /// </summary>
        private void InitRadioGroup() {
            // Any code other than "en" or "fr", including an unset one, checks German, so the
            // group always starts with one button checked.
            string languageCode = Preferences.LanguageCode;
            if (languageCode == "en") {
                mRadioButton_English.IsChecked = true;
            } else if (languageCode == "fr") {
                mRadioButton_Frensh.IsChecked = true;
            } else {
                mRadioButton_German.IsChecked = true;
            }
        } // InitRadioGroup


        /// <summary>
        /// Language code of the checked radio button.
        /// </summary>
        private string GetCheckLanguageCode() {
            // IsChecked is a nullable bool, so the comparison with true treats null as unchecked;
            // German is the fallback when neither other button is checked.
            if (mRadioButton_English.IsChecked == true) {
                return "en";
            } else if (mRadioButton_Frensh.IsChecked == true) {
                return "fr";
            }
            return "de";
        } // GetCheckLanguageCode


        private void ButtonClose_Click(object sender, RoutedEventArgs e) {
            // The choice is saved before closing, so it persists even though the dialog returns no
            // result.
            Preferences.LanguageCode = GetCheckLanguageCode();
            Preferences.Save();
            Close();
        } // ButtonClose_Click

    } // class DialogLanguage

} // namespace ZalriRo
