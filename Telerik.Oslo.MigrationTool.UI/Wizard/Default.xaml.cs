/*
 * Drives the wizard's first page, which lists the saved projects of a folder and opens one for
 * editing or comparison. BindMProject loads every project in the folder on a worker thread and
 * hands the result to the grid through the dispatcher, with the master window's loading overlay
 * shown for the duration. Edit and Compare load only the selected project's file on a worker
 * thread, inside TaskManager under the key "Loading". They move to the next page only if that task
 * is still uncancelled after loading. A load failure offers to remove the project, and removal
 * also deletes its file.
 */
using OsloBase.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Telerik.Oslo.MigrationTool.Common;
using Telerik.Oslo.MigrationTool.MFramework.OsloSDK;

namespace Telerik.Oslo.MigrationTool.UI.Wizard
{
    /// <summary>
    /// Interaction logic for Default.xaml
    /// </summary>

    public partial class Default : System.Windows.Controls.Page
    {
        #region Properties

        /// <summary>
        /// BindMProject replaces this with a new instance on each call and binds it to the grid
        /// only once loading has finished.
        /// </summary>
        MProjectCollection mprojectCollection = new MProjectCollection();
        public MProjectCollection MProjects
        {
            get { return mprojectCollection; }
            set { mprojectCollection = value; }
        }

        /// <summary>
        /// Folder that BindMProject reads projects from; taken from the saved startup path when the
        /// page is built.
        /// </summary>
        string projectsPath;
        public String ProjectsPath
        {
            get { return projectsPath; }
            set { projectsPath = value; }
        }

        #endregion

        #region Constructors and Loaders

        public Default()
        {
            InitializeComponent();
            SetControlsAttributes();
            InitializeProjectsGrid();
        }

        #endregion
        #region Methods

        public void InitializeProjectsGrid()
        {
            radGridViewProjects.AutoGenerateColumns = false;
            // The Name resource text serves both as the binding path and as the header. The date
            // columns below show a four-digit year, month and day separated by slashes.
            radGridViewProjects.Columns.Add(GridViewHelper.CreateColumn(typeof(string), Properties.Resources.Name, "{0}", Properties.Resources.Name, true));
            radGridViewProjects.Columns.Add(GridViewHelper.CreateColumn(typeof(string), "TypeName", "{0}", "Type", true));
            radGridViewProjects.Columns.Add(GridViewHelper.CreateColumn(typeof(DateTime), "CreationDate", "{0:yyyy/MM/dd}", Properties.Resources.CreationDate, true));
            radGridViewProjects.Columns.Add(GridViewHelper.CreateColumn(typeof(DateTime), "LastCompareDate", "{0:yyyy/MM/dd}", Properties.Resources.LastCompareDate, true));
        }

        public void BindMProject()
        {
            Masters.Master masterPage = ((Masters.Master)System.Windows.Application.Current.Windows[0]);
            // The overlay is shown on the UI thread before the worker starts; only the finally
            // block below hides it again.
            masterPage.GridLoading.Visibility = Visibility.Visible;
            masterPage.ImageLoading.Visibility = Visibility.Visible;
            // run on separate thread
            Action doWork = () =>
            {
                try
                {
                    MProjects = new MProjectCollection();
                    // Loads from the folder path with false, where the edit and compare handlers
                    // pass a single project file and true.
                    MProjects.LoadMProjects(ProjectsPath, false, new MWrapper());
                    // Grid controls may only be touched on the UI thread, so the binding is queued
                    // there.
                    Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                     new System.Threading.ThreadStart(() =>
                     {
                         radGridViewProjects.ItemsSource = MProjects;
                     }));
                }
                catch (Exception ex)
                {
                    // The exception is thrown again from a delegate queued on the UI thread, so it
                    // surfaces there instead of on the worker.
                    Dispatcher.BeginInvoke((System.Threading.ThreadStart)delegate { throw ex; });
                }
                finally
                {
                    // Runs after success or failure. It is queued after the bind or the re-throw
                    // at the same priority, so it executes after them.
                    Dispatcher.BeginInvoke((System.Threading.ThreadStart)delegate
                    {
                        masterPage.GridLoading.Visibility = Visibility.Collapsed;
                        masterPage.ImageLoading.Visibility = Visibility.Collapsed;
                    });
                }
            };
            // A plain thread keeps the UI responsive while the folder loads.
            new System.Threading.Thread(t => doWork()).Start();
        }

