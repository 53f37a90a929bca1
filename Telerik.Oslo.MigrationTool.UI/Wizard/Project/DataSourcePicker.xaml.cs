/*
 * Shows the data source step of a project wizard: a combo box of two source types and a frame
 * holding the picker for the chosen type. One constructor starts a new source for a project and
 * shows the file picker. The other reopens an existing data source, takes its project from the
 * source's parent and preselects its type. SelectionChanged swaps the frame's content and always
 * builds the new picker against the project. Key reaches only the repository picker.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OsloBase.Core;
using Telerik.Oslo.MigrationTool.UI.Properties;

namespace Telerik.Oslo.MigrationTool.UI.Wizard.Project
{
    /// <summary>
    /// Interaction logic for DataSourcePicker.xaml
    /// </summary>

    public partial class DataSourcePicker : Page
    {
        #region Constructors

        public DataSourcePicker(string folderPath, MProject project, string title, string key)
        {
            InitializeComponent();
            this.Key = key;
            this.FolderPath = folderPath;
            this.Project = project;
            BindTypeList();
            lblDSName.Content = title;
            MSourceControl source = new MSourceControl(FolderPath, Project, this, typeof(MFile));
            frameSource.Content = source;
        }

        public DataSourcePicker(string folderPath, MDataSource dataSource, string title, string key)
        {
            InitializeComponent();
            this.Key = key;
            this.FolderPath = folderPath;
            this.DataSource = dataSource;
            lblDSName.Content = title;
            // The parent must be an MProject, or this cast throws before the list is bound.
            this.Project = (MProject)dataSource.Parent;
            // Binding must come before the SelectedIndex assignments below, since BindTypeList
            // resets the selection to 0. A type that is neither a file nor a repository leaves
            // index 0 selected and the frame empty.
            BindTypeList();
            if (DataSource.Type.Equals(typeof(MFile)))
            {
                comboBoxDataSourceType.SelectedIndex = 0;
                MSourceControl source = new MSourceControl(FolderPath, DataSource, this, typeof(MFile));
                frameSource.Content = source;
            }
            else if (DataSource.Type.Equals(typeof(MRepository)))
            {
                comboBoxDataSourceType.SelectedIndex = 1;
                RepositoryPicker repo = new RepositoryPicker(FolderPath, DataSource, this, typeof(MRepository), Key);
                frameSource.Content = repo;
            }
        }

        #endregion

        #region Properties

        public MProject Project { get; set; }

        public MDataSource DataSource { get; set; }

        public string FolderPath { get; set; }

        public string Key { get; set; }

        #endregion

        #region Methods

        public void SelectionChanged(int selectedIndex)
        {
            comboBoxDataSourceType.SelectedIndex = selectedIndex; //set selected item 
            // Indexes other than 0 and 1 change the combo box but leave the current picker in the
            // frame.
            if (selectedIndex.Equals(0))
            {
                MSourceControl source = new MSourceControl(FolderPath, Project, this, typeof(MFile));
                frameSource.Content = source;
            }
            else if (selectedIndex.Equals(1))
            {
                RepositoryPicker repo = new RepositoryPicker(FolderPath, Project, this, typeof(MRepository), Key);
                frameSource.Content = repo;
            }
        }

        private void BindTypeList()
        {
            // Entries are added file first and repository second, the order that the index checks
            // in this class rely on. Equal resource strings would make Add throw.
            Dictionary<string, Type> primaryTypes = new Dictionary<string, Type>();
            primaryTypes.Add(Telerik.Oslo.MigrationTool.UI.Properties.Resources.MSourceFile, typeof(MFile));
            primaryTypes.Add(Telerik.Oslo.MigrationTool.UI.Properties.Resources.Repository, typeof(MRepository));
            comboBoxDataSourceType.DisplayMemberPath = Telerik.Oslo.MigrationTool.UI.Properties.Resources.Key;
            comboBoxDataSourceType.ItemsSource = primaryTypes;
            comboBoxDataSourceType.SelectedIndex = 0;
        }
        #endregion
    }
}
