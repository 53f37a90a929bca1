/*
 * Lets the user choose an M source file or a folder, builds an MDataSource from that choice on a
 * background thread, and lists the source's children in a list box. The constructors store the
 * project, the parent page and the chosen source type. The data-source constructor also reloads
 * from that source's path straight away. The browse handler opens a file or folder dialog
 * according to ControlType. The path-based loader then shows a loading overlay and builds the data
 * source off the UI thread. It hands the result to the parent DataSourcePicker and posts the list
 * refresh and overlay hiding back through the Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Telerik.Oslo.MigrationTool.UI.Properties;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using OsloBase;
using OsloBase.Core;
using Telerik.Oslo.MigrationTool.Common.SynchronizationManager;
using Telerik.Oslo.MigrationTool.MFramework.OsloSDK;
using System.Threading;
using Microsoft.Win32;
using Telerik.Oslo.MigrationTool.Common;

namespace Telerik.Oslo.MigrationTool.UI.Wizard.Project
{
    /// <summary>
    /// Interaction logic for MSourceControl.xaml
    /// </summary>
    public partial class MSourceControl
    {
        #region Attributes

        MProject _project;

        MDataSource _dataSource;

        string _folderPath;

        /// <summary>
        /// Chooses which dialog the browse button opens and is passed as the item type of every
        /// data source built here; only MFile and MFileCollection lead to a load.
        /// </summary>
        Type _controlType;

        Page _parentControl;

        #endregion //Attributes

        #region Properties

        public MProject Project
        {
            get { return _project; }
            set { _project = value; }
        }
		
        public MDataSource DataSource
        {
            get { return _dataSource; }
            set { _dataSource = value; }
        }
		
        public string FolderPath
        {
            get { return _folderPath; }
            set { _folderPath = value; }
        }
		
        public Type ControlType
        {
            get { return _controlType; }
            set { _controlType = value; }
        }
		
        public Page ParentControl
        {
            get { return _parentControl; }
            set { _parentControl = value; }
        }

        #endregion  //Properties

        #region Ctor

        public MSourceControl(string folderPath, MProject project, Page parentControl, Type type)
        {
            InitializeComponent();
            FolderPath = folderPath;
            Project = project;
            ControlType = type;
            ParentControl = parentControl;
        }

        public MSourceControl(string folderPath, MDataSource dataSource, Page parentControl, Type type)
        {
            InitializeComponent();
            FolderPath = folderPath;
            DataSource = dataSource;
            // The cast requires the data source's Parent to be an MProject, otherwise an
            // InvalidCastException is thrown.
            Project = (MProject)(dataSource.Parent);
            ParentControl = parentControl;
            textBoxBrowsedName.Text = DataSource.SourcePath;
            ControlType = type;
            // Starts a background reload from the source's own path, which later replaces the
            // DataSource assigned above with a newly built one.
            BindMFileList(dataSource.SourcePath);
        }

        #endregion  //Ctor

        #region Methods

        /// <summary>
        /// Binds synchronously from the current DataSource, so DataSource must already be set or
        /// reading Children fails.
        /// </summary>
        private void BindMFileList()
        {
            //set null & clear are used for doing changes on list just in code behind and preventing xaml to update view model
            listBoxMFilesList.ItemsSource = null;
            listBoxMFilesList.Items.Clear();
            // Add files' names in Files List Box
            listBoxMFilesList.DisplayMemberPath = Properties.Resources.Name;
            listBoxMFilesList.ItemsSource = DataSource.Children;
        }

        private void BindMFileList(string dataSourcePath)
        {
            string dataSourceName = System.IO.Path.GetFileName(dataSourcePath);
            // Copying ControlType into a local fixes the type for this load, so a later change to
            // the property does not affect the running worker.
            Type selectedItemType = ControlType;

            //loading...
            GridLoading.Visibility = Visibility.Visible;
            ImageLoading.Visibility = Visibility.Visible;
            //set null & clear are used for doing changes on list just in code behind and preventing xaml to update view model
            listBoxMFilesList.ItemsSource = null;
            listBoxMFilesList.Items.Clear();
            // Add files' names in Files List Box
            listBoxMFilesList.DisplayMemberPath = Properties.Resources.Name;
            textBoxBrowsedName.Text = dataSourcePath;

            new Thread(delegate()
            {
                try
                {
                    DataSource = new MDataSource(dataSourceName, dataSourcePath, selectedItemType, Project, new MWrapper());
                    ((DataSourcePicker)ParentControl).DataSource = DataSource;
                    // The list box may only be touched on the UI thread, so the refresh is queued
                    // through the Dispatcher instead of being set from the worker.
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,new ThreadStart(delegate
                    {
                        //refresh list box
                        listBoxMFilesList.ItemsSource = DataSource.Children;
                    }));
                }
                catch (Exception excep)
                {
                    // Invoke runs the rethrow synchronously on the UI thread, so a failure while
                    // building the data source is raised there rather than only on the worker
                    // thread.
                    this.Dispatcher.Invoke(new ThreadStart(delegate
                    {
                        throw (excep);
                    }), null);
                }
                finally
                {
                    // Being in finally, the overlay is hidden after both success and failure;
                    // BeginInvoke queues it behind the refresh posted earlier.
                    this.Dispatcher.BeginInvoke(new ThreadStart(delegate
                    {
                        GridLoading.Visibility = Visibility.Hidden;
                        ImageLoading.Visibility = Visibility.Hidden;
                    }), null);
                }
            }).Start();
        }

        #endregion  //Methods

        #region Events

        private void ButtonBrowse_Click(object sender, RoutedEventArgs e)
        {
            Type selectedType = ControlType;
            // ControlType must be non-null here, since Equals is called on it.
            if (selectedType.Equals(typeof(MFile)))
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "M Files (*.M) | *.M";
                openFileDialog.ShowDialog();
                // FileName stays empty when the dialog is cancelled, so cancelling leaves the
                // current list and data source as they are.
                if (!string.IsNullOrEmpty(openFileDialog.FileName))
                {
                    BindMFileList(openFileDialog.FileName);
                }
            }
            else if (selectedType.Equals(typeof(MFileCollection)))
            {
                string selectedFolderPath = IOHandler.ShowOpenFolderDialog();
                // A null or empty folder result is treated as no choice, and nothing is reloaded.
                if (!string.IsNullOrEmpty(selectedFolderPath))
                {
                    BindMFileList(selectedFolderPath);
                }
            }
            else
            {
                // Any other type, for example one not yet chosen on the parent page, only shows a
                // stop message, and no dialog is opened.
                MessageBox.Show(Properties.Resources.PleaseSelectDataSourceTypeFirst,
                                Properties.Resources.SelectDataSourceType, MessageBoxButton.OK,
                                MessageBoxImage.Stop);
            }
        }

        #endregion //Events
    }
}
