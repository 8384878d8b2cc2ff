namespace ZalriRo.Projects {
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Text;
    using Newtonsoft.Json;


    /*************************************************************
    Class WebClient
    **************************************************************/
    public static class WebClient {

        private static readonly HttpClient mHttpClient = new HttpClient();


        public static T SendPOSTWithResponse<T>(string apiCommand) where T : class {
            return Deserialize<T>(Send(HttpMethod.Post, apiCommand, null));
        } // SendPOSTWithResponse


        public static T SendPOSTWithResponse<T>(string apiCommand, object postData) where T : class {
            return Deserialize<T>(Send(HttpMethod.Post, apiCommand, postData));
        } // SendPOSTWithResponse


        public static T SendGETWithResponse<T>(string apiCommand) where T : class {
            return Deserialize<T>(Send(HttpMethod.Get, apiCommand, null));
        } // SendGETWithResponse


        public static bool SendPOST(string apiCommand, object postData) {
            return Send(HttpMethod.Post, apiCommand, postData) != null;
        } // SendPOST


        private static T Deserialize<T>(string json) where T : class {
            return json == null ? null : JsonConvert.DeserializeObject<T>(json);
        } // Deserialize


        /// <summary>
        /// Send a request with the server URL and Basic credentials from the preferences.
        /// </summary>
        /// <returns>The response body on a success status, else null</returns>
        private static string Send(HttpMethod method, string apiCommand, object postData) {
            try {
                var request = new HttpRequestMessage(method, Preferences.ServerUrl + apiCommand);
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic",
                    (Preferences.UserName + ":" + Preferences.Password).TextToBase64());
                if (postData != null) {
                    request.Content = new StringContent(JsonConvert.SerializeObject(postData), Encoding.UTF8, "application/json");
                }
                using (HttpResponseMessage response = mHttpClient.SendAsync(request).Result) {
                    return response.IsSuccessStatusCode ? response.Content.ReadAsStringAsync().Result : null;
                }
            } catch (Exception e) {
                // No server, a bad URL or a broken connection: the caller gets null, not a throw.
                System.Diagnostics.Debug.Print("WebClient " + apiCommand + ": " + e.Message);
                return null;
            }
        } // Send

    } // class WebClient

} // namespace ZalriRo.Projects
