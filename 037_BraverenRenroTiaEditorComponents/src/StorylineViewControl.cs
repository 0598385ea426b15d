/*
 * Builds the storyline UI in code and wires it to the StorylineView found in DataContext. The
 * constructor creates the panel and its scroll viewer once. On each Loaded the panel is pointed at
 * the view's SequenceModel, its TrackStructure is bound, and the view's loaded command runs.
 * Context-menu opening is forwarded to the view as a command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The storyline view's control: the storyline strip (GenericStorylinePanel) in a horizontal
    /// scroll viewer. Its DataContext is the StorylineView, whose model the strip shows; loading
    /// and context-menu requests go to the view's commands.
    /// </summary>
    internal class StorylineViewControl : UserControl
    {
        private readonly ScrollViewer _scrollViewer;

        public StorylineViewControl()
        {
            Panel = new GenericStorylinePanel();
            Panel.GenericViewID = "StorylineView";
            Panel.RenderLogic = GenericPanelRenderLogic.ReuseChildrenCores;

            _scrollViewer = new ScrollViewer();
            _scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            // Vertical scrolling is disabled, so the strip only moves horizontally inside the
            // viewer.
            _scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
            _scrollViewer.Content = Panel;
            Panel.ScrollOwner = _scrollViewer;

            Content = _scrollViewer;
            Focusable = true;

            Loaded += OnLoaded;
            ContextMenuOpening += OnContextMenuOpening;
        }

        public GenericStorylinePanel Panel { get; private set; }

        /// <summary>
        /// Null when DataContext is unset or is not a StorylineView; both handlers then do nothing.
        /// </summary>
        private StorylineView View
        {
            get { return DataContext as StorylineView; }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            StorylineView view = View;
            if (view == null)
                return;

            // If Model is not a SequenceModel this is null, and the panel is then cleared.
            SequenceModel model = view.Model as SequenceModel;
            // Loaded can fire more than once in WPF, for example when the control is re-added to
            // the tree. The model and binding are replaced only when the model actually differs,
            // which avoids rebinding on every load.
            if (Panel.SequenceModel != model)
            {
                Panel.SequenceModel = model;
                // The binding's Source is the model itself, so TrackStructure follows that model
                // and not whatever DataContext holds later.
                Panel.SetBinding(GenericPanel.TrackStructureProperty, new Binding("TrackStructure") { Source = model });
            }

            // CanExecute is checked first, so a load while the command is disabled is harmless.
            if (view.StorylineLoadedCommand.CanExecute(null))
                view.StorylineLoadedCommand.Execute(null);
        }

        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            StorylineView view = View;
            if (view != null)
                view.StorylineOpenContextMenuCommand.Execute(new EventCommandParameter<object, RoutedEventArgs>(sender, e));
        }
    }
}
