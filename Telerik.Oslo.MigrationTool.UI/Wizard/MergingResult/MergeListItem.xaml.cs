using System.Windows.Controls;
using OsloBase.Core;

namespace Telerik.Oslo.MigrationTool.UI.Wizard.MergingResult
{
    /// <summary>
    /// Interaction logic for MergeListItem.xaml: one part of a file being merged, with its status and, for a
    /// changed part, the radio button that picks its side.
    /// </summary>
    public partial class MergeListItem : UserControl
    {
        public MergeListItem()
        {
            InitializeComponent();
        }

        public MStatus State { get; set; }
    }
}
