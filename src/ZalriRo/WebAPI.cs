/*
 * Wraps the cloud server's HTTP API as static calls that turn local values into request objects
 * and turn server replies into CloudProject values. Login must run first: it stores the company id
 * and user role in static fields, and the project list query reads that id. Each other call builds
 * a small post-data object, sends it through WebClient, and treats a null reply or a false result
 * as failure. Names and item texts travel base64-encoded through the TextToBase64 and
 * TextFromBase64 extensions, and image items are keyed by the file name cut at its first dot.
 */
namespace ZalriRo {
    using System;
    using System.Collections.Generic;
    using System.Deployment.Application;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using ZalriRo.Projects;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using static ZalriRo.Projects.IProjectsCloud;


    /*************************************************************
    Class WebAPI
    **************************************************************/
    internal class WebAPI : IProjectsCloud {

        /// <summary>
        /// Company id from the last Login; it is empty before a successful login and after a failed
        /// one. It is sent in the project list query and read by DialogSyncProject for status
        /// checks and downloaded projects.
        /// </summary>
        public static string CompanyID = "";
        /// <summary>
        /// Role from the last Login, reset to Undefined when login fails. TextUserRole converts it
        /// to text on each read.
        /// </summary>
        private static IProjectsCloud.UserRole mUserRole = IProjectsCloud.UserRole.Undefined;
        public static string TextUserRole => IProjectsCloud.UserRoleToString(mUserRole);

        /// <summary>
        /// itemType values in item requests: images are sent as binary and project objects as text.
        /// DownloadImage accepts only replies marked binary.
        /// </summary>
        private const int ITEM_TYPE_BINARY = 1;
        private const int ITEM_TYPE_TEXT = 2;



        /*************************************************************
        Class ProjectInfo
        **************************************************************/
        private class ProjectInfo {

            /// <summary>
            /// Project header as the server returns it. name arrives base64-encoded and
            /// lastTimeChanged as a time string, and ToCloudProject converts both.
            /// </summary>
            public string projectID { get; set; }
            public string name { get; set; }
            public string lastTimeChanged { get; set; }
            public bool isFavorite { get; set; }
            /// <summary>
            /// files carries only item ids. ToCloudProject enumerates it, so the reply must include
            /// the array.
            /// </summary>
            public FileItem[] files { get; set; }

            public class FileItem {
                public string itemID { get; set; }
            } //  class FileItem


            /// <summary>
            /// Builds a CloudProject from the header with an empty file list ([]), then appends the
            /// id of each file item in the order the server sent them.
            /// </summary>
            public IProjectsCloud.CloudProject ToCloudProject() {
                IProjectsCloud.CloudProject cloudProject = new CloudProject (
                    projectID,
                    name.TextFromBase64(),
                    isFavorite,
                    LastChangedStringToLong(lastTimeChanged),
                    [] 
                    );
                foreach (var f in files) {
                    cloudProject.files.Add(f.itemID);
                }
                return cloudProject;
            } // ToCloudProject


            /// <summary>
            /// Umwandlung des time Strings vom Server in eine long Zahl
            /// </summary>
            /// <param name="text">time String vom Server</param>
            /// <returns>Long Zahl: Millisekunden seit 1.1.1970 UTC</returns>
            private long LastChangedStringToLong(string text) {
                // RoundtripKind keeps the kind the string states. A trailing Z gives a UTC value,
                // so the offset below is zero. A string without zone information gives an
                // unspecified kind, which DateTimeOffset treats as local time. Text that can't be
                // parsed throws.
                DateTime dateTime = DateTime.Parse(text, null, System.Globalization.DateTimeStyles.RoundtripKind);
                // UTC time
                DateTimeOffset dt = new DateTimeOffset(dateTime);
                // A value parsed as one and a half seconds after the Unix epoch returns 1500.
                return dt.ToUnixTimeMilliseconds();
            } // LastChangedStringToLong


            /// <summary>
            /// Umwandlung eines long Werts in den time String für den Server
            /// </summary>
            /// <param name="value">long Zahl: Millisekunden seit 1.1.1970 UTC</param>
            /// <returns>Time String</returns>
            private string LastTimeChangedLongToString(long value) {
                // Does the reverse of the parse above, turning milliseconds into a UTC time
                // string. The single f keeps tenths only, so 1234 ms gives seconds 01 and fraction
                // 2, and the trailing Z marks UTC.
                DateTimeOffset dateTimeOffset = DateTimeOffset.FromUnixTimeMilliseconds(value);
                DateTime dateTime = dateTimeOffset.UtcDateTime;
                return dateTime.ToString(@"yyyy-MM-ddTHH\:mm\:ss.fZ");
            } // LastTimeChangedLongToString


        } // class ProjectInfo


        /*************************************************************
        Class LoginResponse
        **************************************************************/
        private class LoginResponse {

