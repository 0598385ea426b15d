/*
 * Drives one track's header row in a timeline editor. The header shows the track name, lock, video
 * and audio toggles, a volume level knob, a keyframe level knob, a transparency value and a
 * keyframe navigation menu. Every user action becomes a SequenceModel.DoEditAction call:
 * Simulation while a value is still being dragged, Execute on release, and Cancel when a drag is
 * aborted. Model or document changes come back through OnSequenceModelPropertyChanged and Refresh,
 * which re-read the sequence and raise property notifications for the bindings. Most of that
 * refresh work is skipped while the header is scrolled out of its ScrollViewer, and it is redone
 * when the header scrolls back into view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using SourceCategories = Braveren.TaltaNia.SourceCategories;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.AppFramework.WPF.Controls.AudioControls;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class BasicTrackHeaderControl : BasicControl
    {
        /// <summary>
        /// Fetched from PublicInterface in the constructor and held for the control's lifetime.
        /// </summary>
        private IPixieHandler _pixie = null;
        /// <summary>
        /// Guards OnLoaded and OnUnloaded so the event hookups happen once per load cycle, even if
        /// Loaded is raised again while the control is still loaded.
        /// </summary>
        private bool _loaded = false;
        /// <summary>
        /// The nearest ancestor ScrollViewer, found on load and cleared on unload. While it is
        /// null, UpdateIsVisibleInScrollViewer leaves IsVisibleInScrollViewer unchanged.
        /// </summary>
        private ScrollViewer _scrollviewer;
        /// <summary>
        /// The "VolumeMapper" resource, if the markup defines one. GetDefaultVolumeLevel returns 0
        /// when this is null.
        /// </summary>
        private ValuePropertyDoubleConverter _vdc = null;
        /// <summary>
        /// The ancestor timeline, found on load. GetKeyFrameSnapRange uses it to turn clip times
        /// into pixel positions and returns 0 when it is missing.
        /// </summary>
        private BasicTimelineControl _timelineControl = null;

        private readonly ModelCommand _setMainTrackCommand;
        private readonly ModelCommand _setStoryTrackCommand;
        private readonly ModelCommand _editTrackNameCommand;
        private readonly ModelCommand _switchLockStateCommand;
        private readonly ModelCommand _openTrackViewStateCommand;
        private readonly ModelCommand _setAllTracksLockStateCommand;
        private readonly ModelCommand _switchVideoStateCommand;
        private readonly ModelCommand _setAllTracksVideoStateCommand;
        private readonly ModelCommand _switchAudioStateCommand;
        private readonly ModelCommand _setAllTracksAudioStateCommand;
        private readonly ModelCommand _storeTrackMetadataCommand;
        private readonly ModelCommand _openSurroundSoundControlCommand;
        private readonly ModelCommand _addMaskTrackCommand;
        private readonly DropManager _dropManager;
        /// <summary>
        /// True from the first filter DragOver simulation until that simulation is executed on drop
        /// or cancelled. OnTrackHeaderCancelDrag sends a Cancel edit action only while this is set,
        /// so a cancel never arrives without a matching simulation.
        /// </summary>
        private bool _isTrackEffectSimulating;

        /// <summary>
        /// The knob converter parameters are set first because they do not depend on the markup.
        /// Commands are assigned before InitializeComponent, so the command properties already hold
        /// them when the markup is built. The ChangeEvent handlers are attached last, so the
        /// default-value writes in the VolumeMapper block do not produce edit actions.
        /// </summary>
        public BasicTrackHeaderControl()
        {
            // One shared string parameter supplies the localized mute text to both volume knobs,
            // the track level knob and the keyframe level knob.
            VolumeStringConverterParam volumeStringConverterParam = new VolumeStringConverterParam();
            volumeStringConverterParam.MuteStr = StringTranslator.GetString("MECNS.VolumeKnobControl.MuteValue");
            _curTrackLevelProperty.TextConverterParam = new dBVolumeValueConverterParam();
            _curTrackLevelProperty.StringConverterParam = volumeStringConverterParam;
            _curKeyframeLevel.TextConverterParam = new dBVolumeValueConverterParam();
            _curKeyframeLevel.StringConverterParam = volumeStringConverterParam;
            _curTransparencyProperty.HasUpDownButton = true;
            _pixie = PublicInterface.Get<IPixieHandler>();
            IsWantRefreshHandler = true;

            // initialize commands
            _setMainTrackCommand = new ModelCommand(ExecuteSetMainTrack, CanExecuteSetMainTrack);
            _setStoryTrackCommand = new ModelCommand(ExecuteSetStoryTrack, CanExecuteSetStoryTrack);
            _editTrackNameCommand = new ModelCommand(ExecuteEditTrackName, null);
            _switchLockStateCommand = new ModelCommand(ExecuteSwitchLockState, CanExecuteSwitchLockState);
            _openTrackViewStateCommand = new ModelCommand(ExecuteOpenTrackViewState, CanExecuteOpenTrackViewState);
            _setAllTracksLockStateCommand = new ModelCommand(ExecuteSetAllTracksLockState, CanExecuteSetAllTracksLockState);
            _switchVideoStateCommand = new ModelCommand(ExecuteSwitchVideoState, null);
            _setAllTracksVideoStateCommand = new ModelCommand(ExecuteSetAllTracksVideoState, null);
            _switchAudioStateCommand = new ModelCommand(ExecuteSwitchAudioState, null);
            _setAllTracksAudioStateCommand = new ModelCommand(ExecuteSetAllTracksAudioState, null);
            _storeTrackMetadataCommand = new ModelCommand(ExecuteStoreTrackMetadata, null);
            _openSurroundSoundControlCommand = new ModelCommand(ExecuteOpenSurroundSoundControl, null);
            _addMaskTrackCommand = new ModelCommand(ExecuteAddMaskTrack, null);
            InitializeComponent();
            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;

            // Both level knobs start at the volume that the mapper converts back from a display
            // value of 0. Without the resource, they keep the values they were constructed with.
            if (Resources.Contains("VolumeMapper"))
            {
                _vdc = FindResource("VolumeMapper") as ValuePropertyDoubleConverter;
                _curTrackLevelProperty.Default = GetDefaultVolumeLevel();
                _curTrackLevelProperty.Value = GetDefaultVolumeLevel();
                _curKeyframeLevel.Default = GetDefaultVolumeLevel();
                _curKeyframeLevel.Value = GetDefaultVolumeLevel();
            }

            _curTransparencyProperty.ChangeEvent += this.OnTransparencyChanged;
            _curTrackLevelProperty.ChangeEvent += this.OnTrackLevelChanged;
            _curKeyframeLevel.ChangeEvent += this.OnKeyframeLevelChanged;
        }

        #region Dependency Property Registration

        #region IsVisibleInScrollViewer

        /// <summary>
        /// The default is true, so the refresh methods, which do nothing while this is false, still
        /// run before the control is loaded and measured against a ScrollViewer.
        /// </summary>
        public static readonly DependencyProperty IsVisibleInScrollViewerProperty =
            DependencyProperty.Register(
                "IsVisibleInScrollViewer", typeof(bool), typeof(BasicTrackHeaderControl), new PropertyMetadata(true, OnIsVisibleInScrollViewerChanged));
        #endregion

        #region Private DependencyPropertyKeys

        /// <summary>
        /// The key is kept private, so only this class can set IsMySurroundPanelActive. Bindings
        /// can read it through the public property registered below.
        /// </summary>
        private static readonly DependencyPropertyKey IsMySurroundPanelActivePropertyKey =
                    DependencyProperty.RegisterReadOnly("IsMySurroundPanelActive", typeof(bool), typeof(BasicTrackHeaderControl), new PropertyMetadata(false));

        #endregion

        #region Readonly DependencyProperties
        public static readonly DependencyProperty IsMySurroundPanelActiveProperty = IsMySurroundPanelActivePropertyKey.DependencyProperty;

        #endregion

        #region TrackName

        public static readonly DependencyProperty TrackNameProperty =
            DependencyProperty.Register("TrackName", typeof(string), typeof(BasicTrackHeaderControl));

        #endregion

        #region IsTrackHeaderVisible

        public static readonly DependencyProperty IsTrackHeaderVisibleProperty =
            DependencyProperty.Register("IsTrackHeaderVisible", typeof(bool), typeof(BasicTrackHeaderControl));

        #endregion

        #region IsTrackNameEditMode

        public static readonly DependencyProperty IsTrackNameEditModeProperty =
            DependencyProperty.Register("IsTrackNameEditMode", typeof(bool), typeof(BasicTrackHeaderControl));
     
        #endregion
        #endregion

        #region Properties
        /// <summary>
        /// The sequence model doubles as the feature service; the two lock commands ask it in
        /// CanExecute whether the lock feature is enabled.
        /// </summary>
        public IFeatureService FeatureServiceHelper
        {
            get { return SequenceModel; }
        }

        #region DragManager
        /// <summary>
        /// Hooks the scroll and drag-cancel events only on the first Loaded of a load cycle. It
        /// then computes visibility right away, so a header that starts off-screen skips refresh
        /// work from the start. The keyframe menu width is applied here because KeyframeMenuWith
        /// measures the header text of the menu items, and that text needs the loaded items.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (!_loaded)
            {
                _loaded = true;
                _scrollviewer = VisualTree.FindAssignableParent<ScrollViewer>(this);
                if (_scrollviewer != null)
                {
                    _scrollviewer.ScrollChanged += OnScrollChanged;
                }

                _timelineControl = VisualTree.FindAssignableParent<BasicTimelineControl>(this);

                DragManager.QueryContinueDrag += OnDragManagerQueryContinueDrag;
                
                UpdateIsVisibleInScrollViewer();
                keyframeMenu.Width = KeyframeMenuWith;

            }
        }

        /// <summary>
        /// Undoes the OnLoaded hookups so the ScrollViewer and DragManager events stop reaching
        /// this control after it leaves the tree. _timelineControl is kept as is.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_loaded)
            {
                if (_scrollviewer != null)
                {
                    _scrollviewer.ScrollChanged -= OnScrollChanged;
                }
                _scrollviewer = null;

                DragManager.QueryContinueDrag -= OnDragManagerQueryContinueDrag;

                _loaded = false;
            }
        }

        /// <summary>
        /// On every scroll, visibility is recomputed. The transparency reset button is also
        /// re-enabled exactly when the transparency value is below 100, using the same rule
        /// OnTransparencyChanged uses.
        /// </summary>
        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            UpdateIsVisibleInScrollViewer();
            if (CurTransparencyProperty != null)
            {
                if (CurTransparencyProperty.Value < 100.0)
                {
                    TransparencyResetEnable = true;
                }
                else
                {
                    TransparencyResetEnable = false;
                }
            }
        }

        /// <summary>
        /// Takes y as the control's top edge relative to the viewport. The header counts as visible
        /// unless it lies wholly above or below the viewport. Example: with ActualHeight 40, y =
        /// -30 gives 30 &lt;= 40, so it is visible; y = -50 is fully above the viewport, so it is
        /// not. A y greater than ViewportHeight is fully below.
        /// </summary>
        private void UpdateIsVisibleInScrollViewer()
        {
            if (_scrollviewer != null)
            {
                Point position = TranslatePoint(new Point(0, 0), _scrollviewer);
                double y = position.Y;
                IsVisibleInScrollViewer = -y <= ActualHeight && y <= _scrollviewer.ViewportHeight;
            }
        }

        public bool IsVisibleInScrollViewer
        {
            get { return (bool)GetValue(IsVisibleInScrollViewerProperty); }
            set { SetValue(IsVisibleInScrollViewerProperty, value); }
        }

        /// <summary>
        /// Runs both refreshes only when the header becomes visible. While it is hidden those
        /// methods return early, so changes made off-screen are picked up here when the header
        /// scrolls back in.
        /// </summary>
        private static void OnIsVisibleInScrollViewerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = d as BasicTrackHeaderControl;
            if (ctrl.IsVisibleInScrollViewer)
            {
                ctrl.RefreshTrackProperties();
                ctrl.RefreshSequenceProperties();
            }
        }

        /// <summary>
        /// Uses strict comparisons against the header's bounds, so a pointer exactly on an edge or
        /// outside the control counts as outside.
        /// </summary>
        private bool IsInsideDragArea()
        {
            Point point = MouseUtil.GetPosition(this);
            return point.X > 0 && point.Y > 0 && point.X < ActualWidth - 0 && point.Y < ActualHeight - 0;
        }

        /// <summary>
        /// Only effect ("filter") drag data is handled; other data is left for other handlers. The
        /// drop is refused when the source allows neither Copy nor Move, or when the pointer is
        /// outside the header. Otherwise the drop feedback is shown and this header is reported as
        /// the related target.
        /// </summary>
        private void OnTrackHeaderCanDrop(object sender, DropEventArgs e)
        {
            if (SequenceModel.IsFilterDragData(e.DragEventArgs.Data))
            {
                if ((e.DragEventArgs.AllowedEffects & DragDropEffects.Copy) == 0 && (e.DragEventArgs.AllowedEffects & DragDropEffects.Move) == 0)
                {
                    e.DragEventArgs.Effects = DragDropEffects.None;
                    e.Handled = true;
                }
                else if (!IsInsideDragArea())
                {
                    e.DragEventArgs.Effects = DragDropEffects.None;
                    e.Handled = true;
                }
                else
                {
                    _dropManager.IsShowingDropFeedback = true;
                    e.DragEventArgs.Effects = DragDropEffects.Copy | DragDropEffects.Move;
                    e.RelatedTarget = this;
                }
            }
        }

        /// <summary>
        /// Raised repeatedly while the pointer moves. Each call re-sends a Simulation of adding the
        /// dragged effect to this track, and marks the simulation as pending so a later cancel can
        /// undo it.
        /// </summary>
        private void OnTrackHeaderDragOver(object sender, DropEventArgs e)
        {
            if (SequenceModel.IsFilterDragData(e.DragEventArgs.Data))
            {
                _isTrackEffectSimulating = true;
                SequenceModel.DoEditAction(EditActions.EffectAdd, EditActionType.Simulation, new EditActionParameterEffectAdd(TrackStructure.TrackIndex, e.DragEventArgs.Data));
                _dropManager.IsShowingDropFeedback = true;
                e.DragEventArgs.Effects = DragDropEffects.Copy | DragDropEffects.Move;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Commits the effect add with Execute and clears the pending flag first, so a cancel
        /// arriving after the drop does not send a Cancel for a simulation that has already been
        /// executed.
        /// </summary>
        private void OnTrackHeaderDropped(object sender, DropEventArgs e)
        {
            if (SequenceModel.IsFilterDragData(e.DragEventArgs.Data))
            {
                _isTrackEffectSimulating = false;
                SequenceModel.DoEditAction(EditActions.EffectAdd, EditActionType.Execute, new EditActionParameterEffectAdd(TrackStructure.TrackIndex, e.DragEventArgs.Data));
                _dropManager.IsShowingDropFeedback = false;
                e.Handled = true;
            }
        }

        /// <summary>
        /// A leave event can be raised while the pointer is still over the header area. The
        /// simulation is cancelled only when the pointer is really outside the bounds.
        /// </summary>
        private void OnTrackHeaderDragLeave(object sender, DropEventArgs e)
        {
            if (!IsInsideDragArea())
            {
                OnTrackHeaderCancelDrag();
            }
        }

        /// <summary>
        /// The pending flag makes this safe to call more than once; only the first call after a
        /// simulation sends the Cancel edit action and hides the feedback.
        /// </summary>
        private void OnTrackHeaderCancelDrag()
        {
            if (_isTrackEffectSimulating)
            {
                SequenceModel.DoEditAction(EditActions.EffectAdd, EditActionType.Cancel);
                _isTrackEffectSimulating = false;
                _dropManager.IsShowingDropFeedback = false;
            }
        }

        /// <summary>
        /// Catches Escape or a cancelled drag from the drag manager, which DragLeave does not
        /// report, so the simulated effect add is rolled back.
        /// </summary>
        private void OnDragManagerQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if (e.EscapePressed || e.Action == DragAction.Cancel)
            {
                OnTrackHeaderCancelDrag();
            }
        }
        #endregion

        #region IBasicTrackHeaderControl Members
        public ICommand StoreTrackMetadataCommand
        {
            get { return _storeTrackMetadataCommand; }
        }
        /// <summary>
        /// Stores the track's whole property bag as XML through a TrackMetadataStore edit action.
        /// SetHeight uses the same action to persist a new height.
        /// </summary>
        private void ExecuteStoreTrackMetadata(object parameter)
        {
            SequenceModel.DoEditAction(EditActions.TrackMetadataStore, EditActionType.Execute, new EditActionParameterTrackMetadataStore(TrackStructure.TrackIndex, TrackStructure.PropertyBag.XMLValueTree));
        }
        #endregion

        /// <summary>
        /// The surround model is created or updated before the refresh, because
        /// RefreshTrackProperties hands it the timeline model.
        /// </summary>
        protected override void OnTrackStructureChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnTrackStructureChanged(e);
            SetSurroundDataModel();
            RefreshTrackProperties();
        }

        /// <summary>
        /// Dispatches on the changed property's name. Scrubber moves and mixer expansion share one
        /// branch, which updates the surround panel, the keyframe level and mixer enablement only
        /// in audio mode and only for visible headers, and updates transparency in video mode.
        /// Names not listed here are ignored.
        /// </summary>
        protected override void OnSequenceModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ScrubberTime":
                case "IsAudioMixerExpanded":
                    // IsMySurroundPanelActive is recomputed here as well as in the surround-index
                    // case, so it stays right whenever the mixer is expanded.
                    if (TlModel.IsAudioMixerExpanded)
                    {
                        // Audio
                        IsMySurroundPanelActive = TrackStructure != null &&
                                                  TlModel.IsSurroundPanelActivated &&
                                                  TlModel.SurroundPanelTrackIndex == TrackStructure.TrackIndex;

                        // The surround position follows the scrubber when this header is visible,
                        // or when its panel is the active one, even if the header has scrolled out
                        // of view.
                        if (SurroundDataModel != null &&
                            (TlModel.IsAudioMixerExpanded && IsVisibleInScrollViewer ||
                             IsMySurroundPanelActive))
                        {
                            SurroundDataModel.RefreshPosition(this.SequenceModel.ScrubberTime);
                        }
                        if (IsVisibleInScrollViewer)
                        {
                            UpdateKeyFrameLevel();
                            UpdateIsAudioMixerEnabled();
                        }
                    }

                    if (TlModel.IsTransparencyExpanded)
                    {
                        // Video
                        UpdateKeyFrameTransparency();
                    }
                    // Runs whatever the mode. The notification raised after it lets bindings on
                    // the control's own IsAudioMixerExpanded, which only reads TlModel, re-read
                    // that value.
                    RefreshKeyframes();
                    // Force a update because it's a derived property
                    OnPropertyChanged("IsAudioMixerExpanded");
                    break;

                // Peak meters are rebuilt only for visible headers in audio mode, since they are
                // the only ones that draw meters.
                case "PeakList":
                    if (IsVisibleInScrollViewer && TlModel.IsAudioMixerExpanded)
                    {
                        GenerateAudioLevels();
                    }
                    break;

                case "SurroundPanelTrackIndex":
                case "IsSurroundPanelActivated":
                    IsMySurroundPanelActive = TrackStructure != null &&
                                              TlModel.IsSurroundPanelActivated &&
                                              TlModel.SurroundPanelTrackIndex == TrackStructure.TrackIndex;
                    break;

                case "IsTransparencyExpanded":
                    OnPropertyChanged("IsTransparencyExpanded");
                    UpdateKeyFrameTransparency();
                    RefreshKeyframes();
                    break;

                case "IsShowViewkeyframes":
                case "ViewKeyframesTrackStructure":

                    RefreshKeyframes();
                    break;

                // A new sequence refreshes the track level from the model and resets the keyframe
                // knob to the default level. Both go through the setters that suppress edit
                // actions.
                case "Sequence":
                    if (IsDataValid)
                    {
                        UpdateTrackLevel();
                        SetCurKeyframeLevelValue(GetDefaultVolumeLevel());
                    }
                    break;
            }
        }

        /// <summary>
        /// Raises the keyframe-related notifications only when a player exists and is not stopped;
        /// otherwise the bindings keep their last values.
        /// </summary>
        private void RefreshKeyframes()
        {
            if (TlModel != null && TlModel.TimelinePlayer != null &&
               TlModel.TimelinePlayer.State != PlayerStates.Stop)
            {
                OnPropertyChanged("KeyframesSwitchButtonTooltip");
                OnPropertyChanged("IsKeyframeEnable");
                OnPropertyChanged("CanDeleteKeyframe");
                OnPropertyChanged("CanPreKeyframe");
                OnPropertyChanged("CanNextKeyframe");
                OnPropertyChanged("CanResetKeyframes");
                OnPropertyChanged("IsTransparencyExpanded");
            }
        }

        /// <summary>
        /// Looks up this track's peaks by its volume id (cast to int) in the model's peak list and
        /// copies the float values into a double array for the meter. When the track or its entry
        /// is missing, AudioLevels keeps its previous value.
        /// </summary>
        private void GenerateAudioLevels()
        {
            ITrack track = Track;
            if (track == null)
            {
                return;
            }

            uint trackID = Sequence.GetVolumeNUID(TrackStructure.TrackIndex);
            float[] peakLevels;
            if (TlModel.PeakList.ContainsKey((int)trackID))
            {
                if (TlModel.PeakList.TryGetValue((int)trackID, out peakLevels))
                {
                    double[] levels = new double[peakLevels.Length];
                    for (int i = 0; i < peakLevels.Length; i++)
                    {
                        levels[i] = peakLevels[i];
                    }
                     AudioLevels = new AudioMeterLevels(levels);
                }
            }
        }

        /// <summary>
        /// Counts the run of consecutive virtual tracks that ends at trackIndex; any non-virtual
        /// track resets the count to 0. Example: with tracks 0 normal, 1 virtual and 2 virtual,
        /// index 2 gives 2, and if VirtualTrackNum has at least 2 entries the result becomes
        /// VirtualTrackNum[1]. A non-virtual or out-of-range index gives 0.
        /// </summary>
        private int GetVirtualTrackIndex(uint trackIndex)
        {
            if (trackIndex >= Sequence.GetTrackCount())
            {
                return 0;
            }
            int result = 0;
            for (uint i = 0; i <= trackIndex; i++)
            {
                if (!IsTrackSourceCategoriesVirtual(i))
                {
                    result = 0;
                }
                else
                {
                    result++;
                }
            }
            if (result > 0 && JalreVia.VirtualTrackNum.Count > result - 1)
            {
                result = (int)JalreVia.VirtualTrackNum[result - 1];
            }
            return result;
        }

        /// <summary>
        /// Refresh track name
        /// </summary>
        private void RefreshTrackName()
        {
            // Virtual tracks get a localized name whose key ends with their virtual index.
            // Non-virtual tracks in the multi-camera view pass the stored name through JalreVia.
            // All other tracks show the stored name, or an empty string when the data is not
            // valid.
            if (IsVisibleInScrollViewer)
            {
                if (IsDataValid && IsTrackSourceCategoriesVirtual(TrackStructure.TrackIndex))
                {
                    TrackName = StringTranslator.GetString("MultiCamTrack.VideoTrackHead" + GetVirtualTrackIndex(TrackStructure.TrackIndex).ToString());
                }
                else if (IsDataValid && !IsTrackSourceCategoriesVirtual(TrackStructure.TrackIndex) && JalreVia.IsMultiCameraView)
                {
                    TrackName = JalreVia.GetMultiCameraTrackHeaderName(Sequence.GetTrackName(TrackStructure.TrackIndex));
                }
                else
                {
                    TrackName = IsDataValid ? Sequence.GetTrackName(TrackStructure.TrackIndex) : "";
                }
            }
        }

        /// <summary>
        /// Refresh track locked property
        /// </summary>
        private void RefreshTrackProperties()
        {
            // Pushes every track-level notification, then pulls current keyframe, transparency and
            // level values from the model, and finally reapplies button visibility. The whole
            // method is skipped while the header is off-screen.
            if (IsVisibleInScrollViewer)
            {
                RefreshTrackName();
                IsTrackHeaderVisible = IsDataValid ? !Sequence.IsTrackCollapsed(TrackStructure.TrackIndex) : false;
                OnPropertyChanged("IsTrackLocked");
                OnPropertyChanged("IsVideoEnabled");
                OnPropertyChanged("IsAudioEnabled");
                OnPropertyChanged("IsEffectAssigned");
                OnPropertyChanged("TrackLevel");
                OnPropertyChanged("IsVirtualTrack");
                OnPropertyChanged("IsVirtualTrackExpanded");
                OnPropertyChanged("TrackNameWidth");
                OnPropertyChanged("TrackHeaderGridHorizontal");
                OnPropertyChanged("IsAudioMixerExpanded");
                OnPropertyChanged("IsMainTrack");
                OnPropertyChanged("IsStoryTrack");
                OnPropertyChanged("IsMaskTrackAboveMainTrack");
                OnPropertyChanged("IsMaskTrack");

                RefreshKeyframes();
                UpdateKeyFrameLevel();
                UpdateKeyFrameTransparency();
                UpdateTrackLevel();
                if (SurroundDataModel != null &&
                    TlModel != null)
                {
                    SurroundDataModel.TimelineModel = TlModel;
                }
                UpdateIsAudioMixerEnabled();
                HideVirtualTrackHeaderControl();
            }
        }

        /// <summary>
        /// Refresh sequence properties
        /// </summary>
        private void RefreshSequenceProperties()
        {
            // Raises the notifications that depend on the sequence rather than on this track
            // alone, such as which track is main or story and the sub-track relations, then
            // reapplies mixer enablement and button visibility.
            if (IsVisibleInScrollViewer)
            {
                OnPropertyChanged("IsMainTrack");
                OnPropertyChanged("IsStoryTrack");
                OnPropertyChanged("IsMaskTrack");
                OnPropertyChanged("IsMaskTrackAboveMainTrack");
                OnPropertyChanged("IsNarratorTrack");
                OnPropertyChanged("IsNextTrackSubTrack");
                OnPropertyChanged("IsSubTrack");
                OnPropertyChanged("IsVirtualTrack");
                OnPropertyChanged("IsVirtualTrackExpanded");
                OnPropertyChanged("TrackNameWidth");
                OnPropertyChanged("TrackHeaderGridHorizontal");
                UpdateIsAudioMixerEnabled();
                HideVirtualTrackHeaderControl();
            }
        }

        /// <summary>
        /// Parses an 8-digit "#AARRGGBB" string by dropping the leading character and reading four
        /// hex pairs in ARGB order. Example: "#80FF0000" gives alpha 128, red 255, green 0 and blue
        /// 0. A shorter string throws from Substring.
        /// </summary>
        private Color ReturnColorFromString(string color)
        {
            color = color.Substring(1, color.Length - 1);
            string sa = color.Substring(0, 2);
            string sr = color.Substring(2, 2);
            string sg = color.Substring(4, 2);
            string sb = color.Substring(6, 2);

            byte a = Convert.ToByte(sa, 16);
            byte r = Convert.ToByte(sr, 16);
            byte g = Convert.ToByte(sg, 16);
            byte b = Convert.ToByte(sb, 16);

            return Color.FromArgb(a, r, g, b);
        }

        /// <summary>
        /// Returns false whenever the data is not valid, so callers can pass any index without
        /// checking first.
        /// </summary>
        private bool IsTrackSourceCategoriesVirtual(uint trackIndex)
        {
            if (IsDataValid)
            {
                return Sequence.GetTrackSourceCategories(trackIndex) == SourceCategories.Virtual;
            }
            return false;
        }

        /// <summary>
        /// Hide VirtualTrackHeaderControl
        /// </summary>
        private void HideVirtualTrackHeaderControl()
        {
            // Sets button visibility by track kind. Virtual tracks collapse the lock, video,
            // audio, mask and store-state buttons. Mask tracks keep only the video button visible,
            // and use Hidden for the rest, so the row keeps its layout space. Normal tracks show
            // the mask button only when the mask feature is on and the track is not a sub-track.
            if (IsDataValid)
            {
                bool bIsTrackSourceCategoriesVirtual = IsTrackSourceCategoriesVirtual(TrackStructure.TrackIndex);
                if (bIsTrackSourceCategoriesVirtual)
                {
                    trackLockButton.Visibility = Visibility.Collapsed;
                    videoStateButton.Visibility = Visibility.Collapsed;
                    audioStateButton.Visibility = Visibility.Collapsed;
                    maskTrackButton.Visibility = Visibility.Collapsed;
                }
                else if (IsMaskTrack)
                {
                    trackLockButton.Visibility = Visibility.Hidden;
                    videoStateButton.Visibility = Visibility.Visible;
                    audioStateButton.Visibility = Visibility.Hidden;
                    if (TlModel != null && TlModel.IsMaskFeatureEnable)
                    {
                        maskTrackButton.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        maskTrackButton.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    trackLockButton.Visibility = Visibility.Visible;
                    videoStateButton.Visibility = Visibility.Visible;
                    audioStateButton.Visibility = Visibility.Visible;
                    if (TlModel != null && TlModel.IsMaskFeatureEnable && !IsSubTrack)
                    {
                        maskTrackButton.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        maskTrackButton.Visibility = Visibility.Collapsed;
                    }
                }
                if (bIsTrackSourceCategoriesVirtual)
                {
                    StoreTrackStateButton.Visibility = Visibility.Collapsed;
                }

                //Change virtual track's EditTextControl is readonly.
                TrackNameEditTextControl.IsReadOnly = bIsTrackSourceCategoriesVirtual ? true : false;
                // Virtual track names are read-only. The two literal colors choose the selector
                // background for ordinary and virtual tracks.
                string transparentColor = "#00000000";
                if (bIsTrackSourceCategoriesVirtual)
                {
                    transparentColor = "#FF303030";
                }
                selectorBorder.Background = new SolidColorBrush(ReturnColorFromString((transparentColor)));
            }
        }

        /// <summary>
        /// True when a next track exists and it has a non-zero sub-level; the last track always
        /// gives false.
        /// </summary>
        public bool IsNextTrackSubTrack
        {
            get
            {
                return Sequence != null && TrackStructure != null &&
                TrackStructure.TrackIndex + 1 < Sequence.GetTrackCount() &&
                Sequence.GetTrackSubLevel(TrackStructure.TrackIndex + 1) != 0;
            }
        }

        public bool IsSubTrack
        {
            get
            {
                return Sequence != null && TrackStructure != null &&
                Sequence.GetTrackSubLevel(TrackStructure.TrackIndex) != 0;
            }
        }

        public bool IsTransparencyExpanded
        {
            get { return TlModel != null && TlModel.IsTransparencyExpanded; }
        }

        public bool IsAudioMixerExpanded
        {
            get { return TlModel != null && TlModel.IsAudioMixerExpanded; }
        }

        public bool IsMySurroundPanelActive
        {
            get { return (bool)GetValue(IsMySurroundPanelActiveProperty); }
            private set { SetValue(IsMySurroundPanelActivePropertyKey, value); }
        }

        /// <summary>
        /// A fixed width that RefreshTrackProperties and RefreshSequenceProperties still announce,
        /// so bindings on it re-read.
        /// </summary>
        public Double TrackNameWidth
        {
            get { return 90; }
        }

        public HorizontalAlignment TrackHeaderGridHorizontal
        {
            get { return IsMaskTrack ? HorizontalAlignment.Center : HorizontalAlignment.Stretch; }
        }

        public string TrackName
        {
            get { return (string)GetValue(TrackNameProperty); }
            set { SetValue(TrackNameProperty, value); }
        }

        public bool IsTrackHeaderVisible
        {
            get { return (bool)GetValue(IsTrackHeaderVisibleProperty); }
            set { SetValue(IsTrackHeaderVisibleProperty, value); }
        }

        public bool IsTrackNameEditMode
        {
            get { return (bool)GetValue(IsTrackNameEditModeProperty); }
            set { SetValue(IsTrackNameEditModeProperty, value); }
        }

        #region EditTrackName
        public ICommand EditTrackNameCommand
        {
            get { return _editTrackNameCommand; }
        }

        /// <summary>
        /// A null parameter is ignored. A name made only of spaces, including an empty string
        /// (which equals new string(' ', 0)), is replaced by the localized default name for a mask
        /// or a normal track. Example: "   " equals new string(' ', 3). The edit action is sent
        /// only if the name differs from the stored one.
        /// </summary>
        private void ExecuteEditTrackName(object parameter)
        {
            if (parameter == null)
            {
                return;
            }

            string name = parameter.ToString();

            string space = new string(' ', name.Length);
            bool isEqual = name.Equals(space);
            if (isEqual)
            {
                if (IsMaskTrack)
                {
                    name = StringTranslator.GetString("MECNS.NewMaskTrackName");
                }
                else
                {
                    name = StringTranslator.GetString("MECNS.NewTrackName");
                }
            }

            // If it changed, do the edit
            if (Sequence != null && SequenceModel != null &&
                Sequence.GetTrackName(TrackStructure.TrackIndex) != name)
            {
                SequenceModel.DoEditAction(EditActions.SetName, EditActionType.Execute, new EditActionParameterName(name, TrackStructure.TrackIndex));
            }
        }
        #endregion

        #region Switch Lock State

        public ICommand SwitchLockStateCommand
        {
            get { return _switchLockStateCommand; }
        }

        /// <summary>
        /// Before locking an unlocked track whose keyframes are on view, the keyframe view is
        /// turned off. Ctrl+click sets every track to the opposite of this track's current lock
        /// state. A plain click first toggles the adjacent mask tracks above, then this track.
        /// </summary>
        private void ExecuteSwitchLockState(object paramter)
        {
            if (!IsTrackLocked)
            {
                if (SequenceModel != null && TrackStructure != null && SequenceModel.IsShowViewkeyframes && SequenceModel.ViewKeyframesTrackStructure.TrackIndex == TrackStructure.TrackIndex)
                {
                    OnTurnOffKeyframeClick(null, null);
                }
            }

            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                SequenceModel.DoEditAction(EditActions.SetAllTrackLockState, EditActionType.Execute, new EditActionParameterBool(!IsTrackLocked));
            }
            else
            {
                // If lock mask track, will lock all mask track
                ExecuteSwitchLockMaskState(TrackStructure.TrackIndex, TrackStructure.TrackIndex);
                SequenceModel.DoEditAction(EditActions.SwitchTrackLockState, EditActionType.Execute,
                                                new EditActionParameterTrackIndex(TrackStructure.TrackIndex, false, false));
            }
        }

        /// <summary>
        /// Walks upward from trackIndex through adjacent effect tracks whose lock state equals the
        /// start track's, and stops at index 0 or at the first track that differs. Because the
        /// recursive call comes before the edit action, the topmost matching track is toggled
        /// first. Example: start at 3, with tracks 2 and 1 as effect tracks sharing its state,
        /// toggles 1 and then 2.
        /// </summary>
        private void ExecuteSwitchLockMaskState(uint trackIndex, uint startTrackIndex)
        {
            if (trackIndex != 0)
            {
                ITrack track = Sequence.GetTrack(trackIndex - 1);
                bool isMaskTrack = (track.GetTrackType() == TrackType.Effect);
                if (isMaskTrack && Sequence.IsTrackProtected(trackIndex - 1) == Sequence.IsTrackProtected(startTrackIndex))
                {
                    ExecuteSwitchLockMaskState(trackIndex - 1, startTrackIndex);
                    SequenceModel.DoEditAction(EditActions.SwitchTrackLockState, EditActionType.Execute,
                                                new EditActionParameterTrackIndex(trackIndex - 1, false, true));
                }
            }
        }

        /// <summary>
        /// Raises the feature property change and then reads the lock feature flag, so the command
        /// is disabled only when a feature service exists and reports the feature as off.
        /// </summary>
        private bool CanExecuteSwitchLockState(object parameter)
        {
            if (FeatureServiceHelper != null)
            {
                FeatureServiceHelper.IsFeatureEnabled.RaiseFeaturePropertyChanged(PixieFeatureenum.PixieFeatureenumCallOutTrackLockState.ToString());
                if (!FeatureServiceHelper.IsFeatureEnabled[PixieFeatureenum.PixieFeatureenumCallOutTrackLockState.ToString()])
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region Switch OpenTrackView State
        public ICommand OpenTrackViewStateCommand
        {
            get { return _openTrackViewStateCommand; }
        }

        /// <summary>
        /// Shows the keyframe view for this track; without a track structure there is no index to
        /// send, so nothing is done.
        /// </summary>
        private void ExecuteOpenTrackViewState(object paramter)
        {
            if (TrackStructure == null)
            {
                return;
            }
            SequenceModel.DoEditAction(EditActions.ShowViewKeyframes, EditActionType.Execute,
                new EditActionParameterTrackIndex(TrackStructure.TrackIndex));
        }

        private bool CanExecuteOpenTrackViewState(object parameter)
        {
            return true;
        }
        #endregion

        #region Switch AllLock State

        public ICommand SetAllTracksLockStateCommand
        {
            get { return _setAllTracksLockStateCommand; }
        }

        /// <summary>
        /// Expects a parameter whose string form parses as a bool, such as true or "False".
        /// Anything else, including null, sends no edit action.
        /// </summary>
        private void ExecuteSetAllTracksLockState(object parameter)
        {
            bool value = false;
            if (parameter == null || !bool.TryParse(parameter.ToString(), out value))
            {
                return;
            }

            SequenceModel.DoEditAction(EditActions.SetAllTrackLockState, EditActionType.Execute,
                                        new EditActionParameterBool(value));
        }

        private bool CanExecuteSetAllTracksLockState(object parameter)
        {
            if (FeatureServiceHelper != null)
            {
                FeatureServiceHelper.IsFeatureEnabled.RaiseFeaturePropertyChanged(PixieFeatureenum.PixieFeatureenumCallOutTrackLockState.ToString());
                if (!FeatureServiceHelper.IsFeatureEnabled[PixieFeatureenum.PixieFeatureenumCallOutTrackLockState.ToString()])
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region SwitchVideoState
        public ICommand SwitchVideoStateCommand
        {
            get { return _switchVideoStateCommand; }
        }

        /// <summary>
        /// Toggles the video part of the track's source state: AV becomes Audio, Video becomes
        /// None, Audio becomes AV, and any other state becomes Video. With Ctrl held, the track
        /// count is passed as the index together with the opposite of this track's video state, the
        /// same form ExecuteSetAllTracksVideoState uses for all tracks.
        /// </summary>
        private void ExecuteSwitchVideoState(object paramter)
        {
            if (IsDataValid)
            {
                SourceCategories newState;
                SourceCategories state = Sequence.GetTrackSourceCategories(TrackStructure.TrackIndex);
                switch (state)
                {
                    case SourceCategories.AV:
                        newState = SourceCategories.Audio;
                        break;
                    case SourceCategories.Video:
                        newState = SourceCategories.None;
                        break;
                    case SourceCategories.Audio:
                        newState = SourceCategories.AV;
                        break;
                    default:
                        newState = SourceCategories.Video;
                        break;
                }
                if (Keyboard.Modifiers == ModifierKeys.Control)
                {
                    SequenceModel.DoEditAction(EditActions.SetTrackSourceState, EditActionType.Execute,
                        new EditActionParameterTrackSourceSet(SourceCategories.Video, Sequence.GetTrackCount(),
                            !IsVideoEnabled));
                }
                else
                {
                    SequenceModel.DoEditAction(EditActions.SetTrackSourceState, EditActionType.Execute,
                        new EditActionParameterTrackSourceSet(newState, TrackStructure.TrackIndex));
                }
            }
        }
        #endregion

        #region Switch AllVideo State
        public ICommand SetAllTracksVideoStateCommand
        {
            get { return _setAllTracksVideoStateCommand; }
        }
        /// <summary>
        /// Same contract as ExecuteSetAllTracksLockState: a parameter that does not parse as a bool
        /// sends nothing.
        /// </summary>
        private void ExecuteSetAllTracksVideoState(object parameter)
        {
            bool value = false;
            if (parameter == null || !bool.TryParse(parameter.ToString(), out value))
            {
                return;
            }

            SequenceModel.DoEditAction(EditActions.SetTrackSourceState, EditActionType.Execute,
                                        new EditActionParameterTrackSourceSet(SourceCategories.Video, Sequence.GetTrackCount(), value));
        }
        #endregion

        #region Add Mask Track
        public ICommand AddMaskTrackCommand
        {
            get { return _addMaskTrackCommand; }
        }
        /// <summary>
        /// Sends a TrackInsert at this track's index flagged as an effect track, which the rest of
        /// this control treats as a mask track.
        /// </summary>
        private void ExecuteAddMaskTrack(object paramter)
        {
            SequenceModel.DoEditAction(EditActions.TrackInsert, EditActionType.Execute,
                new EditActionParameterTrackIndex(TrackStructure.TrackIndex, false) { IsEffectTrack = true });
        }
        #endregion

        #region SwitchAudioState
        public ICommand SwitchAudioStateCommand
        {
            get { return _switchAudioStateCommand; }
        }

        /// <summary>
        /// Mirror of the video toggle for audio: AV becomes Video, Video becomes AV, Audio becomes
        /// None, and any other state becomes Audio. With Ctrl held, every track is set to the
        /// opposite of this track's audio state.
        /// </summary>
        private void ExecuteSwitchAudioState(object paramter)
        {
            if (IsDataValid)
            {
                SourceCategories newState;
                SourceCategories state = Sequence.GetTrackSourceCategories(TrackStructure.TrackIndex);
                switch (state)
                {
                    case SourceCategories.AV:
                        newState = SourceCategories.Video;
                        break;
                    case SourceCategories.Video:
                        newState = SourceCategories.AV;
                        break;
                    case SourceCategories.Audio:
                        newState = SourceCategories.None;
                        break;
                    default:
                        newState = SourceCategories.Audio;
                        break;
                }
                if (Keyboard.Modifiers == ModifierKeys.Control)
                {
                    SequenceModel.DoEditAction(EditActions.SetTrackSourceState, EditActionType.Execute,
                        new EditActionParameterTrackSourceSet(SourceCategories.Audio, Sequence.GetTrackCount(),
                            !IsAudioEnabled));
                }
                else
                {
                    SequenceModel.DoEditAction(EditActions.SetTrackSourceState, EditActionType.Execute,
                        new EditActionParameterTrackSourceSet(newState, TrackStructure.TrackIndex));
                }
            }
        }
        #endregion

        #region Switch AllAudio State
        public ICommand SetAllTracksAudioStateCommand
        {
            get { return _setAllTracksAudioStateCommand; }
        }

        /// <summary>
        /// Same contract as the other all-track setters: only a parseable bool parameter produces
        /// an edit action.
        /// </summary>
        private void ExecuteSetAllTracksAudioState(object parameter)
        {
            bool value = false;
            if (parameter == null || !bool.TryParse(parameter.ToString(), out value))
            {
                return;
            }

            SequenceModel.DoEditAction(EditActions.SetTrackSourceState, EditActionType.Execute,
                                        new EditActionParameterTrackSourceSet(SourceCategories.Audio, Sequence.GetTrackCount(), value));
        }
        #endregion

        /// <summary>
        /// The shared precondition for most reads in this control. The model, the track structure
        /// and the sequence must all exist, and the track index must be below the sequence's track
        /// count, so an index left over after a track deletion counts as invalid.
        /// </summary>
        private bool IsDataValid
        {
            get { return SequenceModel != null && TrackStructure != null && Sequence != null && TrackStructure.TrackIndex < Sequence.GetTrackCount(); }
        }

        /// <summary>
        /// Gets whether track is locked.
        /// </summary>
        public bool IsTrackLocked
        {
            get
            {
                // Reads the track's protected flag as its lock state, and false when the data is
                // not valid.
                if (!IsDataValid)
                    return false;
                bool isLocked = Sequence.IsTrackProtected(TrackStructure.TrackIndex);

                return isLocked;
            }
        }

        /// <summary>
        /// Gets whether track is virtual track.
        /// </summary>
        public bool IsVirtualTrack
        {
            get
            {
                // Reads the sequence's sub-virtual flag for this index, and false when the data is
                // not valid.
                if (!IsDataValid)
                    return false;
                bool isVirtualTrack = Sequence.IsSubVirtualTrack(TrackStructure.TrackIndex);

                return isVirtualTrack;
            }
        }
        /// <summary>
        /// Gets whether multi-track view is expanded.
        /// </summary>
        public bool IsVirtualTrackExpanded
        {
            get
            {
                // Reads the sequence's expanded flag for this index, and false when the data is
                // not valid.
                if (!IsDataValid)
                    return false;
                bool IsVirtualTrackExpanded = Sequence.IsTrackExpanded(TrackStructure.TrackIndex);

                return IsVirtualTrackExpanded;
            }
        }
        /// <summary>
        /// Gets whether track has video enabled.
        /// </summary>
        public bool IsVideoEnabled
        {
            get
            {
                // True for the AV and Video source states, so it matches the states the video
                // toggle treats as on.
                if (IsDataValid)
                {
                    SourceCategories state = Sequence.GetTrackSourceCategories(TrackStructure.TrackIndex);
                    if (state == SourceCategories.AV || state == SourceCategories.Video)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool IsNarratorTrack
        {
            get
            {
                if (!IsDataValid)
                {
                    return false;
                }

                return Sequence.IsTrackNarrator(TrackStructure.TrackIndex);
            }
        }

        public bool IsKeyframeEnable
        {
            get
            {
                // True only while the keyframe view is shown for this very track, compared by
                // track index.
                if (this.SequenceModel == null || TrackStructure == null)
                {
                    return false;
                }
                return SequenceModel.IsShowViewkeyframes &&
                        SequenceModel.ViewKeyframesTrackStructure.TrackIndex == TrackStructure.TrackIndex;
            }
        }

        public double KeyframeMenuWith
        {
            get
            {
                // The menu is at least 150 wide, and is widened to fit the longest of the four
                // item headers plus padding. If any of the items does not exist yet, the minimum
                // is used.
                double maxValue = 150;
                if (ResetItem!=null&&DeleteItem!=null&&PrevItem!=null&&NextItem!=null)
                {
                    maxValue = Math.Max(maxValue, GetMenuitemHeaderLen(this.ResetItem));
                    maxValue = Math.Max(maxValue, GetMenuitemHeaderLen(this.DeleteItem));
                    maxValue = Math.Max(maxValue, GetMenuitemHeaderLen(this.PrevItem));
                    maxValue = Math.Max(maxValue, GetMenuitemHeaderLen(this.NextItem));
                }

                return maxValue;
            }
        }

        public bool CanResetKeyframes
        {
            get
            {
                // In transparency mode this always gives false; in audio mode it depends on
                // whether any clip has volume keyframes. The other Can* properties below follow
                // the same mode split.
                if (SequenceModel == null)
                {
                    return false;
                }
                if (SequenceModel.IsTransparencyExpanded)
                {
                    return false;
                }
                else if (SequenceModel.IsAudioMixerExpanded)
                {
                    return CanResetVolume;
                }
                return false;
            }
        }

        public bool CanResetVolume
        {
            get
            {
                // True as soon as any clip of the track has a non-empty fader keyframe list.
                if (Track == null)
                {
                    return false;
                }
                uint ClipCount = Track.GetClipCount();
                for (uint i = 0; i < ClipCount; i++)
                {
                    IFaderKeyFrameList faderKeyList = Track.GetFaderKeys(i);
                    if (faderKeyList != null && faderKeyList.Count > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool CanResetTransparencyKeyframes
        {
            get
            {
                // True when any clip has the transparency operator with keyframes turned on for
                // the opacity parameter.
                if (Track == null || Sequence == null || TrackStructure == null)
                {
                    return false;
                }

                uint ClipCount = Track.GetClipCount();
                for (uint i = 0; i < ClipCount; i++)
                {
                    IOperatorProperty operatorProperty = SequenceHelper.GetEffectProperty(Sequence, TrackStructure.TrackIndex,
                        i, TransparencyOperatorId);
                    if (operatorProperty != null)
                    {
                        IParameter OpacityParameter = operatorProperty.Parameters[_transparencyParameterID];
                        if (OpacityParameter.KeyframesEnabled)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        public bool CanDeleteKeyframe
        {
            get
            {
                if (SequenceModel == null)
                {
                    return false;
                }
                if (SequenceModel.IsTransparencyExpanded)
                {
                    return false;
                }
                else if (SequenceModel.IsAudioMixerExpanded)
                {
                    return CanVolumeKeyframeDelete;
                }
                return false;
            }
        }
        public bool CanVolumeKeyframeDelete
        {
            get
            {
                // The clip index and position found are thrown away; only whether a volume key
                // sits at or right next to the scrubber matters.
                uint clipIndex = 0;
                MTime pos = 0;
                return FindVolumeKeyframe(ref clipIndex, ref pos);
            }
        }

        public bool CanTransparencyDeleteKeyframe
        {
            get
            {
                // FindKeyframe returns the clip-local key time, so a key at clip time 0 does not
                // count as deletable.
                if (Track == null)
                {
                    return false;
                }
                uint clipIndex = 0;
                MTime pos = 0;
                if (!FindKeyframe(ref clipIndex, ref pos))
                {
                    return false;
                }
                return pos != 0;
            }
        }

        public bool CanPreKeyframe
        {
            get
            {
                if (SequenceModel == null)
                {
                    return false;
                }
                MTime pos = 0;
                if (SequenceModel.IsTransparencyExpanded)
                {
                    return false;
                }
                else if (SequenceModel.IsAudioMixerExpanded)
                {
                    return FindPreVolumeKeyframePos(ref pos);
                }
                return false;
            }
        }

        public bool CanNextKeyframe
        {
            get
            {
                if (SequenceModel == null)
                {
                    return false;
                }
                MTime pos = 0;
                if (SequenceModel.IsTransparencyExpanded)
                {
                    return false;
                }
                else if (SequenceModel.IsAudioMixerExpanded)
                {
                    return FindNextVolumeKeyframePos(ref pos);
                }
                return false;
            }
        }

        /// <summary>
        /// Null when the sequence model is not a TimelineModel, which is why most users of it check
        /// for null first.
        /// </summary>
        private TimelineModel TlModel
        {
            get { return SequenceModel as TimelineModel; }
        }

        /// <summary>
        /// Gets whether track has audio enabled.
        /// </summary>
        public bool IsAudioEnabled
        {
            get
            {
                // True for the AV and Audio source states, matching the audio toggle.
                if (IsDataValid)
                {
                    SourceCategories state = Sequence.GetTrackSourceCategories(TrackStructure.TrackIndex);
                    if (state == SourceCategories.AV || state == SourceCategories.Audio)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Surround model and feature-dependent commands are refreshed only when a model is
        /// present; the property refreshes run either way, so the bindings also update when the
        /// model is cleared.
        /// </summary>
        protected override void OnSequenceModelChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnSequenceModelChanged(e);
            if (SequenceModel != null)
            {
                SetSurroundDataModel();
                RefreshFeatures();
            }
            RefreshTrackProperties();
            RefreshSequenceProperties();
        }

        /// <summary>
        /// An existing surround model is reused and only handed the new timeline model. A new one
        /// is built from this track's index once a track structure is known, with
        /// GetKeyFrameSnapRange supplied for snapping.
        /// </summary>
        private void SetSurroundDataModel()
        {
            if (SurroundDataModel != null)
            {
                SurroundDataModel.TimelineModel = TlModel;
            }
            else if (TrackStructure != null)
            {
                SurroundDataModel = new SurroundTrackDataModel(TlModel, TrackStructure.TrackIndex, GetKeyFrameSnapRange);
            }
        }

        /// <summary>
        /// The two lock commands' CanExecute reads the feature service, so they are re-queried
        /// whenever the model changes.
        /// </summary>
        private void RefreshFeatures()
        {
            _switchLockStateCommand.OnCanExecuteChanged();
            _setAllTracksLockStateCommand.OnCanExecuteChanged();
        }

        #region IPerspective Members

        /// <summary>
        /// Reacts only for an active, visible header. A change to this track refreshes the name at
        /// once, but the full property refresh is held back while the document is simulating.
        /// Sequence-wide changes refresh the sequence properties. The effect-assigned state is
        /// re-announced on every call.
        /// </summary>
        public override void Refresh(IList<ObjectChangedInfo> changeInfos, ViewChangeStates viewChangeState, bool bForceRefresh)
        {
            if (Sequence != null && TrackStructure != null && IsVisibleInScrollViewer && TrackStructure.IsActive)
            {
                if (RefreshDetection.IsTrackInChangedInfos(Sequence, changeInfos, TrackStructure, false))
                {
                    RefreshTrackName();
                }
                if (!this.SequenceModel.IsDocumentSimulating && RefreshDetection.IsTrackInChangedInfos(Sequence, changeInfos, TrackStructure, false))
                {
                    RefreshTrackProperties();
                }
                if (RefreshDetection.IsSequenceInChangedInfos(Sequence, changeInfos))
                {
                    RefreshSequenceProperties();
                }
                OnPropertyChanged("IsEffectAssigned");
            }
        }

        /// <summary>
        /// During simulated edits, only the transparency value is re-read, so a dragged value can
        /// show its preview without a full refresh.
        /// </summary>
        public override void SimulateRefresh(IList<ObjectChangedInfo> changeInfos, ViewChangeStates viewChangeState, bool bForceRefresh)
        {
            UpdateKeyFrameTransparency();
        }

        #endregion


        /// <summary>
        /// Builds one of three menu layouts. Mask tracks show only the mask insert among the items
        /// set here. The multi-camera view hides the structural items. Normal tracks show
        /// everything, with track insert hidden for sub-tracks, paste enabled only when the
        /// clipboard holds copied transparency data, and copy enabled only when the track has the
        /// transparency effect. The header texts are refreshed afterwards through the data context.
        /// </summary>
        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            if (IsMaskTrack)
            {
                this.InsertMaskTrack.Visibility = Visibility.Visible;
                this.InsertNewTrack.Visibility = Visibility.Collapsed;
                this.AllTrackSizes.Visibility = Visibility.Collapsed;
                this.ViewWaveforms.Visibility = Visibility.Collapsed;
                this.TransparencyRemoveOrCopy.Visibility = Visibility.Collapsed;
            }
            else if (JalreVia.IsMultiCameraView)
            {
                this.InsertNewTrack.Visibility = Visibility.Collapsed;
                this.InsertMaskTrack.Visibility = Visibility.Collapsed;
                this.DeleteTrack.Visibility = Visibility.Collapsed;
                this.EditTrackName.Visibility = Visibility.Collapsed;
                this.TrackSize.Visibility = Visibility.Collapsed;
                this.AllTrackSizes.Visibility = Visibility.Collapsed;
                this.ViewWaveforms.Visibility = Visibility.Collapsed;
                this.TransparencyRemoveOrCopy.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.InsertNewTrack.Visibility = IsSubTrack ? Visibility.Collapsed : Visibility.Visible;
                this.InsertMaskTrack.Visibility = Visibility.Collapsed;
                this.DeleteTrack.Visibility = Visibility.Visible;
                this.EditTrackName.Visibility = Visibility.Visible;
                this.TrackSize.Visibility = Visibility.Visible;
                this.AllTrackSizes.Visibility = Visibility.Visible;
                this.ViewWaveforms.Visibility = Visibility.Visible;
                this.TransparencyRemoveOrCopy.Visibility = Visibility.Visible;

                if (ClipboardWrapper.GetText() == null || !ClipboardWrapper.GetText().Contains("TransparencyCopyData"))
                {
                    this.TransparencyPaste.IsEnabled = false;
                }
                else
                {
                    this.TransparencyPaste.IsEnabled = true;
                }

                if (GetTrackEffect(Track, JalreVia.TransparencyPropertyEffectGUID) != null)
                {
                    this.TransparencyCopy.IsEnabled = true;
                }
                else
                {
                    this.TransparencyCopy.IsEnabled = false;
                }
            }

            TrackHeaderModel trackModel = this.DataContext as TrackHeaderModel;
            if (trackModel != null)
            {
                trackModel.RefreshMenuItemHeader();
            }
        }

        #region IStoreHeight Members
        /// <summary>
        /// Applies the height locally first, then stores the property bag with the given action
        /// type, so a drag sends Simulation steps and the final store is an Execute.
        /// </summary>
        private void SetHeight(double value, EditActionType actionType)
        {
            this.Height = value;
            SequenceModel.DoEditAction(EditActions.TrackMetadataStore, actionType, new EditActionParameterTrackMetadataStore(TrackStructure.TrackIndex, TrackStructure.PropertyBag.XMLValueTree));
        }


        #region Thumb DragDelta event handlers
        /// <summary>
        /// Records the pointer's Y in timeline coordinates and the current height as the baseline
        /// for the whole drag. The Y is not updated when no timeline ancestor is found.
        /// </summary>
        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            var timeline = VisualTree.FindAssignableParent<BasicTimelineControl>(e.OriginalSource as DependencyObject);
            if (timeline != null)
            {
                dragStartY = Mouse.GetPosition(timeline).Y;
            }
            dragStartHeight = this.ActualHeight;
            e.Handled = true;
        }

        /// <summary>
        /// Example: a drag that starts at Y 200 with height 60 and moves to Y 180 gives deltaY =
        /// -20 and a new height of 40. The height never goes below 1. Without a timeline ancestor,
        /// the thumb's own change is added to the current height instead.
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            var timeline = VisualTree.FindAssignableParent<BasicTimelineControl>(e.OriginalSource as DependencyObject);
            if (timeline != null)
            {
                // Compute delta from where the drag started, because this timeline may scroll from other actions external to this control
                double newPosY = Mouse.GetPosition(timeline).Y;
                double deltaY = newPosY - dragStartY;
                double newHeight = Math.Max(dragStartHeight + deltaY, 1);
                SetHeight(newHeight, EditActionType.Simulation);
            }
            else
            {
                double newHeight = Math.Max(this.Height + e.VerticalChange, 1);
                SetHeight(newHeight, EditActionType.Simulation);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Commits the height reached by the last DragDelta simulation.
        /// </summary>
        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            SetHeight(this.Height, EditActionType.Execute);
            e.Handled = true;
        }
        #endregion
        #endregion

        public bool IsMainTrack
        {
            // Compares this index with the sequence's main track index; false without a track or
            // sequence.
            get { return TrackStructure != null && Sequence != null && TrackStructure.TrackIndex == Sequence.GetMainTrackIndex(); }
        }

        public bool IsStoryTrack
        {
            get { return TrackStructure != null && Sequence != null && TrackStructure.TrackIndex == Sequence.GetStoryTrackIndex(); }
        }

        public bool IsMaskTrack
        {
            get
            {
                TrackHeaderModel trackModel = this.DataContext as TrackHeaderModel;
                return trackModel != null && trackModel.IsMaskTrack;
            }
        }

        /// <summary>
        /// True for an effect track above the main track when no Normal track lies between it and
        /// the main track. Example: with main index 3 and this effect track at 1, tracks 2 and 1
        /// are checked. If track 2 is Normal, the result is false.
        /// </summary>
        public bool IsMaskTrackAboveMainTrack
        {
            get
            {
                if (TrackStructure != null && Sequence != null && TrackStructure.TrackIndex < Sequence.GetMainTrackIndex())
                {
                    ITrack track = Sequence.GetTrack(TrackStructure.TrackIndex);
                    if (track.GetTrackType() == TrackType.Effect)
                    {
                        bool videoFind = false;
                        for (int i = (int)Sequence.GetMainTrackIndex() - 1; i >= (int)TrackStructure.TrackIndex; i--)
                        {
                            track = Sequence.GetTrack((uint)i);
                            if (track.GetTrackType() == TrackType.Normal)
                            {
                                videoFind = true;
                                break;
                            }
                        }
                        if (!videoFind)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        public ICommand SetMainTrackCommand
        {
            get { return _setMainTrackCommand; }
        }

        private void ExecuteSetMainTrack(object parameter)
        {
            SequenceModel.DoEditAction(EditActions.SetMainTrack, EditActionType.Execute,
                new EditActionParameterTrackIndex(TrackStructure.TrackIndex));
        }

        /// <summary>
        /// Effect tracks and the current main track cannot be made the main track.
        /// </summary>
        private bool CanExecuteSetMainTrack(object parameter)
        {
            if (Sequence == null || TrackStructure == null)
            {
                return false;
            }
            ITrack track = Sequence.GetTrack(TrackStructure.TrackIndex);
            if (track.GetTrackType() == TrackType.Effect)
            {
                return false;
            }
            return !IsMainTrack;
        }

        public ICommand SetStoryTrackCommand
        {
            get { return _setStoryTrackCommand; }
        }

        private void ExecuteSetStoryTrack(object parameter)
        {
            SequenceModel.DoEditAction(EditActions.SetStoryTrack, EditActionType.Execute,
                new EditActionParameterTrackIndex(TrackStructure.TrackIndex));
        }

        private bool CanExecuteSetStoryTrack(object parameter)
        {
            return !IsStoryTrack;
        }

        /// <summary>
        /// Counts as assigned whenever the track has an effects collection at all, empty or not.
        /// </summary>
        public bool IsEffectAssigned
        {
            get { return Track != null && Track.Effects != null; }
        }


        /// <summary>
        /// Looks at the clips in the range of one frame starting at the scrubber, or a zero-length
        /// range when the format has no frame length. The local flag starts true and is cleared
        /// only when the first clip in range carries the Audio category. So the mixer is enabled
        /// only when such a clip is under the scrubber and the track is not protected.
        /// </summary>
        private void UpdateIsAudioMixerEnabled()
        {
            if (Track == null || SequenceModel == null || Sequence == null || TrackStructure == null)
            {
                return;
            }
            bool hasAudio = true;

            uint index1;
            uint index2;
            double frameLength = 0.0;
            VideoFormat videoFormat = SequenceModel.VideoFormat;
            if (videoFormat.FrameLength.IsAssigned)
            {
                frameLength = (double)SequenceModel.VideoFormat.FrameLength;
            }
            Sequence.GetRange(TrackStructure.TrackIndex, SequenceModel.ScrubberTime, SequenceModel.ScrubberTime +
                frameLength, out index1, out index2);

            if (index2 - index1 > 0)
            {
                if (Track != null)
                {
                    IBaseClip clip = Track.GetClip(index1).As<IBaseClip>();
                    if (clip != null)
                    {
                        ICategories tc = clip.As<ICategories>();
                        if (tc != null)
                        {
                            SourceCategories sct = tc.Categories;
                            if ((sct & SourceCategories.Audio) != 0)
                            {
                                hasAudio = false;
                            }
                        }
                    }
                }
            }
            IsAudioMixerEnabled = !hasAudio && !Sequence.IsTrackProtected(TrackStructure.TrackIndex);
        }

        /// <summary>
        /// The setter raises a notification only on a real change, so the repeated
        /// UpdateIsAudioMixerEnabled calls stay quiet when nothing changed.
        /// </summary>
        private bool _isAudioMixerEnabled;
        public bool IsAudioMixerEnabled
        {
            get { return _isAudioMixerEnabled; }
            set
            {
                if (_isAudioMixerEnabled != value)
                {
                    _isAudioMixerEnabled = value;
                    OnPropertyChanged("IsAudioMixerEnabled");
                }
            }
        }

        /// <summary>
        /// Starts as a single-level meter, so bindings have a value before any peak list arrives.
        /// </summary>
        private AudioMeterLevels _audioLevels = new AudioMeterLevels(new double[1]);
        public AudioMeterLevels AudioLevels
        {
            get { return _audioLevels; }
            set
            {
                _audioLevels = value;
                OnPropertyChanged("AudioLevels");
            }
        }

        /// <summary>
        /// The setter moves the MoveView subscription from the old model to the new one, so only
        /// the current surround model can move the scrubber.
        /// </summary>
        private SurroundTrackDataModel _surroundDataModel;
        public SurroundTrackDataModel SurroundDataModel
        {
            get { return _surroundDataModel; }
            set
            {
                if (_surroundDataModel != value)
                {
                    if (_surroundDataModel != null)
                    {
                        _surroundDataModel.MoveView -= this.OnSurroundDataModelMoveView;
                    }
                    _surroundDataModel = value;
                    if (_surroundDataModel != null)
                    {
                        _surroundDataModel.MoveView += this.OnSurroundDataModelMoveView;
                    }
                    OnPropertyChanged("SurroundDataModel");
                }
            }
        }

        /// <summary>
        /// The scrubber time is set between IsScrubbing true and false, and the view is then moved
        /// to the resulting scrubber time.
        /// </summary>
        private void OnSurroundDataModelMoveView(MTime position)
        {
            TlModel.IsScrubbing = true;
            TlModel.ScrubberTime = position;
            TlModel.IsScrubbing = false;
            TlModel.MoveView(TlModel.ScrubberTime);
        }

        public ICommand OpenSurroundSoundControlCommand
        {
            get { return _openSurroundSoundControlCommand; }
        }

        /// <summary>
        /// Hands this track's surround model to the timeline and then opens the panel. The order
        /// means the panel already has its data when the activation flag changes.
        /// </summary>
        private void ExecuteOpenSurroundSoundControl(object parameter)
        {
            TlModel.SurroundTrackData = SurroundDataModel;
            TlModel.IsSurroundPanelActivated = true;
        }

        /// <summary>
        /// Goes through SetCurTrackLevelValue, so loading the model's level does not send a
        /// SetTrackLevel edit action.
        /// </summary>
        private void UpdateTrackLevel()
        {
            if (!IsDataValid)
            {
                return;
            }
            SetCurTrackLevelValue(Sequence.GetTrackLevel(TrackStructure.TrackIndex));
        }
        /// <summary>
        /// Reads the fader curve of the clip under the scrubber at clip-local time, which is
        /// scrubber minus the clip's rec-in plus its mark-in. Example: scrubber 10 s, rec-in 8 s
        /// and mark-in 2 s give 4 s. With no clip, or a clip without fader keys, the default level
        /// is shown.
        /// </summary>
        private void UpdateKeyFrameLevel()
        {
            if (this.SequenceModel == null || Track == null || Sequence == null)
            {
                return;
            }

            uint index1;
            uint index2;
            Track.GetRange(this.SequenceModel.ScrubberTime, new MTime(this.SequenceModel.ScrubberTime).VariedUp(),
            out index1, out index2);

            if (index2 - index1 > 0)
            {
                IFaderKeyFrameList keyList = Track.GetFaderKeys(index1);
                double level = GetDefaultVolumeLevel();

                if (keyList != null)
                {
                    level = keyList.GetValue(this.SequenceModel.ScrubberTime - Track.GetRecIn(index1) + Track.GetMarkIn(index1));
                }

                SetCurKeyframeLevelValue(level);
            }
            else
            {
                SetCurKeyframeLevelValue(GetDefaultVolumeLevel());
            }
        }

        /// <summary>
        /// Turns a pixel tolerance into a time tolerance for the clip at keyFrameTime. The
        /// tolerance is height/14 clamped to 3 to 5 pixels; a height of 56 gives 4. Example: 4 px
        /// on a 10 s clip drawn 200 px wide gives 4 × 10 / 200 = 0.2 s. Without a double from the
        /// converter or a timeline control, the result is 0.
        /// </summary>
        private double GetKeyFrameSnapRange(MTime keyFrameTime)
        {
            double snapRange = 0;
            uint index1;
            uint index2;
            Track.GetRange(keyFrameTime, new MTime(keyFrameTime).VariedUp(), out index1, out index2);

            AudioHeightConverter audioHeightConverter = new AudioHeightConverter();
            object[] objs = new object[3] { this.ActualHeight, false, true };
            object result = audioHeightConverter.Convert(objs, null, null, null);
            if (result is double && _timelineControl != null)
            {
                double height = (double)result;
                double pixelToPlayDragSentivity = Math.Min(5.0, Math.Max(3.0, height / 7.0 / 2.0));

                MTime recIn = Track.GetRecIn(index1);
                MTime recLength = Track.GetDuration(index1);

                double inPosInPixel = _timelineControl.GetXFromTime(recIn.Seconds);
                double outPosInPixel = _timelineControl.GetXFromTime(recIn.Seconds + recLength.Seconds);

                snapRange = (double)new MTime(pixelToPlayDragSentivity * recLength.Seconds / (outPosInPixel - inPosInPixel));
            }
            return snapRange;
        }

        /// <summary>
        /// Sends a volume keyframe edit for the clip under timePosition, converted to clip-local
        /// time with the same rec-in and mark-in shift as UpdateKeyFrameLevel. When no clip lies
        /// there, nothing is sent.
        /// </summary>
        private void DoFadeKeyframeAction(EditActions editAction, ViewKeyFrameListAction keyFrameListAction, EditActionType actionType, double timePosition, double shift, double value, bool useSnap = true)
        {
            uint index1;
            uint index2;
            Track.GetRange(timePosition, new MTime(timePosition).VariedUp(),
                out index1, out index2);

            if (index2 - index1 > 0)
            {
                double timePos = timePosition - Track.GetRecIn(index1) + Track.GetMarkIn(index1);

                double snapRange = GetKeyFrameSnapRange(timePosition);
                this.SequenceModel.DoEditAction(editAction, actionType,
                    new EditActionParameterVolumeKeyFrame(keyFrameListAction, timePos, shift,
                        value, TrackStructure.TrackIndex, index1, snapRange, useSnap));
            }
        }

        #region Db level control
        private ValuePropertyDouble _curTrackLevelProperty
            = new ValuePropertyDouble("CurTrackLevelProperty", string.Empty, 0, 1, 1);
        public ValuePropertyDouble CurTrackLevelProperty
        {
            get { return _curTrackLevelProperty; }
        }

        public bool IsCurTrackLevelReset
        {
            get { return CurTrackLevelProperty.IsDefault; }
        }

        /// <summary>
        /// While the knob is being dragged, each change is sent as a Simulation. The final Execute
        /// is queued at Background priority, and the lambda reads the knob value when it runs, not
        /// when it is queued.
        /// </summary>
        private void OnTrackLevelChanged(ValuePropertyBase sender, string propertyName)
        {
            if (sender.Name == "CurTrackLevelProperty")
            {
                if (sender.Changing)
                {
                    this.SequenceModel.DoEditAction(EditActions.SetTrackLevel, EditActionType.Simulation, new EditActionParameterTrackLevel(TrackStructure.TrackIndex, CurTrackLevelProperty.Value));
                }
                else
                {
                    // In order to update UI first, use BeginInvoke
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        this.SequenceModel.DoEditAction(EditActions.SetTrackLevel, EditActionType.Execute, new EditActionParameterTrackLevel(TrackStructure.TrackIndex, CurTrackLevelProperty.Value));
                    }));
                }
            }
        }

        private ValuePropertyDouble _curKeyframeLevel =
            new ValuePropertyDouble("CurKeyframeLevel", string.Empty, 0, 1, 0);

        public ValuePropertyDouble CurKeyframeLevel
        {
            get { return _curKeyframeLevel; }
        }

        public bool IsCurKeyframeLevelReset
        {
            get
            {
                return CurKeyframeLevel.IsDefault;
            }
        }

        /// <summary>
        /// Same Simulation-then-queued-Execute pattern as the track level, applied as a volume
        /// keyframe set at the scrubber time.
        /// </summary>
        private void OnKeyframeLevelChanged(ValuePropertyBase sender, string propertyName)
        {
            if (sender.Name == "CurKeyframeLevel")
            {
                if (sender.Changing)
                {
                    DoFadeKeyframeAction(EditActions.VolKeyFrameSet, ViewKeyFrameListAction.Set, EditActionType.Simulation, SequenceModel.ScrubberTime, 0, _curKeyframeLevel.Value);
                }
                else
                {
                    // In order to update UI first, use BeginInvoke
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        DoFadeKeyframeAction(EditActions.VolKeyFrameSet, ViewKeyFrameListAction.Set, EditActionType.Execute, SequenceModel.ScrubberTime, 0, _curKeyframeLevel.Value);
                    }));
                }
            }
        }

        /// <summary>
        /// Detaches its own change handler around the write, so showing a model value does not send
        /// it back as a keyframe edit. The reset notification is raised while the handler is
        /// detached.
        /// </summary>
        private void SetCurKeyframeLevelValue(double value)
        {
            this.CurKeyframeLevel.ChangeEvent -= this.OnKeyframeLevelChanged;
            this.CurKeyframeLevel.Value = value;
            OnPropertyChanged("IsCurKeyframeLevelReset");
            this.CurKeyframeLevel.ChangeEvent += this.OnKeyframeLevelChanged;
        }

        /// <summary>
        /// Same detach-write-reattach pattern for the track level knob, so refreshing from the
        /// model cannot trigger SetTrackLevel.
        /// </summary>
        private void SetCurTrackLevelValue(double value)
        {
            this.CurTrackLevelProperty.ChangeEvent -= this.OnTrackLevelChanged;
            this.CurTrackLevelProperty.Value = value;
            OnPropertyChanged("IsCurTrackLevelReset");
            this.CurTrackLevelProperty.ChangeEvent += this.OnTrackLevelChanged;
        }
        #endregion

        #region Keyframes switch button
        public string KeyframesSwitchButtonTooltip
        {
            get
            {
                if (!IsKeyframeEnable)
                {
                    return StringTranslator.GetString("Timeline.KeyframesSwitchButtonTooltip.TurnOn");
                }
                else
                {
                    return StringTranslator.GetString("Timeline.KeyframesSwitchButtonTooltip.TurnOff");
                }
            }

        }
        #endregion

        #region Transparency Keyframes Control
        private void OnTransparencyDownListButtonClick(object sender, RoutedEventArgs e)
        {
            TransparencyPopup.IsOpen = true;
        }

        /// <summary>
        /// Toggles this track's keyframe view; IsKeyframeEnable tells whether it is currently shown
        /// for this track.
        /// </summary>
        private void OnTransparencyButtonClick(object sender, RoutedEventArgs e)
        {
            if (!IsKeyframeEnable)
            {
                OnTurnOnKeyframeClick(null, null);
            }
            else
            {
                OnTurnOffKeyframeClick(null, null);
            }
        }
        /// <summary>
        /// Turning keyframes on also makes this track the main track.
        /// </summary>
        private void OnTurnOnKeyframeClick(object sender, RoutedEventArgs e)
        {
            TransparencyPopup.IsOpen = false;
            SequenceModel.ShowViewKeyframes(TrackStructure.TrackIndex);
            ExecuteSetMainTrack(null);

        }
        private void OnTurnOffKeyframeClick(object sender, RoutedEventArgs e)
        {
            TransparencyPopup.IsOpen = false;
            SequenceModel.HideViewkeyframes();
        }
        /// <summary>
        /// In transparency mode, every clip's keys are deleted, one edit action per clip. In audio
        /// mode, only the clip under the scrubber has its volume keys removed.
        /// </summary>
        private void OnResetKeyframesClick(object sender, RoutedEventArgs e)
        {
            TransparencyPopup.IsOpen = false;
            if (SequenceModel.IsTransparencyExpanded)
            {
                ITrack track = Sequence.GetTrack(TrackStructure.TrackIndex);
                if (track == null)
                {
                    return;
                }
                uint ClipCount = track.GetClipCount();
                for (uint i = 0; i < ClipCount; i++)
                {
                    SequenceModel.DoEditAction(EditActions.ViewKeyFrameAction, EditActionType.Execute,
                            new EditActionParameterVolumeKeyFrame(ViewKeyFrameListAction.DeleteAllKeys, 0, 0,
                                0, TrackStructure.TrackIndex, i, 0));
                }
            }
            else if (SequenceModel.IsAudioMixerExpanded)
            {
                DoFadeKeyframeAction(EditActions.VolKeyFrameAction, ViewKeyFrameListAction.DeleteAllKeys, EditActionType.Execute, SequenceModel.ScrubberTime, 0,
                _curKeyframeLevel.Value);
            }
        }
        /// <summary>
        /// Transparency deletes the key exactly at the scrubber, using its clip-local time. Audio
        /// deletes the volume key FindVolumeKeyframe finds at or one step next to the scrubber,
        /// whose timeline position DoFadeKeyframeAction converts back to clip time.
        /// </summary>
        private void OnDeleteKeyframeClick(object sender, RoutedEventArgs e)
        {
            TransparencyPopup.IsOpen = false;
            if (SequenceModel.IsTransparencyExpanded)
            {
                uint ClipIndex = 0;
                MTime Position = 0;
                if (FindKeyframe(ref ClipIndex, ref Position))
                {
                    SequenceModel.DoEditAction(EditActions.ViewKeyFrameAction, EditActionType.Execute,
                            new EditActionParameterVolumeKeyFrame(ViewKeyFrameListAction.DeleteKey, Position, 0,
                                0, TrackStructure.TrackIndex, ClipIndex, 0));
                }
            }
            else if (SequenceModel.IsAudioMixerExpanded)
            {
                uint ClipIndex = 0;
                MTime Position = 0;
                if (FindVolumeKeyframe(ref ClipIndex, ref Position))
                {
                    DoFadeKeyframeAction(EditActions.VolKeyFrameAction, ViewKeyFrameListAction.DeleteKey, EditActionType.Execute, Position, 0,
                    _curKeyframeLevel.Value);
                }
            }
        }
        /// <summary>
        /// Moves the scrubber to the nearest earlier key of the current mode. If none exists, the
        /// scrubber stays where it is.
        /// </summary>
        private void OnPreviewKeyframeClick(object sender, RoutedEventArgs e)
        {
            TransparencyPopup.IsOpen = false;
            MTime pos = 0;
            if ((SequenceModel.IsTransparencyExpanded && FindPreKeyframePos(ref pos, TransparencyOperatorId)) ||
                (SequenceModel.IsAudioMixerExpanded && FindPreVolumeKeyframePos(ref pos)))
            {
                SequenceModel.ScrubberTime = pos;
            }
        }
        /// <summary>
        /// Moves the scrubber to the nearest later key of the current mode. If none exists, the
        /// scrubber stays where it is.
        /// </summary>
        private void OnNextKeyframeClick(object sender, RoutedEventArgs e)
        {
            TransparencyPopup.IsOpen = false;
            MTime pos = 0;
            if ((SequenceModel.IsTransparencyExpanded && FindNextKeyframePos(ref pos)) ||
                (SequenceModel.IsAudioMixerExpanded && FindNextVolumeKeyframePos(ref pos)))
            {
                SequenceModel.ScrubberTime = pos;
            }
        }

        private ValuePropertyDouble _curTransparencyProperty =
            new ValuePropertyDouble("CurTransparencyProperty", string.Empty, 0, 100, 100, 0.1);

        public ValuePropertyDouble CurTransparencyProperty
        {
            get { return _curTransparencyProperty; }
        }

        /// <summary>
        /// Raises the notification on every assignment, including when the value stays the same.
        /// </summary>
        public bool TransparencyResetEnable
        {
            get { return _transparencyResetEnable; }
            set
            {
                if (_transparencyResetEnable != value)
                {
                    _transparencyResetEnable = value;
                }
                OnPropertyChanged("TransparencyResetEnable");
            }
        }
        private static readonly Guid TransparencyOperatorId = new Guid("1AA2AED0-17F4-460C-B1B8-E71DC489EC7D");
        int _transparencyParameterID = 6;
        private bool _transparencyResetEnable = false;

        /// <summary>
        /// Writes the knob value to the clip under the scrubber as a keyframe, scaled by 1/100, so
        /// 70 is sent as 0.7. It is a Simulation while dragging and an Execute on release. The
        /// reset button is enabled when the value is below 100.
        /// </summary>
        private void OnTransparencyChanged(ValuePropertyBase sender, string propertyName)
        {
            if (sender.Name == "CurTransparencyProperty")
            {
                uint index1;
                uint index2;
                Track.GetRange(this.SequenceModel.ScrubberTime, new MTime(this.SequenceModel.ScrubberTime).VariedUp(),
                    out index1, out index2);

                double timePos = this.SequenceModel.ScrubberTime - Track.GetRecIn(index1) + Track.GetMarkIn(index1);
                this.SequenceModel.DoEditAction(EditActions.ViewKeyFrameSet, sender.Changing ? EditActionType.Simulation : EditActionType.Execute,
                    new EditActionParameterVolumeKeyFrame(ViewKeyFrameListAction.Set, timePos, 0, CurTransparencyProperty.Value / 100, TrackStructure.TrackIndex, index1, 0));
                if (CurTransparencyProperty.Value < 100.0)
                {
                    TransparencyResetEnable = true;
                }
                else
                {
                    TransparencyResetEnable = false;
                }
            }
        }

        /// <summary>
        /// The document version is recorded before the delete command and the per-clip key
        /// deletions. The versions created by those edits are then purged back to the recorded one,
        /// and its protection is cleared. If the track is gone after the command, the method
        /// returns before that purge.
        /// </summary>
        private void OnTransparencyRemove(object sender, RoutedEventArgs e)
        {
            uint version = this.SequenceModel.Document.DocumentVersion;
            IDeleteTrackTransparencyCommand command = TlModel.CreateCommand<IDeleteTrackTransparencyCommand>();
            command.SetSequence(Sequence.ObjectId);
            command.SetEditMode(this.SequenceModel.EditMode);
            command.TrackIndex = TrackStructure.TrackIndex;
            command.Transparency = 0;
            TlModel.CommandSequence.Execute(command);

            ITrack track = Sequence.GetTrack(TrackStructure.TrackIndex);

            if (track == null)
            {
                return;
            }
            uint ClipCount = track.GetClipCount();
            for (uint i = 0; i < ClipCount; i++)
            {
                this.SequenceModel.DoEditAction(EditActions.ViewKeyFrameAction, EditActionType.Execute,
                        new EditActionParameterVolumeKeyFrame(ViewKeyFrameListAction.DeleteAllKeys, 0, 0,
                            0, TrackStructure.TrackIndex, i, 0));
            }
            TransparencyResetEnable = true;
            this.SequenceModel.Document.PurgeBetween(version, this.SequenceModel.Document.DocumentVersion);
            this.SequenceModel.Document.SetVersionProtection(version, false);
        }

        /// <summary>
        /// Deletes the transparency key at the scrubber's clip-local time in the clip under the
        /// scrubber, and disables the reset button again.
        /// </summary>
        private void OnTransparencyReset(object sender, RoutedEventArgs e)
        {
            uint index1;
            uint index2;
            Track.GetRange(this.SequenceModel.ScrubberTime, new MTime(this.SequenceModel.ScrubberTime).VariedUp(),
                out index1, out index2);

            double timePos = this.SequenceModel.ScrubberTime - Track.GetRecIn(index1) + Track.GetMarkIn(index1);
            this.SequenceModel.DoEditAction(EditActions.ViewKeyFrameSet, EditActionType.Execute,
                    new EditActionParameterVolumeKeyFrame(ViewKeyFrameListAction.DeleteKey, timePos, 0,
                        1, TrackStructure.TrackIndex, index1, 0));
            TransparencyResetEnable = false;
        }

        /// <summary>
        /// Copies only the knob's current value, not the keyframes, as a one-element XML string.
        /// Example: 75 becomes a TransparencyCopyData element with Value="75". Nothing is copied
        /// when the track has no transparency effect.
        /// </summary>
        private void OnTransparencyCopy(object sender, RoutedEventArgs e)
        {
            if (Track == null || SequenceModel == null)
            {
                return;
            }
            uint ClipCount = Track.GetClipCount();
            IEffect transparencyEffect = GetTrackEffect(Track, JalreVia.TransparencyPropertyEffectGUID);
            if (transparencyEffect == null)
            {
                return;
            }
            double transparencyValue = CurTransparencyProperty.Value;
            {
                XmlDocument xmlDoc = new XmlDocument();
                XmlElement node = xmlDoc.CreateElement("TransparencyCopyData");
                node.SetAttribute("Value", transparencyValue.ToString());
                xmlDoc.AppendChild(node);
                ClipboardWrapper.SetText(xmlDoc.OuterXml);
            }
        }

        /// <summary>
        /// Only clipboard text that contains the marker is parsed, with external resolution turned
        /// off. Malformed XML, or a different root element, ends the paste. The value is written as
        /// a keyframe at the scrubber, scaled by 1/100. The number is formatted and parsed with the
        /// current culture.
        /// </summary>
        private void OnTransparencyPaste(object sender, RoutedEventArgs e)
        {
            string strTranparencyCopy = ClipboardWrapper.GetText();
            if (strTranparencyCopy.Contains("TransparencyCopyData"))
            {
                uint index1;
                uint index2;
                Track.GetRange(this.SequenceModel.ScrubberTime,
                    new MTime(this.SequenceModel.ScrubberTime).VariedUp(), out index1, out index2);
                double value = 100;

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                try
                {
                    xmlDoc.LoadXml(strTranparencyCopy);
                }
                catch (XmlException)
                {
                    return;
                }
                XmlElement node = xmlDoc.FirstChild as XmlElement;
                if (node.Name == "TransparencyCopyData")
                {
                    string sValue = node.GetAttribute("Value");
                    value = Convert.ToDouble(sValue);
                }
                else
                {
                    return;
                }

                double timePos = this.SequenceModel.ScrubberTime - Track.GetRecIn(index1) + Track.GetMarkIn(index1);
                this.SequenceModel.DoEditAction(EditActions.ViewKeyFrameSet, EditActionType.Execute,
                        new EditActionParameterVolumeKeyFrame(ViewKeyFrameListAction.Set, timePos, 0, value / 100, TrackStructure.TrackIndex, index1, 0));
            }
        }

        /// <summary>
        /// Finds the first effect on one clip whose operator id matches; a missing track, clip or
        /// effect list gives null.
        /// </summary>
        private IEffect GetCurTimeEffect(ITrack track, uint ClipIndex, Guid id)
        {
            if (track == null)
            {
                return null;
            }
            IBaseClip clip = track.GetClip(ClipIndex);
            if (clip == null)
            {
                return null;
            }
            IEffectCollection effects = track.GetClipEffects(ClipIndex);
            if (effects == null)
            {
                return null;
            }
            foreach (IEffect effect in effects)
            {
                IOperatorProperty ioprop = effect.GetProperty(effect.Categories);
                if (ioprop != null)
                {
                    if (ioprop.ID.Operator == id)
                    {
                        return effect;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The track-level counterpart of GetCurTimeEffect: it searches the track's own effects for
        /// the first matching operator id.
        /// </summary>
        private IEffect GetTrackEffect(ITrack track, Guid id)
        {
            if (track == null)
            {
                return null;
            }
            IEffectCollection effects = track.Effects;
            if (effects == null)
            {
                return null;
            }
            foreach (IEffect effect in effects)
            {
                IOperatorProperty ioprop = effect.GetProperty(effect.Categories);
                if (ioprop != null)
                {
                    if (ioprop.ID.Operator == id)
                    {
                        return effect;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Sets the property's duration to the clip's duration before returning it.
        /// </summary>
        private IOperatorProperty GetCurTimeEffectProperty(ITrack track, uint ClipIndex, Guid id)
        {
            IEffect effect = GetCurTimeEffect(track, ClipIndex, id);
            if (effect == null)
            {
                return null;
            }
            IOperatorProperty ioprop = effect.GetProperty(effect.Categories);
            ioprop.Duration = track.GetDuration(ClipIndex);
            return ioprop;
        }

        /// <summary>
        /// Skipped when the player is stopped or missing. The document is refreshed first, so the
        /// interpolated value is current. Without a transparency effect, the knob shows 100.
        /// Otherwise it shows 100 minus the parameter's interpolated value at the scrubber; 30
        /// gives 70. Each write detaches the change handler, so no edit is sent.
        /// </summary>
        private void UpdateKeyFrameTransparency()
        {
            if (this.SequenceModel == null || Track == null || Sequence == null || TlModel == null || TlModel.TimelinePlayer == null)
            {
                return;
            }

            if (TlModel.TimelinePlayer.State == PlayerStates.Stop)
            {
                return;
            }

            this.SequenceModel.Document.Refresh();

            IEffect transparencyEffect = GetTrackEffect(Track, JalreVia.TransparencyPropertyEffectGUID);
            if (transparencyEffect == null)
            {
                this.CurTransparencyProperty.ChangeEvent -= this.OnTransparencyChanged;
                this.CurTransparencyProperty.Value = 100;
                this.CurTransparencyProperty.ChangeEvent += this.OnTransparencyChanged;
                return;
            }
            IOperatorProperty operatorProperty = transparencyEffect.GetProperty(transparencyEffect.Categories);
            if (operatorProperty == null)
            {
                return;
            }

            IParameter parameter = operatorProperty.GetParameter(_transparencyParameterID);

            TypedParameterValue<double> value = parameter.InterpolatedValue(this.SequenceModel.ScrubberTime) as TypedParameterValue<double>;
            if (value == null)
            {
                return;
            }

            this.CurTransparencyProperty.ChangeEvent -= this.OnTransparencyChanged;
            this.CurTransparencyProperty.Value = 100 - value.Value;
            this.CurTransparencyProperty.ChangeEvent += this.OnTransparencyChanged;
        }

        /// <summary>
        /// Walks clips backwards from the one under the scrubber. Stopping at uint.MaxValue ends
        /// the loop after clip 0 wraps around. Keys are moved to timeline time by rec-in minus
        /// mark-in; with rec-in 8 s and mark-in 2 s, a key at 3 s lands at 9 s. The first key
        /// strictly before one step under the scrubber is returned.
        /// </summary>
        private bool FindPreVolumeKeyframePos(ref MTime pos)
        {
            if (Track == null || this.SequenceModel == null)
            {
                return false;
            }

            uint index1;
            uint index2;
            Track.GetRange(this.SequenceModel.ScrubberTime, new MTime(this.SequenceModel.ScrubberTime).VariedUp(),
                out index1, out index2);

            for (uint i = index1; i != uint.MaxValue; i--)
            {
                IFaderKeyFrameList keyList = Track.GetFaderKeys(i);
                if (keyList != null)
                {
                    MTime offset = Track.GetMarkIn(i);
                    MTime offset2 = Track.GetRecIn(i) - offset;
                    for (int j = keyList.Count - 1; j >= 0; j--)
                    {
                        if (keyList[j].Position + offset2 < new MTime(this.SequenceModel.ScrubberTime).VariedDown())
                        {
                            pos = keyList[j].Position + offset2;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Walks forward from the clip under the scrubber and returns the first key, in timeline
        /// time, strictly after one step past the scrubber.
        /// </summary>
        private bool FindNextVolumeKeyframePos(ref MTime pos)
        {
            if (Track == null || this.SequenceModel == null)
            {
                return false;
            }

            uint index1;
            uint index2;
            Track.GetRange(this.SequenceModel.ScrubberTime, new MTime(this.SequenceModel.ScrubberTime).VariedUp(),
                out index1, out index2);

            uint clipCount = Track.GetClipCount();

            for (uint i = index1; i < clipCount; i++)
            {
                IFaderKeyFrameList keyList = Track.GetFaderKeys(i);
                if (keyList == null)
                {
                    continue;
                }
                MTime offset = Track.GetMarkIn(i);
                MTime offset2 = Track.GetRecIn(i) - offset;
                for (int j = 0; j < keyList.Count; j++)
                {
                    if (keyList[j].Position + offset2 > new MTime(this.SequenceModel.ScrubberTime).VariedUp())
                    {
                        pos = keyList[j].Position + offset2;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Transparency counterpart of the previous-key search. Clips without the effect or without
        /// parameters are skipped. Keys before the clip's mark-in are ignored, since they fall in
        /// the trimmed-away part.
        /// </summary>
        private bool FindPreKeyframePos(ref MTime pos, Guid effectid)
        {
            if (Track == null || this.SequenceModel == null)
            {
                return false;
            }

            uint index1;
            uint index2;
            Track.GetRange(this.SequenceModel.ScrubberTime, new MTime(this.SequenceModel.ScrubberTime).VariedUp(),
                out index1, out index2);

            for (uint i = index1; i != uint.MaxValue; i--)
            {
                IEffect transparencyEffect = GetCurTimeEffect(Track, i, effectid);
                if (transparencyEffect == null)
                {
                    continue;
                }
                IOperatorProperty operatorProperty = transparencyEffect.GetProperty(transparencyEffect.Categories);
                operatorProperty.Duration = Track.GetDuration(i);
                if (operatorProperty.Parameters.Count == 0)
                {
                    continue;
                }

                MTime offset = Track.GetMarkIn(i);
                MTime offset2 = Track.GetRecIn(i) - offset;

                IParameter parameter = operatorProperty.GetParameter(_transparencyParameterID);

                var keysList = new List<Keyframe>(parameter.Keyframes);
                int count = keysList.Count;
                for (int j = count - 1; j >= 0; j--)
                {
                    if (keysList[j].key.Time + offset2 < this.SequenceModel.ScrubberTime)
                    {
                        if (keysList[j].key.Time >= offset)
                        {
                            pos = keysList[j].key.Time + offset2;
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Scans from clip 0 rather than from the clip under the scrubber. It returns the first
        /// key, in clip order, that lies after the scrubber in timeline time and at or after its
        /// clip's mark-in.
        /// </summary>
        private bool FindNextKeyframePos(ref MTime pos)
        {
            if (Track == null || this.SequenceModel == null)
            {
                return false;
            }

            uint index1;
            uint index2;
            Track.GetRange(this.SequenceModel.ScrubberTime, new MTime(this.SequenceModel.ScrubberTime).VariedUp(),
                out index1, out index2);

            uint clipCount = Track.GetClipCount();

            for (uint i = 0; i < clipCount; i++)
            {
                IEffect transparencyEffect = GetCurTimeEffect(Track, i, TransparencyOperatorId);
                if (transparencyEffect == null)
                {
                    continue;
                }
                IOperatorProperty operatorProperty = transparencyEffect.GetProperty(transparencyEffect.Categories);
                operatorProperty.Duration = Track.GetDuration(i);
                if (operatorProperty.Parameters.Count == 0)
                {
                    continue;
                }

                MTime offset = Track.GetMarkIn(i);
                MTime offset2 = Track.GetRecIn(i) - offset;

                IParameter parameter = operatorProperty.GetParameter(_transparencyParameterID);

                var keysList = new List<Keyframe>(parameter.Keyframes);
                int count = keysList.Count;
                for (int j = 0; j < count; j++)
                {
                    if (keysList[j].key.Time + offset2 > this.SequenceModel.ScrubberTime)
                    {
                        if (keysList[j].key.Time >= offset)
                        {
                            pos = keysList[j].key.Time + offset2;
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Looks only at the clip under the scrubber and needs a key whose timeline time equals the
        /// scrubber exactly. The match is returned as a clip-local time, together with the clip
        /// index.
        /// </summary>
        private bool FindKeyframe(ref uint ClipIndex, ref MTime Position)
        {
            if (Track == null || this.SequenceModel == null)
            {
                return false;
            }

            uint index1;
            uint index2;
            Track.GetRange(this.SequenceModel.ScrubberTime, new MTime(this.SequenceModel.ScrubberTime).VariedUp(),
                out index1, out index2);
            uint clipCount = Track.GetClipCount();
            if (index2 - index1 <= 0)
            {
                return false;
            }
            IEffect transparencyEffect = GetCurTimeEffect(Track, index1, TransparencyOperatorId);
            if (transparencyEffect == null)
            {
                return false;
            }
            IOperatorProperty operatorProperty = transparencyEffect.GetProperty(transparencyEffect.Categories);
            operatorProperty.Duration = Track.GetDuration(index1);
            if (operatorProperty.Parameters.Count == 0)
            {
                return false;
            }

            MTime offset = Track.GetMarkIn(index1);
            MTime offset2 = Track.GetRecIn(index1) - offset;

            IParameter parameter = operatorProperty.GetParameter(_transparencyParameterID);

            var keysList = new List<Keyframe>(parameter.Keyframes);
            int count = keysList.Count;
            for (int j = 0; j < count; j++)
            {
                if (keysList[j].key.Time + offset2 == SequenceModel.ScrubberTime)
                {
                    if (keysList[j].key.Time >= offset)
                    {
                        ClipIndex = index1;
                        Position = keysList[j].key.Time;
                        return true;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Accepts a volume key exactly at the scrubber, or one step before or after it. The
        /// earlier one wins when both neighbours exist. Unlike FindKeyframe, the position returned
        /// is in timeline time.
        /// </summary>
        private bool FindVolumeKeyframe(ref uint ClipIndex, ref MTime Position)
        {
            if (Track == null || this.SequenceModel == null)
            {
                return false;
            }

            uint index1;
            uint index2;
            Track.GetRange(this.SequenceModel.ScrubberTime, new MTime(this.SequenceModel.ScrubberTime).VariedUp(),
                out index1, out index2);
            uint clipCount = Track.GetClipCount();
            if (index2 - index1 <= 0)
            {
                return false;
            }
            IFaderKeyFrameList keyList = Track.GetFaderKeys(index1);
            if (keyList == null)
            {
                return false;
            }

            MTime offset = Track.GetMarkIn(index1);
            MTime offset2 = Track.GetRecIn(index1) - offset;

            bool isHasPrev = false, isHasNext = false;
            MTime prevKeyTime = 0, nextKeyTime = 0, curValue = this.SequenceModel.ScrubberTime;
            foreach (IKeyFrame key in keyList)
            {
                if (key.Position + offset2 == curValue)
                {
                    Position = curValue;
                    return true;
                }
                else if (key.Position + offset2 == curValue.VariedUp())
                {
                    isHasNext = true;
                    nextKeyTime = curValue.VariedUp();
                }
                else if (key.Position + offset2 == curValue.VariedDown())
                {
                    isHasPrev = true;
                    prevKeyTime = curValue.VariedDown();
                }
            }
            if (isHasPrev)
            {
                Position = prevKeyTime;
                return true;
            }
            else if (isHasNext)
            {
                Position = nextKeyTime;
                return true;
            }
            return false;
        }
        #endregion

        #region keyframe sencebtn visibility
        /// <summary>
        /// Starts true; setting it raises a notification only on a real change.
        /// </summary>
        private bool _isKeyFrameFaderKnobPresent = true;

        public bool IsKeyFrameFaderKnobPresent
        {
            get { return _isKeyFrameFaderKnobPresent; }
            set
            {
                if (_isKeyFrameFaderKnobPresent != value)
                {
                    _isKeyFrameFaderKnobPresent = value;
                    OnPropertyChanged("IsKeyFrameFaderKnobPresent");
                }
            }
        }
        #endregion

        /// <summary>
        /// The default level is whatever the volume mapper converts a display value of 0 back to,
        /// or 0 without the mapper.
        /// </summary>
        private double GetDefaultVolumeLevel()
        {
            if (_vdc == null)
            {
                return 0;
            }
            return Convert.ToDouble(_vdc.ConvertBack(0.0, null, null, null));
        }

        /// <summary>
        /// A single click puts the name into edit mode, but only for the main track or a mask
        /// track.
        /// </summary>
        private void TrackNameEditTextControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 1)
            {
                if (this.IsMainTrack|| this.IsMaskTrack)
                {
                    this.TrackNameEditTextControl.IsInEditMode = true;
                }
            }
        }

        /// <summary>
        /// Measures the header text in the item's own font and adds 15 units of padding.
        /// </summary>
        private double GetMenuitemHeaderLen(MenuItem item)
        {
            int addtion = 15;

            FormattedText resText = new FormattedText(item.Header.ToString(),
                CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(item.FontFamily, item.FontStyle, item.FontWeight, item.FontStretch),
                item.FontSize,
                item.Foreground);

            return resText.Width + addtion;
        }

		/// <summary>
		/// Baselines captured in Thumb_DragStarted, so DragDelta can measure from the drag's start
		/// rather than adding up small changes.
		/// </summary>
		private double dragStartY;
        private double dragStartHeight;

        /// <summary>
        /// The button's data context is the knob to reset. For the keyframe knob on a clip with no
        /// volume keys, a Reset action without snapping is sent and the knob is left alone.
        /// Otherwise the knob is set to the default level, and its ChangeEvent handler turns that
        /// into the matching edit action.
        /// </summary>
        private void btReset_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                ValuePropertyDouble valueProperty = btn.DataContext as ValuePropertyDouble;
                string tag = btn.Tag as string;
                if (valueProperty != null)
                {
                    if ("KeyFrameLevelKnob" == tag)
                    {
                        bool hasKeyframes = false;
                        uint index1;
                        uint index2;
                        Track.GetRange(this.SequenceModel.ScrubberTime, new MTime(this.SequenceModel.ScrubberTime).VariedUp(),
                            out index1, out index2);
                        if (index2 - index1 > 0)
                        {
                            IFaderKeyFrameList keyList = Track.GetFaderKeys(index1);
                            hasKeyframes = keyList != null && keyList.Count > 0;
                        }
                        if (!hasKeyframes)
                        {
                            DoFadeKeyframeAction(EditActions.VolKeyFrameAction, ViewKeyFrameListAction.Reset, EditActionType.Execute,
                                this.SequenceModel.ScrubberTime, 0, GetDefaultVolumeLevel(), false);
                            return;
                        }
                    }
                    valueProperty.Value = GetDefaultVolumeLevel();
                }
            }
        }
    }
}
