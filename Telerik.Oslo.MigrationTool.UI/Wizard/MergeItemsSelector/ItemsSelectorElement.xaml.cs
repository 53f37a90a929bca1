using System.Windows.Controls;
using OsloBase.Core;

namespace Telerik.Oslo.MigrationTool.UI.Wizard.MergeItemsSelector
{
    /// <summary>
    /// Interaction logic for ItemsSelectorElement.xaml: one file of the merge, with its check box, its Merge
    /// button and its comparison status.
    /// </summary>
    public partial class ItemsSelectorElement : UserControl
    {
        public ItemsSelectorElement()
        {
            InitializeComponent();
        }

        public MStatus State { get; set; }
    }
}