            /// <summary>
            /// firmID becomes CompanyID, and group is mapped to a user role by UserRoleFromInt.
            /// </summary>
            public string firmID { get; set; }
            public string name { get; set; }
            public int group { get; set; }
        } // class LoginResponse



        /*************************************************************
        Class GetProjectPostData
        **************************************************************/
        private class GetProjectPostData {

            /// <summary>
            /// Body of the GetProjectInfo request, carrying only the project id.
            /// </summary>
            public string projectID { get; set; }
        } // class GetProjectPostData



        /*************************************************************
        Class DownloadPostData
        **************************************************************/
        private class DownloadPostData {

            /// <summary>
            /// Body of the DownloadProject request, with the same single id field.
            /// </summary>
            public string projectID { get; set; }
        } // class DownloadPostData



        /*************************************************************
        Class DownloadResponseData
        **************************************************************/
        private class DownloadResponseData : ProjectInfo {

            /// <summary>
            /// Download replies extend the header with the project's items. Each data field is
            /// base64 text that DownloadProject decodes.
            /// </summary>
            public List<Item> items { get; set; }


            public class Item {
                public string itemID { get; set; }
                public string data { get; set; }
            } // class Item

        } // class DownloadResponseData


        /*************************************************************
        Class WriteProjectPostData
        **************************************************************/
        private class WriteProjectPostData {
            /// <summary>
            /// Project record write: id carries the uuid, name is base64, and WriteProject sends
            /// data empty.
            /// </summary>
            public string id { get; set; }
            public string name { get; set; }
            public string data { get; set; }
            public bool isFavorite { get; set; }
            public bool isTemplate { get; set; }
            public string firmId { get; set; }
        } // class WriteProjectPostData


        /*************************************************************
        Class WriteItemPostData
        **************************************************************/
        private class WriteItemPostData {
            /// <summary>
            /// Shared by text and image writes. Text items fill data and leave binaryData empty,
            /// images do the reverse, and itemType marks which kind the item is.
            /// </summary>
            public string itemId { get; set; }
            public string name { get; set; }
            public string data { get; set; }
            public string binaryData { get; set; }
            public int itemType { get; set; }
            public string projectID { get; set; }
        } // class WriteItemPostData


        /*************************************************************
        Class DownloadImagePostData
        **************************************************************/
        private class DownloadImagePostData {
            /// <summary>
            /// itemID is the image file name cut at its first dot.
            /// </summary>
            public string projectID { get; set; }
            public string itemID { get; set; }
        } // class DownloadImagePostData


        /*************************************************************
        Class DownloadImageResponseData
        **************************************************************/
        private class DownloadImageResponseData {
            /// <summary>
            /// DownloadImage checks itemType and decodes binaryData from base64 into the image
            /// bytes.
            /// </summary>
            public string name { get; set; }
            public string binaryData { get; set; }
            public int itemType { get; set; }
            public string projectId { get; set; }
        } // class DownloadImageResponseData



        /// <summary>
        /// Login on server with current settings.
        /// </summary>
        public static bool Login() {
            string apiCommand = @"/api/ApiLoginController/Login";
            var response = WebClient.SendPOSTWithResponse<LoginResponse> (apiCommand);
            // A non-null reply stores the firm id and role. A failure clears both, so later calls
            // don't run with the identity of an earlier login.
            if (response != null) {
                CompanyID = response.firmID;
                mUserRole = IProjectsCloud.UserRoleFromInt(response.group);
                return true;
            }
            CompanyID = "";
            mUserRole = IProjectsCloud.UserRole.Undefined;
            return false;
        } // Login


        /// <summary>
        /// Request a list of projects from cloud server.
        /// </summary>
        /// <returns>The projects list or null</returns>
        public static List<CloudProject> GetProjectsList() {
            // The firm id from Login is appended to the query unchanged, and it is empty if login
            // never succeeded.
            string apiCommand = @"/api/Projekt/GetProjectInfos?FirmID=" + CompanyID;

            ProjectInfo[] response =  WebClient.SendGETWithResponse<ProjectInfo[]> (apiCommand);
            // null signals a failed request, while an empty server array yields an empty list, so
            // callers can tell the two apart.
            if (response != null) {
                List<CloudProject> list = [];
                foreach (ProjectInfo projectInfo in response) {
                    list.Add(projectInfo.ToCloudProject());
                }
                return list;
            }
            return null;
        } // GetProjectsList


        /// <summary>
        /// Request project from cloud server.
        /// </summary>
        /// <param name="projectUuid">Project uuid</param>
        /// <returns>The requested project or null</returns>
        public static CloudProject GetProject(string projectUuid) {
            string apiCommand = @"/api/Projekt/GetProjectInfo";
            var postData = new GetProjectPostData() { projectID = projectUuid };
            // The reply holds only the header and file ids; text items come from DownloadProject.
            var response = WebClient.SendPOSTWithResponse<ProjectInfo>(apiCommand, postData);
            if (response != null) {
                return response.ToCloudProject();
            }
            return null;
        } // GetProject


