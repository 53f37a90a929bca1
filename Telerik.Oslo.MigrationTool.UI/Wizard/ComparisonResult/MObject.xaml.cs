/*
 * Shows a project's source and destination model blocks side by side and diffs a matching pair on
 * demand. The main constructor first runs the source-to-destination comparison. It then adds three
 * columns to each grid and fills each grid from MWrapper.GetMBlocks with that side and its status
 * filter. A diff control is put in the lower frame once; a double-click on either grid pairs the
 * selected block with a same-named, same-typed block from the other grid and passes both to that
 * control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Telerik.Oslo.MigrationTool.Common;
using Telerik.Oslo.MigrationTool.MFramework.OsloSDK;
using Telerik.Oslo.MigrationTool.UI.VisualDiff;
using OsloBase.Core;
using System;
using System.Linq;
using Telerik.Windows.Controls;

namespace Telerik.Oslo.MigrationTool.UI.Wizard.ComparisonResult {
    /// <summary>
    /// Interaction logic for MObject.xaml
    /// </summary>
    public partial class MObject : Page {
        /// <summary>
        /// Read by BindMObjectGrids for both sides; stays null when the parameterless constructor
        /// is used.
        /// </summary>
        private MProject _project;
        private MStatus _sourceStatusFilter;
        private MStatus _destinationStatusFilter;

        /// <summary>
        /// Create new MObject view instance
        /// </summary>
        /// <param name="project">Current project</param>
        /// <param name="sourceStatusFilter">Source MStatus filter </param>
        /// <param name="destinationStatusFilter">Destination MStatus filter</param>
        public MObject( MProject project, MStatus sourceStatusFilter, MStatus destinationStatusFilter) {
            InitializeComponent();

            Project = project;
            SourceStatusFilter = sourceStatusFilter;
            DestinationStatusFilter = destinationStatusFilter;


            // Called before BindMObjectGrids, so the comparison has already run on both sides when
            // their blocks are read for the grids.
            Project.Source.CompareTo(Project.Destination);

            // Columns are added before ItemsSource is set; Columns.Add appends, so calling this a
            // second time would give duplicate columns.
            InitializeGridColumns();
            BindMObjectGrids();

            // BindVisualDiff later casts the frame's Content back to this type, so this control
            // must stay as the frame's Content.
            var visualDiff = new Telerik.Oslo.MigrationTool.UI.VisualDiff.Default(null, null);    // Initialize control ( with in Frame dosent  initialize the control)
            frameVisualDiffHolder.Content = visualDiff;
        }

        /// <summary>
        /// Create new empty MObject view instance
        /// </summary>
        public MObject() {
            // Builds only the layout: no project, columns, data or diff control, so the grids have
            // no items to select and the double-click handlers do nothing.
            InitializeComponent();
        }

        /// <summary>
        /// Current project
        /// </summary>
        public MProject Project {
            get { return _project; }
            set { _project = value; }
        }

        /// <summary>
        /// Source MStatus filter
        /// </summary>
        public MStatus SourceStatusFilter {
            get { return _sourceStatusFilter; }
            set { _sourceStatusFilter = value; }
        }

        /// <summary>
        /// Destination MStatus filter
        /// </summary>
        public MStatus DestinationStatusFilter {
            get { return _destinationStatusFilter; }
            set { _destinationStatusFilter = value; }
        }

        /// <summary>
        /// Binding members
        /// </summary>
        private void BindMObjectGrids() {
            // One MWrapper serves both sides; each call gets one side of the project together with
            // that side's own status filter.
            var mWrapper = new MWrapper();
            // Source Grid
            var sourceData = mWrapper.GetMBlocks(this.Project.Source, SourceStatusFilter);
            radGridViewSource.ItemsSource = sourceData;
            // Destination Grid
            var destinationData = mWrapper.GetMBlocks(this.Project.Destination, DestinationStatusFilter);
            radGridViewDestination.ItemsSource = destinationData;
        }

        /// <summary>
        /// Initialize the grid columns
        /// </summary>
        private void InitializeGridColumns() {
            // Create grid columns for source
            radGridViewSource.Columns.Add(GridViewHelper.CreateColumn(typeof(string), Properties.Resources.Name, "{0}", Properties.Resources.Name, true));

            radGridViewSource.Columns.Add(GridViewHelper.CreateColumn(typeof(string), Properties.Resources.ParentParentName, "{0}", Properties.Resources.MFile, true));

            radGridViewSource.Columns.Add(GridViewHelper.CreateColumn(typeof(string), Properties.Resources.ParentName, "{0}", Properties.Resources.MModule, true));

            // Create grid columns for destination
            radGridViewDestination.Columns.Add(GridViewHelper.CreateColumn(typeof(string), Properties.Resources.Name, "{0}", Properties.Resources.Name, true));

            // The destination grid gets the same three columns as the source grid, so matched rows
            // show the same fields.
            radGridViewDestination.Columns.Add(GridViewHelper.CreateColumn(typeof(string), Properties.Resources.ParentParentName, "{0}", Properties.Resources.MFile, true));

            radGridViewDestination.Columns.Add(GridViewHelper.CreateColumn(typeof(string), Properties.Resources.ParentName, "{0}", Properties.Resources.MModule, true));
        }

        /// <summary>
        /// Read and fill the visual diff data
        /// </summary>
        private void BindVisualDiff(MBlock sourceMember, MBlock destinationMember) {
            var visualDiff = (Telerik.Oslo.MigrationTool.UI.VisualDiff.Default)frameVisualDiffHolder.Content;

            // Called once before either side is filled, not between the two sides.
            visualDiff.ResetStatusCounter();

            // Bind source member info
            visualDiff.ReadAndFillData(sourceMember, Telerik.Oslo.MigrationTool.UI.VisualDiff.Default.MemberVisualType.Source);
            // The source is read and shown before the destination, and each call is tagged with
            // MemberVisualType to say which side the block belongs to.
            visualDiff.ViewDiff(sourceMember, Telerik.Oslo.MigrationTool.UI.VisualDiff.Default.MemberVisualType.Source);

            // Bind destination member info
            visualDiff.ReadAndFillData(destinationMember, Telerik.Oslo.MigrationTool.UI.VisualDiff.Default.MemberVisualType.Destination);
            visualDiff.ViewDiff(destinationMember, Telerik.Oslo.MigrationTool.UI.VisualDiff.Default.MemberVisualType.Destination);
        }

        /// <summary>
        /// double click selected item - bind the visual diff
        /// </summary>
        private void RadGridViewSource_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            // selected item in grid
            if (radGridViewSource.SelectedItem != null) {
                // The cast relies on every grid item being an MBlock, as bound by
                // BindMObjectGrids.
                var sourceMember = (MBlock)radGridViewSource.SelectedItem;
                
                // Only blocks in the destination grid's Items are searched. The first block with
                // equal Name and equal Type is taken, and null comes back when none matches. For
                // example, a source block named Order finds the first destination row named Order
                // of the same Type.
                var destinationMember =
                    radGridViewDestination.Items.Cast<MBlock>()
                        .Where(p => p.Name.Equals(sourceMember.Name) && p.Type.Equals(sourceMember.Type))
                        .FirstOrDefault();

                // destinationMember may be null here and is passed on unchanged.
                BindVisualDiff(sourceMember, destinationMember);
            }
        }
        /// <summary>
        /// double click selected item - bind the visual diff
        /// </summary>
        private void RadGridViewDestination_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            // selected item in grid
            if (radGridViewDestination.SelectedItem != null) {
                // This handler mirrors the source handler with the roles swapped.
                var destinationMember = (MBlock)radGridViewDestination.SelectedItem;
                
                // The same first-match-or-null rule applies, this time over the source grid's
                // Items.
                var sourceMember =
                    radGridViewSource.Items.Cast<MBlock>()
                        .Where(p => p.Name.Equals(destinationMember.Name) && p.Type.Equals(destinationMember.Type))
                        .FirstOrDefault();

                // The pair is still passed in source-then-destination order, and sourceMember may
                // be null.
                BindVisualDiff(sourceMember, destinationMember);
            }
        }
    }
}
