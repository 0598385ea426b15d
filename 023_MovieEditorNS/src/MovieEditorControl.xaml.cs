/*
 * Code-behind for the movie editor user control. It restores the two main grid row heights from
 * settings when constructed, and writes them back when a splitter drag ends or Shutdown runs.
 * Routed events bubbling up from BasicTimelineControl switch the current tab on the
 * MovieEditorModel, reached through a DataContext of type MovieEditorView. The runtime from
 * PublicInterface is paused from Initialized until Loaded, and Loaded attaches handlers that pass
 * bar tool actions to the current tool. ScrollToCurProjectTab defers its work to idle priority so
 * the tab headers are laid out before it measures them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Font = System.Windows.Media.FontFamily;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.EditorComponents.MediaBrowser;

namespace MovieEditorNS
{
    /// <summary>
    /// MovieEditorControl.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MovieEditorControl : UserControl
    {
        /// <summary>
        /// Settings section shared by every read and write of the row heights below.
        /// </summary>
        private const string SettingsPath = "MovieEditorControl";
        /// <summary>
        /// Fetched once in the constructor; SaveRowDefinitions and LoadRowDefinitions use it
        /// without a null check.
        /// </summary>
        private ISettings _settings;
        /// <summary>
        /// Null when no runtime is registered, and then OnInitialized and OnLoaded skip the pause
        /// and resume.
        /// </summary>
        private Braveren.TaltaNia.IRuntime _runtime;

        public MovieEditorControl()
        {
            InitializeComponent();
            _settings = PublicInterface.Get<ISettings>();
            // The heights set in XAML are the defaults when no setting exists. The stored number
            // is a star weight: stored values 2 and 1 give the rows two thirds and one third of
            // the space.
            MainGrid.RowDefinitions[0].Height = new GridLength(_settings.ReadSettingDouble(SettingsPath, "MainGrid_RowDefinitions_0_Height", MainGrid.RowDefinitions[0].Height.Value), GridUnitType.Star);
            MainGrid.RowDefinitions[1].Height = new GridLength(_settings.ReadSettingDouble(SettingsPath, "MainGrid_RowDefinitions_1_Height", MainGrid.RowDefinitions[1].Height.Value), GridUnitType.Star);

            // AddHandler on this control catches these timeline routed events as they bubble up
            // from the timeline nested inside it.
            this.AddHandler(Braveren.RenroTia.EditorComponents.MovieEditorComponents.BasicTimelineControl.TimelineOpenMideaClipEvent, new System.Windows.RoutedEventHandler(OnTimelineOpenMediaClip));
            this.AddHandler(Braveren.RenroTia.EditorComponents.MovieEditorComponents.BasicTimelineControl.TimelineOpenMaskClipEvent, new System.Windows.RoutedEventHandler(OnTimelineOpenMaskClip));
            this.AddHandler(Braveren.RenroTia.EditorComponents.MovieEditorComponents.BasicTimelineControl.TimelineOpenTitlerClipEvent, new System.Windows.RoutedEventHandler(OnTimelineOpenTitlerClip));
            this.AddHandler(InspectorItemShowPivotPoint.ShowPivotPointChangedEvent, new System.Windows.RoutedEventHandler(OnShowPivotPointChanged));

            // Places the timeline area from the resource dictionary into its content host; see
            // TimelineContent.
            timelineContent.Content = TimelineContent;
        }

        /// <summary>
        /// Both type checks make a missing DataContext or another model type a silent no-op.
        /// </summary>
        private void OnShowPivotPointChanged(object sender, RoutedEventArgs e)
        {
            MovieEditorView view = this.DataContext as MovieEditorView;
            if (view is MovieEditorView movieEditorView)
            {
                if (movieEditorView.Model is MovieEditorModel model)
                {
                    model.RefreshPivotPoint();
                }
            }
        }

        /// <summary>
        /// Expects DataContext to be a MovieEditorView; opening a media clip on the timeline
        /// selects the Editor tab.
        /// </summary>
        private void OnTimelineOpenMediaClip(object sender, RoutedEventArgs e)
        {
            MovieEditorView view = this.DataContext as MovieEditorView;
            MovieEditorModel model = view.Model as MovieEditorModel;
            if (model != null)
                model.MovieEditorTabModel.CurTab = CurTabType.Editor;
        }

        private void OnTimelineOpenTitlerClip(object sender, RoutedEventArgs e)
        {
            MovieEditorView view = this.DataContext as MovieEditorView;
            MovieEditorModel model = view.Model as MovieEditorModel;
            if (model != null)
                model.MovieEditorTabModel.CurTab = CurTabType.Title;
        }

        /// <summary>
        /// With masks enabled, the Mask tab opens on its Create sub-tab; otherwise no tab is
        /// selected.
        /// </summary>
        private void OnTimelineOpenMaskClip(object sender, RoutedEventArgs e)
        {
            MovieEditorView view = this.DataContext as MovieEditorView;
            MovieEditorModel model = view.Model as MovieEditorModel;
            if(model != null)
            {
                if(model.IsMaskEnable)
                {
                    model.MovieEditorTabModel.CurTab = CurTabType.Mask;
                    model.MaskEditorModel.CurMaskTab = CurMaskTabType.Create;
                }
                else
                {
                    model.MovieEditorTabModel.CurTab = CurTabType.None;
                }
            }
        }

        /// <summary>
        /// Pauses the runtime from initialization until OnLoaded, the only place here that resumes
        /// it.
        /// </summary>
        private void OnInitialized(object sender, EventArgs e)
        {
            _runtime = PublicInterface.Get<Braveren.TaltaNia.IRuntime>();
            if (_runtime != null)
            {
                _runtime.PauseBR(true);
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_runtime != null)
            {
                _runtime.PauseBR(false);
            }
            // The handlers sit on the actions container and catch Click and KeyDown bubbling up
            // from its buttons, so one pair serves every action button.
            actions.AddHandler(Button.ClickEvent, new RoutedEventHandler(this.OnBarToolActionClick));
            actions.AddHandler(ListBoxItem.KeyDownEvent, new RoutedEventHandler(this.OnBarToolActionKeyDown));
        }

        /// <summary>
        /// Persists the row weights and detaches the three timeline handlers added in the
        /// constructor.
        /// </summary>
        public void Shutdown()
        {
            SaveRowDefinitions();
            this.RemoveHandler(Braveren.RenroTia.EditorComponents.MovieEditorComponents.BasicTimelineControl.TimelineOpenMideaClipEvent, new System.Windows.RoutedEventHandler(OnTimelineOpenMediaClip));
            this.RemoveHandler(Braveren.RenroTia.EditorComponents.MovieEditorComponents.BasicTimelineControl.TimelineOpenMaskClipEvent, new System.Windows.RoutedEventHandler(OnTimelineOpenMaskClip));
            this.RemoveHandler(Braveren.RenroTia.EditorComponents.MovieEditorComponents.BasicTimelineControl.TimelineOpenTitlerClipEvent, new System.Windows.RoutedEventHandler(OnTimelineOpenTitlerClip));
        }

        /// <summary>
        /// Only Home and End are intercepted, whatever modifiers are held; other keys pass through
        /// untouched.
        /// </summary>
        void OnViewerPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.End || e.Key == Key.Home)
            {
                // Stop the tabs from picking up the Ctrl+end or Ctrl+home keys
                // and changing the tab. The player needs them.
                e.Handled = true;
                // It seems that end isn't being plumbed into the player from here
                // (at least when the timeline track has the focus).  So we do
                // it ourselves here.
                CommandRegistry.FireModelCommandFromKeys(
                    this, e.Key, ModifierKeys.None,
                    e.Key == Key.Home ? "-2" : "2");
            }
        }

        // This is inside a tab item and because of that keyboard shortcuts don't work unless focus is inside the tab.
        // Currently the only thing inside the tab is the list of actions so the handler is here, for performance,
        // so we don't need to set focus to the primary viewer when the tab changes.
        private void OnBarToolActionClick(object sender, RoutedEventArgs e)
        {
            var b = e.OriginalSource as Button;
            this.OnAction(b);
        }

        /// <summary>
        /// Takes the general RoutedEventArgs to match the registration in OnLoaded. Non-key events
        /// are ignored, and only Return triggers an action.
        /// </summary>
        private void OnBarToolActionKeyDown(object sender, RoutedEventArgs eargs)
        {
            KeyEventArgs e = eargs as System.Windows.Input.KeyEventArgs;
            if (e == null)
            {
                return;
            }

            if (e.Key == Key.Return)
            {
                var b = e.OriginalSource as Button;
                this.OnAction(b);
            }
        }

        /// <summary>
        /// A null button is ignored. Otherwise the button's DataContext must be a LibraryToolAction
        /// or the cast throws, and its Id goes to the bar tool panel's current tool.
        /// </summary>
        private void OnAction(Button b)
        {
            if (b == null)
            {
                return;
            }

            LibraryToolAction action = (LibraryToolAction)b.DataContext;
            barToolPanel.CurrentTool.OnAction(action.Id);
        }

        #region Change row 1, 2 order methods

        /// <summary>
        /// Stores star weights, not pixel sizes; called after each splitter drag and from Shutdown.
        /// </summary>
        void SaveRowDefinitions()
        {
            _settings.WriteSettingDouble(SettingsPath, "MainGrid_RowDefinitions_0_Height", MainGrid.RowDefinitions[0].Height.Value);
            _settings.WriteSettingDouble(SettingsPath, "MainGrid_RowDefinitions_1_Height", MainGrid.RowDefinitions[1].Height.Value);
        }

        /// <summary>
        /// Re-applies the stored weights, keeping a row's current height when its key is missing.
        /// </summary>
        public void LoadRowDefinitions()
        {
            MainGrid.RowDefinitions[0].Height = new GridLength(_settings.ReadSettingDouble(SettingsPath, "MainGrid_RowDefinitions_0_Height", MainGrid.RowDefinitions[0].Height.Value), GridUnitType.Star);
            MainGrid.RowDefinitions[1].Height = new GridLength(_settings.ReadSettingDouble(SettingsPath, "MainGrid_RowDefinitions_1_Height", MainGrid.RowDefinitions[1].Height.Value), GridUnitType.Star);
        }

        private void horzGridSplitter_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            SaveRowDefinitions();
        }

        #endregion

        /// <summary>
        /// FindResource throws when the key is absent; a resource that is not a UIElement yields
        /// null.
        /// </summary>
        public UIElement TimelineContent
        {
            get
            {
                return this.FindResource("timelineAreaGrid") as UIElement;
            }
        }

        /// <summary>
        /// Scroll to current project tab item. Scroll bar position is calculated
        /// from every tab item dimension.
        /// Should be used after PART_TabScrollViewer and tab items are completely loaded
        /// </summary>
        public void ScrollToCurProjectTab()
        {
            // ApplicationIdle priority delays the work until pending layout and rendering are
            // done, so tab headers have positions to measure.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, (Action)(() =>
                {
                    if (tabControl.Items == null) return;

                    // The header panel is looked up by name in the visual tree. Without it, or
                    // without a selected SubProjectStruct, nothing scrolls.
                    DependencyObject foundObj = VisualTree.FindChild(tabControl, "HeaderPanel");
                    StackPanel headerPanel = foundObj as System.Windows.Controls.StackPanel;
                    SubProjectStruct selectedTabItem = tabControl.SelectedItem as SubProjectStruct;
                    if (headerPanel == null || headerPanel.Children == null || selectedTabItem == null) return;
 
                    foreach (object tabItem in headerPanel.Children)
                    {
                        foundObj = tabItem as FrameworkElement;
                        if (foundObj == null) continue;

                        FrameworkElement tabItemElement = foundObj as FrameworkElement;
                        if (tabItemElement == null) continue;

                        // Compares each header's data with the selected item by reference and
                        // stops at the first match.
                        if (tabItemElement.DataContext is SubProjectStruct && tabItemElement.DataContext as SubProjectStruct == selectedTabItem)
                        {
                            // The header's top-left corner in tabControl coordinates becomes the
                            // scroll offset: a header 300 units right of the tab control scrolls
                            // the viewer to 300.
                            Point pos = tabItemElement.TranslatePoint(new Point(), tabControl);
                            PART_TabScrollViewer.ScrollToHorizontalOffset(pos.X);
                            break;
                        }
                    }
                }));
        }
    }
}
