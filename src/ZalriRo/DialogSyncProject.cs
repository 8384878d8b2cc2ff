/*
 * Runs one synchronization of a local project with the cloud server and shows each step as a
 * label. The constructor hides every status label and disables Close. Once the window has first
 * rendered, ProcessSyncProject runs on the UI thread: it calls WebAPI for project data and images
 * and LocalStorage for local files, and calls RefreshLayout so each label appears between the
 * blocking calls. The Project field is the shared state; it starts as the project passed in and is
 * replaced by the downloaded copy when the cloud already holds the project. Close is enabled at
 * the end of each processing path.
 */
namespace ZalriRo {
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Threading;
    using ZalriRo.Projects;


    /// <summary>
    /// DialogSyncProject
    /// </summary>
    public partial class DialogSyncProject : Window {

        /// <summary>
        /// Project being synced. The download branch replaces it with a new ProjectFile built from
        /// the server copy, so the later image steps work on that copy, not on the caller's object.
        /// </summary>
        private ProjectFile Project;


        public DialogSyncProject(ProjectFile project) {
            InitializeComponent();
            System.Diagnostics.Debug.Print("DialogSyncProject.Constructor");
            Project = project;
            // Every progress and result label starts hidden, and ProcessSyncProject reveals only
            // the ones for the steps it reaches.
            mLabelUploadProject.Visibility = Visibility.Collapsed;
            mLabelUploadChanges.Visibility = Visibility.Collapsed;
            mLabelUploadImages.Visibility = Visibility.Collapsed;
            mLabelDownloadProject.Visibility = Visibility.Collapsed;
            mLabelDownloadImages.Visibility = Visibility.Collapsed;
            mLabelComplete.Visibility = Visibility.Collapsed;
            mLabelError.Visibility = Visibility.Collapsed;
            mLabelWarningUpload.Visibility = Visibility.Collapsed;
            mLabelWarningDownload.Visibility = Visibility.Collapsed;
            // Close stays disabled until a processing method finishes, so the button can't close
            // the dialog in the middle of a sync.
            mButtonClose.IsEnabled = false;
        } // DialogSyncProject


        /// <summary>
        /// OnContentRendered fires after the content is first drawn, so the window is visible
        /// before the blocking sync starts. Starting the sync from the constructor would keep the
        /// window unshown until the sync was done.
        /// </summary>
        protected override void OnContentRendered(EventArgs e) {
            base.OnContentRendered(e);
            ProcessSyncProject();
        } // OnContentRendered


        private void ButtonClose_Click(object sender, RoutedEventArgs e) {
            Close();
        } // ButtonClose_Click


        /// <summary>
        /// Let the dispatcher render pending layout changes.
        /// </summary>
        private void RefreshLayout() {
            // Invoke is synchronous. Queuing an empty action at Render priority makes the
            // dispatcher first run the pending work of Render priority and above, so label changes
            // get drawn even though the sync keeps the UI thread busy.
            this.Dispatcher.Invoke(new Action(() => { }), DispatcherPriority.Render);
        } // RefreshLayout


