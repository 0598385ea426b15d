/*
 * Wraps a media library model in a drop-down panel that lets the user pick assets and reports the
 * picks to ancestors through two bubbling routed events. DropDownAssetType chooses the mode. Media
 * and Title show the vertical view filtered by a panel source: photo, video, overlays, title or a
 * project bin. Other modes show the horizontal view, narrowed by effect categories loaded from
 * XAML resources. DropDown opens the panel and applies the current filter; in effect modes, taps
 * raise BrowserItemApply and debounced hovers raise BrowserItemHover. While loaded, the control
 * follows asset database changes to keep the project bin list and the category tree current.
 */
using System;
using Braveren.RenroTia.Api;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia.AssetDb;
using System.Windows.Threading;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// DropDownAssetLibrary.xaml 的交互逻辑
    /// </summary>
    public partial class DropDownAssetLibrary : UserControl, INotifyPropertyChanged
    {
        #region Member Variables
        /// <summary>
        /// Created on the first HoverRecord change in an effect mode and restarted on each later
        /// one, so a hover is reported only after the pointer settles for 250 ms.
        /// </summary>
        private DispatcherTimer _hoverTimer;
        /// <summary>
        /// Command handed to the effect category collection in RebuildLibCategories; it runs
        /// SelectCategoryCommandExecute, which toggles a category by its path string.
        /// </summary>
        private readonly StateModelCommand _SelectCategoryCommand;
        private FxCategoriesCollection _Categories;//per fx category

        /// <summary>
        /// Bound list of project bin names; RefreshProjectBins renames, appends and trims items in
        /// place instead of replacing the collection.
        /// </summary>
        private ObservableCollection<AssetCategoryStruct> _projectBins = new ObservableCollection<AssetCategoryStruct>();
        /// <summary>
        /// Name of the bin last passed to PanelSourceCommand_ProjectBins; it is read only when the
        /// panel source is ProjectBins, where it is spliced into the tag filter.
        /// </summary>
        private string _curProjectBin = null;

        /// <summary>
        /// Library model behind both views; every filter, sort and display setting in this control
        /// is written to it, and its events drive tap, hover and selection handling.
        /// </summary>
        private Api.IMediaLibraryModel M_Lib = null;
        /// <summary>
        /// Vertical view of M_Lib, shown in the Media and Title modes.
        /// </summary>
        private IView M_LibVerView = null;
        /// <summary>
        /// Horizontal view of M_Lib, shown in every mode other than Media and Title.
        /// </summary>
        private IView M_LibHorView = null;

        private readonly StateModelCommand _panelSourceSelectCommand = null;//quick select asset from specific assetlibrary category, for example video, picutre, and so on
        private PanelSourceLibraryState _panelSourceLibraryState;//current selected asset library category
        #endregion
        #region Dependency Property

        /// <summary>
        /// Whether the drop-down is open; no metadata is given, so it starts false. DropDown sets
        /// it true, and the close paths set it false only when AutoSetIsDropDownEnable is true.
        /// </summary>
        public static DependencyProperty IsDropDownEnableProperty =
          DependencyProperty.Register("IsDropDownEnable", typeof(bool), typeof(DropDownAssetLibrary));

        /// <summary>
        /// Chooses the library mode; the default is TitleMotion, and each change re-runs RefreshLib
        /// through OnDropDownAssetTypeChanged.
        /// </summary>
        public static DependencyProperty DropDownAssetTypeProperty =
         DependencyProperty.Register("DropDownAssetType", typeof(DropDownAssetType),
             typeof(DropDownAssetLibrary), new PropertyMetadata(DropDownAssetType.TitleMotion, OnDropDownAssetTypeChanged));

        /// <summary>
        /// When false, Hide and the Apply and Cancel buttons leave IsDropDownEnable alone, so the
        /// host decides when the panel closes.
        /// </summary>
        public static DependencyProperty AutoSetIsDropDownEnableProperty =
         DependencyProperty.Register("AutoSetIsDropDownEnable", typeof(bool),
             typeof(DropDownAssetLibrary), new PropertyMetadata(true));


        #endregion
        #region Routed Events

        /// <summary>
        /// Raised with the picked objects when an effect item is tapped or when Apply is pressed
        /// with a selection.
        /// </summary>
        public static readonly RoutedEvent BrowserItemApplyEvent = EventManager.RegisterRoutedEvent("BrowserItemApply",
        RoutingStrategy.Bubble, typeof(BrowserItemExecuteEventHandler), typeof(DropDownAssetLibrary));
        /// <summary>
        /// Raised with the hovered object after the 250 ms hover delay; only effect modes raise it.
        /// </summary>
        public static readonly RoutedEvent BrowserItemHoverEvent = EventManager.RegisterRoutedEvent("BrowserItemHover",
        RoutingStrategy.Bubble, typeof(BrowserItemExecuteEventHandler), typeof(DropDownAssetLibrary));
        #endregion
        #region Rooted Event EventHandler
        /// <summary>
        /// Wrapper over the routed event; because the event bubbles, handlers on ancestor elements
        /// receive it as well.
        /// </summary>
        public event BrowserItemExecuteEventHandler BrowserItemApply
        {
            add { AddHandler(BrowserItemApplyEvent, value); }
            remove { RemoveHandler(BrowserItemApplyEvent, value); }
        }
        public event BrowserItemExecuteEventHandler BrowserItemHover
        {
            add { AddHandler(BrowserItemHoverEvent, value); }
            remove { RemoveHandler(BrowserItemHoverEvent, value); }
        }
        #endregion
        /// <summary>
        /// Effect category tree for the current effect mode, or null in Media and Title modes;
        /// assigning it raises PropertyChanged so bindings on it update.
        /// </summary>
        public FxCategoriesCollection Categories
        {
            get { return _Categories; }
            set
            {
                _Categories = value;
                OnPropertyChanged("Categories");
            }
        }
        public ICommand SelectCategoryCommand
        {
            get { return _SelectCategoryCommand; }
        }

        /// <summary>
        /// Active panel source; the setter raises PropertyChanged only on a real change, while
        /// ShowPanelAssetLibrary is notified separately by the filter methods.
        /// </summary>
        public PanelSourceLibraryState CurPanelSourceType
        {
            get { return _panelSourceLibraryState; }
            set
            {
                if (_panelSourceLibraryState != value)
                {
                    _panelSourceLibraryState = value;
                    OnPropertyChanged("CurPanelSourceType");
                }
            }
        }

        public ObservableCollection<AssetCategoryStruct> ProjectBins { get { return _projectBins; } }
        public ICommand PanelSourceSelectCommand { get { return _panelSourceSelectCommand; } }
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name, or does nothing when there are no
        /// subscribers.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion
        #region TitleAssetLibrary
        /// Root dependency property for DropDownAssetLibrary.IsDropDownEnable.  
        /// Root dependency property for DropDownAssetLibrary.AutoSetIsDropDownEnable.
        public bool IsDropDownEnable
        {
            get { return (bool)GetValue(IsDropDownEnableProperty); }
            set { SetValue(IsDropDownEnableProperty, value); }
        }

        /// Root dependency property DropDownAssetType
        public DropDownAssetType DropDownAssetType
        {
            get { return (DropDownAssetType)GetValue(DropDownAssetTypeProperty); }
            set { SetValue(DropDownAssetTypeProperty, value); }
        }

        public bool AutoSetIsDropDownEnable
        {
            get { return (bool)GetValue(AutoSetIsDropDownEnableProperty); }
            set { SetValue(AutoSetIsDropDownEnableProperty, value); }
        }

        /// <summary>
        /// Computed from CurPanelSourceType with no change event of its own;
        /// SetPanelSourceLibraryFilter and SetFXLibraryFilter raise its notification after they may
        /// have changed the state.
        /// </summary>
        public bool ShowPanelAssetLibrary
        {
            get
            {
                return CurPanelSourceType != PanelSourceLibraryState.None;
            }
        }

        /// <summary>
        /// Builds the commands, loads the markup, creates the library model and its two views, then
        /// calls RefreshLib once, because WPF does not run the DropDownAssetType change callback
        /// for the default value.
        /// </summary>
        public DropDownAssetLibrary()
        {
            // Both commands are assigned before InitializeComponent, so they already exist when
            // the markup loads.
            _panelSourceSelectCommand = new StateModelCommand(new ModelCommandExecute(PanelSourceSelectCommandExecute));
            _SelectCategoryCommand = new StateModelCommand(new ModelCommandExecute(SelectCategoryCommandExecute));
            InitializeComponent();
            Loaded += DropDownAssetLibrary_Loaded;
            Unloaded += DropDownAssetLibrary_Unloaded;

            // The model implementation is resolved at run time; when none is found, the settings,
            // event hookups and views below are skipped.
            M_Lib = ClassTypeImplementingInterface.CreateInstance<Api.IMediaLibraryModel>();
            if (M_Lib != null)
            {
                // Starts from fixed settings instead of stored ones: date grouping, thumbnails at
                // display size 64 and no item playback. RefreshLib and the filter methods later
                // override several of these per mode.
                M_Lib.UseStoredSettings = false;
                M_Lib.GroupKey = BrowserSortKey.Date;
                M_Lib.ItemDisplay = ItemDisplayStyle.Thumbnail;
                M_Lib.ItemDisplaySize = 64.0;
                M_Lib.IsItemPlayEnabled = false;

                // Initially only records with the Visible status flag are shown; the panel source
                // filter later drops this requirement.
                M_Lib.CurrentViewFilter.RequiredStatusFlags = DbRecordStatusFlags.Visible;

                M_Lib.BrowserItemTapped += Library_BrowserItemTapped;
                M_Lib.PropertyChanged += Library_PropertyChanged;
                M_Lib.BrowserItemExecute += Library_BrowserItemExecute;

                // Both views come from the view manager for the same model, so switching between
                // them in RefreshLib keeps one shared filter state.
                M_LibVerView = ModelViewManager.GetView(M_Lib, new MvViewHint(MvExpertLevel.Basic, "vertical"));
                if (M_LibVerView != null)
                {
                    // When the vertical view supports the media editor interface, its top control
                    // bar is turned off.
                    var view = M_LibVerView as Api.IMediaEditorView;
                    if (view != null)
                        view.TopControlType = MediaEditor_TopControlType.None;
                }

                M_LibHorView = ModelViewManager.GetView(M_Lib, new MvViewHint(MvExpertLevel.Basic, "horizontal"));
            }
            RefreshLib();
        }

        /// <summary>
        /// Property change callback; ignores objects of other types and otherwise reconfigures the
        /// control for the new mode.
        /// </summary>
        public static void OnDropDownAssetTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DropDownAssetLibrary dropDownAssetLibrary = d as DropDownAssetLibrary;
            if (dropDownAssetLibrary != null)
                dropDownAssetLibrary.RefreshLib();
        }

        /// <summary>
        /// Switches layout and filtering by mode. Media and Title get a star-sized second row, the
        /// vertical view and a panel source filter. Every other mode gets a 130-high row, the
        /// horizontal view, name-sorted grid items limited to the mode's asset type, and a rebuilt
        /// category tree.
        /// </summary>
        private void RefreshLib()
        {
            if (DropDownAssetType == DropDownAssetType.Media || DropDownAssetType == DropDownAssetType.Title)
            {
                secRow.Height = new GridLength(1, GridUnitType.Star);
                ucAssetLib.Child = M_LibVerView.UIElement;

                // Fix UI issue that asset library's panel may not have filter
                if (DropDownAssetType == DropDownAssetType.Media && CurPanelSourceType == PanelSourceLibraryState.None)
                {
                    CurPanelSourceType = PanelSourceLibraryState.Photo;
                }
                if (DropDownAssetType == DropDownAssetType.Title && CurPanelSourceType == PanelSourceLibraryState.None)
                {
                    CurPanelSourceType = PanelSourceLibraryState.Title;
                }

                SetPanelSourceLibraryFilter(CurPanelSourceType);
            }
            else if (DropDownAssetType != DropDownAssetType.Media)
            {
                secRow.Height = new GridLength(130);
                ucAssetLib.Child = M_LibHorView.UIElement;
                M_Lib.GroupKey = BrowserSortKey.None;
                M_Lib.SortKey = BrowserSortKey.Name;
                M_Lib.ItemDisplay = ItemDisplayStyle.Grid;
                M_Lib.ItemDisplayOptions = ItemDisplayOptions.ThumbnailNameWrapped;

                // GetAssetType yields a type id only for TitleMotion and TitleLooksPreset.
                uint? type = GetAssetType(DropDownAssetType);
                M_Lib.CurrentViewFilter.MediaTypeMask = new Api.AssetTypeSet(type.Value);
                // Alongside the type mask, the effect flags restrict the view to motion and look
                // effects.
                M_Lib.CurrentViewFilter.EffectFlags = DbEffectTypeFlags.Motion | DbEffectTypeFlags.Look;

                RebuildLibCategories();
            }
        }

        /// <summary>
        /// Removing before adding keeps a single subscription even when Loaded fires more than once
        /// for the same control; the bin list is then brought in line with the database.
        /// </summary>
        private void DropDownAssetLibrary_Loaded(object sender, RoutedEventArgs e)
        {
            IAssetDbQuery AssetDbQuery = PublicInterface.Get<IAssetDbQuery>();
            AssetDbQuery.AssetDbChanged -= AssetDbQuery_AssetDbChanged;
            AssetDbQuery.AssetDbChanged += new EventHandler<AssetDbChangedEventArgs>(AssetDbQuery_AssetDbChanged);
            RefreshProjectBins();
        }

        private void DropDownAssetLibrary_Unloaded(object sender, RoutedEventArgs e)
        {
            // Drops the subscription so the database stops calling into the unloaded control.
            IAssetDbQuery AssetDbQuery = PublicInterface.Get<IAssetDbQuery>();
            AssetDbQuery.AssetDbChanged -= AssetDbQuery_AssetDbChanged;
        }

        /// <summary>
        /// Ignores plain record and record-status changes. For other database changes, the bin list
        /// is refreshed at once and the category tree rebuild is queued on the application
        /// dispatcher.
        /// </summary>
        private void AssetDbQuery_AssetDbChanged(object sender, AssetDbChangedEventArgs e)
        {
            AssetDbChangedAction act = e.Action;
            if (act == AssetDbChangedAction.RecordChanged ||
                act == AssetDbChangedAction.RecordStatusChanged)
            {
                return;
            }
            RefreshProjectBins();
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                RebuildLibCategories();
            }));
        }

        /// <summary>
        /// Opens the drop-down. Media and Title reapply the panel source filter, replacing an empty
        /// state with Photo or Title; effect modes send the given path through the category toggle,
        /// the same as a category click.
        /// </summary>
        public void DropDown(string path)
        {
            if (DropDownAssetType == DropDownAssetType.Media)
            {
                if (CurPanelSourceType == PanelSourceLibraryState.None)
                {
                    CurPanelSourceType = PanelSourceLibraryState.Photo;
                }
                SetPanelSourceLibraryFilter(CurPanelSourceType);
            }
            else
            {
                if (DropDownAssetType == DropDownAssetType.Title)
                {
                    if (CurPanelSourceType == PanelSourceLibraryState.None)
                    {
                        CurPanelSourceType = PanelSourceLibraryState.Title;
                    }
                    SetPanelSourceLibraryFilter(CurPanelSourceType);
                }
                else
                {
                    SelectCategoryCommandExecute(path);
                }
            }

            IsDropDownEnable = true;
        }

        /// <summary>
        /// Closes the drop-down. In non-Media modes it first sends the active category's path back
        /// through the toggle command, or null when no category is active.
        /// </summary>
        public void Hide()
        {
            // Clear title asset library
            if (DropDownAssetType != DropDownAssetType.Media)
            {
                SelectCategoryCommandExecute(GetCurrentCategory());
            }

            if (AutoSetIsDropDownEnable)
                IsDropDownEnable = false;
        }

        /// <summary>
        /// Returns the Path of the first top-level category whose State is nonzero, or null when
        /// there are no categories or none has a nonzero State.
        /// </summary>
        private string GetCurrentCategory()
        {
            if (Categories == null)
            {
                return null;
            }

            foreach (EffectCategory category in Categories)
            {
                if (category.State != 0)
                {
                    return category.Path;
                }
            }

            return null;
        }

        /// <summary>
        /// Opens the project bin popup; picking an entry is handled in Ct_MouseUp.
        /// </summary>
        private void OnProjectBinsClick(object sender, RoutedEventArgs e)
        {
            PART_LevelPopup.IsOpen = true;
        }
        /// <summary>
        /// Closes the popup, then takes the clicked element's AssetCategoryStruct data context as
        /// the chosen bin; clicks on elements without one are ignored.
        /// </summary>
        private void Ct_MouseUp(object sender, MouseButtonEventArgs e)
        {
            PART_LevelPopup.IsOpen = false;

            FrameworkElement fe = sender as FrameworkElement;
            if (fe == null)
                return;
            AssetCategoryStruct cs = fe.DataContext as AssetCategoryStruct;
            if (cs == null)
                return;

            // Resetting to None first makes the toggle in PanelSourceCommand_ProjectBins always
            // land on ProjectBins, even when a bin is already shown; without it, picking a second
            // bin would switch the bin filter off.
            CurPanelSourceType = PanelSourceLibraryState.None;
            PanelSourceCommand_ProjectBins(cs.Name);
        }

        /// <summary>
        /// In effect modes a tap applies the item at once: BrowserItemApply is raised with only the
        /// tapped object, and the panel is hidden. Media and Title rely on the Apply button
        /// instead.
        /// </summary>
        private void Library_BrowserItemTapped(object sender, BrowserItemTappedEventArgs e)
        {
            if (DropDownAssetType == DropDownAssetType.Media || DropDownAssetType == DropDownAssetType.Title)
                return;

            BrowserItemExecuteEventArgs arg = new BrowserItemExecuteEventArgs(
                new List<IDbObject> { e.TappedDbObject }, string.Empty);
            arg.RoutedEvent = BrowserItemApplyEvent;
            this.RaiseEvent(arg);
            Hide();
        }

        /// <summary>
        /// Only HoverRecord changes matter. Each one restarts the timer, so a quick run of changes
        /// produces a single hover event 250 ms after the last of them.
        /// </summary>
        private void Library_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "HoverRecord":
                    if (DropDownAssetType == DropDownAssetType.Media || DropDownAssetType == DropDownAssetType.Title)
                        return;
                    if (_hoverTimer == null)
                    {
                        _hoverTimer = new DispatcherTimer(DispatcherPriority.Send, Application.Current.Dispatcher);
                        _hoverTimer.Interval = TimeSpan.FromMilliseconds(250);
                        _hoverTimer.Tick += OnHoverTimerUp;
                    }
                    _hoverTimer.Stop();
                    _hoverTimer.Start();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Stops the timer so it fires once per pause, then raises BrowserItemHover with the
        /// database object for the record hovered at tick time, not at the first change.
        /// </summary>
        private void OnHoverTimerUp(object sender, EventArgs e)
        {
            _hoverTimer.Stop();
            IAssetDbQuery asset = PublicInterface.Get<IAssetDbQuery>();
            BrowserItemExecuteEventArgs arg = new BrowserItemExecuteEventArgs(
                new List<IDbObject> { asset.GetDbObject(M_Lib.HoverRecord) }, string.Empty);
            arg.RoutedEvent = BrowserItemHoverEvent;
            this.RaiseEvent(arg);
        }

        private void Library_BrowserItemExecute(object sender, BrowserItemExecuteEventArgs e)
        {
        }

        /// <summary>
        /// Maps the command parameter to a panel source; non-string parameters and unknown strings
        /// change nothing. Example: "FirstBin" with bins [A, B] shows bin A, and with no bins it
        /// falls back to "Video".
        /// </summary>
        private void PanelSourceSelectCommandExecute(object Parameter)
        {
            string filterType = Parameter as string;
            if (filterType != null)
            {
                if (filterType == "Video")
                {
                    CurPanelSourceType = PanelSourceLibraryState.Video;
                    SetPanelSourceLibraryFilter(PanelSourceLibraryState.Video);
                }
                else if (filterType == "Photo")
                {
                    CurPanelSourceType = PanelSourceLibraryState.Photo;
                    SetPanelSourceLibraryFilter(PanelSourceLibraryState.Photo);
                }
                else if (filterType == "Overlays")
                {
                    CurPanelSourceType = PanelSourceLibraryState.Overlays;
                    SetPanelSourceLibraryFilter(PanelSourceLibraryState.Overlays);
                }
                else if (filterType == "FirstBin")
                {
                    if (_projectBins.Count > 0)
                    {
                        // Goes through the toggle without resetting the state, so when ProjectBins
                        // is already active this switches the panel source to None instead of
                        // showing the first bin.
                        PanelSourceCommand_ProjectBins(_projectBins[0].Name);
                    }
                    else
                    {
                        // There is no projectbin in this project. By default, go back to Video
                        PanelSourceSelectCommandExecute("Video");
                    }
                }
            }
        }

        /// <summary>
        /// Toggles between ProjectBins and None, stores the bin name either way, and reapplies the
        /// filter. Example: from Photo it becomes ProjectBins; from ProjectBins it becomes None,
        /// which applies the filter with a default-constructed type set.
        /// </summary>
        public void PanelSourceCommand_ProjectBins(string projectBinName)
        {
            CurPanelSourceType = (CurPanelSourceType == PanelSourceLibraryState.ProjectBins) ? PanelSourceLibraryState.None : PanelSourceLibraryState.ProjectBins;
            _curProjectBin = projectBinName;
            SetPanelSourceLibraryFilter(CurPanelSourceType);
        }

        /// <summary>
        /// Syncs _projectBins with the ProjectBin system tags by index. Example: items [A, B, C]
        /// and tags [X, Y] become [X, Y], with A and B renamed in place and C removed from index 2;
        /// tags [X, Y, Z, W] would rename three items and append W.
        /// </summary>
        private void RefreshProjectBins()
        {
            IAssetDbQuery asset = PublicInterface.Get<IAssetDbQuery>();
            List<string> systags = new List<string>(
                asset.GetSystemTags(SystemTagsClass.ProjectBin));
            if (systags == null)
            {
                _projectBins.Clear();
                return;
            }
            for (int i = 0; i < systags.Count; i++)
            {
                if (_projectBins.Count > i)
                {
                    _projectBins[i].Name = systags[i];
                }
                else
                {
                    _projectBins.Add(new AssetCategoryStruct { Name = systags[i] });
                }
            }
            // Keeps removing at index systags.Count, which is always the first surplus item, until
            // the counts match.
            while (_projectBins.Count > systags.Count)
            {
                _projectBins.RemoveAt(systags.Count);
            }
        }

        /// <summary>
        /// send picked asset to service
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnApplyBtnClick(object sender, RoutedEventArgs e)
        {
            // Apply with nothing selected does nothing and leaves the panel open.
            if (M_Lib.SelectedDbObjects == null || M_Lib.SelectedDbObjects.Count == 0)
                return;

            BrowserItemExecuteEventArgs arg = new BrowserItemExecuteEventArgs(
                M_Lib.SelectedDbObjects, string.Empty);
            arg.RoutedEvent = BrowserItemApplyEvent;
            this.RaiseEvent(arg);
            if (AutoSetIsDropDownEnable)
                IsDropDownEnable = false;
        }

        /// <summary>
        /// cancel picking asset from library 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCancelBtnClick(object sender, RoutedEventArgs e)
        {
            if (AutoSetIsDropDownEnable)
                IsDropDownEnable = false;
        }


        /// <summary>
        /// set the filter of asset library with asset flie type, video, picutre
        /// </summary>
        /// <param name="type">asset type: video, photo, and so on</param>
        private void SetPanelSourceLibraryFilter(PanelSourceLibraryState type)
        {
            // Base extended pattern, a status clause in the library's XML select syntax; panel
            // sources other than ProjectBins use it alone.
            var dbStatusFilter = "<SELECT FIELD=\"Status\" CONDITION=\"TNT\">00000001</SELECT>";
            string projectBin = String.Empty;
            Api.AssetTypeSet assetFilter = new Api.AssetTypeSet();
            if (type == PanelSourceLibraryState.Video)
            {
                assetFilter = new Api.AssetTypeSet(AssetDbHelper.GetTypeId("Video"));
            }
            else if (type == PanelSourceLibraryState.Photo)
            {
                assetFilter = new Api.AssetTypeSet(AssetDbHelper.GetTypeId("Picture"));
            }
            else if (type == PanelSourceLibraryState.ProjectBins)//select asset from project bins
            {
                projectBin = _curProjectBin;
                // Splits the CDATA section at each "]]>" so that a bin name containing that
                // sequence cannot end it early; for example a]]>b becomes a]]]]><![CDATA[>b, which
                // still reads back as a]]>b.
                string binName = _curProjectBin == null ? null : _curProjectBin.Replace("]]>", "]]]]><![CDATA[>");
                // The bin tag clause is placed in front of the status clause, and a bin shows both
                // videos and pictures.
                var binFilter = "<SELECT FIELD=\"Tag\" CONDITION=\"EQU\"><![CDATA[systag:bin:" + binName + "]]></SELECT>";
                dbStatusFilter = binFilter + dbStatusFilter;
                assetFilter = new Api.AssetTypeSet(AssetDbHelper.GetTypeId("Video"),
                    AssetDbHelper.GetTypeId("Picture"));
            }
            else if (type == PanelSourceLibraryState.Title)
            {
                assetFilter = new Api.AssetTypeSet(AssetDbHelper.GetTypeId("Title"),
                    AssetDbHelper.GetTypeId("TitleProject"));
                // Title mode also turns on the IsIgnoreTitle3D option of the shared view filter.
                M_Lib.CurrentViewFilter.IsIgnoreTitle3D = true;
            }
            else if (type == PanelSourceLibraryState.Overlays)
            {
                assetFilter = new Api.AssetTypeSet(AssetDbHelper.GetTypeId("Overlays"));
            }

            // Every source ends with the same steps: the bin name (empty unless ProjectBins), the
            // extended pattern, a cleared search pattern, name sorting, the type mask and no
            // required status flags, followed by an immediate view update.
            M_Lib.CurMaskSelectProjectBin = projectBin;
            M_Lib.CurrentViewFilter.ExtendPattern = dbStatusFilter;
            M_Lib.CurrentViewFilter.SearchPattern = string.Empty;
            M_Lib.ItemDisplayOptions = ItemDisplayOptions.ThumbnailNameWrapped;
            M_Lib.SortKey = BrowserSortKey.Name;
            M_Lib.CurrentViewFilter.MediaTypeMask = assetFilter;
            M_Lib.CurrentViewFilter.RequiredStatusFlags = DbRecordStatusFlags.None;
            M_Lib.IsUpdateViewEnabled = true;
            M_Lib.UpdateDbViewImmediate();
            OnPropertyChanged("ShowPanelAssetLibrary");
        }
        #endregion
        #region Effect Asset Library
        /// <summary>
        /// Returns quietly before categories exist. Otherwise it toggles the category by path and
        /// applies whatever SelectedSubCategory the collection reports afterwards, which may be
        /// null.
        /// </summary>
        private void SelectCategoryCommandExecute(object Parameter)
        {
            if (Categories == null)
            {
                return;
            }

            Categories.ToggleSubCategory(Parameter as string);
            SetFXLibraryFilter(Categories.SelectedSubCategory);
        }

        /// <summary>
        /// Turns the chosen category into a search pattern on the shared filter, and choosing the
        /// category already applied clears it again. Null clears the search pattern and sets the
        /// panel source to None.
        /// </summary>
        public void SetFXLibraryFilter(EffectCategory effectCategory)
        {
            if (effectCategory == null)
            {
                M_Lib.CurrentViewFilter.SearchPattern = null;
                CurPanelSourceType = PanelSourceLibraryState.None;
            }
            else
            {
                // Filter and Transition categories follow the chain of selected sub-categories
                // down to the deepest one, then match that path and everything beneath it.
                if (effectCategory.AssetType == AssetDbHelper.GetTypeId("Filter")
                    || effectCategory.AssetType == AssetDbHelper.GetTypeId("Transition"))//Pull from "effectgroup" effect category menu, use "effectgroup:" filter
                {
                    string category = effectCategory.Path;
                    EffectCategory subCategory = effectCategory;
                    while (subCategory != null && subCategory.SelectedSubCategory != null && subCategory.IsSubCategorySelected)
                    {
                        subCategory = subCategory.SelectedSubCategory;
                        category = subCategory.Path;
                    }
                    // Example: category Blur with selected sub-category Blur/Soft gives
                    // "effectgroup:exact:Blur/Soft" OR "effectgroup:starts:Blur/Soft/"; the
                    // trailing slash keeps Blur/Softer from matching.
                    string categoryFilter = "\"effectgroup:exact:" + category + "\"" +
                        " OR \"effectgroup:starts:" + category + "/\"";
                    // Choosing the same path again, or a category with no path, recurses with null
                    // to clear the search.
                    if (categoryFilter == M_Lib.CurrentViewFilter.SearchPattern || string.IsNullOrEmpty(category))
                    {
                        SetFXLibraryFilter(null);
                    }
                    else
                    {
                        M_Lib.CurrentViewFilter.SearchPattern = categoryFilter;

                        M_Lib.ItemDisplayOptions = ItemDisplayOptions.ThumbnailNameWrapped;
                        M_Lib.SortKey = BrowserSortKey.Name;
                        M_Lib.CurrentViewFilter.MediaTypeMask = new Api.AssetTypeSet(AssetDbHelper.GetTypeId("Filter"));
                        M_Lib.CurrentViewFilter.RequiredStatusFlags = DbRecordStatusFlags.Visible;
                    }
                    // This branch returns without calling UpdateDbViewImmediate; the
                    // ShowPanelAssetLibrary notification is raised only through the recursive null
                    // call.
                    return;
                }
                else if (effectCategory.AssetType == AssetDbHelper.GetTypeId(TitleEditorAssetTypes.TitleMotion))
                {
                    string categoryFilter = "\"effectgroup:exact:" + effectCategory.Path + "\"";
                    if (categoryFilter == M_Lib.CurrentViewFilter.SearchPattern)
                    {
                        M_Lib.CurrentViewFilter.SearchPattern = string.Empty;
                    }
                    else
                    {
                        M_Lib.CurrentViewFilter.SearchPattern = categoryFilter;
                    }

                    M_Lib.ItemDisplayOptions = ItemDisplayOptions.ThumbnailView;
                    M_Lib.SortKey = BrowserSortKey.None;
                    M_Lib.CurrentViewFilter.MediaTypeMask = new Api.AssetTypeSet(AssetDbHelper.GetTypeId(TitleEditorAssetTypes.TitleMotion));
                    M_Lib.CurrentViewFilter.RequiredStatusFlags = DbRecordStatusFlags.None;
                    CurPanelSourceType = (M_Lib.CurrentViewFilter.SearchPattern == string.Empty) ? PanelSourceLibraryState.None : PanelSourceLibraryState.TitleMotion;
                }
                else if (effectCategory.AssetType == AssetDbHelper.GetTypeId(TitleEditorAssetTypes.TitleLook))
                {
                    string categoryFilter = "\"effectgroup:exact:" + effectCategory.Path + "\"";
                    if (categoryFilter == M_Lib.CurrentViewFilter.SearchPattern)
                    {
                        M_Lib.CurrentViewFilter.SearchPattern = string.Empty;
                    }
                    else
                    {
                        M_Lib.CurrentViewFilter.SearchPattern = categoryFilter;
                    }

                    M_Lib.ItemDisplayOptions = ItemDisplayOptions.ThumbnailView;
                    M_Lib.SortKey = BrowserSortKey.None;
                    M_Lib.CurrentViewFilter.MediaTypeMask = new Api.AssetTypeSet(AssetDbHelper.GetTypeId(TitleEditorAssetTypes.TitleLook));
                    M_Lib.CurrentViewFilter.RequiredStatusFlags = DbRecordStatusFlags.None;
                    CurPanelSourceType = (M_Lib.CurrentViewFilter.SearchPattern == string.Empty) ? PanelSourceLibraryState.None : PanelSourceLibraryState.TitleMotion;
                }

                // Enables updates and refreshes the view for the title branches, and for
                // categories of any other type, whose filter settings are left unchanged.
                M_Lib.IsUpdateViewEnabled = true;
                M_Lib.UpdateDbViewImmediate();
            }

            OnPropertyChanged("ShowPanelAssetLibrary");
        }

        /// <summary>
        /// Get AssetTypeID by Library Type
        /// </summary>
        /// <param name="libType"></param>
        /// <returns></returns>
        private uint? GetAssetType(DropDownAssetType libType)
        {
            switch (libType)
            {
                case DropDownAssetType.TitleMotion:
                    return AssetDbHelper.GetTypeId(TitleEditorAssetTypes.TitleMotion);
                case DropDownAssetType.TitleLooksPreset:
                    return AssetDbHelper.GetTypeId(TitleEditorAssetTypes.TitleLook);
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Looks up the category list resource for the two effect modes, returning null for other
        /// modes. FindResource throws when the key is not found, so both keys must exist in the
        /// control's resources.
        /// </summary>
        private ArrayList GetCategoryList(DropDownAssetType libType)
        {
            ArrayList list = null;
            switch (libType)
            {
                case DropDownAssetType.TitleMotion:
                    list = this.FindResource("DropDownAssetLibrary_Motions_FxCategoriesList") as ArrayList;
                    break;
                case DropDownAssetType.TitleLooksPreset:
                    list = this.FindResource("DropDownAssetLibrary_Looks_FxCategoriesList") as ArrayList;
                    break;
            }
            return list;
        }

        /// <summary>
        /// Rebuilds the category tree for the current mode from its resource list and asset type,
        /// passing the motion effect flag and SelectCategoryCommand. When either input is missing,
        /// as in Media and Title modes, Categories becomes null.
        /// </summary>
        private void RebuildLibCategories()
        {
            ArrayList list = GetCategoryList(DropDownAssetType);
            uint? type = GetAssetType(DropDownAssetType);

            FxCategoriesCollection cats = null;
            if (list != null && type != null)
            {
                cats = FxCategoriesCollection.GetCategories(
                    DbEffectTypeFlags.Motion, type.Value, SelectCategoryCommand, list, null);
            }
            Categories = cats;
        }
        #endregion
    }
}
