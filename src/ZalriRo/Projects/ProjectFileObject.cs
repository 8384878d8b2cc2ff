/*
 * One text object of a project as saved locally; ToCloudProjectObject copies its uuid and data
 * into the cloud model for upload with WebAPI.WriteTextItemList.
 */
namespace ZalriRo.Projects {


    /*************************************************************
    Class ProjectFileObject
    **************************************************************/
    public class ProjectFileObject {

        public string uuid { get; set; }
        public string data { get; set; }


        public IProjectsCloud.CloudProject.Object ToCloudProjectObject() {
            return new IProjectsCloud.CloudProject.Object(uuid, data);
        } // ToCloudProjectObject

    } // class ProjectFileObject

} // namespace ZalriRo.Projects