        /// <summary>
        /// Synchronize the project with the cloud server.
        /// </summary>
        private void ProcessSyncProject() {
            // error skips the remaining transfer steps and shows the error label. The two warning
            // flags record single image failures without stopping the loop.
            bool error = false;
            bool uploadWarning = false;
            bool downloadWarning = false;

            // The server copy is fetched before GetStatus runs. Later, a null result selects the
            // upload branch and a non-null result selects the download branch.
            Project.CloudProject = WebAPI.GetProject(Project.Uuid);
            // The last three statuses only set the title and enable Close, with no transfer. A
            // status not listed in the switch keeps the current title and goes on to the transfer
            // steps.
            switch (Project.GetStatus(WebAPI.CompanyID)) {
                case ProjectFile.SyncStatus.NOT_DOWNLOADED:
                    Title = ResourceString("dialog_sync_project___download_title");
                    break;
                case ProjectFile.SyncStatus.NEEDS_SYNC:
                    Title = ResourceString("dialog_sync_project___sync_title");
                    break;
                case ProjectFile.SyncStatus.NOT_IN_CLOUD:
                    Title = ResourceString("dialog_sync_project___upload_title");
                    break;
                case ProjectFile.SyncStatus.CLOUD_NOT_USED:
                case ProjectFile.SyncStatus.SYNC_TO_CLOUD:
                case ProjectFile.SyncStatus.DIFFERENT_COMPANY_ID:
                    Title = ResourceString("dialog_sync_project___sync_title");
                    mButtonClose.IsEnabled = true;
                    return;
            }
            RefreshLayout();

            // Upload branch: the project record is written first, and its text items only if that
            // write succeeded, with each ProjectFileObject converted to the cloud object shape.
            // Either failure sets error.
            if (Project.CloudProject == null) {
                mLabelUploadProject.Visibility = Visibility.Visible;
                RefreshLayout();
                if (!WebAPI.WriteProject(Project.Uuid, Project.Name, Project.isFavorite, Project.CompanyID)) {
                    error = true;
                }
                if (!error) {
                    List<IProjectsCloud.CloudProject.Object> objectList = new List<IProjectsCloud.CloudProject.Object>();
                    foreach (ProjectFileObject projectObject in Project.ObjectList) {
                        objectList.Add(projectObject.ToCloudProjectObject());
                    }
                    if (!WebAPI.WriteTextItemList(Project.Uuid, objectList)) {
                        error = true;
                    }
                }
            } else {
                mLabelDownloadProject.Visibility = Visibility.Visible;
                RefreshLayout();
                // Download branch: the whole project with its text items is fetched, and the local
                // project is replaced and saved. A null result sets error, which skips both image
                // passes.
                IProjectsCloud.CloudProject cloudProject = WebAPI.DownloadProject(Project.Uuid);
                if (cloudProject != null) {
                    Project = new ProjectFile(cloudProject, WebAPI.CompanyID);
                    LocalStorage.Save(Project);
                } else {
                    error = true;
                }
            }

            if (!error) {
                // Images the cloud lacks are uploaded one by one. A missing local file (null
                // base64) or a failed upload sets uploadWarning, and the loop moves on to the next
                // image.
                List<string> missingCloudImages = Project.GetMissingCloudImages();
                if (missingCloudImages.Count > 0) {
                    for (int i = 0; i < missingCloudImages.Count; i++) {
                        string imageName = missingCloudImages[i];
                        // The placeholders give a running count: with three images, the second
                        // pass replaces #n with 2 and #total with 3.
                        mLabelUploadImages.Content = ResourceString("dialog_sync_project___label_upload_image")
                            .Replace("#n", (i + 1).ToString())
                            .Replace("#total", missingCloudImages.Count.ToString());
                        mLabelUploadImages.Visibility = Visibility.Visible;
                        RefreshLayout();
                        string imageAsBase64 = LocalStorage.GetImageAsBase64(Project.Uuid, imageName);
                        if (imageAsBase64 == null || !WebAPI.UploadImage(Project.Uuid, imageName, imageAsBase64)) {
                            uploadWarning = true;
                        }
                    }
                }
            }

            if (!error) {
                // Images missing locally are downloaded after the upload pass. Their list is read
                // from Project, which may now be the downloaded copy.
                List<string> missingLocalImages = Project.GetMissingLocalImages();
                if (missingLocalImages.Count > 0) {
                    mLabelDownloadImages.Visibility = Visibility.Visible;
                    for (int i = 0; i < missingLocalImages.Count; i++) {
                        string imageName = missingLocalImages[i];
                        mLabelDownloadImages.Content = ResourceString("dialog_sync_project___label_download_image")
                            .Replace("#n", (i + 1).ToString())
                            .Replace("#total", missingLocalImages.Count.ToString());
                        mLabelDownloadImages.Visibility = Visibility.Visible;
                        RefreshLayout();
                        System.Drawing.Image image = WebAPI.DownloadImage(Project.Uuid, imageName);
                        if (image != null) {
                            // The Image is disposed right after it is saved. A null download sets
                            // downloadWarning and the loop continues.
                            LocalStorage.SaveImage(Project.Uuid, missingLocalImages[i], image);
                            image.Dispose();
                        } else {
                            downloadWarning = true;
                        }
                    }
                }
            }

            // Warnings can only be set when no error occurred, so they always appear beside the
            // complete label, never beside the error label.
            if (error) {
                mLabelError.Visibility = Visibility.Visible;
            } else {
                mLabelComplete.Visibility = Visibility.Visible;
            }
            if (uploadWarning) {
                mLabelWarningUpload.Visibility = Visibility.Visible;
            }
            if (downloadWarning) {
                mLabelWarningDownload.Visibility = Visibility.Visible;
            }
            mButtonClose.IsEnabled = true;
        } // ProcessSyncProject


