/*
 * Code-behind for the movie editor tab control. It turns button clicks and panel events into
 * changes on the MovieEditorTabModel held in DataContext, and resizes the two grid columns in dual
 * mode. Each model-facing handler first checks that DataContext is that model and does nothing
 * otherwise. The tab-selection handler is registered in OnLoaded and removed in OnUnloaded. Float
 * button clicks do not touch the model; they are passed to UnDockClick subscribers with the button
 * name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using Braveren.RenroTia.EditorComponents.MediaBrowser;
using Braveren.RenroTia.Api;
using PS = Braveren.TaltaNia;
using System.Diagnostics;
using Braveren.AppFramework;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for MovieEditorTabControl.xaml
    /// </summary>
    public partial class MovieEditorTabControl : UserControl
    {
        /// <summary>
        /// Raised with a FloatEventArgs that carries the clicked button's Name; the sender passed
        /// on is this control, not the button.
        /// </summary>
        public event EventHandler UnDockClick;

        public MovieEditorTabControl() 
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Listens for NavigationPanel's routed tab-selection event as it reaches this control
            // from its descendants, so any such change sends the model back to the Library tab.
            AddHandler(NavigationPanel.TabSelectionChangedEvent, new RoutedEventHandler(OnTabSelectionChanged));
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // A new delegate to the same method on the same instance compares equal, so this
            // removes the handler that OnLoaded added.
            RemoveHandler(NavigationPanel.TabSelectionChangedEvent, new RoutedEventHandler(OnTabSelectionChanged));
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is MovieEditorTabModel model)
            {
                // Flipping IsDualMode makes the model report FisrtTabMargin as changed as well.
                model.IsDualMode = !model.IsDualMode;
            }
        }

        #region UnDockClick
        private void OnFloatButtonClick(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            // The event is raised only when at least one handler is subscribed.
            if (UnDockClick != null)
            {
                UnDockClick(this, new FloatEventArgs(button.Name));
            }
        }
        #endregion


        #region CurTabChanged
        private void OnEditorButtonClick(object sender, RoutedEventArgs e)
        {
            MovieEditorTabModel model = DataContext as MovieEditorTabModel;
            Button button = sender as Button;
            if (button == null || model == null)
                return;
            // Buttons are told apart by their Name. The dual variants select the same tab as the
            // single ones, and any other name leaves CurTab unchanged.
            if (button.Name == "libraryButton")
            {
                model.CurTab = CurTabType.Library;
            }
            else if (button.Name == "editorButton" || button.Name == "dualEditorButton")
            {
                // For each editor tab the trace call is made before CurTab is set; the library
                // button has no trace.
                UEIPCS.UEIPAdapter.Trace("TimelineMediaEditor", "Editor");
                model.CurTab = CurTabType.Editor;
            }
            else if (button.Name == "maskButton" || button.Name == "dualMaskButton")
            {
                UEIPCS.UEIPAdapter.Trace("MaskEditor", "Mask");
                model.CurTab = CurTabType.Mask;
            }
            else if (button.Name == "titleButton" || button.Name == "dualTitleButton")
            {
                UEIPCS.UEIPAdapter.Trace("TitleEditor", "Title");
                model.CurTab = CurTabType.Title;
            }
        }
        private void OnTabSelectionChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is MovieEditorTabModel model)
            {
                model.CurTab = CurTabType.Library;
            }
        }
        #endregion

        private void MainGridSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var model = DataContext as MovieEditorTabModel;
            // Column sizes are managed here only in dual mode; in single mode the handler returns
            // without touching the columns.
            if (model == null || !model.IsDualMode)
                return;

            // Each width is clamped up to its column minimum. The editor minimum comes from the
            // model's MinEditorColWidth field, which is 420 by default.
            double libWidth = Math.Max(LibraryCol.MinWidth, LibraryCol.ActualWidth);
            double editorWidth = Math.Max(model.MinEditorColWidth, EditorCol.ActualWidth);


            // The exact equality tests detect a column sitting at its minimum; that column keeps
            // its width and the other gets the rest of topGrid. Example: topGrid 1000 with a
            // library minimum of 200 and an actual width of 150 gives libWidth 200, so editorWidth
            // becomes 800. If neither column is at its minimum but together they overflow, the
            // library column shrinks instead: topGrid 1000, library 300 and editor 800 give a
            // library width of 200.
            if (libWidth == LibraryCol.MinWidth)
            {
                editorWidth = topGrid.ActualWidth - libWidth;
            }
            else if (editorWidth == model.MinEditorColWidth)
            {
                libWidth = topGrid.ActualWidth - editorWidth;
            }
            else if (topGrid.ActualWidth < libWidth + editorWidth)
            {
                libWidth = topGrid.ActualWidth - editorWidth;
            }
            // Writing pixel widths here replaces whatever GridLength the columns had before, such
            // as star sizes.
            LibraryCol.Width = new GridLength(libWidth, GridUnitType.Pixel);
            EditorCol.Width = new GridLength(editorWidth, GridUnitType.Pixel);
        }
    }
}
