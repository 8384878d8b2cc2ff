namespace ZalriRo.Projects {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Newtonsoft.Json;


    /*************************************************************
    Class LocalStorage
    **************************************************************/
    public static class LocalStorage {

        /// <summary>
        /// One folder per project uuid; tests point it elsewhere.
        /// </summary>
        public static string Folder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZalriRo", "Projects");

        /// <summary>
        /// The project itself in its folder; every other file there is an image.
        /// </summary>
        private const string PROJECT_FILE_NAME = "project.json";


        private static string ProjectFolder(string projectUuid) {
            return Path.Combine(Folder, projectUuid);
        } // ProjectFolder


        public static void Save(ProjectFile project) {
            string folder = ProjectFolder(project.Uuid);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, PROJECT_FILE_NAME), JsonConvert.SerializeObject(project, Formatting.Indented));
        } // Save


        /// <summary>
        /// All saved projects.
        /// </summary>
        public static List<ProjectFile> LoadProjects() {
            if (!Directory.Exists(Folder)) {
                return [];
            }
            return Directory.GetDirectories(Folder)
                .Select(folder => Path.Combine(folder, PROJECT_FILE_NAME))
                .Where(File.Exists)
                .Select(file => JsonConvert.DeserializeObject<ProjectFile>(File.ReadAllText(file)))
                .ToList();
        } // LoadProjects


        /// <summary>
        /// The project's image file names, or null when the project has no folder.
        /// </summary>
        public static List<string> GetProjectFileList(ProjectFile project) {
            string folder = ProjectFolder(project.Uuid);
            if (!Directory.Exists(folder)) {
                return null;
            }
            return Directory.GetFiles(folder).Select(Path.GetFileName).Where(name => name != PROJECT_FILE_NAME).ToList();
        } // GetProjectFileList


        /// <returns>The image file as base64, or null when it is missing</returns>
        public static string GetImageAsBase64(string projectUuid, string imageName) {
            string path = Path.Combine(ProjectFolder(projectUuid), imageName);
            return File.Exists(path) ? Convert.ToBase64String(File.ReadAllBytes(path)) : null;
        } // GetImageAsBase64


        /// <summary>
        /// Save the image in its own format under that name in the project's folder.
        /// </summary>
        public static void SaveImage(string projectUuid, string imageName, System.Drawing.Image image) {
            image.Save(Path.Combine(ProjectFolder(projectUuid), imageName), image.RawFormat);
        } // SaveImage

    } // class LocalStorage

} // namespace ZalriRo.Projects
