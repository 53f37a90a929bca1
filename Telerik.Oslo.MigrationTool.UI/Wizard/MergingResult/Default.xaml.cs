/*
 * Shows one item's source and destination text side by side and builds a merged text from them.
 * Each child's OriginalContent is cut into MergeItemHolder segments by status, gaps are filled
 * with Identical segments, and each segment is rendered as a colored MergeListItem. Each Changed
 * segment gets a radio button, and its text is recorded in sourceDiff or destDiff. Merge walks the
 * left panel and pairs the n-th Changed segment with entry n of both lists, choosing by the left
 * radio; it reruns whenever a radio becomes checked. Save writes the merged text to the
 * destination file on a worker thread and then navigates according to callerType.
 */
using System;
using Telerik.Oslo.MigrationTool.Common;
using OsloBase.Core;
using OsloBase.OsloSDK;
using Telerik.Oslo.MigrationTool.UI.Properties;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Text;
using Telerik.Oslo.MigrationTool.UI.Masters;
using Telerik.Oslo.MigrationTool.UI.Wizard.MergeItemsSelector;
using Telerik.Oslo.MigrationTool.UI.Wizard;
using Telerik.Oslo.MigrationTool.Common.SynchronizationManager;
using System.Threading;
using System.Windows;

namespace Telerik.Oslo.MigrationTool.UI.Wizard.MergingResult
{
    /// <summary>
    /// Interaction logic for Default.xaml
    /// </summary>
    public partial class Default : UserControl
    {
        #region Declarations
        /// <summary>
        /// Chooses where Save navigates: MRepository returns to MergeItemSelectorObject, MFile
        /// opens a new wizard start page, and any other type leaves the page in place.
        /// </summary>
        private Type callerType;
        /// <summary>
        /// Texts of Changed segments in display order, one list per side, filled by InitializeLists
        /// and never cleared. Entry n of each list is paired by Merge, and a list's Count before an
        /// add becomes that segment's radio group suffix.
        /// </summary>
        List<string> sourceDiff = new List<string>();
        List<string> destDiff = new List<string>();
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="Default"/> class.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="destination">The destination.</param>
        /// <param name="callerType">Merge items selection call.</param>
        public Default(MBase source, MBase destination, Type callerType)
        {
            // Source and Destination must be set before SetControlsAttributes reads Source.Name.
            // Both panels must be built before Merge indexes into both diff lists; callerType is
            // only needed later, by Save.
            this.InitializeComponent();
            this.Source = source;
            this.Destination = destination;
            this.SetControlsAttributes(this.Source.Name);
            this.LeftContent.Children.Clear();
            this.InitializeView(LeftContent, this.Source, ContentType.Source);
            this.RightContent.Children.Clear();
            this.InitializeView(RightContent, this.Destination, ContentType.Destination);
            this.Merge(LeftContent, RightContent);
            this.callerType = callerType;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the MergeItemSelectorObject.
        /// </summary>
        /// <value>The merge items selector page.</value>
        public MergeItemsSelector.Default MergeItemSelectorObject { get; set; }

        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        /// <value>The source.</value>
        public MBase Source { get; set; }

        /// <summary>
        /// Gets or sets the destination.
        /// </summary>
        /// <value>The destination.</value>
        public MBase Destination { get; set; }

        /// <summary>
        /// Gets the color of the ideal.
        /// </summary>
        /// <value>The color of the ideal.</value>
        public System.Windows.Media.Color IdealColor
        {
            // Identical segments and gap fillers are drawn in this color.
            get 
            { 
                return System.Windows.Media.Colors.DarkGray;
            }
        }

        /// <summary>
        /// Gets the color of the changed.
        /// </summary>
        /// <value>The color of the changed.</value>
        public System.Windows.Media.Color ChangedColor
        {
            get
            {
                return System.Windows.Media.Colors.Blue;
            }
        }

        /// <summary>
        /// Gets the color of the inserted.
        /// </summary>
        /// <value>The color of the inserted.</value>
        public System.Windows.Media.Color InsertedColor
        {
            get
            {
                return System.Windows.Media.Colors.Green;
            }
        }

        /// <summary>
        /// Gets the color of the deleted.
        /// </summary>
        /// <value>The color of the deleted.</value>
        public System.Windows.Media.Color DeletedColor
        {
            get
            {
                return System.Windows.Media.Colors.Red;
            }
        }
        #endregion

        #region Event

        #region Initialize

        /// <summary>
        /// Initializes the view.
        /// </summary>
        /// <param name="stackPanel">The stack panel.</param>
        /// <param name="dataSource">The data source.</param>
        private void InitializeView(StackPanel stackPanel, MBase dataSource, ContentType contentType)
        {
            // Works one child node at a time, reusing lstItems after clearing it. Inserted,
            // Deleted and Identical nodes become a single segment covering the whole content.
            // Changed nodes become one segment per grandchild. Synchronized, Unknown or any other
            // status leave the list empty, so nothing is rendered for that node.
            List<MergeItemHolder> lstItems = new List<MergeItemHolder>();
            string content;
            foreach (MBase node in dataSource.Children)
            {
                lstItems.Clear();
                content = node.OriginalContent;
                switch (node.Status)
                {
                    case MStatus.Inserted:
                        {
                            lstItems.Add(new MergeItemHolder { From = 0, Length = content.Length, State = MStatus.Inserted });
                            break;
                        }
                    case MStatus.Deleted:
                        {
                            lstItems.Add(new MergeItemHolder { From = 0, Length = content.Length, State = MStatus.Deleted });
                            break;
                        }
                    case MStatus.Identical:
                        {
                            lstItems.Add(new MergeItemHolder { From = 0, Length = content.Length, State = MStatus.Identical });
                            break;
                        }                    
                    case MStatus.Changed:
                        {
                            int position = 0;
                            foreach (var child in node.Children)
                            {
                                // IndexOf gives the first occurrence, so two grandchildren with
                                // equal text both map to the same position. CompleteEmptySlots
                                // expects the resulting segments in ascending, non-overlapping
                                // order.
                                position = content.IndexOf(child.OriginalContent);
                                switch (child.Status)
                                {
                                    case MStatus.Inserted:
                                        {
                                            lstItems.Add(new MergeItemHolder { From = position, 
                                                                               Length = child.OriginalContent.Length, 
                                                                               State = MStatus.Inserted });
                                            break;
                                        }
                                    case MStatus.Deleted:
                                        {
                                            lstItems.Add(new MergeItemHolder { 
                                                From = position, 
                                                Length = child.OriginalContent.Length, 
                                                State = MStatus.Deleted });
                                            break;
                                        }
                                    case MStatus.Identical:
                                        {
                                            lstItems.Add(new MergeItemHolder
                                            {
                                                From = position,
                                                Length = child.OriginalContent.Length,
                                                State = MStatus.Identical
                                            });
                                            break;
                                        }
                                    case MStatus.Changed:
                                        {
                                            lstItems.Add(new MergeItemHolder
                                            {
                                                From = position,
                                                Length = child.OriginalContent.Length,
                                                State = MStatus.Changed
                                            });
                                            break;
                                        }
                                }
                            }
                            break;
                        }
                }
                // Gaps between segments are filled before rendering, so the rendered items spell
                // out the node's whole content in order.
                this.InitializeLists(content, this.CompleteEmptySlots(lstItems, content), stackPanel, contentType);
            }
        }

        /// <summary>
        /// Renders one MergeListItem per segment in the given order. Changed segments get a radio
        /// button whose group name is "Merge" plus the current count of that side's diff list. The
        /// first Changed segment on each side therefore gets "Merge0", and since WPF groups radios
        /// by name within the same root, the left and right radios of a pair exclude each other.
        /// </summary>
        private void InitializeLists(string content, List<MergeItemHolder> lstItems, StackPanel stackPanel, ContentType contentType)
        {
            if (lstItems.Count > 0)
            {
                MergeListItem item = null;
                foreach (var itemHolder in lstItems)
                {
                    item = new MergeListItem();
                    // Each segment must lie inside content for Substring to succeed.
                    item.txtContent.Text = content.Substring(itemHolder.From, itemHolder.Length);
                    switch (itemHolder.State)
                    {
                        case MStatus.Changed:
                            {
                                System.Windows.Controls.RadioButton rdButton = new RadioButton() { IsChecked = false };
                                rdButton.GroupName = "Merge" + (contentType == ContentType.Source ? this.sourceDiff.Count : this.destDiff.Count);
                                rdButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                                rdButton.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                                item.stackControl.Children.Add(rdButton);
                                item.txtContent.Foreground = new System.Windows.Media.SolidColorBrush(this.ChangedColor);
                                item.State = MStatus.Changed;
                                switch (contentType)
                                {
                                    case ContentType.Source:
                                        {
                                            this.sourceDiff.Add(item.txtContent.Text);
                                            // Source radios start checked and destination radios
                                            // unchecked, so the first merged text takes every
                                            // Changed segment from the source.
                                            rdButton.IsChecked = true;
                                            break;
                                        }
                                    case ContentType.Destination:
                                        {
                                            this.destDiff.Add(item.txtContent.Text);
                                            rdButton.IsChecked = false;
                                            break;
                                        }
                                }
                                // The handler is attached after IsChecked is set, so building the
                                // panels does not trigger Merge before both diff lists are
                                // complete.
                                rdButton.Checked += new System.Windows.RoutedEventHandler(this.RadioChecked_Checked);
                                break;
                            }
                        case MStatus.Inserted:
                            {
                                item.txtContent.Foreground = new System.Windows.Media.SolidColorBrush(this.InsertedColor);
                                item.State = MStatus.Inserted;
                                break;
                            }
                        case MStatus.Deleted:
                            {
                                item.txtContent.Foreground = new System.Windows.Media.SolidColorBrush(this.DeletedColor);
                                item.State = MStatus.Deleted;
                                break;
                            }
                        case MStatus.Identical:
                            {
                                item.txtContent.Foreground = new System.Windows.Media.SolidColorBrush(this.IdealColor);
                                item.State = MStatus.Identical;
                                break;
                            }
                    }
                    stackPanel.Children.Add(item);
                }
            }
        }

        /// <summary>
        /// Returns a copy of the segments with Identical fillers added before the first, between
        /// neighbours and after the last. Example for content of length 20 with segments (5,3
        /// Changed) and (12,4 Inserted): the result is (0,5 Identical), (5,3 Changed), (8,4
        /// Identical), (12,4 Inserted), (16,4 Identical). An empty input gives an empty result.
        /// </summary>
        private List<MergeItemHolder> CompleteEmptySlots(List<MergeItemHolder> lstItems, string content)
        {
            List<MergeItemHolder> completedItems = new List<MergeItemHolder>();
            if (lstItems.Count > 0)
            {
                if (lstItems[0].From != 0)
                {
                    completedItems.Add(new MergeItemHolder  {
                        From = 0, 
                        Length = lstItems[0].From,
                        State = MStatus.Identical});
                }

                for (int i = 0; i < lstItems.Count; i++)
                {
                    completedItems.Add(new MergeItemHolder 
                    { 
                        From = lstItems[i].From, 
                        Length = lstItems[i].Length, 
                        State = lstItems[i].State
                    });

                    // A segment reaching content.Length needs no filler after it; overlapping or
                    // touching neighbours also get none, because the gap test requires the next
                    // From to be strictly greater.
                    if (lstItems[i].From + lstItems[i].Length < content.Length)
                    {
                        if (i + 1 < lstItems.Count)
                        {
                            if (lstItems[i + 1].From > lstItems[i].From + lstItems[i].Length)
                            {
                                completedItems.Add(new MergeItemHolder
                                {
                                    From = lstItems[i].From + lstItems[i].Length,
                                    Length = lstItems[i + 1].From - (lstItems[i].From + lstItems[i].Length),
                                    State = MStatus.Identical
                                });
                            }
                        }
                        else {
                            completedItems.Add(new MergeItemHolder
                            {
                                From = lstItems[i].From + lstItems[i].Length,
                                Length = content.Length - (lstItems[i].From + lstItems[i].Length),
                                State = MStatus.Identical
                            }); 
                        }
                    }
                }
            }
            return completedItems;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Builds the merged text only from the source panel's items: Inserted and Identical text
        /// is copied as is, and Deleted segments are left out. For the n-th Changed item, a checked
        /// left radio appends sourceDiff[n] and clears the right radio showing destDiff[n].
        /// Otherwise it appends destDiff[n] and clears the left radio showing sourceDiff[n].
        /// Example: three Changed items whose second left radio is unchecked take source,
        /// destination, source text.
        /// </summary>
        private void Merge(StackPanel source, StackPanel destination)
        {
            System.Text.StringBuilder mergeResult = new StringBuilder();
            int diffCount = 0;
            foreach (MergeListItem ctrl in source.Children)
            {
                switch (ctrl.State)
                {
                    case MStatus.Changed:
                        {
                            // The radio is the first child of stackControl, as added in
                            // InitializeLists.
                            System.Windows.Controls.RadioButton rdButton = ctrl.stackControl.Children[0] as System.Windows.Controls.RadioButton;
                            if (rdButton != null)
                            {
                                if (rdButton.IsChecked.Value)
                                {
                                    mergeResult.Append(this.sourceDiff[diffCount]);
                                    this.UnCheckOtherPart(this.destDiff[diffCount], ContentType.Destination);
                                }
                                else
                                {
                                    mergeResult.Append(this.destDiff[diffCount]);
                                    this.UnCheckOtherPart(this.sourceDiff[diffCount], ContentType.Source);
                                }
                            }
                            // The counter advances for every Changed item, even one without a
                            // radio, to keep it aligned with the diff lists.
                            diffCount++;
                            break;
                        }
                    case MStatus.Inserted:
                    case MStatus.Identical:
                        {
                            mergeResult.Append(ctrl.txtContent.Text);
                            break;
                        }
                }
            }
            // The merged text replaces the box's content, so edits typed there are lost on the
            // next recompute.
            this.txtContent.Text = mergeResult.ToString();
        }

        /// <summary>
        /// Clears the radio of the first item in LeftContent (Source) or RightContent (Destination)
        /// whose displayed text equals txt; only the first match is changed. Setting IsChecked to
        /// false raises no Checked event, so this does not re-enter Merge.
        /// </summary>
        private void UnCheckOtherPart(string txt, ContentType contentType)
        {
            MergeListItem ctrl;
            switch (contentType)
            {
                case ContentType.Source:
                    {
                        foreach (object child in this.LeftContent.Children)
                        {
                            ctrl = (MergeListItem)child;
                            if (ctrl.txtContent.Text.Equals(txt))
                            {
                                (ctrl.stackControl.Children[0] as System.Windows.Controls.RadioButton).IsChecked = false;
                                break;
                            }
                        }
                        break;
                    }
                case ContentType.Destination:
                    {
                        foreach (object child in this.RightContent.Children)
                        {
                            ctrl = (MergeListItem)child;
                            if (ctrl.txtContent.Text.Equals(txt))
                            {
                                (ctrl.stackControl.Children[0] as System.Windows.Controls.RadioButton).IsChecked = false;
                                break;
                            }
                        }
                        break;
                    }
            }
        }

        private void SetControlsAttributes(string fileName) 
        {
            (Application.Current.Windows[0] as Master).buttonBack.Visibility = System.Windows.Visibility.Visible;
            // The title becomes the MergingResults resource text followed by " For <name>.m".
            this.textBlockPageTitle.Text = string.Format("{0} For {1}.m", Properties.Resources.MergingResults, fileName);
            this.textBlockPageTitle.FontSize = Convert.ToDouble(Properties.Resources.App_Title_FontSize);
        }
        #endregion

        #region ButtonsEvents
        /// <summary>
        /// The loading overlay is shown before dispatching on CommandParameter. For "Save", a
        /// worker thread runs a "Loading" task whose success callback runs on the UI thread. It
        /// reads txtContent there, writes it to the destination MFile's FileName, hides the overlay
        /// and navigates by callerType. The failure callback hides the overlay and rethrows on the
        /// UI thread.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var masterPage = Application.Current.Windows[0] as Master;
            masterPage.GridLoading.Visibility = System.Windows.Visibility.Visible;
            masterPage.ImageLoading.Visibility = System.Windows.Visibility.Visible;
            masterPage.btnCancel.IsEnabled = true;
            masterPage.btnCancel.Text = "Cancel";
            switch ((e.Source as System.Windows.Controls.Button).CommandParameter.ToString())
            {
                case "Save":
                    {
                        ThreadStart job = delegate
                            {
                                TaskManager<Task>.DoWork("Loading", new Task { Value = string.Empty },
                                    () => this.Dispatcher.BeginInvoke((ThreadStart)delegate
                                    {
                                        IOHandler.WriteContentToFile((this.Destination as MFile).FileName,
                                            this.txtContent.Text);
                                        masterPage.GridLoading.Visibility = System.Windows.Visibility.Collapsed;
                                        masterPage.ImageLoading.Visibility = System.Windows.Visibility.Collapsed;
                                        MessageBox.Show("Process completed successfully",
                                            "Saving File", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                        // A result page opened from the merge items selector
                                        // returns to that same instance, so its check box states
                                        // are kept.
                                        if (this.callerType.Equals(typeof(MRepository)))
                                        {
                                            if (this.MergeItemSelectorObject != null)
                                            {
                                                masterPage.frameContentPage.Content = this.MergeItemSelectorObject;
                                            }
                                        }
                                        else if (this.callerType.Equals(typeof(MFile)))
                                        {
                                            var dftWizard = new Telerik.Oslo.MigrationTool.UI.Wizard.Default();
                                            masterPage.frameContentPage.Content = dftWizard;
                                        }
                                    }),
                                    (excep) => this.Dispatcher.BeginInvoke((ThreadStart)delegate
                                    {
                                        masterPage.GridLoading.Visibility = System.Windows.Visibility.Collapsed;
                                        masterPage.ImageLoading.Visibility = System.Windows.Visibility.Collapsed;
                                        throw excep;
                                    }), null);
                            };

                        new Thread(job).Start();
                        break;
                    }
                case "Back": 
                    {
                        masterPage.GridLoading.Visibility = System.Windows.Visibility.Collapsed;
                        masterPage.ImageLoading.Visibility = System.Windows.Visibility.Collapsed;
                        // Back restores the selector page that opened this one, without saving the
                        // merged text.
                        masterPage.frameContentPage.Content = this.MergeItemSelectorObject;
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Recomputes the merged text whenever a radio becomes checked; the event fires only on the
        /// transition to checked.
        /// </summary>
        private void RadioChecked_Checked(object sender, RoutedEventArgs e)
        {
            this.Merge(this.LeftContent, this.RightContent);
        }

        private void CheckBoxMerge_Click(object sender, RoutedEventArgs e)
        {
            // Recomputes the merged text the same way a radio check does.
            this.Merge(this.LeftContent, this.RightContent);
        }
        #endregion

        #endregion
    }
}
