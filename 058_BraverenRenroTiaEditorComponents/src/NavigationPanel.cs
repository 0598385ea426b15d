/*
 * Hosts the media-library navigation area: a tab control of category trees whose group-tree views
 * are built from the NavigationModel of a RichLibraryModel set as DataContext. When the
 * DataContext changes, the panel swaps its event subscriptions and rebuilds every tree from the
 * model's trees and the library's custom filters. Selecting a group in a tree reports the category
 * label and icon back to the NavigationModel, and clicks on group or tag check boxes are bubbled
 * as GroupTreeItemClicked. While the panel is not pinned, hovering the tabs opens a popup. A
 * dispatcher timer then polls the mouse position, closes the popup once the pointer is outside the
 * tabs, the new-project menu and the popup content, and restores the tab that was selected before
 * the hover began.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.Api.Import;
using Braveren.TaltaNia.AssetDb;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>Interaction logic for NavigationPanel.xaml</summary>
    public partial class NavigationPanel : UserControl, IModelChangeTrackerTarget<NavigationPanel>, INotifyPropertyChanged
    {
        /// <summary>
        /// Bubbling event raised when a group or tag check box in a tree is clicked, and after a
        /// new-project command is run.
        /// </summary>
        public static readonly RoutedEvent GroupTreeItemClickedEvent = EventManager.RegisterRoutedEvent(
            "GroupTreeItemClicked",
            RoutingStrategy.Bubble,
            typeof (RoutedEventHandler),
            typeof (NavigationPanel));

        /// <summary>
        /// Bubbling event raised on every mouse-down caught by OnCatchAllClicks, before the
        /// check-box test is made.
        /// </summary>
        public static readonly RoutedEvent TabSelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "TabSelectionChanged",
            RoutingStrategy.Bubble,
            typeof(RoutedEventHandler),
            typeof(NavigationPanel));

        /// <summary>
        /// Single status bits, tested with a bitwise AND against a record's StatusFlags or a
        /// filter's RecordFlags; a non-zero result means the bit is set.
        /// </summary>
        private const DbRecordStatusFlags SoundEffectsFlag = (DbRecordStatusFlags)0x4;
        private const DbRecordStatusFlags TripleScoopMusicFlag = (DbRecordStatusFlags)0x1000;
        private const DbRecordStatusFlags MuserkMusicFlag = (DbRecordStatusFlags)0x2000;

        #region INotifyPropertyChanged members

        /// <summary>
        /// Also relays each property change of the current NavigationModel under the same property
        /// name (see OnNavigationModelPropertyChanged).
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        #endregion

        /// <summary>
        /// Maps each tree model attached in the latest rebuild to its view, so
        /// OnGroupTreePropertyChanged can look up the CustomFilterUiHints the view was created
        /// with; cleared at the start of each rebuild.
        /// </summary>
        private readonly Dictionary<GroupTreeModel, IView> _treeViews = new Dictionary<GroupTreeModel, IView>();

        /// <summary>
        /// Taken from the RichLibraryModel on DataContext change; OnLoaded and OnUnloaded do
        /// nothing while it is null.
        /// </summary>
        private IMediaLibraryModel _libraryModel;

        private RichLibraryModel _richLibModel;

        private IAssetTypeRegistry _assetTypeRegistry;

        private NavigationModel _navigationModel;

        /// <summary>
        /// Stops OnLoaded from registering its handlers a second time when Loaded fires again
        /// before Unloaded.
        /// </summary>
        private bool _isLoaded;

        private UIElement _collectionsControl;

        private UIElement _projectBinsControl;

        /// <summary>
        /// Keys are translated category labels, compared with CustomFilterUiHints.Label to choose
        /// the tree that receives a CE-group filter; two equal translations would make the
        /// constructor's Add throw.
        /// </summary>
        private Dictionary<string, TreeView> treeViewItemMap = new Dictionary<string, TreeView>();

        /// <summary>
        /// Index of the tab that was selected before the current hover began; -1 means there is
        /// nothing to restore.
        /// </summary>
        private int _lastSelectedIndex = -1;

        #region model change tracking 

        /// <summary>
        /// ModelChangeTracker&lt;NavigationPanel&gt;.Init runs once per type, before any instance
        /// creates its tracker in the constructor.
        /// </summary>
        static NavigationPanel()
        {
            ModelChangeTracker<NavigationPanel>.Init();
        }

        private ModelChangeTracker<NavigationPanel> _tracker;

        public ModelChangeTracker<NavigationPanel> ChangeTracker
        {
            get { return _tracker; }
        }

        #endregion

        /// <summary>
        /// True from the first mouse-enter on the tabs until the timer closes the popup, so only
        /// the first enter of a hover records _lastSelectedIndex.
        /// </summary>
        private bool _isInTreeTab = false;

        /// <summary>
        /// Enabled only while IsPopUpOpened is true; each tick checks whether the pointer has left
        /// the popup area.
        /// </summary>
        private DispatcherTimer _isMouseInPopupContentTimer;

        private bool _isPopUpOpend = false;

        /// <summary>
        /// Persisted in the "Desktop" settings section under "IsNeedToAddPin" and read back on
        /// every get, so false is returned when no ISettings service exists. Setting it to true
        /// first closes the hover popup; a value equal to the current one writes nothing and raises
        /// no notification.
        /// </summary>
        public bool IsPinnedPanel
        {
            get
            {
                ISettings settings = PublicInterface.Get<ISettings>();
                return settings != null && settings.ReadSettingBool("Desktop", "IsNeedToAddPin", false);
            }
            set
            {
                if (IsPinnedPanel != value)
                {
                    if (value)
                    {
                        IsPopUpOpened = false;
                    }
                    ISettings settings = PublicInterface.Get<ISettings>();
                    if (settings != null)
                    {
                        settings.WriteSettingBool("Desktop", "IsNeedToAddPin", value);
                    }
                    NotifyPropertyChanged("IsPinnedPanel");
                }
            }
        }

        /// <summary>
        /// Closes the popup and raises a pin notification without touching the stored setting, so
        /// bindings re-read the persisted value.
        /// </summary>
        public void ResetIsPinnedUI()
        {
            IsPopUpOpened = false;
            NotifyPropertyChanged("IsPinnedPanel");
        }

        /// <summary>
        /// Writes the value just read back to the same settings key.
        /// </summary>
        public void WritePinToSettings()
        {
            ISettings settings = PublicInterface.Get<ISettings>();
            if (settings != null)
            {
                settings.WriteSettingBool("Desktop", "IsNeedToAddPin", IsPinnedPanel);
            }
        }

        /// <summary>
        /// Setting it wraps the element in a new TreeViewItem under CollectionsTreeView; each set
        /// adds another item and leaves earlier ones in place.
        /// </summary>
        public UIElement CollectionsControl
        {
            private get { return _collectionsControl; }
            set
            {
                _collectionsControl = value;
                AddSubTreeViewItem(CollectionsTreeView, "collections", value, new TreeViewItem());
            }
        }

        public UIElement CollectionsHeaderControl
        {
            set { fullLibraryCollectionsHeaderSlot.Child = value; }
        }

        /// <summary>
        /// Setting it wraps the element in a new TreeViewItem under ProjectBinsTreeView. Paste,
        /// focus and new-bin actions later reach the element only when it is a
        /// ProjectBinTagEditorViewControl.
        /// </summary>
        public UIElement ProjectBinsControl
        {
            private get { return _projectBinsControl; }
            set
            {
                _projectBinsControl = value;
                AddSubTreeViewItem(ProjectBinsTreeView, "projectBins", value, new TreeViewItem());
            }
        }

        public UIElement ProjectBinsHeaderControl
        {
            set { CreateNewProjectButton.Child = value; }
        }

        /// <summary>
        /// Assigned only in OnDataContextChanged; raises a notification only when the reference
        /// actually changes.
        /// </summary>
        public NavigationModel NavigationModel
        {
            get { return _navigationModel; }
            private set
            {
                if (_navigationModel != value)
                {
                    _navigationModel = value;
                    NotifyPropertyChanged("NavigationModel");
                }
            }
        }

        public event RoutedEventHandler GroupTreeItemClicked
        {
            add { AddHandler(GroupTreeItemClickedEvent, value); }
            remove { RemoveHandler(GroupTreeItemClickedEvent, value); }
        }

        /// <summary>
        /// Forwards the model's property name unchanged, so bindings on this panel can use the
        /// NavigationModel's property names directly.
        /// </summary>
        private void OnNavigationModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Named template parts and the tab control must exist before anything else runs, so
        /// InitializeComponent comes first.
        /// </summary>
        public NavigationPanel()
        {
            InitializeComponent();

            _tracker = new ModelChangeTracker<NavigationPanel>(this, null);
            _tracker.DataContextChanged += OnDataContextChanged;
            _assetTypeRegistry = PublicInterface.Get<IAssetTypeRegistry>();

            // The Muserk tab and its tree are shown only if the asset database returns at least
            // one record for this query; its status mask is the same 0x2000 bit as
            // MuserkMusicFlag.
            IAssetDbQuery assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
            List<uint> dbObjectList = assetDbQuery.Query("<AND><SELECT FIELD=\"DataType\" CONDITION=\"EQU\">2</SELECT><SELECT FIELD=\"Status\" CONDITION=\"TST\">00002000</SELECT></AND>");
            if (dbObjectList != null && dbObjectList.Count > 0)
            {
                MuserkTreeView.Visibility = Visibility.Visible;
                Muserk.Visibility = Visibility.Visible;
            }
            else
            {
                MuserkTreeView.Visibility = Visibility.Collapsed;
                Muserk.Visibility = Visibility.Collapsed;
            }

            // Registers the trees that AttachGroupTreesToUi fills from CE-group filters and clears
            // on each rebuild. A filter whose label matches none of these keys is not shown.
            treeViewItemMap.Add(StringTranslator.GetString("customFilterLabelEffectsToolTipCaptionString"), EffectTreeView);
            treeViewItemMap.Add(StringTranslator.GetString("customFilterLabelTransitionsToolTipCaptionString"), TransitionTreeView);
            treeViewItemMap.Add(StringTranslator.GetString("customFilterLabelSoundEffectsString"), SoundEffectsTreeView);
            treeViewItemMap.Add(StringTranslator.GetString("Titler.Titles"), TitleTreeView);
            treeViewItemMap.Add(StringTranslator.GetString("MNS.Montages"), MontageTreeView);
            treeViewItemMap.Add(StringTranslator.GetString("customFilterLabelSoundStageString"), SoundStageTreeView);
            treeViewItemMap.Add(StringTranslator.GetString("customFilterLabelTripleScoopMusicString"), TSMTreeView);
            treeViewItemMap.Add(StringTranslator.GetString("customFilterLabelMuserkMusic"), MuserkTreeView);
            treeViewItemMap.Add(StringTranslator.GetString("Braveren.RenroTia.Editors.DVDEditorNS.Menus"), DiscMenuTreeView);
            treeViewItemMap.Add(StringTranslator.GetString("customFilterLabelOverlayString"), OverlayTreeView);
            
            treeTab.SelectedIndex = 0;

            // The timer starts disabled and is switched on and off only through the IsPopUpOpened
            // setter.
            _isMouseInPopupContentTimer = new DispatcherTimer();
            _isMouseInPopupContentTimer.Interval = new TimeSpan(500);
            _isMouseInPopupContentTimer.Tick += OnMouseInPopupContentTick;
            _isMouseInPopupContentTimer.IsEnabled = false;
        }

        /// <summary>
        /// Leaves the popup open if the pointer is over the tab control, over the new-project menu
        /// while its popup is open, or over the popupContent grid from the tab control template
        /// while the popup is open. Otherwise it closes the popup, restores the tab that was
        /// selected before the hover (only when not pinned), and ends the hover.
        /// </summary>
        private void OnMouseInPopupContentTick(object sender, EventArgs e)
        {
            // Rect built from RenderSize starts at (0,0), and Mouse.GetPosition returns
            // coordinates relative to the same element, so Contains tests whether the pointer lies
            // within that element's own bounds.
            Rect treeTabBound = new Rect(treeTab.RenderSize);
            if (treeTabBound.Contains(Mouse.GetPosition(treeTab)))
            {
                return;
            }

            Rect cebuttonPopupMenuBound = new Rect(newProjectMenu.RenderSize);
            if (newProjectButtonPopup.IsOpen)
            {
                if (cebuttonPopupMenuBound.Contains(Mouse.GetPosition(newProjectMenu)))
                {
                    return;
                }
            }
            if (IsPopUpOpened)
            {
                Grid popup = treeTab.Template.FindName("popupContent", treeTab) as Grid;
                Rect popupBound = new Rect(popup.RenderSize);
                if (popupBound.Contains(Mouse.GetPosition(popup)))
                {
                    return;
                }
            }
            // Closing first also disables this timer through the IsPopUpOpened setter, so it stops
            // ticking after this pass.
            IsPopUpOpened = false;
            if (!IsPinnedPanel)
            {
                if (_lastSelectedIndex != -1)
                {
                    treeTab.SelectedIndex = _lastSelectedIndex;
                }
            }
            // Resetting both fields lets the next mouse-enter record a fresh tab index to restore.
            _isInTreeTab = false;
            _lastSelectedIndex = -1;
        }

        /// <summary>
        /// Detaches from the previous NestedLibraryModel and NavigationModel before reading the new
        /// DataContext. If the new value is not a RichLibraryModel it returns there, and the old
        /// models no longer reach this panel.
        /// </summary>
        private void OnDataContextChanged(object sender, EventArgs e)
        {
            if (_richLibModel != null && _richLibModel.NestedLibraryModel != null)
            {
                _richLibModel.NestedLibraryModel.UpdateNavigationTab -= UpdateTreeTab;
            }
            if (this.NavigationModel != null)
            {
                this.NavigationModel.PropertyChanged -= OnNavigationModelPropertyChanged;
                this.NavigationModel.TreeModelsUpdated -= OnNavigationModelGroupTreesUpdated;
            }
            _richLibModel = this.DataContext as RichLibraryModel;
            if (_richLibModel == null)
            {
                return;
            }

            this.NavigationModel = _richLibModel.NavigationModel;

            // Removing before adding keeps exactly one subscription when the same model is
            // assigned again.
            this.NavigationModel.PropertyChanged -= OnNavigationModelPropertyChanged;
            this.NavigationModel.PropertyChanged += OnNavigationModelPropertyChanged;
            this.NavigationModel.TreeModelsUpdated -= OnNavigationModelGroupTreesUpdated;
            this.NavigationModel.TreeModelsUpdated += OnNavigationModelGroupTreesUpdated;
            _richLibModel.NestedLibraryModel.UpdateNavigationTab -= UpdateTreeTab;
            _richLibModel.NestedLibraryModel.UpdateNavigationTab += UpdateTreeTab;
            // _libraryModel must be set before AttachGroupTreesToUi, which reads its
            // CustomFilters.
            _libraryModel = _richLibModel.LibraryModel;
            AttachGroupTreesToUi();
        }

        /// <summary>
        /// Passes the Name of the selected TabItem to the NavigationModel; does nothing if no tab
        /// is selected or no model is set.
        /// </summary>
        private void UpdateLibraryfilterFromTabSelection()
        {
            TabItem selectedTab = treeTab.SelectedItem as TabItem;
            if (selectedTab != null)
            {
                if (NavigationModel != null)
                {
                    this.NavigationModel.UpdateLibraryfilterFromTabSelection(selectedTab.Name);
                }
            }
        }

        /// <summary>
        /// Selects the tab for a database object. It starts from the registered type name and, for
        /// file assets, replaces it with a flag-specific name tested in fixed order (sound effects,
        /// then TSM, then Muserk), so only the first matching flag counts. Any tab whose Name
        /// contains that name, ignoring case, is selected, so with several matches the last one
        /// selected stays selected. For example, a file asset with only the TripleScoopMusicFlag
        /// bit set looks for "tsm" in the tab names.
        /// </summary>
        private void UpdateTreeTab(IDbObject dbo)
        {
            string type = _assetTypeRegistry.GetTypeNameById(dbo.Record.AssetType);
            if (_assetTypeRegistry.IsFileAsset(dbo.Record.AssetType) && ((dbo.Record.StatusFlags & SoundEffectsFlag) != 0))
            {
                type = "SoundEffects";
            }
            else if (_assetTypeRegistry.IsFileAsset(dbo.Record.AssetType) && ((dbo.Record.StatusFlags & TripleScoopMusicFlag) != 0))
            {
                type = "TSM";
            }
            else if (_assetTypeRegistry.IsFileAsset(dbo.Record.AssetType) && ((dbo.Record.StatusFlags & MuserkMusicFlag) != 0))
            {
                type = "Muserk";
            }

            foreach (TabItem tab in treeTab.Items)
            {
                if (tab.Name.ToLower().Contains(type.ToLower()))
                {
                    tab.IsSelected = true;
                }
            }
        }

        private void OnNavigationModelGroupTreesUpdated(object sender, EventArgs e)
        {
            AttachGroupTreesToUi();
        }

        /// <summary>
        /// Rebuilds every tree from scratch. It adds the four fixed media trees (Picture, Video,
        /// Audio, MissingMedia) to LibraryMediaTreeView in that order, then empties the project
        /// tree and all mapped category trees. It refills them with one pass over the custom
        /// filters for the project group and a second pass for the CE group.
        /// </summary>
        private void AttachGroupTreesToUi()
        {
            // Each tree name must resolve to a distinct model within one rebuild, because a model
            // reached twice makes _treeViews.Add throw.
            _treeViews.Clear();
            LibraryMediaTreeView.Items.Clear();

            // Only the picture tab and the missing-media tab get a linked tooltip with a caption
            // and a help link; video and audio pass null.
            string toolTipphotosSubCategoryTooltipString = StringTranslator.GetString("NavigationPanel.photosSubCategoryTooltipString");
            ILinkedToolTip tooltipPhotoExample = ClassTypeImplementingInterface.CreateInstance<ILinkedToolTip>();
            tooltipPhotoExample.LinkedTooltipContent = toolTipphotosSubCategoryTooltipString;
            tooltipPhotoExample.LinkedTooltipMediaCaption = StringTranslator.GetString("HelpTool.LinkedInfotips.Link1_Caption");
            tooltipPhotoExample.LinkedTooltipMediaLink = StringTranslator.GetString("HelpTool.LinkedInfotips.Lesson_17_1.Link");

            CustomFilterUiHints tabPicture = new CustomFilterUiHints(
                                          StringTranslator.GetString("NavigationPanel.photosSubCategoryString"),
                                          "Skin_Image_Geometry",
                                          null,
                                          toolTipphotosSubCategoryTooltipString,
                                          CustomFilterUiHints.MainGroup.MediaGroup,
                                          tooltipPhotoExample);
            AttachGroupTreeToUi("Picture", tabPicture, LibraryMediaTreeView);

            CustomFilterUiHints tabVideo = new CustomFilterUiHints(
                                          StringTranslator.GetString("NavigationPanel.videoSubCategoryString"),
                                          "Skin_Video_Geometry",
                                          null,
                                          StringTranslator.GetString("NavigationPanel.videoSubCategoryTooltipString"),
                                          CustomFilterUiHints.MainGroup.MediaGroup,
                                          null);
            AttachGroupTreeToUi("Video", tabVideo, LibraryMediaTreeView);

            CustomFilterUiHints tabAudio = new CustomFilterUiHints(
                                          StringTranslator.GetString("NavigationPanel.audioSubCategoryString"),
                                          "Skin_Music_Geometry",
                                          null,
                                          StringTranslator.GetString("NavigationPanel.audioSubCategoryTooltipString"),
                                          CustomFilterUiHints.MainGroup.MediaGroup,
                                          null);
            AttachGroupTreeToUi("Audio", tabAudio, LibraryMediaTreeView);



            ILinkedToolTip tooltipAPE02ChangeEditModeToolExample = ClassTypeImplementingInterface.CreateInstance<ILinkedToolTip>();
            tooltipAPE02ChangeEditModeToolExample.LinkedTooltipMediaCaption = StringTranslator.GetString("HelpTool.LinkedInfotips.Link1_Caption");
            tooltipAPE02ChangeEditModeToolExample.LinkedTooltipMediaLink = StringTranslator.GetString("HelpTool.LinkedInfotips.Lesson_06_2.Link");

            string tooltipYellowExclamationMarkMissingMediaFiles = StringTranslator.GetString("NavigationPanel.missingMediaSubCategoryTooltipString");
            CustomFilterUiHints tabMissingMedia = new CustomFilterUiHints(
                                            StringTranslator.GetString("NavigationPanel.missingMediaSubcategoryString"),
                                            "Skin_ExplanationMark2_Geometry",
                                            null,
                                            tooltipYellowExclamationMarkMissingMediaFiles,
                                            CustomFilterUiHints.MainGroup.MediaGroup,
                                            tooltipAPE02ChangeEditModeToolExample);
            AttachGroupTreeToUi("MissingMedia", tabMissingMedia, LibraryMediaTreeView);



            // Clearing the category trees here keeps repeated rebuilds from stacking duplicate
            // wrappers.
            ProjectsTreeView.Items.Clear();
            foreach (TreeView categoryTreeView in treeViewItemMap.Values)
            {
                categoryTreeView.Items.Clear();
            }

            // Filters without UiHints are skipped in both passes.
            foreach (CustomFilterDescription filterDescription in _libraryModel.CustomFilters)
            {
                if (filterDescription.UiHints != null)
                {
                    if (filterDescription.UiHints.ParentGroup == CustomFilterUiHints.MainGroup.ProjectGroup)
                    {
                        // Project-group filters are named by their first asset type only, and
                        // First throws if AssetTypes is empty. A set Muserk flag is checked after
                        // the TSM flag, so it wins when both bits are set.
                        string assetTypeName = _assetTypeRegistry.GetTypeNameById(filterDescription.AssetTypes.First());
                        if ((filterDescription.RecordFlags & TripleScoopMusicFlag) != 0)
                        {
                            assetTypeName = GetTripleScoopMusicTypeNames();
                        }
                        if ((filterDescription.RecordFlags & MuserkMusicFlag) != 0)
                        {
                            assetTypeName = GetMuserkMusicTypeNames();
                        }
                        AttachGroupTreeToUi(assetTypeName, filterDescription.UiHints, ProjectsTreeView);
                    }
                }
            }

            // CE-group tree names are "CE" followed by every asset type name joined with no
            // separator, so types named "A" and "B" give "CEAB". The TSM and Muserk flags replace
            // the whole joined name, as in the project pass.
            foreach (CustomFilterDescription filterDescription in _libraryModel.CustomFilters)
            {
                if (filterDescription.UiHints != null)
                {
                    if (filterDescription.UiHints.ParentGroup == CustomFilterUiHints.MainGroup.CEGroup)
                    {
                        string assetTypeNames = String.Join("", filterDescription.AssetTypes.Select(assetId => _assetTypeRegistry.GetTypeNameById(assetId)).ToArray());
                        if ((filterDescription.RecordFlags & TripleScoopMusicFlag) != 0)
                        {
                            assetTypeNames = GetTripleScoopMusicTypeNames();
                        }

                        if ((filterDescription.RecordFlags & MuserkMusicFlag) != 0)
                        {
                            assetTypeNames = GetMuserkMusicTypeNames();
                        }

                        TreeView treeView = null;
                        // The filter's label picks the target tree from treeViewItemMap; when no
                        // key matches, the filter is skipped.
                        if (treeViewItemMap.TryGetValue(filterDescription.UiHints.Label, out treeView))
                        {
                            if (treeView != null)
                            {
                                AttachGroupTreeToUi("CE" + assetTypeNames, filterDescription.UiHints, treeView);
                            }
                        }
                    }
                }
            }
        }

        private string GetMuserkMusicTypeNames()
        {
            return "MuserkMusic";
        }

        private string GetTripleScoopMusicTypeNames()
        {
            return "TripleScoopMusic";
        }

        /// <summary>
        ///     Occurs when this object is laid out, rendered, and ready for interaction.
        /// </summary>
        /// <param name="sender">Source of the event. </param>
        /// <param name="e">Event data associated with loaded event. </param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Registration is deferred until a library model exists, so a Loaded event that comes
            // before the DataContext registers nothing.
            if (_libraryModel == null)
            {
                return;
            }

            if (_isLoaded)
            {
                return;
            }
            _isLoaded = true;

            // catch all clicks, especially those of tag checkboxes in the tag editors. 
            AddHandler(Mouse.MouseDownEvent, new RoutedEventHandler(OnCatchAllClicks), true);

            // Passing true as the last argument lets the handler run even when a child has already
            // marked MouseEnter as handled.
            treeTab.AddHandler(TabControl.MouseEnterEvent, new MouseEventHandler(OntreeTabMouseEnter), true);

            // The subscription lets EnabledAuthoringMode raise change notifications; without a
            // desktop service the property stays false.
            var desktop = PublicInterface.Get<IDesktop>();
            if (desktop != null)
            {
                desktop.AuthoringModeModel.PropertyChanged += AuthoringModeModelPropertyChanged;
            }
        }

        /// <summary>
        /// Returns false when the panel is not inside a window, so hover handling is skipped while
        /// detached.
        /// </summary>
        private bool isWindowActive()
        {
            Window window = Window.GetWindow(this);
            if (window != null)
            {
                return window.IsActive;
            }

            return false;
        }

        /// <summary>
        /// When not pinned, the popup opens on entering the tab control. The index is recorded only
        /// on the first enter of a hover, so a later enter does not overwrite the tab to restore.
        /// </summary>
        private void OntreeTabMouseEnter(object sender, MouseEventArgs e)
        {
            if (!isWindowActive())
            {
                return;
            }

            if (!IsPinnedPanel)
            {
                IsPopUpOpened = true;
            }
            if (!_isInTreeTab)
            {
                _lastSelectedIndex = treeTab.SelectedIndex;
            }
            _isInTreeTab = true;
        }

        /// <summary>
        /// When not pinned, hovering a tab header switches to that tab and records the pre-hover
        /// tab only on the first enter.
        /// </summary>
        private void HandleTabItemMouseEnter(object sender, MouseEventArgs e)
        {
            if (!isWindowActive())
            {
                return;
            }

            if (!IsPinnedPanel)
            {
                
                if (!_isInTreeTab)
                {
                    _lastSelectedIndex = treeTab.SelectedIndex;
                }
                TabItem item = sender as TabItem;
                if (item != null)
                {
                    // Resetting to -1 first forces a selection change even when the hovered tab is
                    // already selected. The tab's TabIndex is used as its position, so each tab's
                    // TabIndex must equal its index in the tab control.
                    treeTab.SelectedIndex = -1;
                    treeTab.SelectedIndex = item.TabIndex;
                }
            }
            _isInTreeTab = true;
        }

        /// <summary>
        /// A click on a tab makes it the tab to keep, so the timer restores it instead of the
        /// pre-hover tab, and the library filter follows the clicked tab.
        /// </summary>
        private void HandleTabItemMouseUp(object sender, MouseEventArgs e)
        {
            _lastSelectedIndex = treeTab.SelectedIndex;
            if (!IsPinnedPanel)
            {
                IsPopUpOpened = true;

            }
            UpdateLibraryfilterFromTabSelection();
        }

        /// <summary>
        /// Besides notifying bindings, each change switches the polling timer, so the timer runs
        /// only while the popup is open.
        /// </summary>
        public bool IsPopUpOpened
        {
            get
            {
                return _isPopUpOpend;
            }
            set 
            {
                if(_isPopUpOpend != value)
                {
                    _isPopUpOpend = value;
                    NotifyPropertyChanged("IsPopUpOpened");
                    if (_isPopUpOpend)
                    {
                        _isMouseInPopupContentTimer.IsEnabled = true;
                    }
                    else
                    {
                        _isMouseInPopupContentTimer.IsEnabled = false;
                    }
                }
                
            }
        }

        /// <summary>
        ///     Occurs when the <see cref="T:System.Windows.FrameworkElement" /> has been removed from an object tree.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event data associated with loaded event.</param>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Mirrors OnLoaded, whose handler was also added only when a library model existed.
            if (_libraryModel == null)
            {
                return;
            }

            // A new delegate built for the same method and the same instance compares equal, so
            // this removes the handler that OnLoaded added.
            RemoveHandler(Mouse.MouseDownEvent, new RoutedEventHandler(OnCatchAllClicks));

            _isLoaded = false;
        }

        /// <summary>Clicked on something. </summary>
        /// <param name="sender">Source of the event. </param>
        /// <param name="e">Event data associated with this event. </param>
        private void OnCatchAllClicks(object sender, RoutedEventArgs e)
        {
            // TabSelectionChanged is raised for every mouse-down, before and regardless of the
            // check-box test below.
            RaiseEvent(new RoutedEventArgs(TabSelectionChangedEvent, this));
            // Continues only for a click inside a GroupCheckBox bound to this panel's library
            // model, or inside a TagSelectCheckBox; any other click returns here.
            GroupCheckBox checkbox = VisualTree.FindAssignableParent<GroupCheckBox>(e.OriginalSource as DependencyObject);
            if (checkbox == null || checkbox.SelectionGroup != _libraryModel)
            {
                TagSelectCheckBox tagCheckbox = VisualTree.FindAssignableParent<TagSelectCheckBox>(e.OriginalSource as DependencyObject);
                if (tagCheckbox == null)
                    return;
            }

            // The clicked tab becomes the one the timer restores after the hover.
            _lastSelectedIndex = treeTab.SelectedIndex;
            RaiseEvent(new RoutedEventArgs(GroupTreeItemClickedEvent));
        }

        /// <summary>
        /// Looks up the named tree and does nothing if the NavigationModel has none. The tree gets
        /// the UI dispatcher and a view built with the given hints; the view element is added
        /// directly to the panel's children, and the work runs inside a GBMess scope labeled with
        /// the tree name.
        /// </summary>
        private void AttachGroupTreeToUi(string treeName, CustomFilterUiHints uiHints, StackPanel panel)
        {
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, string.Format("NavigationPanel.AttachGroupTreeToUi({0})", treeName)))
            {
                GroupTreeModel treeModel = NavigationModel.FindTree(treeName);
                if (treeModel == null)
                {
                    return;
                }

                ((Model)treeModel).PropertyChanged += OnGroupTreePropertyChanged;
                treeModel.UiDispatcher = Dispatcher;
                IView view = ModelViewManager.GetView(treeModel, new MvViewHint(default(MvExpertLevel), uiHints));
                panel.Children.Add(view.UIElement);
                _treeViews.Add(treeModel, view);
            }
        }

        /// <summary>
        /// Same as the StackPanel overload without the GBMess scope, except that the view element
        /// is wrapped in a TreeViewItem named after the tree.
        /// </summary>
        private void AttachGroupTreeToUi(string treeName, CustomFilterUiHints uiHints, ItemsControl panel)
        {
            GroupTreeModel treeModel = NavigationModel.FindTree(treeName);
            if (treeModel == null)
            {
                return;
            }

            ((Model)treeModel).PropertyChanged += OnGroupTreePropertyChanged;
            treeModel.UiDispatcher = Dispatcher;
            IView view = ModelViewManager.GetView(treeModel, new MvViewHint(default(MvExpertLevel), uiHints));
            AddSubTreeViewItem(panel, treeName, view.UIElement, new TreeViewItem());
            _treeViews.Add(treeModel, view);
        }

        /// <summary>
        /// The wrapper is not focusable, so keyboard focus can go to the hosted content.
        /// </summary>
        private void AddSubTreeViewItem(ItemsControl panel, string treeName, UIElement content, TreeViewItem subItem)
        {
            subItem.Name = "tviwrapper_" + treeName;
            subItem.Focusable = false;
            subItem.Header = content;
            panel.Items.Add(subItem);
        }

        /// <summary>Triggered when GroupTreePropertyChanged.</summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event data associated with the event.</param>
        private void OnGroupTreePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a non-empty selection updates the label. Selecting the root node shows the
            // translated "all" string as the sub-category, and any other node shows its
            // DisplayName. The label and icon come from the hints stored with the tree's view, so
            // the sender must be a tree attached in the current rebuild.
            if (e.PropertyName == "SelectedGroups")
            {
                GroupTreeModel model = sender as GroupTreeModel;
                if (model.SelectedGroups != null && model.SelectedGroups.Count > 0)
                {
                    NavigationModel.ClearMainCategory();
                    string subCategory;
                    GroupTreeNode groupTreeItem = model.SelectedNode;
                    if (groupTreeItem.Parent == null)
                    {
                        subCategory = StringTranslator.GetString("navHeaderCategoryAllString");
                    }
                    else
                    {
                        subCategory = groupTreeItem.DisplayName;
                    }

                    CustomFilterUiHints uiHints = _treeViews[model].MvViewHint.config as CustomFilterUiHints;
                    NavigationModel.UpdateCurrentSelectionLabel(uiHints.Label, subCategory, uiHints.IconGeometryResourceKey, uiHints.ParentGroup.ToString());
                }
            }
        }

        /// <summary>
        /// Pasting takes effect only when the project-bins content is a
        /// ProjectBinTagEditorViewControl.
        /// </summary>
        public void OnPaste(IDataObject dataObject)
        {
            ProjectBinTagEditorViewControl tagControl = _projectBinsControl as ProjectBinTagEditorViewControl;
            if (tagControl != null)
            {
                tagControl.OnPaste(dataObject);
            }
        }

        /// <summary>
        /// Only focus aimed at the project-bins tree itself is intercepted. It is moved to the
        /// first visible tag and marked handled, so the tree does not take focus itself.
        /// </summary>
        private void OnProjectBinHeaderPreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (e.Source == this.ProjectBinsTreeView)
            {
                ProjectBinTagEditorViewControl tagControl = _projectBinsControl as ProjectBinTagEditorViewControl;
                if (tagControl != null)
                {
                    tagControl.FocusFirstVisibleTag();
                }
                e.Handled = true;
            }
        }

        private void OnCreateNewMovieProject(object sender, RoutedEventArgs e)
        {
            ICommand cmd = CommandRegistry.GetActiveModelCommand("MovieEditor.New");
            CreateNewProject(cmd);
        }

        private void OnCreateNewDVDProject(object sender, RoutedEventArgs e)
        {
            ICommand cmd = CommandRegistry.GetActiveModelCommand("DVDEditor.New");
            CreateNewProject(cmd);
        }

        /// <summary>
        /// GroupTreeItemClicked is raised even when the command lookup returned null and nothing
        /// was executed.
        /// </summary>
        private void CreateNewProject(ICommand cmd)
        {
            if (cmd != null)
            {
                cmd.Execute(null);
            }

            RaiseEvent(new RoutedEventArgs(GroupTreeItemClickedEvent));
        }


        #region button toolbar

        // QKImport
        private void OnQuickImportClicked(object sender, RoutedEventArgs e)
        {
            // The import targets the first project bin of the current view filter, uses that
            // filter's media type mask, and tags imports as project-bin items. It runs only if
            // CanExecute accepts these parameters.
            RemoteModelCommand cmd = new RemoteModelCommand();
            cmd.RemoteCommandName = "Import.Quick";

            // on skeleton, it is the first bin of projectbins
            string firstProjectBinName = _libraryModel.CurrentViewFilter.GetFirstProjectBinName();

            AssetTypeSet assetTypeSet = _libraryModel.CurrentViewFilter.MediaTypeMask;

            ImportCommandParameters importParameters = new ImportCommandParameters();
            importParameters.AssetTypes = assetTypeSet;
            importParameters.TargetCollection = firstProjectBinName;
            importParameters.SystemTagsClassType = SystemTagsClass.ProjectBin;

            if (cmd.CanExecute(importParameters))
            {
                cmd.Execute(importParameters);
            }
        }

        #endregion

        private void control_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void control_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Toggling goes through the setter, which closes the popup when pinning and saves the
            // new value.
            IsPinnedPanel = !IsPinnedPanel;
        }

        /// <summary>
        /// Any change on the authoring-mode model is reported as a change of EnabledAuthoringMode,
        /// which is computed again on each read.
        /// </summary>
        private void AuthoringModeModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("EnabledAuthoringMode");
        }

        /// <summary>
        /// False when there is no desktop service or it has no authoring-mode model.
        /// </summary>
        public bool EnabledAuthoringMode
        {
            get
            {
                IDesktop desktop = PublicInterface.Get<IDesktop>();
                if (desktop == null || desktop.AuthoringModeModel == null)
                {
                    return false;
                }

                return desktop.AuthoringModeModel.EnabledAuthoringMode;
            }
        }

        private void NewProjectButton_Click(object sender, RoutedEventArgs e)
        {
            // Only opens the popup; the menu closes through the popup itself, and its bounds keep
            // the hover popup open while it is shown.
            newProjectButtonPopup.IsOpen = true;
        }

        /// <summary>
        /// Opens the new-bin dialog only when the project-bins content is a
        /// ProjectBinTagEditorViewControl whose DataContext is a TagEditorModel. The dialog is
        /// placed at 30 units right of the new-project button's origin, converted to normalized
        /// screen coordinates.
        /// </summary>
        private void MenuItem_CreateProjectBin_Click(object sender, RoutedEventArgs e)
        {
            ProjectBinTagEditorViewControl tagControl = _projectBinsControl as ProjectBinTagEditorViewControl;
            TagEditorModel model = null;
            if (tagControl != null)
            {
                model = tagControl.DataContext as TagEditorModel;
            }

            if (model != null)
            {
                LibraryProjectBinsConnector.CreateNewProjectBinDialog(StringTranslator.GetString("newProjectBinWindowTitleString"),
                    model,
                    Screen.PointToNormalizedScreen(CreateNewProjectButton, new Point(30, 0)), null);
            }
        }
    }
}
