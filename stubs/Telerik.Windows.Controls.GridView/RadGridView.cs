// Stand-in for the Telerik grid view control that the program's pages use, on WPF's DataGrid: the
// members the pages call (columns, items, selection, Rebind) and the selection event they handle.
using System;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Tells a selection change of a RadGridView.
    /// </summary>
    public class SelectionChangeEventArgs : EventArgs
    {
    }

    public class RadGridView : DataGrid
    {
        /// <summary>
        /// Raised after the selected rows change.
        /// </summary>
        public new event EventHandler<SelectionChangeEventArgs> SelectionChanged;

        /// <summary>
        /// Shows the items source again, after items were added or removed.
        /// </summary>
        public void Rebind()
        {
            Items.Refresh();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectionChanged != null)
            {
                SelectionChanged(this, new SelectionChangeEventArgs());
            }
        }
    }
}
