/*
 * Main window that, once loaded, logs in to the cloud server, shows the user's role and lists
 * projects: every locally saved one plus each cloud project not held locally. Its sync and
 * language buttons open modal dialogs, and after the sync dialog closes the list is rebuilt so any
 * new status shows.
 */
namespace ZalriRo {
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using ZalriRo.Projects;


    /// <summary>
    /// MainWindow
    /// </summary>
    public partial class MainWindow : Window {


        public MainWindow() {
            InitializeComponent();
        } // MainWindow


        private void Window_Loaded(object sender, RoutedEventArgs e) {
            WebAPI.Login();
            mLabelUserRole.Content = WebAPI.TextUserRole;
            // Runs after login so that WebAPI.CompanyID is already set for the cloud-only projects
            // that LoadProjectList builds.
            LoadProjectList();
        } // Window_Loaded


        /// <summary>
        /// The local projects, then those of the cloud that are not held locally.
        /// </summary>
        private void LoadProjectList() {
            List<ProjectFile> projects = LocalStorage.LoadProjects();
            // A null list counts as no cloud projects, so the local ones still show; a uuid
            // already held locally keeps its local copy.
            foreach (IProjectsCloud.CloudProject cloudProject in WebAPI.GetProjectsList() ?? []) {
                if (!projects.Any(project => project.Uuid == cloudProject.uuid)) {
                    projects.Add(new ProjectFile(cloudProject, WebAPI.CompanyID));
                }
            }
            mListBoxProjects.ItemsSource = projects;
        } // LoadProjectList


        private void ButtonSync_Click(object sender, RoutedEventArgs e) {
            if (mListBoxProjects.SelectedItem is ProjectFile project) {
                new DialogSyncProject(project) { Owner = this }.ShowDialog();
                LoadProjectList();
            }
        } // ButtonSync_Click


        private void ButtonLanguage_Click(object sender, RoutedEventArgs e) {
            new DialogLanguage() { Owner = this }.ShowDialog();
            App.LoadLanguage();
        } // ButtonLanguage_Click

    } // class MainWindow

} // namespace ZalriRo