        private void InvalidateProject(MProject project)
        {
            // Shown after a failed load; only a Yes answer removes the project.
            MessageBoxResult message = MessageBox.Show("Project has invalid source or destination!\nDo you want to remove it from projects list?", "Project is invliad", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            if (message.Equals(MessageBoxResult.Yes))
            {
                RemoveProject(project);
            }
        }

        private void RemoveProject(MProject project)
        {
            // The file is deleted only when the project was actually in the list. The selection is
            // cleared before rebinding, so no removed item stays selected.
            if (MProjects.Remove(project))
            {
                System.IO.File.Delete(project.FileName);
                radGridViewProjects.SelectedItem = null;
                radGridViewProjects.Rebind();
            }
        }

        void SetControlsAttributes()
        {
            // Hiding the master page back button
            ((Masters.Master)System.Windows.Application.Current.Windows[0]).buttonBack.Visibility = Visibility.Hidden;
            // Setting Resources
            textBoxProjectDirPath.Text = UI.Properties.Settings.Default.App_ProjectStartupPath;
            // ProjectsPath takes the saved folder exactly as the text box shows it.
            ProjectsPath = textBoxProjectDirPath.Text;
            UI.Properties.Settings.Default.Save();

            textBlockPageTitle.Text = Telerik.Oslo.MigrationTool.UI.Properties.Resources.Wizard_Step1_Title_Text;
            textBlockPageTitle.FontSize = Convert.ToDouble(Telerik.Oslo.MigrationTool.UI.Properties.Resources.App_Title_FontSize);
            gridMainContentHolder.Margin = new Thickness(Convert.ToDouble(Properties.Resources.Wizard_Step_MainGrid_Margins));
            gridMainContentHolder.Height = Convert.ToDouble(Properties.Resources.Wizard_Step_MainGrid_Height);
            gridMainContentHolder.Width = Convert.ToDouble(Properties.Resources.Wizard_Step_MainGrid_Width);
        }

        #endregion
        #region Events


        private void Default_Loaded(object sender, RoutedEventArgs e)
        {
            // Every Loaded event reloads the whole project list.
            BindMProject();
        }

        private void ButtonNewProject_Click(object sender, RoutedEventArgs e)
        {
            // The new-project page receives the folder currently shown in the text box.
            Project.Default newProject = new Project.Default(textBoxProjectDirPath.Text);
            Masters.Master masterPage = (Masters.Master)System.Windows.Application.Current.Windows[0];
            masterPage.frameContentPage.Content = newProject;
        }

        private void ButtonBrowse_Click(object sender, RoutedEventArgs e)
        {
            string folderName = Common.IOHandler.ShowOpenFolderDialog();
            // The dialog returns an empty string on cancel, which leaves the path, the setting and
            // the grid unchanged.
            if (!String.IsNullOrEmpty(folderName))
            {
                textBoxProjectDirPath.Text = folderName;
                UI.Properties.Settings.Default.App_ProjectStartupPath = folderName;
                UI.Properties.Settings.Default.Save();
                BindMProject();
            }
        }

        private void ButtonEdit_Click(object sender, RoutedEventArgs e)
        {
            if (radGridViewProjects.SelectedItem != null)
            {
                Masters.Master masterPage = (Masters.Master)System.Windows.Application.Current.Windows[0];
                masterPage.GridLoading.Visibility = Visibility.Visible;
                masterPage.ImageLoading.Visibility = Visibility.Visible;
                // Cancel is enabled so the user can stop the load that starts below.
                masterPage.btnCancel.Text = "Cancel";
                masterPage.btnCancel.IsEnabled = true;
                var mproject = (MProject)radGridViewProjects.SelectedItem;
                var collection = new MProjectCollection();
                // run on separate thread
                Action doWork = () =>
                {
                    // Edit and Compare share this key. A task started by one replaces the other's
                    // registration, and cancelling the key cancels whichever registered last.
                    string key = "Loading";
                    MigrationTool.Common.SynchronizationManager.Task task = new MigrationTool.Common.SynchronizationManager.Task { Value = string.Empty };
                    MigrationTool.Common.SynchronizationManager.TaskManager<MigrationTool.Common.SynchronizationManager.Task>.DoWork(key, task, delegate
                    {
                        // Runs on the worker thread. The page switch is queued only if the task
                        // was not cancelled while the file loaded, and it happens only if the file
                        // yielded at least one project.
                        collection.LoadMProjects(mproject.FileName, true, new MWrapper());
                        if (MigrationTool.Common.SynchronizationManager.TaskManager<MigrationTool.Common.SynchronizationManager.Task>.IsReady(key))
                        {
                            this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => {
                                if (collection.Count > 0)
                                {
                                    Project.Default editProject = new Project.Default(collection[0], textBoxProjectDirPath.Text);
                                    masterPage.frameContentPage.Content = editProject;
                                }
                            }), DispatcherPriority.Normal);
                        }
                    }, delegate(Exception excep)
                    {
                        // Invoke, unlike BeginInvoke, blocks the worker until the dialog is
                        // answered. TaskManager calls onDone only after this returns, so the
                        // overlay stays up while the question is shown.
                        this.Dispatcher.Invoke(new System.Threading.ThreadStart(delegate { this.InvalidateProject(mproject); }));
                    }, delegate
                    {
                        // Runs after both success and failure, and hides the overlay on the UI
                        // thread.
                        this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(
                            delegate
                            {
                                masterPage.btnCancel.IsEnabled = true;
                                masterPage.GridLoading.Visibility = Visibility.Collapsed;
                                masterPage.ImageLoading.Visibility = Visibility.Collapsed;
                            }));
                    });
                };

