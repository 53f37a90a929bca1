using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace Telerik.Oslo.MigrationTool.Common
{
    /// <summary>
    /// <para>GridViewHelper class: builds the columns of the pages' grid views.</para>
    /// </summary>
    public static class GridViewHelper
    {
        /// <summary>
        /// Creates a text column bound to a member of the grid's items.
        /// </summary>
        /// <param name="dataType">Type of the member's values, which the format string shows as text.</param>
        /// <param name="dataMemberBinding">Binding path of the member, such as Parent.Name.</param>
        /// <param name="dataFormatString">Format of the values, such as {0:yyyy/MM/dd}.</param>
        /// <param name="header">Column header.</param>
        /// <param name="isReadOnly">True when the cells can't be edited.</param>
        public static DataGridColumn CreateColumn(Type dataType, string dataMemberBinding, string dataFormatString, string header, bool isReadOnly)
        {
            return new DataGridTextColumn
            {
                Binding = new Binding(dataMemberBinding) { StringFormat = dataFormatString },
                Header = header,
                IsReadOnly = isReadOnly
            };
        }
    }
}
