// Stand-in for the project's cloud server, which can't be had here. It serves the calls that
// ZalriRo's WebAPI makes, with the field names of WebAPI's data classes, and keeps users, projects
// and items in memory while it runs. Names and data stay base64 as the client sent them.
// Start: CloudServer.exe http://127.0.0.1:5080/ demo:secret:firm-1:1 [name:password:firmID:group ...]
namespace CloudServer {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Threading;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;


    /*************************************************************
    Class CloudServer
    **************************************************************/
    public class CloudServer {

        private const int ITEM_TYPE_BINARY = 1;

        private readonly HttpListener mListener = new HttpListener();
        /// <summary>
        /// Each user's fields by user name: password, firmID, group.
        /// </summary>
        private readonly Dictionary<string, string[]> mUsers = [];
        private readonly Dictionary<string, Project> mProjects = [];



        /*************************************************************
        Class Project
        **************************************************************/
        private class Project {
            public JObject Fields;
            public DateTime LastTimeChanged;
            public Dictionary<string, JObject> Items = [];
        } // class Project


        /// <param name="prefix">The listen prefix, e.g. http://127.0.0.1:5080/</param>
        /// <param name="users">One a user: name:password:firmID:group</param>
        public CloudServer(string prefix, IEnumerable<string> users) {
            mListener.Prefixes.Add(prefix);
            foreach (string user in users) {
                string[] fields = user.Split(':');
                mUsers[fields[0]] = fields.Skip(1).ToArray();
            }
        } // CloudServer


        public static void Main(string[] args) {
            new CloudServer(args[0], args.Skip(1)).Start();
            Console.WriteLine("Cloud server stand-in listening on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        } // Main


        public void Start() {
            mListener.Start();
            new Thread(() => {
                while (mListener.IsListening) {
                    try {
                        Handle(mListener.GetContext());
                    } catch (HttpListenerException) {
                        // Stop() ends the wait for the next request.
                    } catch (ObjectDisposedException) {
                        // Mono has answered the request itself, e.g. a POST without a length.
                    }
                }
            }) { IsBackground = true }.Start();
        } // Start


        public void Stop() {
            mListener.Stop();
        } // Stop


        private void Handle(HttpListenerContext context) {
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            string[] user = AuthorizedUser(context.Request.Headers["Authorization"]);
            object response;
            try {
                response = user == null ? 401 : Answer(context.Request, body == "" ? null : JToken.Parse(body), user);
            } catch (Exception) {
                // A body that is not what the call takes.
                response = 400;
            }
            if (response is int status) {
                context.Response.StatusCode = status;
                response = null;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(response == null ? "" : JsonConvert.SerializeObject(response));
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        } // Handle


        /// <returns>The user's name, password, firmID and group, or null without good credentials</returns>
        private string[] AuthorizedUser(string authorization) {
            if (authorization == null || !authorization.StartsWith("Basic ")) {
                return null;
            }
            string[] credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6))).Split(new[] { ':' }, 2);
            if (credentials.Length == 2 && mUsers.TryGetValue(credentials[0], out string[] fields) && fields[0] == credentials[1]) {
                return [credentials[0], .. fields];
            }
            return null;
        } // AuthorizedUser


        /// <returns>The object to send as JSON, null for an empty body, or an error status</returns>
        private object Answer(HttpListenerRequest request, JToken body, string[] user) {
            switch (request.Url.AbsolutePath) {
                case "/api/ApiLoginController/Login":
                    return new { firmID = user[2], name = user[0], group = int.Parse(user[3]) };
                case "/api/Projekt/GetProjectInfos":
                    return mProjects.Values.Where(p => (string)p.Fields["firmId"] == request.QueryString["FirmID"]).Select(Info).ToList();
                case "/api/Projekt/GetProjectInfo":
                    return FindProject(body) is Project project ? Info(project) : 404;
                case "/api/Projekt/DownloadProject":
                    if (FindProject(body) is not Project download) {
                        return 404;
                    }
                    JObject info = Info(download);
                    info["items"] = new JArray(download.Items.Values.Where(item => (int)item["itemType"] != ITEM_TYPE_BINARY)
                        .Select(item => new JObject { ["itemID"] = item["itemId"], ["data"] = item["data"] }));
                    return info;
                case "/api/Projekt/WriteProject":
                    string id = (string)body["id"];
                    if (!mProjects.ContainsKey(id)) {
                        mProjects[id] = new Project();
                    }
                    mProjects[id].Fields = (JObject)body;
                    mProjects[id].LastTimeChanged = DateTime.UtcNow;
                    return null;
                case "/api/Item/WriteItemList":
                    return WriteItems(body.Children<JObject>());
                case "/api/Item/WriteItem":
                    return WriteItems([(JObject)body]);
                case "/api/Item/GetItem":
                    if (FindProject(body) is Project owner && owner.Items.TryGetValue((string)body["itemID"], out JObject item)) {
                        return new { name = item["name"], binaryData = item["binaryData"], itemType = item["itemType"], projectId = item["projectID"] };
                    }
                    return 404;
                default:
                    return 404;
            }
        } // Answer


        private Project FindProject(JToken body) {
            mProjects.TryGetValue((string)body["projectID"] ?? "", out Project project);
            return project;
        } // FindProject


        /// <summary>
        /// The project as GetProjectInfo sends it; files are its binary items.
        /// </summary>
        private static JObject Info(Project project) {
            return new JObject {
                ["projectID"] = project.Fields["id"],
                ["name"] = project.Fields["name"],
                ["lastTimeChanged"] = project.LastTimeChanged.ToString("yyyy-MM-dd'T'HH':'mm':'ss.fff'Z'", CultureInfo.InvariantCulture),
                ["isFavorite"] = project.Fields["isFavorite"],
                ["files"] = new JArray(project.Items.Values.Where(item => (int)item["itemType"] == ITEM_TYPE_BINARY)
                    .Select(item => new JObject { ["itemID"] = item["itemId"] }))
            };
        } // Info


        /// <summary>
        /// Store each item under its project; 404 when a project is unknown.
        /// </summary>
        private object WriteItems(IEnumerable<JObject> items) {
            foreach (JObject item in items) {
                if (FindProject(item) is not Project project) {
                    return 404;
                }
                project.Items[(string)item["itemId"]] = item;
                project.LastTimeChanged = DateTime.UtcNow;
            }
            return null;
        } // WriteItems

    } // class CloudServer

} // namespace CloudServer
