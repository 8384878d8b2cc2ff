/*
 * Holds the app's language, server URL and login in one in-memory record that the static
 * properties read and write, and stores it as indented JSON at FilePath. Load replaces the whole
 * record, so values set before it are lost, while Save writes whatever is held. WebClient reads
 * the server URL and login on every request, so a change applies to the next call.
 */
namespace ZalriRo.Projects {
    using System;
    using System.IO;
    using Newtonsoft.Json;


    /*************************************************************
    Class Preferences
    **************************************************************/
    public static class Preferences {

        /// <summary>
        /// The preferences file; tests point it elsewhere.
        /// </summary>
        public static string FilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZalriRo", "preferences.json");

        /// <summary>
        /// Starts with empty strings, so the properties can be used before Load runs or when there
        /// is no file.
        /// </summary>
        private static Values mValues = new Values();

        public static string LanguageCode { get => mValues.LanguageCode; set => mValues.LanguageCode = value; }
        public static string ServerUrl { get => mValues.ServerUrl; set => mValues.ServerUrl = value; }
        public static string UserName { get => mValues.UserName; set => mValues.UserName = value; }
        public static string Password { get => mValues.Password; set => mValues.Password = value; }



        /*************************************************************
        Class Values
        **************************************************************/
        private class Values {
            public string LanguageCode { get; set; } = "";
            public string ServerUrl { get; set; } = "";
            public string UserName { get; set; } = "";
            public string Password { get; set; } = "";
        } // class Values


        /// <summary>
        /// Read the preferences file; without one all values are empty.
        /// </summary>
        public static void Load() {
            // Keys absent from the file keep their empty defaults, since Newtonsoft fills in the
            // object that the initializers built.
            mValues = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Values>(File.ReadAllText(FilePath)) : new Values();
        } // Load


        public static void Save() {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(mValues, Formatting.Indented));
        } // Save

    } // class Preferences

} // namespace ZalriRo.Projects
