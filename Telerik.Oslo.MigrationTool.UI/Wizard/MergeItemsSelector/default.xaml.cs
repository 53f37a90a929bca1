/*
 * Builds the page where the user picks which items from a source/destination comparison to merge,
 * then either opens a per-item merge view or compiles the checked items and installs them into the
 * destination repository. The constructor fills three panels from the project's Source and
 * Destination children. Changed and Identical items share ChangedStack, one entry per name, while
 * Inserted and Deleted items go to their own side's panel. Button_Click dispatches on the button's
 * CommandParameter, and both long operations show the master window's loading overlay, run
 * TaskManager.DoWork on a new thread and marshal UI work back through Dispatcher.BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using OsloBase.Core;
using Telerik.Oslo.MigrationTool.MFramework.OsloSDK;
using Telerik.Oslo.MigrationTool.UI.Masters;
using Telerik.Oslo.MigrationTool.UI.Wizard.MergingResult;
using OsloBase;
using OsloBase.CoreHandler;
using Telerik.Oslo.MigrationTool.Common.SynchronizationManager;
using Telerik.Oslo.MigrationTool.Common;
using System.Threading;

namespace Telerik.Oslo.MigrationTool.UI.Wizard.MergeItemsSelector
{
    /// <summary>
    /// Interaction logic for default.xaml
    /// </summary>
    public partial class Default 
    {

        #region Attributes

        /// <summary>
        /// Backing field for Project, set by the constructor and later read by Merge (to look up
        /// both sides of an item) and by SaveWorkBackToDB (for the repository connection string).
        /// </summary>
        MProject _project;

        #endregion  //Attributes

        #region Properties

        public MProject Project
        {
            get { return _project; }
            set { _project = value; }
        }

        /// <summary>
        /// Check box tint per status; these four values are the same as those the merging result
        /// page uses for its segments.
        /// </summary>
        public System.Windows.Media.Color IdealColor
        {
            get { return System.Windows.Media.Colors.DarkGray; }
        }
        
        public System.Windows.Media.Color ChangedColor
        {
            get { return System.Windows.Media.Colors.Blue; }
        }
        
        public System.Windows.Media.Color InsertedColor
        {
            get { return System.Windows.Media.Colors.Green; }
        }
        
        public System.Windows.Media.Color DeletedColor
        {
            get { return System.Windows.Media.Colors.Red; }
        }

        #endregion  //Properties

        #region Ctor

        /// <summary>
        /// Source is laid out before Destination, and both calls share ChangedStack. So for a name
        /// that is Changed on both sides, only the source's element is listed and the destination's
        /// duplicate is skipped by the name check.
        /// </summary>
        public Default(MProject project)
        {
            InitializeComponent();
            this.Project = project;
            SetControlsAttributes();

            SourceStack.Children.Clear();
            InitializeView(SourceStack, ChangedStack, project.Source);

            DestinationStack.Children.Clear();
            InitializeView(DestinationStack, ChangedStack, project.Destination);
        }

        #endregion  //Ctor

        #region Methods

        void SetControlsAttributes()
        {
            // The cast requires the first application window to be the Master shell; any other
            // window type makes the cast throw.
            Masters.Master masterPage = (Master)Application.Current.Windows[0];
            masterPage.buttonBack.Visibility = Visibility.Visible;
            textBlockPageTitle.Text = "Merging Items Selector";
            textBlockPageTitle.FontSize = Convert.ToDouble(Properties.Resources.App_Title_FontSize);
        }

        /// <summary>
        /// Creates one ItemsSelectorElement per child, labelled with the child's name, and routes
        /// it by Status. Only Changed items keep a visible Merge button, wired to Button_Click with
        /// CommandParameter "Merge". Synchronized, Unknown and any other status add nothing, so the
        /// element built for them is dropped.
        /// </summary>
        void InitializeView(StackPanel container, StackPanel changedContainer, MBase dataSource)
        {
            ItemsSelectorElement itemsSelectorElement = null;
            for (int i = 0; i < dataSource.Children.Count; i++)
            {
                itemsSelectorElement = new ItemsSelectorElement();
                itemsSelectorElement.chkBox.Content = dataSource.Children[i].Name;
                switch (dataSource.Children[i].Status)
                {
                    case MStatus.Changed:
                        // The name check reads the ChangedStack field directly; the constructor
                        // passes that same panel as changedContainer, so the first side to add a
                        // name wins.
                        if (!IsItemExists(ChangedStack, dataSource.Children[i].Name))
                        {
                            itemsSelectorElement.State = MStatus.Changed;
                            itemsSelectorElement.chkBox.Foreground = new SolidColorBrush(ChangedColor);
                            itemsSelectorElement.btnMerge.Click += new RoutedEventHandler(Button_Click);
                            itemsSelectorElement.btnMerge.CommandParameter = "Merge";
                            changedContainer.Children.Add(itemsSelectorElement);
                        }
                        break;
                    case MStatus.Inserted:
                        itemsSelectorElement.State = MStatus.Inserted;
                        itemsSelectorElement.chkBox.Foreground = new SolidColorBrush(InsertedColor);
                        itemsSelectorElement.btnMerge.Visibility = Visibility.Collapsed;
                        container.Children.Add(itemsSelectorElement);
                        break;
                    case MStatus.Deleted:
                        itemsSelectorElement.State = MStatus.Deleted;
                        itemsSelectorElement.chkBox.Foreground = new SolidColorBrush(DeletedColor);
                        itemsSelectorElement.btnMerge.Visibility = Visibility.Collapsed;
                        container.Children.Add(itemsSelectorElement);
                        break;
                    case MStatus.Identical:
                        // Same first-wins rule as for Changed: if a name is Identical on the
                        // source and Changed on the destination, the Identical entry is kept and
                        // no Merge button is shown for it.
                        if (!IsItemExists(ChangedStack, dataSource.Children[i].Name))
                        {
                            itemsSelectorElement.State = MStatus.Identical;
                            itemsSelectorElement.chkBox.Foreground = new SolidColorBrush(IdealColor);
                            itemsSelectorElement.btnMerge.Visibility = Visibility.Collapsed;
                            changedContainer.Children.Add(itemsSelectorElement);
                        }
                        break;
                    case MStatus.Synchronized:
                        break;
                    case MStatus.Unknown:
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Linear scan comparing each check box's Content with the name; Content holds the name
        /// string set in InitializeView, so the match is exact and case-sensitive. Every child must
        /// be an ItemsSelectorElement or the foreach cast throws.
        /// </summary>
        bool IsItemExists(StackPanel container, string text)
        {
            foreach (ItemsSelectorElement element in container.Children)
            {
                if (element.chkBox.Content.Equals(text))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shows the loading overlay, then on a worker thread runs a "Loading" task whose success
        /// callback builds the merging result page on the UI thread. The failure callback rethrows
        /// the exception on the UI thread, and the final callback hides the overlay.
        /// </summary>
        void Merge(string itemName)
        {
            Masters.Master masterPage = (Master)Application.Current.Windows[0];
            masterPage.GridLoading.Visibility = Visibility.Visible;
            masterPage.ImageLoading.Visibility = Visibility.Visible;
            masterPage.btnCancel.IsEnabled = true;
            masterPage.btnCancel.Text = "Cancel";
            new Thread(delegate()
            {
                string taskName = "Loading";
                Telerik.Oslo.MigrationTool.Common.SynchronizationManager.Task task;
                task = new Telerik.Oslo.MigrationTool.Common.SynchronizationManager.Task();
                task.Value = string.Empty;
                TaskManager<Telerik.Oslo.MigrationTool.Common.SynchronizationManager.Task>.DoWork(taskName, task,
                delegate
                {
                    this.Dispatcher.BeginInvoke(new ThreadStart(delegate
                                                                {
                                                                    // Both sides are looked up by the same name;
                                                                    // GetMBase yields null for a side that has no child
                                                                    // with that name. typeof(MRepository) tells the
                                                                    // result page to come back here after Save.
                                                                    MergingResult.Default mergingResult = new MergingResult.Default(GetMBase(itemName, Project.Source), GetMBase(itemName, Project.Destination), typeof(MRepository));
                                                                    mergingResult.btnBack.Visibility = Visibility.Hidden;
                                                                    // Keeps this page instance so the result page's Back
                                                                    // and Save can put it back into the frame with its
                                                                    // check box states intact.
                                                                    mergingResult.MergeItemSelectorObject = this;
                                                                    masterPage.frameContentPage.Content = mergingResult;
                                                                }), null);
                }, delegate(Exception excep)
                {
                    this.Dispatcher.BeginInvoke(new ThreadStart(delegate ()
                    {
                        throw (excep);
                    }), null);
                },
                delegate
                {
                    this.Dispatcher.BeginInvoke(new ThreadStart(delegate
                    {
                        masterPage.GridLoading.Visibility = Visibility.Hidden;
                        masterPage.ImageLoading.Visibility = Visibility.Hidden;
                    }), null);
                });
            }).Start();

        }

        /// <summary>
        /// Reads the checked items on the UI thread before the worker starts, because WPF controls
        /// may only be read on their owning thread. The worker compiles each selected .m file into
        /// Temp\Images, then installs every .mx produced there into the destination repository. Any
        /// false result from compile or install returns early, skipping the success message and
        /// navigation; the final callback still hides the overlay and deletes the working folder.
        /// </summary>
        void SaveWorkBackToDB()
        {
            Masters.Master masterPage = (Master)Application.Current.Windows[0];
            masterPage.GridLoading.Visibility = Visibility.Visible;
            masterPage.ImageLoading.Visibility = Visibility.Visible;
            masterPage.btnCancel.IsEnabled = true;
            masterPage.btnCancel.Text = "Cancel";
            // This folder is created on demand and deleted recursively in the final callback, so
            // anything else placed there is removed too.
            string workingPath = AppDomain.CurrentDomain.BaseDirectory + "Temp\\Images";
            List<string> selectedFiles = GetSelectedFiles();
            new Thread(delegate()
            {
                string taskName = "Loading";
                Telerik.Oslo.MigrationTool.Common.SynchronizationManager.Task task;
                task = new Telerik.Oslo.MigrationTool.Common.SynchronizationManager.Task();
                task.Value = string.Empty;
                TaskManager<Telerik.Oslo.MigrationTool.Common.SynchronizationManager.Task>.DoWork(taskName, task,
                delegate
                {
                    if (selectedFiles.Count > 0)
                    {
                        MWrapper instance = new MWrapper();
                        Directory.CreateDirectory(workingPath);
                        for (int i = 0; i < selectedFiles.Count; i++)
                        {
                            // For a key such as "Source\Customers", the name argument is the text
                            // after the last backslash ("Customers") and the input path is the
                            // base directory plus "Temp\Source\Customers.m".
                            if (!MFileCollectionHandler.CompileMFile<Telerik.Oslo.MigrationTool.Common.SynchronizationManager.Task>(instance, taskName, selectedFiles[i].Remove(0, selectedFiles[i].LastIndexOf("\\")).Replace("\\", ""),
                                AppDomain.CurrentDomain.BaseDirectory + "Temp\\" + selectedFiles[i] + ".m",
                                "TSql10", "image", workingPath)) return;
                        }
                        //for committing Xmls to Store
                        MRepository repository = new MRepository();
                        repository.ConnectionString = Project.Destination.SourcePath;
                        // Only .mx files directly in the working folder are installed, in the
                        // order GetFiles returns them; the i == 0 argument is true only for the
                        // first file.
                        string[] filesPath = Directory.GetFiles(workingPath, "*.mx");
                        if (filesPath.Length > 0)
                        {
                            for (int i = 0; i < filesPath.Length; i++)
                            {
                                if (!MFileCollectionHandler.InstallImageToRepository<Telerik.Oslo.MigrationTool.Common.SynchronizationManager.Task>(
                                    instance, taskName, filesPath[i], repository,
                                i == 0, true)) return;
                            }
                        }
                        // After a successful install the wizard restarts with a new Wizard.Default
                        // page, created on the UI thread.
                        MessageBox.Show("Process completed successfully", "Merging", MessageBoxButton.OK, MessageBoxImage.Information);
                        this.Dispatcher.BeginInvoke(new ThreadStart(delegate
                                                                 {
                                                                     Wizard.Default defaultObj = new Wizard.Default();
                                                                     masterPage.frameContentPage.Content = defaultObj;
                                                                 }), null);
                    }
                    else
                    {
                        // With nothing checked, no compile or install happens and the page stays
                        // put; the final callback still runs.
                        MessageBox.Show("Please select file(s) first", "Merging", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }, delegate(Exception excep)
                {
                    this.Dispatcher.BeginInvoke(new ThreadStart(delegate ()
                    {
                        throw (excep);
                    }), null);
                },
                delegate
                {
                    this.Dispatcher.BeginInvoke(new ThreadStart(delegate
                    {
                        masterPage.GridLoading.Visibility = Visibility.Hidden;
                        masterPage.ImageLoading.Visibility = Visibility.Hidden;
                        if (Directory.Exists(workingPath))
                        {
                            Directory.Delete(workingPath, true);
                        }
                    }), null);
                });
            }).Start();
            
        }

        /// <summary>
        /// Builds keys of the form "&lt;side&gt;\&lt;name&gt;", where concatenating the ContentType
        /// enum yields its name, for example "Destination\Orders". Every checked ChangedStack entry
        /// is prefixed with Destination whichever side it came from. For the side panels, only
        /// checked Inserted or Deleted elements are taken, and those are the only states
        /// InitializeView places there.
        /// </summary>
        List<string> GetSelectedFiles()
        {
            List<string> resultList = new List<string>();
            foreach (ItemsSelectorElement element in ChangedStack.Children)
            {
                if (element.chkBox.IsChecked.Value)
                {
                    resultList.Add(OsloBase.OsloSDK.ContentType.Destination + "\\" + element.chkBox.Content.ToString());
                }
            }
            foreach (ItemsSelectorElement element in SourceStack.Children)
            {
                if ((element.State == MStatus.Inserted && element.chkBox.IsChecked.Value) ||
                   (element.State == MStatus.Deleted && element.chkBox.IsChecked.Value))
                {
                    resultList.Add(OsloBase.OsloSDK.ContentType.Source + "\\" + element.chkBox.Content.ToString());
                }
            }
            foreach (ItemsSelectorElement element in DestinationStack.Children)
            {
                if ((element.State == MStatus.Inserted && element.chkBox.IsChecked.Value) ||
                    (element.State == MStatus.Deleted && element.chkBox.IsChecked.Value))
                {
                    resultList.Add(OsloBase.OsloSDK.ContentType.Destination + "\\" + element.chkBox.Content.ToString());
                }
            }
            return resultList;
        }

        /// <summary>
        /// Returns the first child whose Name equals itemName exactly, or null if there is none.
        /// </summary>
        MBase GetMBase(string itemName, MDataSource mDataSource)
        {
            for (int i = 0; i < mDataSource.Children.Count; i++)
            {
                if (mDataSource.Children[i].Name.Equals(itemName))
                {
                    return mDataSource.Children[i];
                }
            }
            return null;
        }

        #endregion //Methods

        #region Events

        /// <summary>
        /// For "Merge", the item name is read from the check box of the ItemsSelectorElement two
        /// levels up, so the button must sit directly in a Grid that is the element's direct child.
        /// "Finish" starts the save; any other parameter is ignored.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            switch ((e.Source as System.Windows.Controls.Button).CommandParameter.ToString())
            {
                case "Finish":
                    SaveWorkBackToDB();
                    break;
                case "Merge":
                    Merge(((((sender as System.Windows.Controls.Button).Parent as System.Windows.Controls.Grid).Parent as ItemsSelectorElement)).chkBox.Content.ToString());
                    break;
                default:
                    break;
            }
        }

        #endregion //Events
    }
}
