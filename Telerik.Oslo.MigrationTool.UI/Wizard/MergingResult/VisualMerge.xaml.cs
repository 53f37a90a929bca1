/*
 * Holds merged ranges as start, length and status records, and shows them in a user control that
 * exposes one fixed colour per status through read-only properties.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using OsloBase.Core;
using System.Windows.Threading;
using System.Timers;

namespace Telerik.Oslo.MigrationTool.UI.Wizard.MergingResult
{
    public class MergeItemHolder
    {
        public int From { get; set; }
        public int Length { get; set; }
        public MStatus State { get; set; }
    }

    /// <summary>
    /// Interaction logic for VisualMerge.xaml
    /// </summary>
    public partial class VisualMerge : UserControl
    {        
        /// <summary>
        /// Each colour getter returns the same predefined colour on every call and keeps no state.
        /// </summary>
        public Color IdealColor
        {
            get { return Colors.DarkGray; }
        }

        public Color ChangedColor
        {
            get { return Colors.Blue; }
        }

        public Color InsertedColor
        {
            get { return Colors.Green; }
        }

        public Color DeletedColor
        {
            get { return Colors.Red; }
        }

        public VisualMerge()
        {         
            // Loads the markup, so named elements such as stackPanelContent exist only after this
            // call.
            InitializeComponent();            
        }
    }
}