        /// <summary>
        /// Download project from cloud server.
        /// </summary>
        /// <param name="uuid">Project uuid</param>
        /// <returns>The downloaded project or null</returns>
        public static CloudProject DownloadProject(string uuid) {
            string apiCommand = @"/api/Projekt/DownloadProject";
            var postData = new DownloadPostData() { projectID = uuid };
            var response = WebClient.SendPOSTWithResponse<DownloadResponseData>(apiCommand, postData);
            if (response != null) {
                var project = response.ToCloudProject();
                // Each item becomes a CloudProject.Object holding its decoded text. items is
                // enumerated, so the reply must contain it.
                foreach(var item in response.items) {
                    project.objectList.Add(new CloudProject.Object(item.itemID, item.data.TextFromBase64()));
                }
                return project;
            }
            return null;
        } // DownloadProject


        /// <summary>
        /// Upload project to cloud server.
        /// </summary>
        /// <param name="projectUuid">project uuid</param>
        /// <returns>Success / Failure</returns>
        public static bool WriteProject(string projectUuid, string name, bool isFavorite, string companyID) {
            string apiCommand = @"/api/Projekt/WriteProject";
            // Only the header is written: data stays empty, isTemplate is false and the name is
            // base64-encoded. The company id comes from the caller, not from CompanyID.
            var postData = new WriteProjectPostData() {
                id = projectUuid,
                name = name.TextToBase64(),
                data = "",
                isFavorite = isFavorite,
                isTemplate = false,
                firmId = companyID
            };
            return WebClient.SendPOST(apiCommand, postData);
        } // WriteProject


        /// <summary>
        /// Upload project text items to cloud server.
        /// </summary>
        /// <param name="projectUuid">project uuid</param>
        /// <param name="objectList">project text items</param>
        /// <returns>Success / Failure</returns>
        public static bool WriteTextItemList(string projectUuid, List<CloudProject.Object> objectList) {
            // All text items go in one request. Each item's name is the base64 of its own uuid and
            // its data is the base64 of its text, and an empty list still posts an empty array.
            string apiCommand = @"/api/Item/WriteItemList";

            List<WriteItemPostData> postList = [];

            foreach (var item in objectList) {
                WriteItemPostData postData = new WriteItemPostData() {
                    itemId = item.uuid,
                    name = item.uuid.TextToBase64(),
                    data = item.data.TextToBase64(),
                    binaryData = "",
                    itemType = ITEM_TYPE_TEXT,
                    projectID = projectUuid
                };
                postList.Add(postData);
            }

            return WebClient.SendPOST(apiCommand, postList);
        } // WriteTextItemList


        /// <summary>
        /// Upload image to cloud server.
        /// </summary>
        /// <param name="projectUuid">project uuid</param>
        /// <param name="itemUuid">item uuid</param>
        /// <param name="imageAsBase64">Image encoded in base64</param>
        /// <returns>Success / Failure</returns>
        public static bool UploadImage(string projectUuid, string itemUuid, string imageAsBase64) {
            string apiCommand = @"/api/Item/WriteItem";

            // The item id is the file name before its first dot, and the full name is kept as
            // name: "abc.png" gives itemId "abc", while a name without a dot is used whole.
            WriteItemPostData postData = new WriteItemPostData() {
                itemId = itemUuid.Split ('.')[0],
                name = itemUuid,
                data = "",
                binaryData = imageAsBase64,
                itemType = ITEM_TYPE_BINARY,
                projectID = projectUuid
            };

            return WebClient.SendPOST(apiCommand, postData);
        } // UploadImage


        /// <summary>
        /// Download image from cloud server.
        /// </summary>
        /// <param name="projectUuid">project uuid</param>
        /// <param name="imageUuid">image item uuid</param>
        /// <returns>The requested image, or null</returns>
        public static System.Drawing.Image DownloadImage(string projectUuid, string imageUuid) {
            string apiCommand = @"/api/Item/GetItem";
            // The server is asked by item id only, cut from the file name the same way as in
            // UploadImage, so "abc.png" requests item "abc".
            var postData = new DownloadImagePostData() {
                projectID = projectUuid,
                itemID = imageUuid.Split('.')[0] };
            System.Diagnostics.Debug.Print("DownloadImage project: " + projectUuid + ", item: " + postData.itemID);
            var response = WebClient.SendPOSTWithResponse<DownloadImageResponseData>(apiCommand, postData);
            if (response != null) {
                // A reply of any other item type returns null, the same as a failed request.
                if (response.itemType == ITEM_TYPE_BINARY) {
                    // The MemoryStream is left open because an Image created by FromStream needs
                    // its stream while it is used, and the caller owns and disposes the Image.
                    // Invalid base64 makes Convert throw FormatException.
                    return System.Drawing.Image.FromStream(new System.IO.MemoryStream(Convert.FromBase64String(response.binaryData)));
                }
            }
            return null;
        } // DownloadImage

    } // class WebAPI

} // namespace ZalriRo
