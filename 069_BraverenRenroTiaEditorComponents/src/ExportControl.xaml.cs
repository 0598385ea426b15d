/*
 * Code-behind for the export panel. It fills the quality, 3D format and privacy combo boxes with
 * localized Id/Name entries, and shows or hides the destination fields depending on the service
 * name it is given. Queue buttons are forwarded to the ExportView data context, its ExportModel,
 * or the ExportTask bound to the clicked element. Column resize thumbs write their widths into the
 * shared ExportQueueDefine instance.
 */
using System;
using Braveren.LocalizationTools;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using Braveren.AppFramework.WPF;
using System.Windows.Documents;
using System.Diagnostics;

namespace Braveren.RenroTia.EditorComponents.Export
{
    public partial class ExportControl : UserControl
    {
        /// <summary>
        /// Set to true by every constructor. Because it is static, one value is shared by all
        /// ExportControl instances.
        /// </summary>
        public static bool isExportLoading = false;
        /// <summary>
        /// Item type for the combo boxes. With SelectedValuePath "Id" and DisplayMemberPath "Name",
        /// the box shows the localized text and SelectedValue returns the Id.
        /// </summary>
        public class ExportInfo
        {
            public int Id { get; set; }
            public string Name { get; set; }
        };

        public ExportControl()
        {
            // Must run before bindUserType, which uses the named controls that this call creates.
            InitializeComponent();
            isExportLoading = true;
            showLoading.exportControl = this;
            bindUserType();
        }

