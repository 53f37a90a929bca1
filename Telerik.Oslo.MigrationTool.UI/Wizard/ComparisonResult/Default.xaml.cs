using System;
using System.Windows;
using System.Windows.Controls;
using OsloBase.Core;
using Telerik.Oslo.MigrationTool.UI.Masters;

namespace Telerik.Oslo.MigrationTool.UI.Wizard.ComparisonResult
{
    /// <summary>
    /// Interaction logic for Default.xaml: the comparison of a project, showing both sides' types of the chosen
    /// status, and the way into merging.
    /// </summary>
    public partial class Default : Page
    {
        public Default(MProject project)
        {
            InitializeComponent();
            Project = project;
            textBlockPageTitle.Text = "Comparison Result";
            textBlockPageTitle.FontSize = Convert.ToDouble(Properties.Resources.App_Title_FontSize);
            ((Master)Application.Current.Windows[0]).buttonBack.Visibility = Visibility.Visible;

            // Selecting the first status shows the MObject view.
            comboBoxStatus.ItemsSource = new[] { MStatus.Changed, MStatus.Inserted, MStatus.Deleted, MStatus.Identical };
            comboBoxStatus.SelectedIndex = 0;
        }

        public MProject Project { get; set; }

        private void ComboBoxStatus_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MStatus status = (MStatus)comboBoxStatus.SelectedItem;
            frameMObject.Content = new MObject(Project, status, status);
        }

        /// <summary>
        /// A repository destination takes the changed files one by one; an M file destination is merged with
        /// the source file.
        /// </summary>
        private void ButtonMerge_Click(object sender, RoutedEventArgs e)
        {
            Master master = (Master)Application.Current.Windows[0];
            if (Project.Destination.Type.Equals(typeof(MRepository)))
            {
                master.frameContentPage.Content = new MergeItemsSelector.Default(Project);
            }
            else
            {
                master.frameContentPage.Content = new MergingResult.Default(Project.Source.Children[0], Project.Destination.Children[0], typeof(MFile));
            }
        }
    }
}
