namespace ZalriRo.Projects {
    using System.Collections.Generic;
    using System.Linq;
    using Newtonsoft.Json;


    /*************************************************************
    Class ProjectFile
    **************************************************************/
    public class ProjectFile {

        public enum SyncStatus {
            CLOUD_NOT_USED,
            DIFFERENT_COMPANY_ID,
            NOT_IN_CLOUD,
            NOT_DOWNLOADED,
            NEEDS_SYNC,
            SYNC_TO_CLOUD
        } // enum SyncStatus

        public string Uuid { get; set; }
        public string Name { get; set; }
        public bool isFavorite { get; set; }
        public string CompanyID { get; set; }
        /// <summary>
        /// Unix milliseconds, like CloudProject.lastChanged.
        /// </summary>
        public long LastChanged { get; set; }
        public List<ProjectFileObject> ObjectList { get; set; } = [];
        /// <summary>
        /// The project's copy on the cloud server, null when there is none; not saved.
        /// </summary>
        [JsonIgnore]
        public IProjectsCloud.CloudProject CloudProject { get; set; }


        public ProjectFile() {
        } // ProjectFile


        public ProjectFile(IProjectsCloud.CloudProject cloudProject, string companyID) {
            Uuid = cloudProject.uuid;
            Name = cloudProject.name;
            isFavorite = cloudProject.isFavorite;
            CompanyID = companyID;
            LastChanged = cloudProject.lastChanged;
            foreach (var cloudObject in cloudProject.objectList) {
                ObjectList.Add(new ProjectFileObject() { uuid = cloudObject.uuid, data = cloudObject.data });
            }
            CloudProject = cloudProject;
        } // ProjectFile


        /// <summary>
        /// Sync status against CloudProject for the logged in company.
        /// </summary>
        public SyncStatus GetStatus(string companyID) {
            if (string.IsNullOrEmpty(companyID)) {
                return SyncStatus.CLOUD_NOT_USED;
            }
            if (CompanyID != companyID) {
                return SyncStatus.DIFFERENT_COMPANY_ID;
            }
            if (CloudProject == null) {
                return SyncStatus.NOT_IN_CLOUD;
            }
            if (LocalStorage.GetProjectFileList(this) == null) {
                return SyncStatus.NOT_DOWNLOADED;
            }
            if (LastChanged != CloudProject.lastChanged || GetMissingCloudImages().Count > 0 || GetMissingLocalImages().Count > 0) {
                return SyncStatus.NEEDS_SYNC;
            }
            return SyncStatus.SYNC_TO_CLOUD;
        } // GetStatus


        /// <summary>
        /// Local image file names whose id is not in the cloud copy; all of them without one.
        /// </summary>
        public List<string> GetMissingCloudImages() {
            List<string> localImages = LocalStorage.GetProjectFileList(this) ?? [];
            if (CloudProject == null) {
                return localImages;
            }
            return localImages.Where(name => !CloudProject.files.Contains(ImageId(name))).ToList();
        } // GetMissingCloudImages


        /// <summary>
        /// Image ids of the cloud copy that no local image has; none without a cloud copy.
        /// </summary>
        public List<string> GetMissingLocalImages() {
            if (CloudProject == null) {
                return [];
            }
            List<string> localIds = (LocalStorage.GetProjectFileList(this) ?? []).Select(ImageId).ToList();
            return CloudProject.files.Where(id => !localIds.Contains(id)).ToList();
        } // GetMissingLocalImages


        /// <summary>
        /// The image's id is its file name up to the first '.', as WebAPI cuts it.
        /// </summary>
        private static string ImageId(string fileName) {
            return fileName.Split('.')[0];
        } // ImageId

    } // class ProjectFile

} // namespace ZalriRo.Projects
