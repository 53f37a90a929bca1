/*
 * Wizard page that builds a comparison project from a source and a destination data source, either
 * as a new project or as one opened for editing. Each constructor puts two DataSourcePicker
 * controls into their frames and routes both pickers' type combo boxes to one handler, which
 * passes the chosen index to both pickers. The Compare and Save buttons both go through
 * InitializeMProject, which reads the pickers' data sources, validates them, runs the comparison
 * and replaces currentMProject with a fresh MProject. Save then writes the project, and Compare
 * also writes it and moves the master window to the comparison result page.
 */
using OsloBase.Core;
using System;
using System.IO;
using System.Windows.Controls;
using Telerik.Oslo.MigrationTool.UI.Masters;

namespace Telerik.Oslo.MigrationTool.UI.Wizard.Project
{
    /// <summary>
    /// Interaction logic for Default.xaml
    /// </summary>
    public partial class Default : Page
    {
        /// <summary>
        /// Null on the new-project path until the first successful InitializeMProject; once it is
        /// set, later clicks keep its name instead of generating a new one.
        /// </summary>
        MProject currentMProject;
        MDataSource _source;
        MDataSource _destination;
        string _folderPath;

        public Default(string folderPath)
        {
            InitializeComponent();

            SetControlsAttributes();

            FolderPath = folderPath;

            DataSourcePicker sourcePicker = new DataSourcePicker(FolderPath, currentMProject, Properties.Resources.Source, Properties.Resources.Source);
            // Both pickers share one handler, so a type chosen in either combo box is applied to
            // both of them.
            sourcePicker.comboBoxDataSourceType.SelectionChanged += ChildComboBox_SelectionChanged;

            DataSourcePicker destinationPicker = new DataSourcePicker(FolderPath, currentMProject, Properties.Resources.Destination, Properties.Resources.Destination);
            destinationPicker.comboBoxDataSourceType.SelectionChanged += ChildComboBox_SelectionChanged;

            frameSource.Content = sourcePicker;
            frameDestination.Content = destinationPicker;

            ((Master)System.Windows.Application.Current.Windows[0]).buttonBack.Visibility = System.Windows.Visibility.Visible;
        }

        public Default(MProject mproject, string folderPath)
        {
            InitializeComponent();
            SetControlsAttributes();

            // Overrides the add-project title that SetControlsAttributes has just set, so this
            // must stay after that call.
            textBlockPageTitle.Text = Properties.Resources.Wizard_Step_EditProject;

            FolderPath = folderPath;
            // Holding the opened project makes InitializeMProject reuse its name rather than
            // generate one.
            currentMProject = mproject;
            DataSourcePicker sourcePicker = new DataSourcePicker(FolderPath, mproject.Source, Properties.Resources.Source, Properties.Resources.Source);
            sourcePicker.comboBoxDataSourceType.SelectionChanged += ChildComboBox_SelectionChanged;
            frameSource.Content = sourcePicker;

            DataSourcePicker destinationPicker = new DataSourcePicker(FolderPath, mproject.Destination, Properties.Resources.Destination, Properties.Resources.Destination);
            destinationPicker.comboBoxDataSourceType.SelectionChanged += ChildComboBox_SelectionChanged;
            frameDestination.Content = destinationPicker;

            ((Master)System.Windows.Application.Current.Windows[0]).buttonBack.Visibility = System.Windows.Visibility.Visible;
        }

        public MDataSource Source { get => _source; set => _source = value; }
        public MDataSource Destination { get => _destination; set => _destination = value; }
        public string FolderPath { get => _folderPath; set => _folderPath = value; }

        /// <summary>
        /// Builds "source-destination-counter" and, if a file with that name and the .oslodiffproj
        /// extension already exists in folderPath, retries recursively with the next counter. For
        /// sources named A and B where A-B-0 is taken, it returns A-B-1. The recursion depth grows
        /// with the number of taken names.
        /// </summary>
        public string InitializeMProjectName(int counter, MDataSource source, MDataSource destination, string folderPath)
        {
            string projectName = source.Name + "-" + destination.Name + "-" + counter;

            if (File.Exists(folderPath + "/" + projectName + ".oslodiffproj"))
            {
                projectName = InitializeMProjectName(++counter, source, destination, folderPath);
            }

            return projectName;
        }