        /// <summary>
        /// Upload the project with all its items and images.
        /// </summary>
        private void ProcessUploadProject() {
            // Uploads without a status check: the project record, then its text items, then every
            // file LocalStorage lists for the project. A failure of either of the first two shows
            // the error label, while the results of the image uploads are ignored.
            Title = ResourceString("dialog_sync_project___upload_title");
            mLabelUploadProject.Visibility = Visibility.Visible;
            if (WebAPI.WriteProject(Project.Uuid, Project.Name, Project.isFavorite, Project.CompanyID)) {
                List<IProjectsCloud.CloudProject.Object> objectList = new List<IProjectsCloud.CloudProject.Object>();
                foreach (ProjectFileObject projectObject in Project.ObjectList) {
                    objectList.Add(projectObject.ToCloudProjectObject());
                }
                if (WebAPI.WriteTextItemList(Project.Uuid, objectList)) {
                    List<string> fileList = LocalStorage.GetProjectFileList(Project);
                    if (fileList != null) {
                        for (int i = 0; i < fileList.Count; i++) {
                            string fileName = fileList[i];
                            string imageAsBase64 = LocalStorage.GetImageAsBase64(Project.Uuid, fileName);
                            if (imageAsBase64 != null) {
                                WebAPI.UploadImage(Project.Uuid, fileName, imageAsBase64);
                            }
                        }
                    }
                } else {
                    mLabelError.Visibility = Visibility.Visible;
                }
            } else {
                mLabelError.Visibility = Visibility.Visible;
            }
            mButtonClose.IsEnabled = true;
        } // ProcessUploadProject


        /// <summary>
        /// Download the project and its missing images.
        /// </summary>
        private void ProcessDownloadProject() {
            System.Diagnostics.Debug.Print("ProcessDownloadProject:");
            Title = ResourceString("dialog_sync_project___download_title");
            mLabelDownloadProject.Visibility = Visibility.Visible;
            // Download path that replaces Project with the server copy, saves it, and then fetches
            // each missing image. A null project or a null image is passed over without any label,
            // and Close is still enabled.
            IProjectsCloud.CloudProject cloudProject = WebAPI.DownloadProject(Project.Uuid);
            if (cloudProject != null) {
                Project = new ProjectFile(cloudProject, WebAPI.CompanyID);
                LocalStorage.Save(Project);
                List<string> missingLocalImages = Project.GetMissingLocalImages();
                if (missingLocalImages.Count > 0) {
                    mLabelDownloadImages.Visibility = Visibility.Visible;
                    for (int i = 0; i < missingLocalImages.Count; i++) {
                        string imageName = missingLocalImages[i];
                        mLabelDownloadImages.Content = ResourceString("dialog_sync_project___label_download_image")
                            .Replace("#n", (i + 1).ToString())
                            .Replace("#total", missingLocalImages.Count.ToString());
                        System.Drawing.Image image = WebAPI.DownloadImage(Project.Uuid, imageName);
                        if (image != null) {
                            LocalStorage.SaveImage(Project.Uuid, missingLocalImages[i], image);
                            image.Dispose();
                        }
                    }
                }
            }
            mButtonClose.IsEnabled = true;
        } // ProcessDownloadProject


        private string ResourceString(string key) {
            // Looks the key up in the application resources, which hold the language dictionary
            // merged by App.LoadLanguage. FindResource throws if the key is absent, and the cast
            // expects the entry to be a string.
            return (string)Application.Current.FindResource(key);
        } // ResourceString

    } // class DialogSyncProject

} // namespace ZalriRo
