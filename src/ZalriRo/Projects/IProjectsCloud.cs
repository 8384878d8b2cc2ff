namespace ZalriRo.Projects {
    using System.Collections.Generic;


    /*************************************************************
    Interface IProjectsCloud
    **************************************************************/
    public interface IProjectsCloud {

        /// <summary>
        /// Role of the logged in user, from the server's group number.
        /// </summary>
        public enum UserRole {
            Undefined,
            Administrator,
            User
        } // enum UserRole



        /*************************************************************
        Class CloudProject
        **************************************************************/
        public class CloudProject {

            public string uuid { get; set; }
            public string name { get; set; }
            public bool isFavorite { get; set; }
            public long lastChanged { get; set; }
            /// <summary>
            /// Cloud item ids of the project's images.
            /// </summary>
            public List<string> files { get; set; }
            public List<Object> objectList { get; set; } = [];


            public CloudProject(string uuid, string name, bool isFavorite, long lastChanged, List<string> files) {
                this.uuid = uuid;
                this.name = name;
                this.isFavorite = isFavorite;
                this.lastChanged = lastChanged;
                this.files = files;
            } // CloudProject



            /*************************************************************
            Class Object
            **************************************************************/
            public class Object {

                public string uuid { get; set; }
                /// <summary>
                /// Text of one project object.
                /// </summary>
                public string data { get; set; }


                public Object(string uuid, string data) {
                    this.uuid = uuid;
                    this.data = data;
                } // Object

            } // class Object

        } // class CloudProject


        /// <summary>
        /// Role of the server's group number: 1 Administrator, 2 User, any other Undefined.
        /// </summary>
        public static UserRole UserRoleFromInt(int group) {
            switch (group) {
                case 1:
                    return UserRole.Administrator;
                case 2:
                    return UserRole.User;
                default:
                    return UserRole.Undefined;
            }
        } // UserRoleFromInt


        public static string UserRoleToString(UserRole userRole) {
            return userRole.ToString();
        } // UserRoleToString

    } // interface IProjectsCloud

} // namespace ZalriRo.Projects
