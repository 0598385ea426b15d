/*
 * Code-behind for the DVD editor's WPF view. It restores the heights of the upper and timeline
 * grid rows from settings at construction, and writes them back after each splitter drag and at
 * shutdown. Timeline requests to open a media, mask or titler clip switch the editor model to the
 * matching tab. It can also scroll the project tab strip to the selected sub-project's header. The
 * constructor registers three routed-event handlers that Shutdown removes, so Shutdown has to be
 * called when the view goes away.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Documents;
using Microsoft.Win32;
using MovieEditorNS;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;

namespace Braveren.RenroTia.Editors.DVDEditorNS
{
    /// <summary>
    /// Interaction logic for DVDEditorView.xaml
    /// </summary>
    public partial class DVDEditorControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Fetched once in the constructor; both row-height methods dereference it directly.
        /// </summary>
        private Braveren.AppFramework.ISettings _settings;
        private const string SettingsPath = "DVDEditorControl";
        private const double MenuListRowDefnCollapsedHeight = 32;

        #region Constructors

        public DVDEditorControl()
        {
            // This must run before LoadRowDefinitions, because loading reads the XAML row heights
            // as defaults.
            InitializeComponent();
            _settings = Braveren.AppFramework.PublicInterface.Get<Braveren.AppFramework.ISettings>();
            LoadRowDefinitions();
            // Adding the handlers on this control lets routed events raised by a timeline inside
            // it reach them.
            AddHandler(BasicTimelineControl.TimelineOpenMideaClipEvent, new RoutedEventHandler(OnTimelineOpenMediaClip));
            AddHandler(BasicTimelineControl.TimelineOpenMaskClipEvent, new RoutedEventHandler(OnTimelineOpenMaskClip));
            AddHandler(BasicTimelineControl.TimelineOpenTitlerClipEvent, new RoutedEventHandler(OnTimelineOpenTitlerClip));
            // The "timelineAreaGrid" resource is placed in the timelineContent host.
            this.timelineContent.Content = this.TimelineContent;
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Called when the view is being shutdown. Free any resources and unhook events here.
        /// </summary>
        public void Shutdown()
        {
            SaveRowDefinitions();
            // A new delegate still removes the handler, because delegates to the same method on
            // the same target compare equal.
            RemoveHandler(BasicTimelineControl.TimelineOpenMideaClipEvent, new RoutedEventHandler(OnTimelineOpenMediaClip));
            RemoveHandler(BasicTimelineControl.TimelineOpenMaskClipEvent, new RoutedEventHandler(OnTimelineOpenMaskClip));
            RemoveHandler(BasicTimelineControl.TimelineOpenTitlerClipEvent, new RoutedEventHandler(OnTimelineOpenTitlerClip));
            this.MainCanvas.Shutdown();
        }

        #endregion Public Methods

        #region Private Methods

        private void OnViewerPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Home and End are marked handled and sent as a model command with "-2" for Home and
            // "2" for End; other keys pass through untouched.
            if (e.Key == Key.End || e.Key == Key.Home)
            {
                e.Handled = true;
                Braveren.AppFramework.WPF.CommandRegistry.FireModelCommandFromKeys(this, e.Key, ModifierKeys.None, e.Key == Key.Home ? "-2" : "2");
            }
        }
        private void OnTimelineOpenMediaClip(object sender, RoutedEventArgs e)
        {
            // The editor model is reached through the DataContext's view; if it isn't a
            // DVDEditorModel, the tab is left unchanged.
            DVDEditorModel editorModel = ((Braveren.AppFramework.WPF.View)(this.DataContext as DVDEditorView)).Model as DVDEditorModel;
            if (editorModel != null)
            {
                editorModel.MovieEditorTabModel.CurTab = CurTabType.Editor;
            }
        }

        private void OnTimelineOpenMaskClip(object sender, RoutedEventArgs e)
        {
            DVDEditorModel editorModel = ((Braveren.AppFramework.WPF.View)(this.DataContext as DVDEditorView)).Model as DVDEditorModel;
            if (editorModel != null)
            {
                editorModel.MovieEditorTabModel.CurTab = CurTabType.Mask;
            }
        }

        private void OnTimelineOpenTitlerClip(object sender, RoutedEventArgs e)
        {
            DVDEditorModel editorModel = ((Braveren.AppFramework.WPF.View)(this.DataContext as DVDEditorView)).Model as DVDEditorModel;
            if (editorModel != null)
            {
                editorModel.MovieEditorTabModel.CurTab = CurTabType.Title;
            }
        }
        #endregion Private Methods

        #region Persisting Row definitions

        private void SaveRowDefinitions()
        {
            // Only the numeric Value is stored, so the star unit is dropped here and re-applied
            // when the heights are loaded.
            this._settings.WriteSettingDouble(SettingsPath, "MainGrid_RowDefinitions_0_Height", this.UpperRowDefn.Height.Value);
            this._settings.WriteSettingDouble(SettingsPath, "MainGrid_RowDefinitions_1_Height", this.TimelineRowDefn.Height.Value);
        }

        public void LoadRowDefinitions()
        {
            // The current XAML height is the fallback when nothing is stored. For example, stored
            // values 2 and 1 give the upper row twice the timeline row's share.
            double upperRowHeight = this._settings.ReadSettingDouble(SettingsPath, "MainGrid_RowDefinitions_0_Height", this.UpperRowDefn.Height.Value);
            this.UpperRowDefn.Height = new GridLength(upperRowHeight, GridUnitType.Star);

            double timelineRowHeight= this._settings.ReadSettingDouble(SettingsPath, "MainGrid_RowDefinitions_1_Height", this.TimelineRowDefn.Height.Value);
            this.TimelineRowDefn.Height = new GridLength(timelineRowHeight, GridUnitType.Star);
        }

        /// <summary>
        /// Saving on each completed drag, as well as at Shutdown, keeps the stored heights current.
        /// </summary>
        private void horzGridSplitter_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            SaveRowDefinitions();
        }
        #endregion

        public UIElement TimelineContent
        {
            get
            {
                // FindResource throws when the key isn't found; a resource that isn't a UIElement
                // yields null.
                return FindResource("timelineAreaGrid") as UIElement;
            }
        }
        public void ScrollToCurProjectTab()
        {
            // The work is deferred to ApplicationIdle so the tab headers are laid out before their
            // positions are measured.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                new Action(() =>
                {
                    if (tabControl.Items == null)
                    {
                        return;
                    }

                    // The "HeaderPanel" is expected to be a StackPanel from the tab control's
                    // template; if it isn't found or isn't a StackPanel, nothing scrolls.
                    DependencyObject tabHeaderPanelObj = Braveren.AppFramework.WPF.VisualTree.FindChild(tabControl, "HeaderPanel");
                    StackPanel headerPanel = tabHeaderPanelObj as StackPanel;
                    var curSubproj = tabControl.SelectedItem as SubProjectStruct;
                    if (headerPanel == null || headerPanel.Children == null || curSubproj == null)
                    {
                        return;
                    }
                    
                    foreach (var item in headerPanel.Children)
                    {
                        var tabItemPresenter = item as FrameworkElement;
                        if (tabItemPresenter == null)
                        {
                            continue;
                        }
                        if (tabItemPresenter.DataContext is SubProjectStruct && 
                            (tabItemPresenter.DataContext as SubProjectStruct) == curSubproj)
                        {
                            // Translating the header's origin gives its left edge in tab-control
                            // coordinates. For example, a header at X = 240 scrolls the viewer to
                            // horizontal offset 240.
                            var pos = tabItemPresenter.TranslatePoint(new Point(), tabControl);
                            this.PART_TabScrollViewer.ScrollToHorizontalOffset(pos.X);
                            break;
                        }
                    }
                }));
        }


    }
}
