using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The chapter marker track of the movie editor: lists the ChapterMarkerModel's chapters on a
    /// ChapterTrackViewCustomPanel, each at its start time within the timeline's visible window,
    /// and hands the chosen markers to the model's chapter selection.
    /// </summary>
    public class ChapterTrackViewControl : ListBox
    {
        public ChapterTrackViewControl()
        {
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(ChapterTrackViewCustomPanel));
            panel.SetBinding(ChapterTrackViewCustomPanel.VisibleStartTimeProperty, new Binding("TimelineModel.VisibleStartTime"));
            panel.SetBinding(ChapterTrackViewCustomPanel.VisibleTimespanProperty, new Binding("TimelineModel.VisibleTimespan"));
            panel.SetBinding(ChapterTrackViewCustomPanel.ChapterListProperty, new Binding("ChapterList"));
            ItemsPanel = new ItemsPanelTemplate(panel);
            // The panel places the markers by time over the width it is given, so it gets the
            // track's width rather than a scrollable one.
            ScrollViewer.SetHorizontalScrollBarVisibility(this, ScrollBarVisibility.Disabled);
            ScrollViewer.SetVerticalScrollBarVisibility(this, ScrollBarVisibility.Disabled);
            SelectionMode = SelectionMode.Extended;
            DisplayMemberPath = "Label";
            SetBinding(ItemsSourceProperty, new Binding("ChapterList"));
            SelectionChanged += OnSelectionChanged;
        }

        /// <summary>
        /// The element laid over the track, handed on by ChapterMarkerView; the track only keeps it.
        /// </summary>
        public FrameworkElement OverlayDropControl { get; set; }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Markers leaving the list (the model rebuilding it) only remove items; a pick adds one.
            ChapterMarkerModel model = DataContext as ChapterMarkerModel;
            if (model == null || e.AddedItems.Count == 0)
                return;
            var items = new System.Collections.Generic.List<Braveren.RenroTia.Api.MovieEditor.IChapterMarkerItem>();
            foreach (object item in SelectedItems)
            {
                var chapter = item as Braveren.RenroTia.Api.MovieEditor.IChapterMarkerItem;
                if (chapter != null)
                    items.Add(chapter);
            }
            model.ChapterSelectionModel.SetSelectedItems(items);
        }
    }
}
