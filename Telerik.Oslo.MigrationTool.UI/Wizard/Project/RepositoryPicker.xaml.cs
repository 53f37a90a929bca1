/*
 * Lets the user describe a SQL Server repository connection, checks it, and loads the repository's
 * model files on a worker thread for the owning picker page. Control events all feed one shared
 * MRepository. Any edit to the server, credentials or authentication clears the file list and the
 * chosen database, and a database selection rebuilds the repository's connection settings. Both
 * buttons re-test the connection before acting. OK hands TaskManager a task keyed by Key, which
 * loads the files, gives the parent DataSourcePicker a new MDataSource and refreshes the list
 * through the dispatcher; the Cancel text block cancels the same key.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Telerik.Oslo.MigrationTool.Common;
using static Telerik.Oslo.MigrationTool.Common.Configuration.ConfigHandler;
using Telerik.Oslo.MigrationTool.Common.SynchronizationManager;
using Telerik.Oslo.MigrationTool.MFramework.OsloSDK;
using Telerik.Oslo.MigrationTool.UI.Masters;
using OsloBase.Core;
using OsloBase.CoreHandler;
using OsloBase.OsloSDK;

namespace Telerik.Oslo.MigrationTool.UI.Wizard.Project
{
    /// <summary>
    /// Interaction logic for RepositoryPicker.xaml
    /// </summary>
    public partial class RepositoryPicker : UserControl
    {
        private MDataSource _dataSource;
        private string _folderPath;
        private Type _type;
        private Page _parentControl;
        private MProject _project;
        /// <summary>
        /// Rebuilt from the form controls by CreateRepositoryObject and read from the worker thread
        /// during a load.
        /// </summary>
        private MRepository _repository;
        /// <summary>
        /// Names this picker's task in TaskManager for both starting and cancelling a load, and
        /// also chooses between Source and Destination content.
        /// </summary>
        private string _key;


        /// <summary>
        /// Restores the form from an existing data source. Handlers are wired before the controls
        /// are filled, so each assignment below raises Checked. Checking SQL authentication clears
        /// the credential boxes, which is why the user name and password are written after it. The
        /// database name is written last so that no later text change blanks it.
        /// </summary>
        public RepositoryPicker(string folderPath, MDataSource dataSource, Page parentControl, Type type, string key)
        {
            InitializeComponent();
            Key = key;
            //Set Cancel Control
            SetCancelControl();
            //Control Event Handler
            SetControlsEventHandlers();

            // The server name, credentials and catalog shown below are read from this repository's
            // properties after its connection string is set from the data source.
            this.Repository = new MRepository() { ConnectionString = dataSource.SourcePath };

            txtServerName.Text = Repository.DataSource;

            if (!Repository.IntegratedSecurity)
            {
                rbSQLAuthentication.IsChecked = true;
                txtUserName.Text = Repository.UserID;
                txtPassword.Password = Repository.Password;
            }

            //Database
            FillDBCombo();
            // The combo is filled first, so the catalog name has the fetched database names
            // present when it is assigned.
            cbDBName.Text = Repository.InitialCatalog;

            //MFiles
            foreach (MFile file in dataSource.Children)
            {
                // Shows the model files the data source already holds before any reload.
                listBoxMFilesList.Items.Add(file.Name);
            }

            //initializing class members
            FolderPath = folderPath;
            DataSource = dataSource;
            // The cast throws if the data source's parent is not an MProject.
            Project = (MProject) dataSource.Parent;
            ParentControl = parentControl;
            ControlType = type;
        }

        /// <summary>
        /// Starts an empty form for a new repository in the given project. Repository stays null
        /// until CreateRepositoryObject first runs. Handlers can be wired last here because no
        /// controls are filled.
        /// </summary>
        public RepositoryPicker(string folderPath, MProject project, Page parentControl, Type type, string key)
        {
            InitializeComponent();

            Key = key;
            //Set Cancel Control
            SetCancelControl();
            //initializing class members
            FolderPath = folderPath;

            Project = project;
            ParentControl = parentControl;
            ControlType = type;
            //Control Event Handler
            SetControlsEventHandlers();
        }


        #region Properties

        public MDataSource DataSource
        {
            get { return _dataSource; }
            private set { _dataSource = value; }
        }

        public string FolderPath
        {
            get { return _folderPath; }
            set { _folderPath = value; }
        }

        public Type ControlType
        {
            get { return _type; }
            set { _type = value; }
        }

        public Page ParentControl
        {
            get { return _parentControl; }
            set { _parentControl = value; }
        }

        public MProject Project
        {
            get { return _project; }
            set { _project = value; }
        }

        public MRepository Repository
        {
            get { return _repository; }
            set { _repository = value; }
        }

        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Wires every input to Checked so any change resets the results. The radio and action
        /// buttons are tagged with CommandParameter strings that Checked and Button_Click switch
        /// on. SelectionChanged gets two handlers, and they run in subscription order: Checked
        /// first, then ComboBox_SelectionChanged.
        /// </summary>
        private void SetControlsEventHandlers()
        {
            cbDBName.DropDownOpened += ComboBox_DropDownOpened;
            txtServerName.TextChanged += Checked;
            txtUserName.TextChanged += Checked;
            txtPassword.PasswordChanged += Checked;
            cbDBName.SelectionChanged += Checked;
            rbWndsAuthentication.Checked += Checked;
            rbWndsAuthentication.CommandParameter = "Windows";
            rbSQLAuthentication.Checked += Checked;
            rbSQLAuthentication.CommandParameter = "SQL";
            btnTest.Click += Button_Click;
            btnTest.CommandParameter = "Test";
            btnOk.Click += Button_Click;
            btnOk.CommandParameter = "Ok";
            cbDBName.SelectionChanged += ComboBox_SelectionChanged;
        }


        /// <summary>
        /// Opens a short-lived connection to check reachability and version; the using block
        /// disposes it. Any exception, such as a bad login or an unknown server, shows its message,
        /// hides the loading overlay, empties the database list and returns false. A reachable
        /// older server shows a warning and also returns false.
        /// </summary>
        private bool TestConnection(string connectionString)
        {
            try
            {
                using (var connection = new System.Data.SqlClient.SqlConnection(connectionString))
                {
                    connection.Open();
                    if (IsServerVersionValid(connection.ServerVersion))
                    {
                        
                        return true;
                    }
                    else
                    {
                        MessageBox.Show("Only SQL server 2008 instance is Supported!", "Invalid SQL Server Instance", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }

                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, Properties.Resources.TestResult, MessageBoxButton.OK,
                                    MessageBoxImage.Hand);
                GridLoading.Visibility = Visibility.Collapsed;
                ImageLoading.Visibility = Visibility.Collapsed;
                cbDBName.Items.Clear();
            }

            return false;
        }


        /// <summary>
        /// Accepts a server whose major version, the part before the first dot, is 10 or more. For
        /// example, "10.50.1600" gives 10 and passes, while "9.00.5000" gives 9 and fails. SQL
        /// Server 2008 reports major version 10. A non-numeric first part makes Convert.ToInt32
        /// throw, and TestConnection's catch reports that.
        /// </summary>
        private bool IsServerVersionValid(string serverVersion)
        {
            var splitArray = serverVersion.Split(".".ToCharArray());
            if (Convert.ToInt32(splitArray[0]) >= 10)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies the trimmed form values into Repository, creating it on first use, and returns
        /// the resulting connection string. With neither radio button checked, nothing is changed
        /// and an empty string is returned.
        /// </summary>
        private string CreateRepositoryObject()
        {
            if (Repository == null)
            {
                Repository = new MRepository();
            }
            if (rbWndsAuthentication.IsChecked.Value)
            {
                Repository.IntegratedSecurity = true;
                Repository.InitialCatalog = string.IsNullOrEmpty(cbDBName.Text) ? string.Empty : cbDBName.Text.Trim();
                Repository.DataSource = string.IsNullOrEmpty(txtServerName.Text) ? string.Empty : txtServerName.Text.Trim();
                return Repository.ConnectionString;
             
            }

            if (rbSQLAuthentication.IsChecked.Value)
            {
                Repository.IntegratedSecurity = false;
                Repository.Password = string.IsNullOrEmpty(txtPassword.Password.Trim()) ? string.Empty : txtPassword.Password.Trim();
                Repository.UserID = string.IsNullOrEmpty(txtUserName.Text) ? string.Empty : txtUserName.Text.Trim();
                Repository.InitialCatalog = string.IsNullOrEmpty(cbDBName.Text) ? string.Empty : cbDBName.Text.Trim();
                Repository.DataSource = string.IsNullOrEmpty(txtServerName.Text) ? string.Empty : txtServerName.Text.Trim();
                return Repository.ConnectionString;
              
            }

            return string.Empty;
        }

        /// <summary>
        /// Clears both credential boxes and enables or disables them together. The null checks let
        /// it run even if a named control is not yet assigned.
        /// </summary>
        private void SetCredentialsControls(bool value)
        {
            if (txtUserName != null)
            {
                txtUserName.Clear();
                txtUserName.IsEnabled = value;
            }

            if (txtPassword != null)
            {
                txtPassword.Clear();
                txtPassword.IsEnabled = value;
            }
        }

        /// <summary>
        /// Asks IOHandler for the server's database names and passes IgnoredDBsHandler's collection
        /// along with the request. The connection string it builds names no catalog. The combo
        /// items are replaced with the result. An empty server name returns early and leaves the
        /// current items in place.
        /// </summary>
        private void FillDBCombo()
        {
            if (string.IsNullOrEmpty(txtServerName.Text))
            {
                return;
            }

            //clear comboBox items
            cbDBName.Items.Clear();

            string[] databaseNames = null;

            if (rbWndsAuthentication.IsChecked.Value)
            {
                // The Windows form lower-cases the server name and the SQL form does not; both
                // trim it.
                databaseNames = IOHandler.GetDBs(String.Format("Integrated Security=SSPI;Data Source={0}", string.IsNullOrEmpty(txtServerName.Text) ? string.Empty : txtServerName.Text.Trim().ToLower()), IgnoredDBsHandler.DBCollection.ToList());
            }
            else if (rbSQLAuthentication.IsChecked.Value)
            {
                databaseNames = IOHandler.GetDBs(String.Format("Password={0};Persist Security Info=True;User ID={1};Data Source={2}",
                                             string.IsNullOrEmpty(txtPassword.Password.Trim()) ? string.Empty : txtPassword.Password.Trim(),
                                             string.IsNullOrEmpty(txtUserName.Text) ? string.Empty : txtUserName.Text.Trim(),
                                             string.IsNullOrEmpty(txtServerName.Text) ? string.Empty : txtServerName.Text.Trim()), IgnoredDBsHandler.DBCollection.ToList());
            }


            for (int i = 0; i < databaseNames.Length; i++)
            {
                cbDBName.Items.Add(databaseNames[i]);
            }
           
        }

        /// <summary>
        /// The cancel control is a TextBlock, so mouse events supply the click and the hover
        /// colour.
        /// </summary>
        private void SetCancelControl()
        {
            btnCancel.MouseUp += ButtonCancel_MouseUp;
            btnCancel.MouseLeave += ButtonCancel_MouseLeave;
            btnCancel.MouseEnter += ButtonCancel_MouseEnter;
        }

        /// <summary>
        /// OK and Test Connection are enabled only while a database is selected.
        /// </summary>
        private void CheckDBSelection()
        {
            if (cbDBName.SelectedItem != null)
            {
                btnOk.IsEnabled = true;
                btnTest.IsEnabled = true;
            }
            else
            {
                btnOk.IsEnabled = false;
                btnTest.IsEnabled = false;
            }
        }

        #region Events

        /// <summary>
        /// Refreshes button state and rebuilds Repository from the form whenever the chosen
        /// database changes, so Repository follows the latest input.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CheckDBSelection();
            CreateRepositoryObject();
        }


        /// <summary>
        /// Shared by Test Connection and OK. Both rebuild Repository from the form and test it
        /// first, and then the button's CommandParameter picks the action. A failed test has
        /// already shown its own message, so Test only reports success and OK simply returns.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            CreateRepositoryObject();
            var result = TestConnection(Repository.ConnectionString);


            string commandParameter = ((Button)e.Source).CommandParameter.ToString();
            #region Switch1

            switch (commandParameter)
            {
                case "Test":
                    {  
                            if (result.Equals(true))
                            {
                                MessageBox.Show(Properties.Resources.TestConnectionSucceeded, Properties.Resources.TestResult, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            }
                          
                     
                    }
                    break;

                case "Ok":
                    {

                        if(result.Equals(false))
                        {
                            return;
                        }
                        //Display GridLoading
                        GridLoading.Visibility = Visibility.Visible;
                        // The overlay stays up until the completion callback hides it. Re-enabling
                        // the label undoes an earlier "Canceling..." state.
                        ImageLoading.Visibility = Visibility.Visible;
                        btnCancel.Text = "Cancel";
                        btnCancel.IsEnabled = true;


                        //Get Main Window
                        Master masterWindow = (Master)System.Windows.Application.Current.Windows[0];

                        // The load runs on its own thread so the UI thread stays responsive. It
                        // reads Key and Repository from this control while it runs.
                        var thread = new Thread(delegate()
                        {
                            string key = Key;
                            var task = new Task { Value = Repository.ConnectionString };

                            // TaskManager receives the key, a task carrying the connection string,
                            // the work delegate, an exception callback and a completion callback.
                            // The work first sets the parent's DataSource to null, so the parent
                            // holds none during the load; the parent must be a DataSourcePicker or
                            // the cast throws.
                            TaskManager<Task>.DoWork(key, task,
                                                     delegate
                                                         {
                                                             ((DataSourcePicker) (ParentControl)).DataSource = null;
                                                             // A Key equal to the Source resource loads source
                                                             // content; any other key loads destination content.
                                                             MFileCollection mfiles = MFileCollectionHandler
                                                                 .LoadMFilesFromRepository<Task>(
                                                                     Repository, Key,
                                                                     Key == Properties.Resources.Source
                                                                         ? ContentType.Source
                                                                         : ContentType.Destination
                                                                     , new MWrapper());

                                                             // Only a task still ready after loading gives the
                                                             // parent a new MDataSource named after the catalog.
                                                             // Otherwise the loaded files are cleared, so the
                                                             // list below ends up empty.
                                                             if (
                                                                 TaskManager<Task>.IsReady(Key))
                                                             {
                                                                 DataSource = new MDataSource(
                                                                     Repository.InitialCatalog,
                                                                     Repository.ConnectionString, mfiles, ControlType, Project);

                                                                 ((DataSourcePicker) (ParentControl)).DataSource = DataSource;
                                                             }
                                                             else
                                                             {
                                                                 mfiles.Clear();
                                                             }

                                                             // List box changes are posted to the dispatcher
                                                             // because WPF controls may only be touched on the
                                                             // thread that owns them.
                                                             Dispatcher.BeginInvoke(
                                                                 (ThreadStart)
                                                                 delegate
                                                                     {
                                                                         listBoxMFilesList.Items.Clear();
                                                                         foreach (
                                                                             MFile m in
                                                                                 mfiles)
                                                                         {
                                                                             listBoxMFilesList.Items.Add(m.Name);
                                                                         }
                                                                     }, DispatcherPriority.Normal);
                                                       
                                                         }, exception =>
                                                                {
                                                                    // The exception is rethrown inside a synchronous
                                                                    // dispatcher call, so it surfaces on the UI thread
                                                                    // where App's unhandled-exception handler shows its
                                                                    // message.
                                                                    Dispatcher.Invoke((ThreadStart) delegate
                                                                                                        {
                                                                                                            throw
                                                                                                                exception;

                                                                                                        });
                                                                }
                                                       , () =>
                                                             {
                                                                 // Hides the loading overlay on the UI thread when
                                                                 // the task finishes.
                                                                 Dispatcher.BeginInvoke(
                                                                     (ThreadStart)
                                                                     delegate
                                                                     {
                                                                         GridLoading.Visibility = Visibility.Collapsed;
                                                                         ImageLoading.Visibility = Visibility.Collapsed;

                                                                     }, DispatcherPriority.Normal);
                                                             });

                        });


                        thread.Start();
                    }
                    break;
            }

            #endregion
        }

        /// <summary>
        /// Resets results after any input change. A radio button source enables or disables the
        /// credential boxes according to its CommandParameter. Every source clears the model file
        /// list, and every source except the combo box also blanks the database name, so an earlier
        /// choice is not kept for a new server or login.
        /// </summary>
        private void Checked(object sender, RoutedEventArgs e)
        {
            if (e.Source is RadioButton)
            {
                #region Switch1

                string parameter = ((RadioButton)e.Source).CommandParameter.ToString();
                switch (parameter)
                {
                    case "Windows":
                        {
                            SetCredentialsControls(false);
                        }
                        break;

                    case "SQL":
                        {
                            SetCredentialsControls(true);
                        }
                        break;
                }

                #endregion
            }

            //reset listbox
            listBoxMFilesList.Items.Clear();

            if (!(e.Source is ComboBox))
            {
                cbDBName.Text = string.Empty;
            }
        }

        /// <summary>
        /// Re-queries the database names each time the list opens, so they match the current server
        /// and credentials.
        /// </summary>
        private void ComboBox_DropDownOpened(object sender, EventArgs e)
        {
            FillDBCombo();
        }

        private void ButtonCancel_MouseLeave(object sender, MouseEventArgs e)
        {
            btnCancel.Foreground = new SolidColorBrush(Colors.DarkGray);
        }

        private void ButtonCancel_MouseEnter(object sender, MouseEventArgs e)
        {
            btnCancel.Foreground = new SolidColorBrush(Colors.Red);
        }

        /// <summary>
        /// Asks TaskManager to cancel the task under Key. Only when that succeeds is the label
        /// disabled and changed to "Canceling..."; the OK path re-enables it for the next load.
        /// </summary>
        private void ButtonCancel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (TaskManager<Task>.CancelItem(Key))
            {
                btnCancel.IsEnabled = false;
                btnCancel.Text = "Canceling...";
            
            }


        }

        #endregion



        #endregion
    }
}
