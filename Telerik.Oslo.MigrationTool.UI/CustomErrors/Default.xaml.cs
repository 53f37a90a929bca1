/*
 * WPF page that shows an exception's message, then sets its title, font size and main grid margin
 * and size from resource strings converted to numbers.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace Telerik.Oslo.MigrationTool.UI.CustomErrors
{
    /// <summary>
    /// Interaction logic for Default.xaml
    /// </summary>
    public partial class Default : Page
    {       

        public Default(Exception e)
        {
            // Must run before the text is set, because it creates the named controls.
            InitializeComponent();
            textBlockExceptionMessage.Text = e.Message;

            SetControlsAttributes();
        }

        private void SetControlsAttributes()
        {
            textBlockPageTitle.Text = Properties.Resources.App_ExceptionPage_Title;
            textBlockPageTitle.FontSize = Convert.ToDouble(Properties.Resources.App_Title_FontSize);
            // The one number becomes the margin on all four sides.
            gridMainContentHolder.Margin = new Thickness(Convert.ToDouble( Properties.Resources.Wizard_Step_MainGrid_Margins));
            gridMainContentHolder.Height = Convert.ToDouble( Properties.Resources.Wizard_Step_MainGrid_Height);
            gridMainContentHolder.Width = Convert.ToDouble( Properties.Resources.Wizard_Step_MainGrid_Width);
        }
    }
}
