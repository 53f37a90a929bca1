/*
 * Shows a side-by-side line view of two compared blocks. For each side that is given,
 * ReadAndFillData builds one text entry and one line-number entry per child line. ViewDiff then
 * colours those entries by each line's comparison status and counts them. The two calls must run
 * in that order, because ViewDiff finds the entries by the same index that ReadAndFillData added
 * them in. The four counters are zeroed once in the constructor and then shared by both sides, so
 * the status bar shows the source and destination totals added together.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using OsloBase.Core;
using System.Windows.Media;
using Telerik.Oslo.MigrationTool.UI.Masters;

namespace Telerik.Oslo.MigrationTool.UI.VisualDiff
{
    public partial class Default : Page
    {
        public MBlock Source { get; set; }

        public MBlock Destination { get; set; }

        /// <summary>
        /// Picks which pair of stack panels a method works on: the text panel and the line-number
        /// panel of one side.
        /// </summary>
        public enum MemberVisualType
        {
            Source,
            Destination
        }

        /// <summary>
        /// ViewDiff adds to these counts on every call and never clears them; only
        /// ResetStatusCounter zeroes them.
        /// </summary>
        public int DeletedLines { get; set; }

        public int ChangedLines { get; set; }

        public int InsertedLines { get; set; }

        public int IdealLines { get; set; }


        /// <summary>
        /// Foreground used for lines whose status is None or Identical.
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

        public Color ChangeBackColor
        {
            get { return Colors.WhiteSmoke; }

        }


        public Default(MBlock source, MBlock destination)
        {
            InitializeComponent();

            Source = source;
            Destination = destination;
            // The counters must be zero before the first ViewDiff call, since ViewDiff only adds
            // to them; after both sides they hold, for example, 3 identical source lines plus 3
            // identical destination lines as 6.
            this.ResetStatusCounter();
            if (Source != null)
            {
                ReadAndFillData(Source, MemberVisualType.Source);
                ViewDiff(Source, MemberVisualType.Source);
            }

            // A null side is never filled, so its panels keep whatever the page layout put in
            // them.
            if (Destination != null)
            {
                ReadAndFillData(Destination, MemberVisualType.Destination);
                ViewDiff(Destination, MemberVisualType.Destination);
            }

            ((Master)System.Windows.Application.Current.Windows[0]).buttonBack.Visibility = Visibility.Visible;

        }

        /// <summary>
        /// Needs ReadAndFillData to have run for the same block and side first; otherwise the
        /// panels hold fewer entries than the block has lines, and the indexing below throws.
        /// </summary>
        public void ViewDiff(MBlock mmember, MemberVisualType memberType)
        {
            if (mmember == null)
                return;

            StackPanel view;
            StackPanel counter;
            if (memberType == MemberVisualType.Source)
            {
                view = this.stackPanelSource;
                counter = this.stackPanelSourceCounter;
            }
            else
            {
                view = this.stackPanelDestination;
                counter = this.stackPanelDestinationCounter;
            }

            // Child i pairs with panel entry i. A status outside None, Identical, Inserted,
            // Deleted and Changed, such as Invalid, leaves the line black and uncounted.
            var lines = mmember.Children;
            for (int i = 0; i < lines.Count; i++)
            {
                var lineText = (TextBlock)view.Children[i];
                var lineNumberText = (TextBlock)counter.Children[i];

                if (lines[i].Status == MStatus.None || lines[i].Status == MStatus.Identical)
                {
                    lineText.Foreground = new SolidColorBrush(IdealColor);
                    lineNumberText.Foreground = new SolidColorBrush(IdealColor);
                    lineNumberText.Background = new SolidColorBrush(Colors.White);

                    IdealLines += 1;
                }
                else if (lines[i].Status == MStatus.Inserted)
                {
                    lineText.Foreground = new SolidColorBrush(InsertedColor);
                    lineNumberText.Foreground = new SolidColorBrush(InsertedColor);
                    lineNumberText.Background = new SolidColorBrush(Colors.White);

                    InsertedLines += 1;
                }
                else if (lines[i].Status == MStatus.Deleted)
                {
                    lineText.Foreground = new SolidColorBrush(DeletedColor);
                    lineNumberText.Foreground = new SolidColorBrush(DeletedColor);
                    lineNumberText.Background = new SolidColorBrush(Colors.White);

                    DeletedLines += 1;
                }
                else  if (lines[i].Status == MStatus.Changed)
                {
                    lineText.Foreground = new SolidColorBrush(ChangedColor);
                    lineNumberText.Foreground = new SolidColorBrush(ChangedColor);
                    lineNumberText.Background = new SolidColorBrush(Colors.White);
                    ChangedLines += 1;
                }

            }

            // update the status bar counters
            ((StatusBarItem)this.statusBar1.Items[2]).Content = Properties.Resources.Ideal + Convert.ToString(IdealLines);
            ((StatusBarItem)this.statusBar1.Items[0]).Content = Properties.Resources.Inserted + Convert.ToString(InsertedLines);
            ((StatusBarItem)this.statusBar1.Items[3]).Content = Properties.Resources.Changed + Convert.ToString(ChangedLines);
            ((StatusBarItem)this.statusBar1.Items[1]).Content = Properties.Resources.Deleted + Convert.ToString(DeletedLines);

        }

        /// <summary>
        /// Both panels of the side are cleared before the null check, so a null block leaves that
        /// side empty.
        /// </summary>
        public void ReadAndFillData(MBlock mmember, MemberVisualType memberType)
        {
            StackPanel view;
            StackPanel counter;
            if (memberType == MemberVisualType.Source)
            {
                view = this.stackPanelSource;
                counter = this.stackPanelSourceCounter;
            }
            else
            {
                view = this.stackPanelDestination;
                counter = stackPanelDestinationCounter;
            }

            view.Children.Clear();
            counter.Children.Clear();
            if (mmember == null)
                return;

            var lines = mmember.Children;
            for (int i = 0; i < lines.Count; i++)
            {
                TextBlock lineText = new TextBlock();

                // Every child of the block must be an MLine; any other node type makes this cast
                // throw.
                var line = (MLine)lines[i];
                lineText.Text = line.Content;
                lineText.Foreground = new SolidColorBrush(Colors.Black);

                TextBlock lineNumberText = new TextBlock();
                // The number column shows the line's ID, not its position in the list.
                lineNumberText.Text = Convert.ToString(line.ID);
                lineNumberText.Foreground = new SolidColorBrush(Colors.Black);

                view.Children.Add(lineText);
                counter.Children.Add(lineNumberText);
            }

        }

        /// <summary>
        /// Zeroes all four counters; call it before a fresh pair of ViewDiff calls so their counts
        /// start from nothing.
        /// </summary>
        internal void ResetStatusCounter()
        {
            IdealLines = 0;
            InsertedLines = 0;
            ChangedLines = 0;
            DeletedLines = 0;
        }
    }
}
