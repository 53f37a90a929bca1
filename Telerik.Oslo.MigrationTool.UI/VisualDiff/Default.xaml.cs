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

        public enum MemberVisualType
        {
            Source,
            Destination
        }

        public int DeletedLines { get; set; }

        public int ChangedLines { get; set; }

        public int InsertedLines { get; set; }

        public int IdealLines { get; set; }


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
            this.ResetStatusCouner();
            if (Source != null)
            {
                ReadAndFillData(Source, MemberVisualType.Source);
                ViewDiff(Source, MemberVisualType.Source);
            }

            if (Destination != null)
            {
                ReadAndFillData(Destination, MemberVisualType.Destination);
                ViewDiff(Destination, MemberVisualType.Destination);
            }

            ((Master)System.Windows.Application.Current.Windows[0]).buttonBack.Visibility = Visibility.Visible;

        }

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

            var visibleToolts = mmember.Children;
            for (int i = 0; i < visibleToolts.Count; i++)
            {
                var visibleToolt = (TextBlock)view.Children[i];
                var visibleToolt_counter = (TextBlock)counter.Children[i];

                if (visibleToolts[i].Status == MStatus.None || visibleToolts[i].Status == MStatus.Identical)
                {
                    visibleToolt.Foreground = new SolidColorBrush(IdealColor);
                    visibleToolt_counter.Foreground = new SolidColorBrush(IdealColor);
                    visibleToolt_counter.Background = new SolidColorBrush(Colors.White);

                    IdealLines += 1;
                }
                else if (visibleToolts[i].Status == MStatus.Inserted)
                {
                    visibleToolt.Foreground = new SolidColorBrush(InsertedColor);
                    visibleToolt_counter.Foreground = new SolidColorBrush(InsertedColor);
                    visibleToolt_counter.Background = new SolidColorBrush(Colors.White);

                    InsertedLines += 1;
                }
                else if (visibleToolts[i].Status == MStatus.Deleted)
                {
                    visibleToolt.Foreground = new SolidColorBrush(DeletedColor);
                    visibleToolt_counter.Foreground = new SolidColorBrush(DeletedColor);
                    visibleToolt_counter.Background = new SolidColorBrush(Colors.White);

                    DeletedLines += 1;
                }
                else  if (visibleToolts[i].Status == MStatus.Changed)
                {
                    visibleToolt.Foreground = new SolidColorBrush(ChangedColor);
                    visibleToolt_counter.Foreground = new SolidColorBrush(ChangedColor);
                    visibleToolt_counter.Background = new SolidColorBrush(Colors.White);
                    ChangedLines += 1;
                }

            }

            // update the status bar counters
            ((StatusBarItem)this.statusBar1.Items[2]).Content = Properties.Resources.Ideal + Convert.ToString(IdealLines);
            ((StatusBarItem)this.statusBar1.Items[0]).Content = Properties.Resources.Inserted + Convert.ToString(InsertedLines);
            ((StatusBarItem)this.statusBar1.Items[3]).Content = Properties.Resources.Changed + Convert.ToString(ChangedLines);
            ((StatusBarItem)this.statusBar1.Items[1]).Content = Properties.Resources.Deleted + Convert.ToString(DeletedLines);

        }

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

            var visibleToolts = mmember.Children;
            for (int i = 0; i < visibleToolts.Count; i++)
            {
                TextBlock textBlock1 = new TextBlock();

                var visibleToolt = (MLine)visibleToolts[i];
                textBlock1.Text = visibleToolt.Content;
                textBlock1.Foreground = new SolidColorBrush(Colors.Black);

                TextBlock textBlock2 = new TextBlock();
                textBlock2.Text = Convert.ToString(visibleToolt.ID);
                textBlock2.Foreground = new SolidColorBrush(Colors.Black);

                view.Children.Add(textBlock1);
                counter.Children.Add(textBlock2);
            }

        }

        internal void ResetStatusCouner()
        {
            IdealLines = 0;
            InsertedLines = 0;
            ChangedLines = 0;
            DeletedLines = 0;
        }
    }
}
