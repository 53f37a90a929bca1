/*
 * Prepares the app's working folders at startup and turns unhandled UI-thread exceptions into a
 * message box instead of a crash. The constructor hooks both events before StartupUri opens the
 * Master window.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using OsloBase.OsloSDK;

namespace Telerik.Oslo.MigrationTool.UI
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            Dispatcher.UnhandledException += new DispatcherUnhandledExceptionEventHandler(Dispatcher_UnhandledException);
            Current.Startup += Current_Startup;
        }

        public void Current_Startup(object sender, StartupEventArgs e)
        {
            //Initialize Project Directory
            string projectsFolder = AppDomain.CurrentDomain.BaseDirectory + "Projects";

            // One Temp subfolder per ContentType is made under the base directory, and
            // CreateDirectory also creates the Temp parent.
            string tempFolder = AppDomain.CurrentDomain.BaseDirectory + "Temp\\" + ContentType.Source.ToString();

            if (!System.IO.Directory.Exists(tempFolder))
            {
                System.IO.Directory.CreateDirectory(tempFolder);
            }

            tempFolder = AppDomain.CurrentDomain.BaseDirectory + "Temp\\" + ContentType.Destination.ToString();

            if (!System.IO.Directory.Exists(tempFolder))
            {
                System.IO.Directory.CreateDirectory(tempFolder);
            }



            //Creating App Path
            if (!System.IO.Directory.Exists(global::Telerik.Oslo.MigrationTool.UI.Properties.Settings.Default.App_ProjectStartupPath))
            {

                // The Projects folder under the base directory is created and saved as the setting
                // only when the configured project path does not exist.
                if (!System.IO.Directory.Exists(projectsFolder))
                {
                    System.IO.Directory.CreateDirectory(projectsFolder);
                }

                global::Telerik.Oslo.MigrationTool.UI.Properties.Settings.Default.App_ProjectStartupPath = projectsFolder;

            }

        }


        private void Dispatcher_UnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Prefers the inner exception's message, because wrapped exceptions carry their cause
            // inside. Marking the exception handled keeps the app running.
            MessageBox.Show((e.Exception.InnerException ?? e.Exception).Message, global::Telerik.Oslo.MigrationTool.UI.Properties.Resources.SorryAnErrorHasBeenOccured, MessageBoxButton.OK, MessageBoxImage.Hand);

            e.Handled = true;
        }
      
    }
}