        private void bindUserType()
        {
            // The privacy box only gets its paths here. Its items come from bindExportInfoList, so
            // it stays empty until that method is called.
            comboBoxPrivacy.SelectedValuePath = "Id";
            comboBoxPrivacy.DisplayMemberPath = "Name";

            // The Ids skip 2, so Id and list position differ. Picking HD720p gives SelectedIndex 2
            // but SelectedValue 3.
            IList<ExportInfo> myList = new List<ExportInfo>()
            { new ExportInfo() { Id = 0, Name = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportControl.Fastest360p") },
                new ExportInfo() { Id = 1, Name = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportControl.Standard480p") },
                new ExportInfo() { Id = 3, Name = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportControl.HD720p") },
                new ExportInfo() { Id = 4, Name = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportControl.HD1080p") }
            };

            comboBoxFormat.ItemsSource = myList;
            comboBoxFormat.SelectedValuePath = "Id";
            comboBoxFormat.DisplayMemberPath = "Name";
            // Index 0 makes the first entry the default, so SelectedValue starts at Id 0.
            comboBoxFormat.SelectedIndex = 0;

            IList<ExportInfo> formatList = new List<ExportInfo>()
            { new ExportInfo() { Id = 0, Name = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportControl.Format3DStereoScopic") },
                new ExportInfo() { Id = 1, Name = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportControl.Format3DStereo3D") }
            };

            comboBox3DFormat.ItemsSource = formatList;
            comboBox3DFormat.SelectedValuePath = "Id";
            comboBox3DFormat.DisplayMemberPath = "Name";
            comboBox3DFormat.SelectedIndex = 0;
        }

        /// <summary>
        /// Every visibility is reset first so a layout left by an earlier call does not remain.
        /// Hidden keeps the control's space in the layout, while Collapsed removes it. The name
        /// match is exact and case-sensitive. For any other name, the privacy box stays visible and
        /// keeps whatever items it had before.
        /// </summary>
        public void bindExportInfoList(string SelectedTransformerName, Boolean is3DFormat)
        {
            comboBox3DFormat.Visibility = is3DFormat? Visibility.Visible:Visibility.Hidden;
            textBlock3DFormat.Visibility = is3DFormat? Visibility.Visible:Visibility.Hidden;
            textBlockPrivacy.Visibility = Visibility.Visible;
            comboBoxPrivacy.Visibility = Visibility.Visible;
            textBlockDestination.Visibility = Visibility.Collapsed;
            textBoxDestination.Visibility = Visibility.Collapsed;
            FileDialogSelectButton.Visibility = Visibility.Collapsed;
            // Each service has its own list with Ids starting at 0, so one Id means different
            // things per service. For example, Id 1 is AllFriends for Facebook but Unlisted for
            // YouTube.
            if (SelectedTransformerName == "Facebook")
            {
                IList<ExportInfo> myList = new List<ExportInfo>()
            { new ExportInfo() { Id = 0, Name = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportControl.EveryOne") },
                new ExportInfo() { Id = 1, Name = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportControl.AllFriends") },
                new ExportInfo() { Id = 2, Name = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportControl.FriendsOfFriends") },
                new ExportInfo() { Id = 3, Name = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportControl.Personal") }
            };

                comboBoxPrivacy.ItemsSource = myList;
                comboBoxPrivacy.SelectedIndex = 0;
            }
            else if (SelectedTransformerName == "YouTube")
            {
                IList<ExportInfo> myList = new List<ExportInfo>()
            { new ExportInfo() { Id = 0, Name = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportControl.Public") },
                new ExportInfo() { Id = 1, Name = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportControl.Unlisted") },
                new ExportInfo() { Id = 2, Name = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportControl.Personal") }
            };

                comboBoxPrivacy.ItemsSource = myList;
                comboBoxPrivacy.SelectedIndex = 0;
            }
            else if (SelectedTransformerName == "Vimeo")
            {
                IList<ExportInfo> myList = new List<ExportInfo>()
            { new ExportInfo() { Id = 0, Name = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportControl.Anyone") },
                new ExportInfo() { Id = 1, Name = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportControl.Nobody") },
                new ExportInfo() { Id = 2, Name = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportControl.MyContacts") }
            };

                comboBoxPrivacy.ItemsSource = myList;
                comboBoxPrivacy.SelectedIndex = 0;
            }
            else if (SelectedTransformerName == "Box")
            {
                // Box shows a destination text box and selection button in place of privacy. The
                // privacy controls are Hidden rather than Collapsed, so their space stays
                // reserved.
                textBlockPrivacy.Visibility = Visibility.Hidden;
                comboBoxPrivacy.Visibility = Visibility.Hidden;
                textBlockDestination.Visibility = Visibility.Visible;
                textBoxDestination.Visibility = Visibility.Visible;
                FileDialogSelectButton.Visibility = Visibility.Visible;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // If the help window is already open when the control loads, it is pointed at this
            // control.
            if (Help.HelpWindowVisible)
                Help.ShowF1Help(this);
        }

        /// <summary>
        /// Delegates to the LoginOut method of the ExportView set as DataContext.
        /// </summary>
        void loginOut_click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as ExportView).LoginOut();
        }

        /// <summary>
        /// These members do no work. OnHelp returns true, IsAbortByUser returns false, and
        /// IsRestrictedProvider returns false for any provider id.
        /// </summary>
        public bool OnHelp()
        { return true; }

        public bool IsAbortByUser() { return false; }

        public void OnProgressValue(int value) { }

        public void OnProgressText(string text) { }

        public bool IsRestrictedProvider(int provider_id)
        {
            return false;
        }

        public void RunLogText(int opcode, int error, string name) { }

        public void ClearCallback() { }
        public void RestoreCallback() { }

        void OnStartClick(object sender, RoutedEventArgs arg)
        {

            // The null check handles the case where the view's ExportModel is not of type
            // ExportModel, so no queue is started.
            ExportModel model = (this.DataContext as ExportView).ExportModel as ExportModel;

            if (model != null)
            {
                model.StartQueue();
            }
        }

        void OnDeleteClick(object sender, RoutedEventArgs arg)
        {
            // Row buttons carry the ExportTask of their row as DataContext. If the sender is not a
            // FrameworkElement or the context is not a task, nothing happens. The reset and
            // duplicate handlers follow the same pattern.
            FrameworkElement element = sender as FrameworkElement;
            ExportTask task = element == null ? null : element.DataContext as ExportTask;

            if (task != null)
            {
                task.Delete();
            }
        }

        void OnResetClick(object sender, RoutedEventArgs arg)
        {
            FrameworkElement element = sender as FrameworkElement;
            ExportTask task = element == null ? null : element.DataContext as ExportTask;

            if (task != null)
            {
                task.Reset();
            }
        }

        void OnDeleteAllClick(object sender, RoutedEventArgs arg)
        {
            // Deletes every task through the model's ExportManager. A DataContext that is not an
            // ExportView is ignored.
            ExportView view = this.DataContext as ExportView;

            if (view != null)
            {
                view.ExportModel.ExportManager.DeleteAllTask();
            }
        }

        void OnDuplicateClick(object sender, RoutedEventArgs arg)
        {
            FrameworkElement element = sender as FrameworkElement;
            ExportTask task = element == null ? null : element.DataContext as ExportTask;

            if (task != null)
            {
                task.Duplicate();
            }
        }

        private void OnHyperlinkClick(object sender, RoutedEventArgs arg)
        {
            Hyperlink link = sender as Hyperlink;
            ExportTask task = link == null ? null : link.DataContext as ExportTask;

            if (task != null)
            {
                ProcessStartInfo info = new ProcessStartInfo("Explorer.exe");

                // Explorer's "/select," argument opens the folder with the file highlighted.
                // Quotes are stripped so they cannot close the quoted path early, and a null name
                // becomes an empty string. For example, C:\out\a"b.mp4 becomes
                // /select,"C:\out\ab.mp4".
                info.Arguments = "/select,\"" + (task.ExportFileFullName ?? string.Empty).Replace("\"", string.Empty) + "\"";
                Process.Start(info);
            }
            // Marks the click handled even when no task was found, so the event does not route
            // further up the tree.
            arg.Handled = true;
        }

        /// <summary>
        /// Scratch values that only Thumb_DragDelta writes and reads.
        /// </summary>
        private double _startWidth = 0;
        private double newColumLen;
        /// <summary>
        /// The start and completed handlers only mark the event handled, which stops it from
        /// bubbling to parent elements.
        /// </summary>
        private void Thumb_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            e.Handled = true;
        }
        private void Thumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            System.Windows.Controls.Primitives.Thumb thumb = sender as System.Windows.Controls.Primitives.Thumb;
            // In WPF, HorizontalChange is the offset since the previous DragDelta. Adding it to
            // the current stored width on every event therefore builds up the drag.
            double changeValue = e.HorizontalChange;

            // Thumbs are told apart by their Name. A thumb with any other name changes no column.
            if (thumb.Name == "FileNameThumb")
            {
                _startWidth = ExportQueueDefine.Instance.FileNameColumnLen.Value;
                // The width cannot drop below the header text width plus a margin: 5 here and 15
                // for the other columns. For example, a width of 120, a drag of -50 and text 80
                // wide give Max(70, 85) = 85.
                newColumLen = Math.Max(_startWidth + changeValue, FileNameText.ActualWidth + 5);
                // The width is written to the shared ExportQueueDefine instance rather than to a
                // local column, so every element bound to that value follows the resize.
                ExportQueueDefine.Instance.FileNameColumnLen = new GridLength(newColumLen);
            }
            else if (thumb.Name == "FormatThumb")
            {
                _startWidth = ExportQueueDefine.Instance.FormatColumnLen.Value;
                newColumLen = Math.Max(_startWidth + changeValue, FormatText.ActualWidth + 15);
                ExportQueueDefine.Instance.FormatColumnLen = new GridLength(newColumLen);
            }
            else if (thumb.Name == "PresetThumb")
            {
                _startWidth = ExportQueueDefine.Instance.PresetColumnLen.Value;
                newColumLen = Math.Max(_startWidth + changeValue, PresetText.ActualWidth + 15);
                ExportQueueDefine.Instance.PresetColumnLen = new GridLength(newColumLen);
            }
            else if (thumb.Name == "DestinationThumb")
            {
                _startWidth = ExportQueueDefine.Instance.DestinationColumnLen.Value;
                newColumLen = Math.Max(_startWidth + changeValue, DestinationText.ActualWidth + 15);
                ExportQueueDefine.Instance.DestinationColumnLen = new GridLength(newColumLen);
            }

            e.Handled = true;
        }
        private void Thumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            e.Handled = true;
        }

        private void TaskGrid_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Grid grid = sender as Grid;

            if (grid != null)
            {
                // Clicking a task row's grid refreshes the model's tag tree from that task's
                // ExportProjectBin. The task, its inner Task and the bin must all be non-null, or
                // nothing happens.
                ExportTask task = grid.DataContext as ExportTask;

                if (task != null && task.Task != null && task.Task.ExportProjectBin != null)
                {
                    ExportModel model = (this.DataContext as ExportView).ExportModel as ExportModel;
                    if (model != null)
                        model.RefreshTagTree(task.Task.ExportProjectBin);
                }
            }
        }
    }//public partial class ExportControl : UserControl
}//namespace Braveren.RenroTia.EditorComponents.Export
