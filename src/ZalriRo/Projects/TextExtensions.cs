namespace ZalriRo.Projects {
    using System;
    using System.Text;


    /*************************************************************
    Class TextExtensions
    **************************************************************/
    public static class TextExtensions {

        /// <summary>
        /// UTF-8 text to base64, as the web API sends names and item data.
        /// </summary>
        public static string TextToBase64(this string text) {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        } // TextToBase64


        /// <summary>
        /// Base64 from the web API back to UTF-8 text.
        /// </summary>
        public static string TextFromBase64(this string base64) {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        } // TextFromBase64

    } // class TextExtensions

} // namespace ZalriRo.Projects
