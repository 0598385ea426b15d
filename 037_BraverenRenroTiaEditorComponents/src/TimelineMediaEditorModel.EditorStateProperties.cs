/*
 * Holds the editor's state: the page being edited (CurEditEffect), the media category
 * (EffectCategories), tab and visibility flags, the video scope choice, and the wiring of effect
 * models. Most setters store a backing field and raise PropertyChanged only on a real change. The
 * two mode setters instead run a fixed refresh sequence and keep the (category, page) pair of the
 * current clip in _clipEditStateDictonary. Many visibility getters combine a stored flag with the
 * current category and a feature query through PublicInterface. Such names are raised explicitly
 * by the setters whose values they read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Resources;
using System.Windows.Markup;
using System.Windows.Controls;

using PS = Braveren.TaltaNia;
using PE = Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using PD = Braveren.RenroTia.EditorComponents.ClipEditorComponents.EnhanceEffects;
using PA = Braveren.RenroTia.Api;
using SKU_Type = Braveren.RenroTia.ElromexTools.PixieSKUCode;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.Api;

#region Copied from thumbnail holder

using PixieHelper = Braveren.RenroTia.ElromexTools.PixieHelper;
using PixieFeatureenum = Braveren.RenroTia.ElromexTools.PixieFeatureenum;
using PublicInterface = Braveren.AppFramework.PublicInterface;
#endregion


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class TimelineMediaEditorModel : EditorModel, IMediaEditorKeyframeContentModel, IMediaEditorKeyframeMunipulatorContorl, IMediaEditorKeyframeGroupContentModel
    {

        #region Handle

        /// <summary>
        /// Registers a nested effect model, subscribes this model to its events and gives it
        /// callbacks and the current audio data. A null model is ignored. Calling this twice for
        /// the same model subscribes every handler twice, since nothing is removed first.
        /// </summary>
        private void InitEffectModel(PE.EffectModel model)
        {
            if (model != null)
            {
                AddNestedModel(model);
                model.ChangingProperties += this.EffectEditor_ChangingProperties;
                model.NoiseProfileModel.ChangeProperty += this.AudioNoiseModel_PropertyChangedEventHandle;
                model.EffectPresetApplying += M_EffectEditor_EffectPresetApplying;
                model.PropertyChanged += OnEffectEditorPropertyChanged;
                model.EffectColorSelectArea += EffectEditor_EffectColorSelectArea;
                model.EffectColorBasicWhiteBalance += EffectEditor_EffectColorBasicWhiteBalance;
                model.ColorHSLAdjust += EffectEditor_ColorHSLAdjust;
                model.EffectSelectiveColor += EffectEditor_SelectiveColorAdjust;
                model.EffectModelEvent += Model_EffectModelEvent;
                // Keyframe syncing is switched off on every model set up here.
                model.SyncKeyframes = false;
                model.DefaultPropertyCreated += OnEffectEditorDefaultPropCreated;
                model.PropertyQueried += OnEffectEditorPropertyQueried;
                model.PropertySetted += OnEffectEditorPropertySetted;
                model.QueryStabilize += OnEffectQueryStabilize;
                model.QueryCustomUI += OnEffectEditorQueryCustomUI;
                // These are delegate assignments, not event subscriptions, so they replace any
                // callbacks set earlier.
                model.UnselectAll = UnSelectAllKeyframeControl;
                model.SetNeedSelectChanged = SetNeedSelectChangedKeyframe;
                // The noise profile gets this model's FrameLength and WavData as they are at this
                // call.
                model.NoiseProfileModel.FrameLength = FrameLength;
                model.NoiseProfileModel.WavData = WavData;

            }
        }

        /// <summary>
        /// Only EnablePath and EditEase are acted on. Both need the sender to be an EffectModel,
        /// and EditEase also needs EffectModelEventArgsEditPath arguments; anything else is dropped
        /// without notice.
        /// </summary>
        private void Model_EffectModelEvent(object sender, EffectModelEventEnum type, EffectModelEventArgsBase e)
        {
            PE.EffectModel effectModel = sender as PE.EffectModel;
            switch (type)
            {
                case EffectModelEventEnum.EnablePath:
                    if (effectModel != null)
                        EnablePathVisible(effectModel.TheEffect.ObjectId);
                    break;
                case EffectModelEventEnum.EditEase:
                    if (effectModel != null)
                    {
                        var eventArgs = e as EffectModelEventArgsEditPath;
                        if (eventArgs != null)
                        {
                            EditEase(effectModel.TheEffect.ObjectId, eventArgs);
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Both path helpers share _pathEditorModel and follow the same order: set the effect id,
        /// choose the editor type, show the path, then push data through SetPathEditorData.
        /// </summary>
        private void EnablePathVisible(PS.ID id)
        {
            _pathEditorModel.SetEffectID(id);
            _pathEditorModel.PathEditType = PathEditorType.PositionEditor;
            _pathEditorModel.EnablePathVisible();
            SetPathEditorData();
        }

        /// <summary>
        /// Ease mode also passes the parameter id, path id and keyframe index, and does so before
        /// the path is made visible.
        /// </summary>
        private void EditEase(PS.ID id, EffectModelEventArgsEditPath args)
        {
            _pathEditorModel.SetEffectID(id);
            _pathEditorModel.PathEditType = PathEditorType.EaseEditor;
            _pathEditorModel.SetEaseInfo(args.EaseOperatorParameter.ParameterID, args.EaseOperatorParameter.PathID, args.EaseOperatorParameter.KeyframeIndex);
            _pathEditorModel.EnablePathVisible();
            SetPathEditorData();
        }
        /// <summary>
        /// The priority is the clip's track index.
        /// </summary>
        public uint Priority
        {
            get
            {
                return TrackIndex;
            }
        }

        /// <summary>
        /// Reading this raises GetSelectKeyframeControls first, so a listener can update
        /// _SelectKeyframeControl before it is returned. With no listener, the stored list comes
        /// back as it is.
        /// </summary>
        public IList<TimelineKeyframeControl> SelectKeyframeControl
        {
            get
            {
                if (GetSelectKeyframeControls != null)
                    GetSelectKeyframeControls(this, new RoutedEventArgs());

                return _SelectKeyframeControl;
            }
            set
            {
                _SelectKeyframeControl = value;
            }
        }
        #endregion

        /// <summary>
        /// The switch runs only on a real change. Pan and zoom is initialised first. The per-clip
        /// entry is updated only if the current clip already has one, since entries are never added
        /// here. Categories, flags and editors are then rebuilt, and the dependent names are
        /// raised.
        /// </summary>
        public CurEditEffectType CurEditEffect
        {
            get { return _curEditEffect; }
            set
            {
                if (_curEditEffect != value)
                {
                    _curEditEffect = value;
                    if (_curEditEffect == CurEditEffectType.PanAndZoom)
                    {
                        InitPanAndZoom();
                    }
                    if (_curEditID != null && _clipEditStateDictonary.ContainsKey(_curEditID))
                    {
                        // Stores the current category together with the new page for this clip.
                        _clipEditStateDictonary[_curEditID] = new Tuple<PS.SourceCategories, CurEditEffectType>(EffectCategories, CurEditEffect);
                    }
                    RebuildFxCategories();
                    RefreshFlag();
                    RefreshExpandState();
                    if (_curEditEffect == CurEditEffectType.Color)
                    {
                        RefreshTime(false);
                        double dScrub = TimelineModel.ScrubberTime;
                        // On the Color page the scrubber time is clamped into the clip. With
                        // _recIn 10, _recOut 20 and FrameLength 0.04, a scrubber at 25 gives 19.96
                        // and one at 5 gives 10. Subtracting FrameLength keeps the position on the
                        // last frame instead of at the end.
                        dScrub = Math.Max(_recIn, dScrub);
                        dScrub = Math.Min(_recOut - FrameLength, dScrub);
                        Position = dScrub;
                    }
                    // The editor refresh comes after the position is set, followed by transition
                    // time and scrubber. The FX library filter is cleared with null before the
                    // effect library filter is recomputed.
                    RefreshEditor(false);
                    RefreshTransitionTime(true);
                    RefreshTransitionScrubberTime();
                    SetFXLibraryFilter(null);
                    SetEffectLibFilter();

                    // These names have getters that read the current page, so bindings must
                    // re-read them.
                    OnPropertyChanged("IsCategoriesVisible");
                    OnPropertyChanged("CurEditEffect");
                    OnPropertyChanged("IsAudioGridShow");
                    OnPropertyChanged("IsTransitionWavDataShow");
                    OnPropertyChanged("RangeEnd");
                    RefreshCorrectionsCanvasVis();
                }
            }
        }

        /// <summary>
        /// Always false; values passed to the setter are discarded.
        /// </summary>
        public override bool IsFullsized
        {
            get
            {
                return false;
            }
            set
            {
                //do notthing
            }
        }

        public PathEditorModel PathEditorModel
        {
            get
            {
                return _pathEditorModel;
            }
        }

        /// <summary>
        /// A plain property that raises no change notification.
        /// </summary>
        public PS.SequenceEditMode SequenceEditMode
        {
            get { return _SequenceEditMode; }
            set { _SequenceEditMode = value; }
        }

        /// <summary>
        /// 当前时间线是否处于OverLap模式
        /// </summary>
        public bool IsOverlap
        {
            get
            {
                // False when no settings panel model is registered.
                var projectSettingsModel = PublicInterface.Get<IProjectSettingsInspectorControlPanelModel>();
                return projectSettingsModel != null
                    && projectSettingsModel.IsOverLapOrMaintainTimeline;
            }
        }

        /// <summary>
        /// The lookup result is cached. If it is null, the assignment stores null again and the
        /// next read retries the lookup.
        /// </summary>
        public IPixieHelper IsFeatureEnabled => _isFeatureEnabled ?? (_isFeatureEnabled = PublicInterface.Get<IPixieHelper>());

        /// <summary>
        /// A change to true refreshes everything, while a change to false only stores the value.
        /// UpdateColorGradeView is raised in both cases. The refresh order is: document, current
        /// clip selection (which reports whether extra data must be reloaded), and then, if a
        /// source clip exists, position, remapping, formatter, editor with that reload flag,
        /// transition time and markers.
        /// </summary>
        public override bool IsActive
        {
            get
            {
                return base.IsActive;
            }
            set
            {
                // The comparison goes through the getter, which returns base.IsActive.
                if (IsActive != value)
                {
                    base.IsActive = value;
                    if (IsActive)
                    {
                        if (Document != null)
                        {
                            Document.Refresh();
                        }

                        bool reloadxdata;
                        // RefreshCurSelectClip sets reloadxdata, which is later passed to
                        // RefreshEditor.
                        RefreshCurSelectClip(out reloadxdata);

                        // _source is checked only after the selection has been refreshed.
                        if (_source != null)
                        {
                            // The Color page uses the same clamp as the CurEditEffect setter,
                            // guarded here against a missing TimelineModel. Other pages take the
                            // scrubber time unclamped.
                            if (_curEditEffect == CurEditEffectType.Color)
                            {
                                RefreshTime(false);
                                if (TimelineModel != null)
                                {
                                    double dScrub = TimelineModel.ScrubberTime;
                                    dScrub = Math.Max(_recIn, dScrub);
                                    dScrub = Math.Min(_recOut - FrameLength, dScrub);
                                    Position = dScrub;
                                }
                            }
                            else
                            if (TimelineModel != null)
                            {
                                Position = TimelineModel.ScrubberTime;
                            }
                            ReSetRemapping();
                            InitFormatterMaths();
                            RefreshEditor(reloadxdata);
                            RefreshTransitionTime(true);
                            Marker_Update();
                        }
                    }
                    OnPropertyChanged("UpdateColorGradeView");
                }
            }
        }

        /// <summary>
        /// Passes straight through to _effects and raises no notification from here.
        /// </summary>
        public bool EffectsActive
        {
            get
            {
                return _effects.EffectsActive;
            }
            set
            {
                _effects.EffectsActive = value;
            }
        }

        /// <summary>
        /// True when the effect list holds at least one entry.
        /// </summary>
        public bool HasEffect
        {
            get
            {
                return _fxEffect.Count > 0;
            }
        }

        /// <summary>
        /// Defaults to true when no IPixieHandler is registered.
        /// </summary>
        public bool FeatureMatrixSaveComposition
        {
            get
            {
                IPixieHandler PH = PublicInterface.Get<IPixieHandler>();
                return PH == null ? true : PH.IsFeatureEnabled(PixieFeatureenum.FeatureMatrixSaveComposition);
            }
        }

        /// <summary>
        /// Visible only when the PanAndZoom feature is enabled, the stored flag is set and the
        /// category is video. The setter notifies only on a flag change, so the EffectCategories
        /// setter raises this name itself.
        /// </summary>
        public bool PanoramaVisible
        {
            get
            {
                IPixieHandler PH = PublicInterface.Get<IPixieHandler>();
                if (!PH.IsFeatureEnabled(PixieFeatureenum.PanAndZoom))
                    return false;
                return _panoramaVisible && EffectCategories == PS.SourceCategories.Video;
            }
            set
            {
                if (_panoramaVisible != value)
                {
                    _panoramaVisible = value;
                    OnPropertyChanged("PanoramaVisible");
                }
            }
        }

        /// <summary>
        /// Same as PanoramaVisible but without the feature check.
        /// </summary>
        public bool PanAndZoomVisible
        {
            get
            {
                return _panAndZoomVisible && EffectCategories == PS.SourceCategories.Video;
            }
            set
            {
                if (_panAndZoomVisible != value)
                {
                    _panAndZoomVisible = value;
                    OnPropertyChanged("PanAndZoomVisible");
                }
            }
        }

        public bool IsCorrectionsVis
        {
            get { return _isCorrectionsVis; }
            set
            {
                if (_isCorrectionsVis != value)
                {
                    _isCorrectionsVis = value;
                    OnPropertyChanged("IsCorrectionsVis");
                }
            }
        }

        public bool IsPropertyVis
        {
            // Outside the video category the property page is hidden even when the flag is set.
            get { return _isPropertyVis && EffectCategories == PS.SourceCategories.Video; }
            set
            {
                if (_isPropertyVis != value)
                {
                    _isPropertyVis = value;
                    OnPropertyChanged("IsPropertyVis");
                }
            }
        }

        public bool IsChannelMixerVis
        {
            // The audio counterpart of IsPropertyVis.
            get { return _isChannelMixerVis && EffectCategories == PS.SourceCategories.Audio; }
            set
            {
                if (_isChannelMixerVis != value)
                {
                    _isChannelMixerVis = value;
                    OnPropertyChanged("IsChannelMixerVis");
                }
            }
        }

        public bool IsEffectVis
        {
            get { return _IsEffectVis; }
            set
            {
                if (_IsEffectVis != value)
                {
                    _IsEffectVis = value;
                    OnPropertyChanged("IsEffectVis");
                }
            }
        }

        public bool IsTransitionVis
        {
            get { return _IsTransitionVis; }
            set
            {
                if (_IsTransitionVis != value)
                {
                    _IsTransitionVis = value;
                    OnPropertyChanged("IsTransitionVis");
                }
            }
        }

        public bool IsColorVis
        {
            get
            {
                IPixieHandler ph = PublicInterface.Get<IPixieHandler>();
                // Three conditions must all hold: the stored flag, the EnhancedEffectColoring
                // feature and the video category.
                return _isColorVis && ph.IsFeatureEnabled(PixieFeatureenum.EnhancedEffectColoring)
                    && EffectCategories == PS.SourceCategories.Video;
            }
            set
            {
                if (_isColorVis != value)
                {
                    _isColorVis = value;
                    OnPropertyChanged("IsColorVis");
                }
            }
        }

        public bool CanDisplayPanAndZoom
        {
            get
            {
                IPixieHandler pixieHandler = PublicInterface.Get<IPixieHandler>();
                // True only for these two SKU values.
                return pixieHandler.SKU == SKU_Type.PixieConform || pixieHandler.SKU == SKU_Type.EffectComposer;
            }

        }

        public bool VideoVisible
        {
            get
            {
                return _videoVisible;
            }
            set
            {
                if (_videoVisible != value)
                {
                    _videoVisible = value;
                    OnPropertyChanged("VideoVisible");
                }
            }
        }

        public bool AudioVisible
        {
            get
            {
                return _audioVisible;
            }
            set
            {
                if (_audioVisible != value)
                {
                    _audioVisible = value;
                    OnPropertyChanged("AudioVisible");
                }
            }
        }

        public bool IsEditClip
        {
            get
            {
                return _isEditClip;
            }
            set
            {
                if (_isEditClip != value)
                {
                    _isEditClip = value;
                    OnPropertyChanged("IsEditClip");
                }
            }
        }

        public bool IsEditTransIn
        {
            get
            {
                return _isEditTransIn;
            }
            set
            {
                if (_isEditTransIn != value)
                {
                    _isEditTransIn = value;
                    OnPropertyChanged("IsEditTransIn");
                }
            }
        }

        public bool IsSelectedEditorTab
        {
            get
            {
                return _isSelectedEditorTab;
            }
            set
            {
                if (_isSelectedEditorTab != value)
                {
                    _isSelectedEditorTab = value;
                    OnPropertyChanged("IsSelectedEditorTab");
                    // A change of tab selection also recomputes the corrections canvas visibility.
                    RefreshCorrectionsCanvasVis();
                }
            }
        }

        public bool IsEditorTabFloat
        {
            get
            {
                return _isEditorTabFloat;
            }
            set
            {
                if (_isEditorTabFloat != value)
                {
                    _isEditorTabFloat = value;
                    OnPropertyChanged("IsEditorTabFloat");
                }
            }
        }

        public double ClipPhysDuration
        {
            get
            {
                return _clipPhysDuration;
            }
            set
            {
                if (_clipPhysDuration != value)
                {
                    _clipPhysDuration = value;
                    OnPropertyChanged("ClipPhysDuration");
                }
            }
        }

        public uint TrackIndex
        {
            get
            {
                return _trackIndex;
            }
        }
        public uint ClipIndex
        {
            get
            {
                return _clipIndex;
            }
        }

        public PS.IBaseClip Clip
        {
            get
            {
                // Null when no source is selected; otherwise the source is returned as an
                // IBaseClip via As.
                if (_source != null)
                    return _source.As<PS.IBaseClip>();
                return null;
            }
        }

        public bool ShowEffectLibrary
        {
            get
            {
                // At least one asset record is required. In effect or transition modes the library
                // then needs a search pattern to be set; in all other modes it follows
                // ShowingQuickEffects. For example, with 5 records in Effect mode and a null
                // SearchPattern the library is hidden.
                bool bShow = M_EffectLib.AssetRecordView.Count > 0 && ((IsEffectEditorMode || IsTransitionOutMode || IsTransitionInMode) ? M_EffectLib.CurrentViewFilter.SearchPattern != null : ShowingQuickEffects);
                return bShow;
            }
        }

        public bool IsCategoriesVisible
        {
            get
            {
                // True in Effect mode for any category, and in transition in or out modes only for
                // video; false otherwise.
                if (IsEffectEditorMode)
                {
                    return true;
                }
                else if (EffectCategories == PS.SourceCategories.Video)
                {
                    if (IsTransitionInMode || IsTransitionOutMode)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public string CurretEffectName
        {
            get
            {
                return _CurretEffectName;
            }
            set
            {
                // Raises the change on every set, even when the value is the same.
                _CurretEffectName = value;
                OnPropertyChanged("CurretEffectName");
            }
        }

        public string CurretEffectDescription
        {
            get
            {
                return _CurretEffectDescription;
            }
            set
            {
                _CurretEffectDescription = value;
                OnPropertyChanged("CurretEffectDescription");
            }
        }

        public FxCategoriesCollection Categories
        {
            get
            {
                return _Categories;
            }
            set
            {
                if (_Categories != value)
                {
                    _Categories = value;
                    OnPropertyChanged("Categories");
                }
            }
        }

        public double OpacityFadeIn
        {
            // The side being edited is fully opaque at 1.0 and the other side is dimmed to 0.6.
            get
            {
                if (_curEditEffect == CurEditEffectType.TransitionIn)
                    return 1.0;
                return 0.6;
            }
        }

        public double OpacityFadeOut
        {
            get
            {
                if (_curEditEffect == CurEditEffectType.TransitionOut)
                    return 1.0;
                return 0.6;
            }
        }

        public bool AdjustFadeIn
        {
            get
            {
                // AdjustFadeIn and AdjustFadeOut are always opposite, since both are derived from
                // IsEditTransIn.
                return IsEditTransIn;
            }
        }

        public bool AdjustFadeOut
        {
            get
            {
                return !IsEditTransIn;
            }
        }

        #region Command

        public System.Windows.Input.ICommand SeekCommand
        {
            get { return _seekCmd; }
        }

        #endregion

        public bool IsEffectEditorMode
        {
            // Each mode test compares the single _curEditEffect, so at most one of the three is
            // true.
            get { return (_curEditEffect == CurEditEffectType.Effect); }
        }

        public bool IsTransitionOutMode
        {
            get { return (_curEditEffect == CurEditEffectType.TransitionOut); }
        }

        public bool IsTransitionInMode
        {
            get { return (_curEditEffect == CurEditEffectType.TransitionIn); }
        }

        public bool IsKeyframeExpand
        {
            get { return _isKeyframeExpand; }
            set
            {
                // On a change, IsRangeControlVis is raised too, because it reads this flag. The
                // state is then pushed into the current effect bag (only when a current effect
                // model exists), the format operator bag and the transition bag, with
                // RefreshExpandState running in between.
                if (_isKeyframeExpand != value)
                {
                    _isKeyframeExpand = value;
                    OnPropertyChanged("IsKeyframeExpand");
                    OnPropertyChanged("IsRangeControlVis");
                    if (CurrentEffectModel != null)
                        SetValuePropertyKeyframeExpand(CurrentEffectModel.TheBag, value);
                    RefreshExpandState();
                    SetValuePropertyKeyframeExpand(_formatOpBag.TheBag, value);
                    SetValuePropertyKeyframeExpand(M_TransitionEditor.TheBag, IsKeyframeExpand);
                }
            }
        }

        /// <summary>
        /// 当前选择的属性是否可以扩展
        /// </summary>
        public bool IsExpandEnable
        {
            get
            {
                return _isExpandEnable;
            }

            set
            {
                if (_isExpandEnable != value)
                {
                    _isExpandEnable = value;
                    OnPropertyChanged("IsExpandEnable");
                    // Every change re-runs RefreshExpandState.
                    RefreshExpandState();
                }
            }
        }

        public Dispatcher UIDispatcher
        {
            get { return _uiDispatcher; }
            set { _uiDispatcher = value; }
        }
        public TimelineFxCollection FxProperty
        {
            get { return _fxProperty; }
        }
        public int SelectedPropertyIdx
        {
            // Always reads 0. Setting only raises the change, so a binding re-reads it and gets 0
            // again.
            get { return 0; }
            set
            {
                OnPropertyChanged("SelectedPropertyIdx");
            }
        }
        public TimelineFxCollection FxCorrections
        {
            get { return _fxCorrections; }
        }
        public TimelineFxCollection FxColor
        {
            get { return _fxColor; }
        }
        public TimelineFxCollection FxPanorama
        {
            get { return _fxPanorama; }
        }
        public int SelectedColorsIdx
        {
            get { return _selectedColorsIdx; }
            set
            {
                // An index of -1, which a WPF selector reports when it has no selection, is
                // ignored so the last index survives. A real change rebuilds the effect editor.
                if (_selectedColorsIdx != value && value != -1)
                {
                    _selectedColorsIdx = value;
                    OnPropertyChanged("SelectedColorsIdx");
                    RebuildEffectEditor();
                }
            }
        }
        public TimelineFxCollection FxChannelMixer
        {
            get { return _fxChannelMixer; }
        }

        public int SelectedCorrectionsIdx
        {
            get { return _selectedCorrectionsIdx; }
            set
            {
                // Same rule as SelectedColorsIdx: -1 is ignored and a real change rebuilds the
                // effect editor.
                if (_selectedCorrectionsIdx != value && value != -1)
                {
                    _selectedCorrectionsIdx = value;
                    OnPropertyChanged("SelectedCorrectionsIdx");
                    RebuildEffectEditor();
                }
            }
        }

        public TimelineFxCollection FxEffect
        {
            get { return _fxEffect; }
        }

        public int SelectedEffectIdx
        {
            get { return _selectedEffectIdx; }
            set
            {
                // Unlike the colors and corrections indices, -1 is accepted here and also triggers
                // a rebuild.
                if (_selectedEffectIdx != value)
                {
                    _selectedEffectIdx = value;
                    OnPropertyChanged("SelectedEffectIdx");
                    RebuildEffectEditor();
                }
            }
        }

        public PS.ID CurEditID
        {
            get { return _curEditID; }
        }
        public PS.IDocument Document
        {
            get { return _doc; }
        }
        public PS.ISequence Sequence
        {
            get { return _seq; }
        }

        public bool IsSelectClip
        {
            get
            {
                return _source != null;
            }
        }

        public PE.EffectModel CurrentEffectModel
        {
            get
            {
                // Property, Corrections and Color each map to their own editor. Every other page,
                // including transitions and the channel mixer, uses EffectEditor.
                switch (CurEditEffect)
                {
                    case CurEditEffectType.Property:
                        return PropertyEffectEditor;
                    case CurEditEffectType.Corrections:
                        return CorrectionEffectEditor;
                    case CurEditEffectType.Color:
                        return ColorEffectEditor;
                    default:
                        return EffectEditor;
                }
            }
        }

        public PE.AudioNoiseProfileModel CorrectionNoiseProfileModel
        {
            get
            {
                // Null when no corrections editor exists.
                if (CorrectionEffectEditor == null)
                    return null;
                return CorrectionEffectEditor.NoiseProfileModel;
            }
        }

        public TimelineModel TimelineModel
        {
            get { return _timelineModel; }
            set
            {
                // The PropertyChanged subscription moves from the old timeline model to the new
                // one, so only one is listened to, and null just detaches. Removing with a new
                // delegate instance works because delegates compare equal by target and method.
                if (_timelineModel != value)
                {
                    if (_timelineModel != null)
                    {
                        _timelineModel.PropertyChanged -= new PropertyChangedEventHandler(TimelineModelPropertyChanged);
                    }

                    _timelineModel = value;

                    if (_timelineModel != null)
                    {
                        _timelineModel.PropertyChanged += new PropertyChangedEventHandler(TimelineModelPropertyChanged);
                    }
                }
            }
        }

        public ITransitionModel TransitionEditor
        {
            get { return M_TransitionEditor; }
        }

        public PS.SourceCategories EffectCategories
        {
            get { return _effectCategories; }
            set
            {
                // Switching the media type re-initialises the corrections, color and panorama
                // lists, and does so before the page is coerced. In audio, only ChannelMixer,
                // Corrections, Effect, TimeRemapping, TransitionIn and TransitionOut are kept, and
                // any other page falls to ChannelMixer. In video every page is kept except
                // ChannelMixer, which becomes Property.
                if (_effectCategories != value)
                {
                    _effectCategories = value;
                    InitCorrections();
                    InitColor();
                    InitPanorama();
                    if (_effectCategories == PS.SourceCategories.Audio)
                    {
                        if (CurEditEffect != CurEditEffectType.ChannelMixer &&
                        CurEditEffect != CurEditEffectType.Corrections &&
                        CurEditEffect != CurEditEffectType.Effect &&
                        CurEditEffect != CurEditEffectType.TimeRemapping &&
                        CurEditEffect != CurEditEffectType.TransitionIn &&
                        CurEditEffect != CurEditEffectType.TransitionOut
                        )
                        {
                            // The field is set directly, so none of the CurEditEffect setter's
                            // work, such as InitPanAndZoom, runs; only the change is announced.
                            _curEditEffect = CurEditEffectType.ChannelMixer;
                            OnPropertyChanged("CurEditEffect");
                        }
                    }
                    if (_effectCategories == PS.SourceCategories.Video && CurEditEffect == CurEditEffectType.ChannelMixer)
                    {
                        _curEditEffect = CurEditEffectType.Property;
                        OnPropertyChanged("CurEditEffect");
                    }
                    // The per-clip entry gets the new category and the page as it stands after
                    // coercion.
                    if (_curEditID != null && _clipEditStateDictonary.ContainsKey(_curEditID))
                    {
                        _clipEditStateDictonary[_curEditID] = new Tuple<PS.SourceCategories, CurEditEffectType>(EffectCategories, CurEditEffect);
                    }
                    RefreshEditor(false);
                    RefreshWaveform();
                    RebuildFxCategories();
                    SetEffectLibFilter();
                    RefreshFlag();
                    // These are all the names whose getters depend on the category, raised after
                    // the refreshes.
                    OnPropertyChanged("EffectCategories");
                    OnPropertyChanged("IsInAudioState");
                    OnPropertyChanged("IsAudioGridShow");
                    OnPropertyChanged("IsTransitionWavDataShow");
                    OnPropertyChanged("PanAndZoomVisible");
                    OnPropertyChanged("PanoramaVisible");
                    OnPropertyChanged("IsPropertyVis");
                    OnPropertyChanged("IsChannelMixerVis");
                    OnPropertyChanged("IsColorVis");
                    OnPropertyChanged("IsCategoriesVisible");
                }
            }
        }

        public bool IsShowVideoScope
        {
            get
            {
                return _isShowVideoScope;
            }
            set
            {
                // The scope canvas is shown or hidden only on a change, but the three names are
                // raised on every set, the same value included.
                if (_isShowVideoScope != value)
                {
                    _isShowVideoScope = value;
                    ExcuteShowVectorColorCanvas(_isShowVideoScope);
                }
                OnPropertyChanged("IsShowVideoScope");
                OnPropertyChanged("IsRangeControlVis");
                OnPropertyChanged("VideoScopeImage");
            }
        }

        public int VideoScopeSelectChange
        {
            get { return _currentVideoScope; }
            set
            {
                // The scope index follows the Is...Type getters: 0 waveform, 1 vector color, 2
                // histogram, 3 RGB parade. Only 1 turns on the color grading preview and shows the
                // vector color canvas. Every set forces one frame update and raises all dependent
                // names, even when the index is unchanged.
                _currentVideoScope = value;
                if (_currentVideoScope != 1)
                {
                    ShowVectorColorCanvas(false);
                }
                else
                {
                    IsShowColorGradingPreview = true;
                    ShowVectorColorCanvas(true);
                }
                ForceUpdateOneFrame = true;
                OnPropertyChanged("IsWaveFormType");
                OnPropertyChanged("IsVectorColorType");
                OnPropertyChanged("IsHistogramType");
                OnPropertyChanged("IsRGBParadeType");
                OnPropertyChanged("IsHistogramOrVectorColorType");
                OnPropertyChanged("CanSelectiveVectorScope");
                OnPropertyChanged("VideoScopeSelectChange");
                OnPropertyChanged("VectorScopeWarningTextVis");
            }
        }

        public bool IsWaveFormType
        {
            get
            {
                return _currentVideoScope == 0;
            }
        }

        public bool IsVectorColorType
        {
            get
            {
                return _currentVideoScope == 1;
            }
        }

        public bool CanSelectiveVectorScope
        {
            get
            {
                // Requires both the SelectiveVectorScope feature and the vector color scope.
                IPixieHandler PH = PublicInterface.Get<IPixieHandler>();
                if (!PH.IsFeatureEnabled(PixieFeatureenum.SelectiveVectorScope))
                    return false;
                return IsVectorColorType;
            }
        }

        public bool VectorScopeWarningTextVis
        {
            get
            {
                // The warning also needs HasArea and the color grading preview to be on.
                return CanSelectiveVectorScope && HasArea && IsShowColorGradingPreview;
            }
        }

        public bool IsHistogramType
        {
            get
            {
                return _currentVideoScope == 2;
            }
        }

        public bool IsRGBParadeType
        {
            get
            {
                return _currentVideoScope == 3;
            }
        }

        public bool IsHistogramOrVectorColorType
        {
            get
            {
                return IsHistogramType || IsVectorColorType;
            }
        }

        public bool IsInAudioState
        {
            get
            {
                return EffectCategories == PS.SourceCategories.Audio;
            }
        }
        public bool IsRangeControlVis
        {
            get
            {
                // Both the IsKeyframeExpand and IsShowVideoScope setters raise this name, since it
                // reads both.
                return IsKeyframeExpand && !IsShowVideoScope;
            }
        }

        public bool IsAudioGridShow
        {
            get
            {
                // In audio, transition pages use IsTransitionWavDataShow instead, so the two are
                // never true at the same time.
                return IsInAudioState && CurEditEffect != CurEditEffectType.Effect && !IsTransitionInMode && !IsTransitionOutMode && CurEditEffect != CurEditEffectType.TimeRemapping;
            }
        }

        public bool IsTransitionWavDataShow
        {
            get
            {
                return IsInAudioState && (IsTransitionInMode || IsTransitionOutMode);
            }
        }

        public bool IsEditSeamlessTransition
        {
            get { return _isEditSeamlessTransition; }
            set
            {
                // No change check is made; the change is raised on every set.
                _isEditSeamlessTransition = value;
                OnPropertyChanged("IsEditSeamlessTransition");
            }
        }

        public bool IsEditFishEye
        {
            // Reads true only while _IsShowCapture is also set. The setter compares against the
            // stored field, so the getter and the stored value can differ.
            get { return _isEditFishEye && _IsShowCapture; }
            set
            {
                if (_isEditFishEye != value)
                {
                    _isEditFishEye = value;
                    OnPropertyChanged("IsEditFishEye");
                }
            }
        }

        public bool TimeRemappingEnable
        {
            get
            {
                // Reads false whenever the TimeRemapping feature is disabled, whatever was stored.
                IPixieHandler PH = PublicInterface.Get<IPixieHandler>();
                if (!PH.IsFeatureEnabled(PixieFeatureenum.TimeRemapping))
                    return false;
                return _timeRemappingEnable;
            }
            set
            {
                if (_timeRemappingEnable != value)
                {
                    _timeRemappingEnable = value;
                    OnPropertyChanged("TimeRemappingEnable");
                }
            }
        }

        public int SelectedPropertyOverridesIdx
        {
            get
            {
                return _SelectedPropertyOverridesIdx;
            }
            set
            {
                if (_SelectedPropertyOverridesIdx != value)
                {
                    _SelectedPropertyOverridesIdx = value;
                    OnPropertyChanged("SelectedPropertyOverridesIdx");
                }
            }
        }

        public Visibility CategorySelectComboBoxVisibility
        {
            get
            {
                // The Corrections, Color and Effect pages show the category combo box; all other
                // pages collapse it.
                switch (CurEditEffect)
                {
                    case CurEditEffectType.Property:
                        return Visibility.Collapsed;
                    case CurEditEffectType.Corrections:
                        return Visibility.Visible;
                    case CurEditEffectType.Color:
                        return Visibility.Visible;
                    case CurEditEffectType.Effect:
                        return Visibility.Visible;
                    case CurEditEffectType.PanAndZoom:
                        return Visibility.Collapsed;
                    default:
                        return Visibility.Collapsed;
                }
            }
        }

        public double VisibleStartTimeInClip
        {
            get
            {
                // VisibleStartTime is made clip-relative through GetPosInClip and then converted
                // back to double.
                return (double)GetPosInClip((PS.MTime)VisibleStartTime);
            }
        }

        public double MarkVisibleStartTime
        {
            get
            {
                // Maps the visible start from record time into mark time. For example,
                // VisibleStartTime 12, _recIn 10 and _markIn 3 give 12 - 10 + 3 = 5.
                return VisibleStartTime - _recIn + _markIn;
            }
        }
    }
}