        private void SetControlsAttributes()
        {
            textBlockPageTitle.Text = Properties.Resources.Wizard_Step_AddProject;
            textBlockPageTitle.FontSize = Convert.ToDouble(Properties.Resources.App_Title_FontSize);
            gridMainContentHolder.Margin = new System.Windows.Thickness(Convert.ToDouble(Properties.Resources.Wizard_Step_MainGrid_Margins));
            gridMainContentHolder.Height = Convert.ToDouble(Properties.Resources.Wizard_Step_MainGrid_Height);
            gridMainContentHolder.Width = Convert.ToDouble(Properties.Resources.Wizard_Step_MainGrid_Width);
        }

        private void ButtonCompare_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // InitializeMProject shows its own error message when it fails, so a false result
            // needs nothing more here.
            if (InitializeMProject())
            {
                ComparisonResult.Default content = new ComparisonResult.Default(currentMProject);
                Master master = (Master)System.Windows.Application.Current.Windows[0];

                currentMProject.Save();
                master.frameContentPage.Content = content;
            }
        }

        private void ButtonSave_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (InitializeMProject())
            {
                currentMProject.Save();
                System.Windows.MessageBox.Show(Properties.Resources.ProjectHasBeenSavedSuccefully, Properties.Resources.SaveProject, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Applies the selected index of whichever combo box fired to both pickers, which keeps
        /// source and destination on the same data source type.
        /// </summary>
        private void ChildComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (frameSource.Content as DataSourcePicker).SelectionChanged((sender as ComboBox).SelectedIndex);
            (frameDestination.Content as DataSourcePicker).SelectionChanged((sender as ComboBox).SelectedIndex);
        }

        private bool InitializeMProject()
        {
            string projectName = string.Empty;

            // Read fresh on every click, so changes made in a picker after an earlier click are
            // picked up.
            Source = ((DataSourcePicker)frameSource.Content).DataSource;
            Destination = ((DataSourcePicker)frameDestination.Content).DataSource;

            // Each failing check shows its own message, and the || stops at the first failure, so
            // at most one message appears.
            if (!CheckIfDataSourceIsFilled(Source) || !CheckIfDataSourceIsFilled(Destination))
            {
                return false;
            }
            else
            {
                if (Source.Status.Equals(MStatus.Invalid) || Destination.Status.Equals(MStatus.Invalid))
                {
                    System.Windows.MessageBox.Show(Properties.Resources.DataSourceIsInvalidPleaseChooseAValidDataSource, Properties.Resources.SelectDataSource, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    return false;
                }
                else
                {
                    // A new project gets a generated free name, while an edited or already saved
                    // one keeps its name. This matters because after the first save the project's
                    // own file exists, and generating again would move on to the next counter.
                    if (currentMProject == null)
                    {
                        projectName = InitializeMProjectName(0, Source, Destination, FolderPath);
                    }
                    else
                    {
                        projectName = currentMProject.Name;
                    }

                    // Sets the comparison statuses on both trees before the project is built from
                    // them.
                    Source.CompareTo(Destination);

                    // A new MProject replaces the previous one on every call, with both dates set
                    // to now and a fixed version string.
                    currentMProject = new MProject(projectName, FolderPath, DateTime.Now, Source, Destination, "1.0.0.0", DateTime.Now);

                    return true;
                }
            }
        }

        /// <summary>
        /// Returns true only when the data source exists, has a SourcePath, and is either an
        /// MRepository with at least one child or an MFile with at least one child and
        /// IsChildrensAreEmpty false. Every other case, including any other Type, shows the fill-in
        /// message and returns false.
        /// </summary>
        private bool CheckIfDataSourceIsFilled(MDataSource dataSource)
        {
            if (dataSource != null && !string.IsNullOrEmpty(dataSource.SourcePath))
            {
                if (dataSource.Type.Equals(typeof(MRepository)))
                {
                    if (dataSource.Children != null && dataSource.Children.Count > 0)
                    {
                        return true;
                    }
                }
                else if (dataSource.Type.Equals(typeof(MFile)))
                {
                    if (dataSource.Children != null && dataSource.Children.Count > 0 && !dataSource.IsChildrensAreEmpty)
                    {
                        return true;
                    }
                }
            }
            System.Windows.MessageBox.Show(Properties.Resources.SourceAndDestinationDataSourcesShouldBeFilledFirst, Properties.Resources.SelectDataSource, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            return false;
        }
    }
}
