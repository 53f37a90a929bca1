/*
 * Hosts the application's pages in frameContentPage, starting from a new Wizard.Default unless the
 * caller supplies a page, and attaches its own close, minimize, drag and hover handling to named
 * elements once the XAML is loaded. Moving the window relies on the MouseDownOnForm flag: a press
 * on borderMainWindow sets it, leaving the border clears it, and mouse moves call DragMove only
 * while it is set. Closing asks the user to confirm and then shuts down the whole application. The
 * cancel text asks TaskManager to cancel the item keyed "Loading".
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Oslo.MigrationTool.Common.SynchronizationManager;
using Telerik.Oslo.MigrationTool.UI.Properties;

namespace Telerik.Oslo.MigrationTool.UI.Masters
{
    public partial class Master : Window
    {
        #region Fields

        /// <summary>
        /// True while the mouse is pressed on the form, otherwise false.
        /// </summary>
        private bool _mouseDownOnForm = false;

        #endregion

        #region Properties

        public bool MouseDownOnForm { get { return _mouseDownOnForm; } set { _mouseDownOnForm = value; } }
        #endregion

        #region Constructors

        public Master()
        {
            // InitializeComponent has to run before RegisterControls, because it creates the named
            // elements that RegisterControls subscribes to; in the reverse order those fields
            // would still be null.
            this.InitializeComponent();

            this.RegisterControls();

            Wizard.Default startupPage = new Wizard.Default();
            this.frameContentPage.Content = startupPage;
        }

        public Master(System.Windows.Controls.Page startUpPage)
        {
            this.InitializeComponent();

            this.RegisterControls();
            this.frameContentPage.Content = startUpPage;
        }

        #endregion

        #region Register Commands and events

        private void RegisterControls()
        {
            Title = Properties.Resources.App_Title;
            // The window title comes from resources, while the version label comes from user
            // settings.
            textBlockVersion.Text = Settings.Default.App_Version;

            buttonCloseForm.MouseEnter += new MouseEventHandler(this.ButtonCloseForm_MouseEnter);
            buttonCloseForm.MouseLeave += new MouseEventHandler(this.ButtonCloseForm_MouseLeave);
            // These buttons react on MouseDown rather than Click, so their action fires as soon as
            // the button is pressed.
            buttonCloseForm.MouseDown += new MouseButtonEventHandler(ButtonCloseForm_MouseDown);

            buttonMinimizeForm.MouseEnter += new MouseEventHandler(this.ButtonMinimizeForm_MouseEnter);
            buttonMinimizeForm.MouseLeave += new MouseEventHandler(this.ButtonMinimizeForm_MouseLeave);
            buttonMinimizeForm.MouseDown += new MouseButtonEventHandler(ButtonMinimizeForm_MouseDown);

            this.borderMainWindow.MouseDown += new MouseButtonEventHandler(this.BorderMainWindow_MouseDown);
            this.borderMainWindow.MouseLeave += new MouseEventHandler(this.BorderMainWindow_MouseLeave);
            this.borderMainWindow.MouseMove += new MouseEventHandler(this.BorderMainWindow_MouseMove);
        }
        
        private void ButtonMinimizeForm_MouseDown(object sender, MouseButtonEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void ButtonCloseForm_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MessageBoxResult messageBoxResult = MessageBox.Show(Properties.Resources.AreYouSureYouWantToExit, Properties.Resources.ExitApplication,
                                                                MessageBoxButton.YesNo, MessageBoxImage.Asterisk);

            // Only Yes continues; No or dismissing the box leaves the window open.
            if (messageBoxResult.Equals(System.Windows.MessageBoxResult.Yes))
            {
                // Shutdown ends the entire application, not only this window.
                System.Windows.Application.Current.Shutdown();
            }
        }

        private void BorderMainWindow_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove throws when the left button is not down. The flag is set by any button and
            // cleared only on MouseLeave, so that case can reach DragMove, and the empty catch
            // drops the exception.
            try
            {
                if (MouseDownOnForm)
                {
                    DragMove();
                }
            }
            catch
            { }
        }

        private void BorderMainWindow_MouseLeave(object sender, MouseEventArgs e)
        {
            MouseDownOnForm = false;
        }

        private void BorderMainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A press with any mouse button arms dragging.
            MouseDownOnForm = true;
        }

        private void ButtonCloseForm_MouseLeave(object sender, MouseEventArgs e)
        {
            // LightGray on enter and DarkGray on leave give the buttons their hover highlight.
            buttonCloseForm.Foreground = new SolidColorBrush(Colors.DarkGray);
        }

        private void ButtonCloseForm_MouseEnter(object sender, MouseEventArgs e)
        {
            buttonCloseForm.Foreground = new SolidColorBrush(Colors.LightGray);
        }

        private void ButtonMinimizeForm_MouseLeave(object sender, MouseEventArgs e)
        {
            buttonMinimizeForm.Foreground = new SolidColorBrush(Colors.DarkGray);
        }

        private void ButtonMinimizeForm_MouseEnter(object sender, MouseEventArgs e)
        {
            buttonMinimizeForm.Foreground = new SolidColorBrush(Colors.LightGray);
        }

        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            // Back does not use the frame journal. It replaces the current content with a fresh
            // Wizard.Default, so any state on the current page is lost.
            Wizard.Default wizard = new Wizard.Default();
            this.frameContentPage.Content = wizard;
        }

        private void ButtonForward_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // GoForward throws when the journal has no forward entry, and the catch then falls
                // back to a new Wizard.Default page.
                this.frameContentPage.GoForward();
            }
            catch
            {
                Wizard.Default wizard = new Wizard.Default();
                this.frameContentPage.Content = wizard;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void BtnCancel_MouseEnter(object sender, MouseEventArgs e)
        {
            btnCancel.Foreground = new SolidColorBrush(Colors.Red);
        }

        private void BtnCancel_MouseLeave(object sender, MouseEventArgs e)
        {
            btnCancel.Foreground = new SolidColorBrush(Colors.DarkGray);
        }

        private void BtnCancel_MouseUp(object sender, MouseButtonEventArgs e)
        {

            // The control changes only when CancelItem returns true; disabling it then keeps the
            // same cancel request from being sent again.
            if (TaskManager<Task>.CancelItem("Loading"))
            {
                btnCancel.IsEnabled = false;
                btnCancel.Text = "Canceling...";
            }
        }
        
        #endregion
    }
}