                new System.Threading.Thread(t => doWork()).Start();
            }

        }

        private void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            if (radGridViewProjects.SelectedItem != null)
            {
                var mproject = (MProject)radGridViewProjects.SelectedItem;
                MessageBoxResult message = MessageBox.Show(Properties.Resources.AreYouSureYouWantToDeleteThisProject, Properties.Resources.DeleteProject,
                   MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (message == System.Windows.MessageBoxResult.Yes)
                {
                    RemoveProject(mproject);
                }
            }
        }

        private void ButtonCompare_Click(object sender, RoutedEventArgs e)
        {
            if (radGridViewProjects.SelectedItem != null)
            {
                Masters.Master masterPage = (Masters.Master)System.Windows.Application.Current.Windows[0];
                masterPage.GridLoading.Visibility = Visibility.Visible;
                masterPage.ImageLoading.Visibility = Visibility.Visible;
                masterPage.btnCancel.Text = "Cancel";
                masterPage.btnCancel.IsEnabled = true;
                var mproject = (MProject)radGridViewProjects.SelectedItem;
                var collection = new MProjectCollection();

                // run on separate thread
                Action doWork = () =>
                {
                    // Same flow as the edit handler, except that a successful load opens the
                    // comparison page.
                    string key = "Loading";
                    MigrationTool.Common.SynchronizationManager.Task task = new MigrationTool.Common.SynchronizationManager.Task { Value = string.Empty };
                    MigrationTool.Common.SynchronizationManager.TaskManager<MigrationTool.Common.SynchronizationManager.Task>.DoWork(key, task, delegate
                        {
                            collection.LoadMProjects(mproject.FileName, true, new MWrapper());
                            if (MigrationTool.Common.SynchronizationManager.TaskManager<MigrationTool.Common.SynchronizationManager.Task>.IsReady(key))
                            {
                                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() =>
                                {
                                    if (collection.Count > 0)
                                    {
                                        // Building this page also builds the view for its first
                                        // status, Changed, here on the UI thread.
                                        ComparisonResult.Default comparisonResult = new ComparisonResult.Default(collection[0]);
                                        masterPage.frameContentPage.Content = comparisonResult;
                                    }
                                }), DispatcherPriority.Normal);
                            }
                        }, delegate(Exception excep)
                        {
                            this.Dispatcher.Invoke(new System.Threading.ThreadStart(delegate { this.InvalidateProject(mproject); }));
                        },delegate
                        {
                            this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(
                                delegate
                                {
                                    masterPage.btnCancel.IsEnabled = true;
                                    masterPage.GridLoading.Visibility = Visibility.Collapsed;
                                    masterPage.ImageLoading.Visibility = Visibility.Collapsed;
                                }));
                        });
                };

                new System.Threading.Thread(t => doWork()).Start();
            }
        }

        private void RadGridViewProjects_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click reuses Compare. The handler ignores its arguments and still checks
            // that a project is selected.
            ButtonCompare_Click(null,null);
        }

        private void RadGridViewProjects_SelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            // Edit, Delete and Compare are usable only while a project is selected.
            if (radGridViewProjects.SelectedItem != null)
            {
                buttonEdit.IsEnabled = true;
                buttonDelete.IsEnabled = true;
                buttonCompare.IsEnabled = true;
            }
            else
            {
                buttonEdit.IsEnabled = false;
                buttonDelete.IsEnabled = false;
                buttonCompare.IsEnabled = false;
            }
        }
        #endregion

    }
}
