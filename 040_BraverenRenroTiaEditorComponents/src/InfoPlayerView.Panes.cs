/*
 * Hosts an inlay that shows either an inspector info pane or a media preview player for the
 * current library selection, plus a transport panel. The constructor builds the info view. Unless
 * the mode is Info, it also creates a DbObjectPreview and picks the first pane from the mode or
 * from stored settings. Selection changes on the model queue LoadPlayerContent at Background
 * dispatcher priority; it re-initialises the preview, sizes it, decides on autoplay and ends in
 * SwitchPane. SwitchPane is the one place that sets pane, control panel and slider visibility and
 * records _selectedPane, which Shutdown writes back to settings. The layout region re-centres the
 * transport buttons whenever the relevant sizes change.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.AppFramework.WPF;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.Util
{
    partial class InfoPlayerView
    {
        /// <summary>
        /// Assigned only in the constructor branch that reads the start pane from settings, so
        /// Shutdown writes the pane back only in that case.
        /// </summary>
        private ISettings _settings;
        /// <summary>
        /// Space the view occupies beyond the player pane, measured in OnLoaded; SetPreviewSize
        /// subtracts it from MinWidth so a small scaled player still fills the minimum view size.
        /// </summary>
        private double _horizontalPlayerMargin;
        private double _verticalPlayerMargin;
        /// <summary>
        /// Rebuilt on every InitTransportControls call; null until the first content change.
        /// </summary>
        private IView _TransportButtonsView;
        private double _currentAspectRatio;
        private InfoPlayerModel _model;
        /// <summary>
        /// Set by PlayOnNextContentChange or by OnLoaded for the player modes, and consumed and
        /// cleared by LoadPlayerContent.
        /// </summary>
        private bool _playOnLoad;
        /// <summary>
        /// Slider visibility decided by InitTransportControls; kept separately because SwitchPane
        /// overwrites transportSliderBorder.Visibility on every call and needs the original
        /// decision.
        /// </summary>
        private Visibility _sliderVisibility;
        /// <summary>
        /// Stays null in Info mode, which is why most members check it before use.
        /// </summary>
        private DbObjectPreview _preview;
        /// <summary>
        /// Gate for applying PreviewScaling changes in OnModelPropertyChanged;
        /// ResetPlayerDimensions clears it.
        /// </summary>
        public bool FirstRun;
        /// <summary>
        /// Last pane other than Nothing that SwitchPane applied in normal mode; Nothing is never
        /// stored, so a new selection restores the previous pane.
        /// </summary>
        private InfoPlayerPane _selectedPane = InfoPlayerPane.Nothing;

        public InfoPlayerView(InfoPlayerModel model)
        {
            InitializeComponent();

            _model = model;
            Model = model;

            // Bindings in the XAML, such as ShowTC and CustomHelpCaption, resolve against the view
            // itself.
            DataContext = this;
            
            // build info pane
            IView viewToAdd = ModelViewManager.GetView(_model.InspectorModel, new MvViewHint(MvExpertLevel.Standard, null));
            // If no view is registered for the inspector model, the info pane is left empty.
            if (viewToAdd != null)
                infoContentPane.Child = viewToAdd.UIElement;

            // Info mode creates no preview, so _preview stays null and the player and control
            // panel are hidden for the lifetime of the view.
            if (model.Mode == InfoPlayerMode.Info)
            {
                controlPanel.Visibility = Visibility.Hidden;
                playerPane.Visibility = Visibility.Hidden;
                using (GBMess gbMess = new GBMess(DebugUser.Perf.Misc.OpenEditor, "SwitchPane to Info"))
                    SwitchPane(InfoPlayerPane.Info, false);
            }
            else
            {
                // build player pane
                _preview = new DbObjectPreview();
                _preview.IsShowingAudioPreview = true;
                _preview.ShowRuler = true;
                _preview.PropertyChanged += OnPreviewPropertyChanged;
                // InitPreview returns early when nothing is selected, leaving the preview
                // uninitialised until the first LoadPlayerContent.
                InitPreview();
                // Registering under "LibraryPlayer" lets keyboard transport commands reach this
                // player; Shutdown unregisters the same name.
                if (_preview.PlayerModel != null)
                    TAUManager.RegisterObject("LibraryPlayer", _preview.PlayerModel);
                _preview.SetState(DbObjectPreview.State.ReadyReset);

                // set initial pane
                if (model.Mode == InfoPlayerMode.InfoAndPlayerAsInfo)
                {
                    using (GBMess gbMess = new GBMess(DebugUser.Perf.Misc.OpenEditor, "SwitchPane to InfoAndPlayerAsInfo"))
                        SwitchPane(InfoPlayerPane.Info, false);
                }
                else if (model.Mode == InfoPlayerMode.InfoAndPlayerAsPlayer || model.Mode == InfoPlayerMode.InfoAndPlayerAsPlayerStopped ||
                    model.Mode == InfoPlayerMode.InfoAndPlayerAsFullScreenPlayer)
                {
                    using (GBMess gbMess = new GBMess(DebugUser.Perf.Misc.OpenEditor, "SwitchPane to InfoAndPlayerAsPlayer"))
                        SwitchPane(InfoPlayerPane.Player, false);
                }
                else
                {
                    _settings = PublicInterface.Get<ISettings>();
                    // The pane is stored as an int, so the value is cast back to the enum; Info is
                    // the default when nothing was written yet.
                    InfoPlayerPane selPane = (InfoPlayerPane)_settings.ReadSettingInt("InfoPlayerWindow", "selectedPane", (int)InfoPlayerPane.Info);
                    using (GBMess gbMess = new GBMess(DebugUser.Perf.Misc.OpenEditor, "SwitchPane from settings to InfoAndPlayer"))
                        SwitchPane(selPane, false);
                }
            }
        }

        /// <summary>
        /// Allow controlling playback by the keyboard TAU key when the inlay window is active.
        /// </summary>
        public void StartPlaying()
        {
            // Plays immediately only when the preview already shows the current item and that item
            // is playable and not locked.
            if (_model.CurrentItem != null && _model.CurrentItem == _preview.PreviewedItem &&
                _model.IsCurrentItemPlayable && !_model.IsCurrentItemLocked)
            {
                _preview.SetState(DbObjectPreview.State.Playing);
            }
            else
            {
                // Otherwise the request is deferred; LoadPlayerContent still drops it if the new
                // item turns out unplayable or locked.
                PlayOnNextContentChange();
            }
        }

        public void PlayOnNextContentChange()
        {
            _playOnLoad = true;
        }

        private void InitPreview()
        {
            object currentItem = null;
            // Without a selected index, CurrentItem is ignored and the preview is left unchanged.
            if (_model.CurrentItemIndex.HasValue)
                currentItem = _model.CurrentItem;

            if (currentItem == null)
                return;

            bool contentChanged = false;
            // First initialisation: the preview is attached to the player pane and slider border,
            // and the transport controls are always built afterwards.
            if (_preview.PreviewedItem == null)
            {
                _preview.Init(currentItem, playerPane, transportSliderBorder, null);

                IDbObject dataRecord = _preview.PreviewedItem as IDbObject;
                bool isFxOrFxSub = false;
                // An item counts as an effect when its record is a DbFxRecord, or a DbSubRecord
                // whose SuperRecord is one; such items prefer the effect bus output for display.
                if (dataRecord != null && dataRecord.Record != null)
                {
                    if (dataRecord.Record is DbSubRecord)
                    {
                        DbSubRecord subRecord = dataRecord.Record as DbSubRecord;
                        if (subRecord != null && subRecord.SuperRecord != null && subRecord.SuperRecord is DbFxRecord)
                        {
                            isFxOrFxSub = true;
                        }
                    }
                    else if (dataRecord.Record is DbFxRecord)
                    {
                        isFxOrFxSub = true;
                    }
                }

                if (isFxOrFxSub && _preview.PlayerModel != null)
                {
                    _preview.PlayerModel.PlaybackDisplayMode = PlaybackDisplayMode.PS_PreferEffectBusOutput;
                }

                // first time init transport controls for playable items
                contentChanged = true;
            }
            else if (_preview.PreviewedItem != currentItem)
            {
                if (_preview.TransportModel.Player != null)
                    _preview.PlayerModel.PlaybackDisplayMode = PlaybackDisplayMode.PS_Default;

                IDbObject dataRecord = _preview.PreviewedItem as IDbObject;
                // PreviewedItem still holds the previous item here, so this compares old against
                // new playability; the transport controls are rebuilt only when it flips.
                // Assigning at the next step first would make the check meaningless.
                if (dataRecord != null && _model.LibraryModel.IsItemPlayable(dataRecord) != _model.IsCurrentItemPlayable)
                {
                    // update transport controls for playable/unplayable items
                    contentChanged = true;
                }

                _preview.PreviewedItem = currentItem;
            }

            if (contentChanged)
            {
                InitTransportControls();
                // Raised because ShowTC depends on playability and on the transport model, both of
                // which may just have changed.
                OnPropertyChanged("ShowTC");
            }
        }

        private void InitTransportControls()
        {
            // show transport controls only when media is selected
            if (_TransportButtonsView is Api.ITransportView)
            {
                var transportView = _TransportButtonsView as Api.ITransportView;
                if (_model.IsCurrentItemPlayable)
                    transportView.Elements = Api.TransportElements.Buttons | Api.TransportElements.DynamicFeedback;
                else
                    transportView.Elements = Api.TransportElements.StaticFeedback | Api.TransportElements.DynamicFeedback;
            }

            // The slider appears only for playable items outside DVD mode.
            if (_model.IsCurrentItemPlayable && !_preview.TransportModel.DVDMode)
                transportSliderBorder.Visibility = Visibility.Visible;
            else
                transportSliderBorder.Visibility = Visibility.Hidden;

            _sliderVisibility = transportSliderBorder.Visibility;

            using (GBMess gbMess = new GBMess(DebugUser.Perf.Misc.OpenEditor, "Create TransportButtonsView"))
                _TransportButtonsView = ModelViewManager.GetView(_preview.TransportModel, new MvViewHint(MvExpertLevel.Advanced, "TransportControls"));

            // Only an ITransportView gets the jump hook; TransportModel_ShuttingDown later
            // detaches both the event and the hook.
            if (_TransportButtonsView is Api.ITransportView)
            {
                var transportView = _TransportButtonsView as Api.ITransportView;
                transportView.Elements = Api.TransportElements.Buttons | Api.TransportElements.DynamicFeedback;

                _preview.TransportModel.ShuttingDown += TransportModel_ShuttingDown;
                _preview.TransportModel.OnExecuteJump = ExecuteJump;
            }

            TransportButtonsBorderHolder.Child = _TransportButtonsView.UIElement;

            // A second view of the same transport model provides the DVD simulation buttons;
            // SwitchPane decides which of the two holders is visible.
            IView dvdTransportView = ModelViewManager.GetView(_preview.TransportModel, new MvViewHint(MvExpertLevel.Advanced, "DVDInlay"));
            using (GBMess gbMess = new GBMess(DebugUser.Perf.Misc.OpenEditor, "DVDView Init"))
                dvdTransportView.Initialize(default(MVCInfo));
            DVDSimulationButtonsBorderHolder.Child = dvdTransportView.UIElement;
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Measured after layout: for a view 640 wide with a player pane 600 wide, the margin
            // is 40.
            _horizontalPlayerMargin = this.ActualWidth - playerPane.ActualWidth;
            _verticalPlayerMargin = this.ActualHeight - playerPane.ActualHeight;

            // Overwrites any earlier PlayOnNextContentChange request; only the player and full
            // screen player modes autoplay on load.
            _playOnLoad = _model.Mode == InfoPlayerMode.InfoAndPlayerAsPlayer || _model.Mode == InfoPlayerMode.InfoAndPlayerAsFullScreenPlayer;

            if (_model.Mode != InfoPlayerMode.Info)
                StartLoadingPlayerContent();

            // Move keyboard focus to fist UIElement in this View. Without that, context sensitive help does not work 
            // at program start. Another solution would be to give focus in tab forward/backward to the first/last UIElement.
            var traversalRequest = new TraversalRequest(FocusNavigationDirection.First);
            MoveFocus(traversalRequest);

            // In DVD mode the help caption changes, and the view's minimum width follows the DVD
            // buttons so their drive lists are not cut off.
            if (_preview != null && _preview.TransportModel != null && _preview.TransportModel.DVDMode)
            {
                CustomHelpCaption = StringTranslator.GetString("F1Help_DVDAuthoring_InfoHeader");
                // Drive Letters lists are dynamically cut off and we need to specify the value.
                if (DVDSimulationButtonsBorderHolder.Child == null)
                    return;
                var fe = DVDSimulationButtonsBorderHolder.Child as FrameworkElement;
                if (fe != null && fe.MinWidth > 0)
                    this.MinWidth = fe.MinWidth;
            }

        }

        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);

            // forces to update the selection with exact amount of time, after xaml has been loaded
            // fill text box in trimmer: Examples: IN 00:07:41:04  OUT 00:07:41:04  DUR 0000.0000
            _model.UpdateSelection();
            // Shutdown removes this handler again; delegate removal matches on target and method,
            // so a new delegate instance works.
            _model.PropertyChanged += new PropertyChangedEventHandler(OnModelPropertyChanged);
        }

        public override void Shutdown()
        {
            TAUManager.UnregisterObject("LibraryPlayer");
            base.Shutdown();

            // Stops the player before the pane choice is saved.
            if (_preview != null)
                _preview.SetState(DbObjectPreview.State.Inactive);

            // save pane to settings
            if (_settings != null && _model.Mode == InfoPlayerMode.InfoAndPlayer)
                _settings.WriteSettingInt("InfoPlayerWindow", "selectedPane", (int)_selectedPane);

            _model.PropertyChanged -= new PropertyChangedEventHandler(OnModelPropertyChanged);
        }

        private void OnPreviewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Playback that starts from any source, such as the keyboard, brings the player pane
            // to the front without animation.
            if (e.PropertyName == "IsPlaying" && _preview.IsPlaying)
            {
                SwitchPane(InfoPlayerPane.Player, false);
            }

            if (e.PropertyName == "IsFullScreen" && !_preview.IsFullScreen)
            {
                OnFullScreenQuit(this, new RoutedEventArgs());
            }
        }

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PreviewScaling")
            {
                // Scaling is applied only after FirstRun has been set; the zero that
                // LoadPlayerContent writes first is skipped here.
                if (FirstRun && _model.PreviewScaling != 0)
                    SetPreviewSize(_model.PreviewScaling);
            }
            else if (e.PropertyName == "CurrentItemIndex")
            {
                if (_model.Mode != InfoPlayerMode.Info)
                {
                    // selection changed
                    if (_preview != null && !_model.CurrentItemIndex.HasValue)
                    {
                        // no more selection => show anything
                        DelayedSwitchToEmptyPane();
                        _model.CurrentClipName = "";
                    }
                    else
                    {
                        StartLoadingPlayerContent();
                    }
                }
                else
                {
                    // InfoOnly => do not switch player <-> info
                    if (_selectedPane == InfoPlayerPane.Nothing)
                        SwitchPane(InfoPlayerPane.Info, false);
                    else
                        SwitchPane(_selectedPane, false);
                }
            }
            else if (e.PropertyName == "IsCurrentItemPlayable")
            {
                OnPropertyChanged("ShowTC");
            }
            else if (e.PropertyName == "IsCurrentItemPreviewable")
            {
                // Items that cannot be previewed fall back to the info pane, but only while
                // something is still selected.
                if (!_model.IsCurrentItemPreviewable && _selectedPane != InfoPlayerPane.Info)
                {
                    // selected item is not previewable => switch to info view
                    if (_model.CurrentItemIndex.HasValue)
                        SwitchPane(InfoPlayerPane.Info, false);
                }
            }
        }

        void DelayedSwitchToEmptyPane()
        {
            // This DispatcherTimer constructor starts the timer at once; the tick stops it, so the
            // callback runs a single time.
            DispatcherTimer t = new DispatcherTimer(TimeSpan.FromMilliseconds(500), DispatcherPriority.Background, delegate(object s, EventArgs e)
            {
                ((DispatcherTimer)s).Stop();
                // Rechecked on the tick, so a selection made within the 500 ms cancels the switch
                // to the empty pane.
                if (!_model.CurrentItemIndex.HasValue)
                {
                    _preview.SetState(DbObjectPreview.State.Inactive);
                    _preview.PreviewedItem = null;
                    SwitchPane(InfoPlayerPane.Nothing, false);
                }
            }, Dispatcher);
        }

        void StartLoadingPlayerContent()
        {
            // Loading runs at Background priority, after pending input and layout work; each
            // selection change queues its own load.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(LoadPlayerContent));
        }

        void LoadPlayerContent()
        {
            InitPreview();
            _preview.SetState(DbObjectPreview.State.ReadyShowPreview);
            // Relies on InitPreview having set the previewed item, which the early return there
            // skips when nothing is selected.
            _model.CurrentClipName = _preview.PreviewModel.Name;

            if (IsItemViewable)
            {
                // protect against ultra wide clips (which really do not fit in the preview window at all)
                if (_model.InitPreviewMaxSize != 0)
                {
                    // Halves the scale until the longer side fits. With a limit of 500 and a
                    // 1920x1080 clip: 1920 > 500 gives 0.5, 960 > 500 gives 0.25, and 480 fits, so
                    // the scaling is 0.25. A zero size leaves 1.0.
                    _model.PreviewScaling = 0;
                    double newScaling = 1.0;
                    for (double maxSize = Math.Max(_preview.OriginalSize.Width, _preview.OriginalSize.Height);
                        maxSize * newScaling > _model.InitPreviewMaxSize; newScaling *= 0.5)
                    {
                    }
                    _model.PreviewScaling = newScaling;
                }

                infoPlayerToggle.Visibility = Visibility.Visible;
                fullScreenButton.Visibility = Visibility.Visible;

                if (_model.Mode == InfoPlayerMode.InfoAndPlayerAsFullScreenPlayer)
                {
                    EnterFullScreenMode();
                    // Entering full screen only once; the mode is reset so later loads do not
                    // re-enter it.
                    _model.Mode = InfoPlayerMode.InfoAndPlayerAsPlayer; // undo possible side effect of maximizing player pane
                }
            }
            else
            {
                infoPlayerToggle.Visibility = Visibility.Hidden;
                fullScreenButton.Visibility = Visibility.Hidden;
            }

            _currentAspectRatio = _preview.AspectRatio;

            if (!_model.IsCurrentItemPlayable || _model.IsCurrentItemLocked)
                _playOnLoad = false; // do not start playback automatically if the item is unplayable or locked

            if (_playOnLoad)
            {
                _preview.SetState(DbObjectPreview.State.Playing);
                _playOnLoad = false;
            }
            else if (_preview != null && _preview.PlayerModel != null && _preview.PlayerModel.Player != null && !_preview.PlayerModel.IsPlayable)
            {
                _preview.PlayerModel.Player.Seek(MTime.Zero, false);
            }

            // Player pane is collapsed when the preview has no item or the view is info only.
            if (!IsItemViewable || _model.Mode == InfoPlayerMode.Info)
                playerPane.Visibility = Visibility.Collapsed;
            else
                playerPane.Visibility = Visibility.Visible;

            IDbObject dataRecord = _model.CurrentItem as IDbObject;
            // The scenes button is updated only for database objects; for other items it keeps its
            // last visibility.
            if (dataRecord != null)
            {
                if (_model.LibraryModel.CanShowScenesFromSelection)
                    scenesViewButton.Visibility = Visibility.Visible;
                else
                    scenesViewButton.Visibility = Visibility.Hidden;
            }

            // The control panels are laid out again once the buttons panel reports its new size.
            InvalidateButtonsPanelLayout();
            // Reapplies the remembered pane; SwitchPane turns it into Nothing if the selection has
            // gone.
            SwitchPane(_selectedPane, false);
        }

        private void SetPreviewSize(double scaling)
        {
            Size size = _preview.OriginalSize;
            // Example: 1920x1080 at 0.25 gives 480x270. With MinWidth 600 and a horizontal margin
            // of 40, the width becomes 560. For an empty size the pane keeps its current size.
            if (size.Width > 0 && size.Height > 0)
            {
                playerPane.Width = Math.Max(this.MinWidth - _horizontalPlayerMargin, size.Width * scaling);
                playerPane.Height = Math.Max(this.MinHeight - _verticalPlayerMargin, size.Height * scaling);
            }
            // The info pane copies the player size so toggling between the two does not resize the
            // view.
            infoPane.Width = playerPane.Width;
            infoPane.Height = playerPane.Height;
        }

        internal void SwitchPane(InfoPlayerPane pane, bool animate)
        {
            // Every pane request collapses to Nothing while no item is selected.
            if (!_model.CurrentItemIndex.HasValue)         // prevent from showing Player if there is no selection
                pane = InfoPlayerPane.Nothing;

            // Leaving the player pane while playing puts the preview into Scrubbing.
            if (pane != InfoPlayerPane.Player && _preview != null && _preview.IsPlaying)
            {
                // It would be weired to keep playing clip when inlay is colapsed, 
                // so stop system although it occurs that user will want to keep
                // on playing clip after they colapsed inlay, nevermind,
                _preview.SetState(DbObjectPreview.State.Scrubbing);
            }

            if (pane != InfoPlayerPane.Nothing)
            {
                using (GBMess gbMess = new GBMess(DebugUser.Perf.Misc.OpenEditor, "IsItemViewable"))
                {
                    // Items with nothing to preview always show the info pane, without animation,
                    // whatever pane was requested.
                    if (IsItemViewable)
                    {
                        SetInfoPaneVisible(pane == InfoPlayerPane.Info, animate);
                    }
                    else
                    {
                        SetInfoPaneVisible(true, false);
                    }
                }
            }

            // In DVD mode _selectedPane is not updated, and the nothing pane and control panel
            // keep their previous visibility.
            if (_preview != null && _preview.TransportModel.DVDMode)
            {
                // reduced mode for DVD authoring
                transportSliderBorder.Visibility = Visibility.Hidden;
                part_ControlPanelRow.Height = GridLength.Auto;
                DVDSimulationButtonsBorderHolder.Visibility = Visibility.Visible;
            }

            else
            {
                // normal mode
                part_ControlPanelRow.Height = new GridLength(28.0);
                nothingPane.Visibility = pane == InfoPlayerPane.Nothing ? Visibility.Visible : Visibility.Hidden;
                controlPanel.Visibility = pane == InfoPlayerPane.Nothing || _model.Mode == InfoPlayerMode.Info ? Visibility.Hidden : Visibility.Visible;
                TransportButtonsBorderHolder.Visibility = pane == InfoPlayerPane.Nothing ? Visibility.Hidden : Visibility.Visible;
                DVDSimulationButtonsBorderHolder.Visibility = Visibility.Hidden;
                // The slider shows only on the player pane, and only when InitTransportControls
                // decided it should be visible.
                bool findVisibleSlider = pane != InfoPlayerPane.Nothing && _sliderVisibility == Visibility.Visible && pane == InfoPlayerPane.Player;
                transportSliderBorder.Visibility = findVisibleSlider ? Visibility.Visible : Visibility.Collapsed;
                // The player's inlay window is hidden while the info pane covers it.
                if (_preview != null)
                    _preview.PlayerModel.HideInlayHWnd = pane.Equals(InfoPlayerPane.Info);

                if (pane != InfoPlayerPane.Nothing)
                    _selectedPane = pane;
            }
        }

        private void SetInfoPaneVisible(bool isVisible, bool animate)
        {
            if (isVisible)
            {
                infoPane.Visibility = Visibility.Visible;
                // Toggle state 1 marks the info pane and 0 the player.
                infoPlayerToggle.State = 1;
                if (_preview != null && _TransportButtonsView is Api.ITransportView)
                {
                    var transportView = _TransportButtonsView as Api.ITransportView;
                    if (_model.IsCurrentItemPlayable)
                        transportView.Elements = Api.TransportElements.Buttons | Api.TransportElements.DynamicFeedback;
                    else
                        transportView.Elements = Api.TransportElements.StaticFeedback | Api.TransportElements.DynamicFeedback;
                    // Elements setter does not invalidate TransportLayout, so we need to use explicit call
                    InvalidateTransportLayout();
                }

                // The pane becomes visible before the fade-in starts, so the animation has
                // something to show.
                if (animate)
                {
                    var animation = (Storyboard)this.FindResource("infoFadeInAnimation");
                    animation.Begin();
                }
            }
            else
            {
                infoPlayerToggle.State = 0;
                if (_preview != null && _TransportButtonsView is Api.ITransportView)
                {
                    var transportView = _TransportButtonsView as Api.ITransportView;
                    if (_model.IsCurrentItemPlayable)
                        transportView.Elements = _preview.TransportModel.DVDMode
                                                     ? Api.TransportElements.ButtonsWithoutFileBrowsing
                                                     : Api.TransportElements.Buttons | Api.TransportElements.DynamicFeedback;
                    else
                        transportView.Elements = Api.TransportElements.StaticFeedback | Api.TransportElements.DynamicFeedback;
                    // Elements setter does not invalidate TransportLayout, so we need to use explicit call
                    InvalidateTransportLayout();
                }

                if (animate)
                {
                    var animation = (Storyboard)this.FindResource("infoFadeOutAnimation");
                    // The storyboard is a shared resource, so removing the handler before adding
                    // it keeps exactly one subscription across repeated fades.
                    animation.Completed -= OnInfoFadeOutCompleted;
                    animation.Completed += OnInfoFadeOutCompleted;
                    animation.Begin();
                }
                else
                {
                    // Without animation the pane hides at once; with animation
                    // OnInfoFadeOutCompleted hides it.
                    infoPane.Visibility = Visibility.Hidden;
                }
            }
        }

        private void OnInfoFadeOutCompleted(object sender, EventArgs e)
        {
            // If the user switched back to Info during the fade-out, the pane stays visible.
            if (_selectedPane != InfoPlayerPane.Info)
                infoPane.Visibility = Visibility.Hidden;
        }

        private void OnInfoPlayerToggled(object sender, RoutedEventArgs e)
        {
            // From Info the toggle goes to Player, and from any other pane it goes to Info, always
            // with animation.
            SwitchPane(_selectedPane == InfoPlayerPane.Info ? InfoPlayerPane.Player : InfoPlayerPane.Info, true);
        }

        private void OnEditClicked(object sender, RoutedEventArgs e)
        {
            if (_model.LibraryModel == null)
                return;
            // edit selected item
            MTime currentPosition = _preview.TransportModel.Position;
            // The preview is made inactive before the library executes the first selected record.
            _preview.SetState(DbObjectPreview.State.Inactive);

            _model.LibraryModel.TriggerBrowserItemExecute(_model.LibraryModel.SelectedDbObjects[0].Record.Id);
        }

        private void OnSplitClicked(object sender, RoutedEventArgs e)
        {
            if (_model.LibraryModel == null)
                return;
            // Splitting works only while the scenes view is active; the first selected record is
            // split at the preview's current position.
            if (!_model.LibraryModel.IsScenesViewActive)
                return;

            bool isSubClip = _model.LibraryModel.SelectedDbObjects[0].Record is DbSubRecord;

            var cmd = _model.LibraryModel.CreateCommand<IAssetDbSplitSubClipCmd>();
            cmd.Record = _model.LibraryModel.SelectedDbObjects[0].Record;
            cmd.SplitTime = _preview.PreviewModel.Position;
            _model.LibraryModel.CommandSequence.Execute(cmd);

            // When the split yields a new record, it becomes the single selection.
            if (cmd.NewRecord != null)
                _model.LibraryModel.SingleSelect(cmd.NewRecord.Id);
        }

        private void OnFullScreenClicked(object sender, RoutedEventArgs e)
        {
            // The inlay window must be shown before full screen, because the info pane may have
            // hidden it.
            _preview.PlayerModel.HideInlayHWnd = false;
            EnterFullScreenMode();
        }

        public void OnFullScreenQuit(object sender, RoutedEventArgs e)
        {
            if (_selectedPane.Equals(InfoPlayerPane.Info))
                _preview.PlayerModel.HideInlayHWnd = true;
        }

        private void EnterFullScreenMode()
        {
            if (_preview != null)
                _preview.IsFullScreen = true;
        }

        /// <summary>
        /// Reset the player's dimmensions. These dimmensions need to be reset when the
        /// player preview changes to a new library it can cause displaying problems if it isn't.
        /// </summary>
        public void ResetPlayerDimensions()
        {
            _model.PreviewScaling = 0;
            // NaN restores automatic sizing in WPF. Clearing FirstRun stops later scaling changes
            // from resizing the panes until it is set again.
            playerPane.Width = double.NaN;
            playerPane.Height = double.NaN;
            infoPane.Width = double.NaN;
            infoPane.Height = double.NaN;
            FirstRun = false;
        }

        public DbObjectPreview Preview
        {
            get { return _preview; }
        }

        #region Control buttons, dragging, resizing

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Dragging the border is forwarded to the hosting CustomWindowBase header; outside
            // such a window the handlers do nothing.
            CustomWindowBase _win = Window.GetWindow(this) as CustomWindowBase;
            if (_win != null)
                _win.Header_MouseLeftButtonDown(sender, e);
        }
        private void Border_MouseMove(object sender, MouseEventArgs e)
        {
            CustomWindowBase _win = Window.GetWindow(this) as CustomWindowBase;
            if (_win != null)
                _win.Header_MouseMove(sender, e);
        }
        private void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CustomWindowBase _win = Window.GetWindow(this) as CustomWindowBase;
            if (_win != null)
                _win.Header_MouseLeftButtonUp(sender, e);
        }

        private void WindowMaximize_Click(object sender, RoutedEventArgs e)
        {
            // maximize window and switch to player
            CustomWindowBase _win = Window.GetWindow(this) as CustomWindowBase;
            if (_win != null)
                _win.Maximize_Click(sender, e);
        }

        private void WindowClose_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the other handlers, this one checks the direct Parent rather than the
            // containing window.
            if (Parent is CustomWindowBase)
                (Parent as CustomWindowBase).Close();
        }

        private void OnHelpBtnClick(object sender, RoutedEventArgs e)
        {
            Help.ShowF1Help(this);
        }
        #endregion


        #region Layout

        /// <summary>
        /// Set transport panel width right awy when needed, otherwise on Loaded. The desired size is computed
        /// when the contents are set requesting the view.
        /// </summary>
        private void InvalidateTransportLayout()
        {
            // give the grid row to the player
            transportButtonsColumn.ClearValue(ColumnDefinition.WidthProperty);
            // The one-shot handler lays out the panels after the next size change of the transport
            // holder and then removes itself.
            TransportButtonsBorderHolder.SizeChanged -= OnTransportSizeChanged; // prevent from multiple subscribing
            TransportButtonsBorderHolder.SizeChanged += OnTransportSizeChanged;
        }

        private void OnTransportSizeChanged(object sender, SizeChangedEventArgs e)
        {
            LayoutControlPanelsForWidth(ActualWidth);
            // unregister from event
            TransportButtonsBorderHolder.SizeChanged -= OnTransportSizeChanged;
        }

        private void InvalidateButtonsPanelLayout()
        {
            // Same one-shot pattern as InvalidateTransportLayout, here triggered by the buttons
            // panel.
            buttonsPanel.SizeChanged -= OnButtonsPanelSizeChanged; // prevent from multiple subscribing
            buttonsPanel.SizeChanged += OnButtonsPanelSizeChanged;
        }

        private void OnButtonsPanelSizeChanged(object sender, SizeChangedEventArgs e)
        {
            LayoutControlPanelsForWidth(ActualWidth);
            // unregister from event
            buttonsPanel.SizeChanged -= OnButtonsPanelSizeChanged;
        }

        private void panel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Unlike the one-shot handlers, this one re-lays out the panels on every size change
            // of the panel.
            LayoutControlPanelsForWidth(e.NewSize.Width);
        }

        private void LayoutControlPanelsForWidth(double availableWidth)
        {
            double wLeftPanel = controlPanelBorder.DesiredSize.Width;
            double wMidPanel = TransportButtonsBorderHolder.DesiredChildSize.Width;
            // Zero or infinite desired sizes mean the views are not measured yet, so the layout is
            // left unchanged.
            if (wLeftPanel == 0 || wMidPanel == 0 || double.IsInfinity(wMidPanel)) return; // TransportView or controlPanelBorder is not initialized yet

            // Example: left 100, middle 300. At 800 available (more than 500), the left column
            // becomes 250, which centres the buttons. At 350 available, the middle shrinks to
            // min(300, 250) = 250.
            if (availableWidth > wMidPanel + 2 * wLeftPanel)
            {
                // center transport panel
                wLeftPanel = 0.5 * (availableWidth - wMidPanel);
            }
            else
            {
                // limit transport panel to available space
                wMidPanel = Math.Min(wMidPanel, Math.Max(0, availableWidth - wLeftPanel));
            }

            transportButtonsColumn.Width = new GridLength(wMidPanel);
            buttonsPanelColumn.MinWidth = wLeftPanel;
        }
        #endregion
    }
}
