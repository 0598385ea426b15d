/*
 * Holds the bindable state of the mask editor: the tool options, the shape parameter panel, the
 * clip timing range, the panel visibilities and the keyframe selection and drag hooks. Most
 * setters compare the new value with the backing field and raise PropertyChanged only when it
 * differs. Several numeric setters also reject out-of-range input and derive a pixel width through
 * ValueToRectWidConvert. Changing ToolSelector runs RefreshShapeParameter, which reads the current
 * shape's parameters at time zero to decide which shape actions to offer. The timing setters do
 * not write their fields; they pass the change to SetMaskClipTime or SetMaskClipDuration.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class MaskEditorModel : EditorModel, IMediaEditorKeyframeContentModel, IMediaEditorKeyframeMunipulatorContorl,
        IMediaEditorKeyframeGroupContentModel
    {
        /// <summary>
        /// Decides whether the shape parameter panel is shown and which actions it offers. The
        /// shape's parameters are read through its IEP at MTime 0, and each branch below sets the
        /// capability flags for one shape type. The results are published together in the finally
        /// block.
        /// </summary>
        void RefreshShapeParameter()
        {
            // The locals start hidden and disabled. Every early return below still runs the
            // finally block, which then publishes isvis = false and hides the panel.
            var isvis = false;
            var canTrack = false;
            var canModify = false;
            var canReplace = false;
            var canDoRasterisation = false;
            var name = string.Empty;

            try
            {
                // Only these tool types can show the shape panel. Any other tool returns at once,
                // which leaves the panel hidden.
                if (ToolSelector != MaskShapeToolType.None
                    && ToolSelector != MaskShapeToolType.Circle
                    && ToolSelector != MaskShapeToolType.Rectangle
                    && ToolSelector != MaskShapeToolType.Brush
                    && ToolSelector != MaskShapeToolType.Vector
                    && ToolSelector != MaskShapeToolType.Face)
                {
                    return;
                }

                var sPb = GetCurShapePropertyBag();

                // With no property bag, or a bag without an IEP, there are no parameters to read,
                // so the panel is hidden.
                if (sPb?.IEP == null)
                {
                    return;
                }

                // A shape whose track-finished parameter reads 1 at time zero gets no panel at
                // all.
                if (sPb.IEP.InterpolatePositions<long>(EffectGuidParameterIDs.MaskParameterID_IsTrackFinishedID, new MTime(0.0), 0L) == 1L)
                {
                    return;
                }

                // The panel is only tentatively visible here. The check after the type branches
                // hides it again if no capability ends up true.
                isvis = true;

                name = sPb.IEP.InterpolatePositions<string>(OperatorIDs.MaskGraphCommonID_Name, new MTime(0.0), string.Empty);

                // For a multi-polygon, canTrack starts from the motion-track flag and the graph
                // type then refines it. If the value read matches no case, including the fallback
                // passed as the default, canTrack keeps the flag's value and the other flags stay
                // false.
                if (sPb.IEP.ID == OperatorIDs.MaskShapeOperatorID_MultiPolygon)
                {
                    canTrack = sPb.IEP.InterpolatePositions<long>(OperatorIDs.MaskGraphCommonID_IsMotionTrackEnable, new MTime(0.0), 0L) == 1L;
                    var gt = sPb.IEP.InterpolatePositions<int>(OperatorIDs.MaskGraphCommonID_GraphType, new MTime(0.0), 1000);
                    switch ((MultiPolygonGraphType)gt)
                    {
                        case MultiPolygonGraphType.Segmentation:
                            // A segmentation graph can be tracked only when both the general
                            // motion-track flag and the segmentation-track flag read 1.
                            canTrack = sPb.IEP.InterpolatePositions<long>(OperatorIDs.MaskGraphCommonID_IsMotionTrackEnable, new MTime(0.0), 0L) == 1L
                                 && sPb.IEP.InterpolatePositions<long>(EffectGuidParameterIDs.MaskParameterID_IsSegmentationTrackEnableID, new MTime(0.0), 0L) == 1L;
                            canModify = false;
                            canReplace = false;
                            break;

                        // A Bernstein graph keeps canTrack from the motion-track flag with nothing
                        // else enabled, so its panel appears only when tracking is enabled.
                        case MultiPolygonGraphType.Bernstein:
                            canModify = false;
                            canReplace = false;
                            break;

                        // Retrace and automatic-spline graphs always enable rasterisation, so
                        // their panel is always shown, and canTrack keeps the motion-track flag.
                        case MultiPolygonGraphType.Retrace:
                        case MultiPolygonGraphType.AutomaticSpline:
                            canDoRasterisation = true;
                            break;

                        // Path-based graphs cannot be tracked. Besides clearing the local flag,
                        // this writes false into the bag's IsMotionTrackEnable, so the refresh
                        // changes the shape's own state.
                        case MultiPolygonGraphType.PathBased:
                            canTrack = false;
                            canDoRasterisation = true;
                            if (sPb.TheBag != null)
                            {
                                sPb.TheBag.IsMotionTrackEnable = false;
                            }

                            break;
                    }
                }
                else if (sPb.IEP.ID == OperatorIDs.MaskShapeOperatorID_Dropper)
                {
                    // A dropper shape leaves every capability false, so the check below hides its
                    // panel.
                    canModify = false;
                    canReplace = false;
                }
                else if (sPb.IEP.ID == OperatorIDs.MaskShapeOperatorID_Face)
                {
                    // A face shape offers tracking only once its Complete parameter reads 1.
                    // Before that, all flags stay false and the panel is hidden.
                    var isComplete = sPb.IEP.InterpolatePositions<long>(OperatorIDs.MaskParameterID_Complete, new MTime(0.0), 0L) == 1L;
                    if (isComplete)
                    {
                        canTrack = true;
                        canModify = false;
                        canReplace = false;
                    }
                }

                // The panel stays visible only if at least one action is available.
                if (!(canTrack || canModify || canReplace || canDoRasterisation))
                {
                    isvis = false;
                }
            }
            finally
            {
                // This runs after early returns and exceptions as well. The capability flags and
                // the name are copied only when the panel is visible, so a hidden panel keeps the
                // values of the last shape that showed it.
                IsShapeParameterVis = isvis;
                if (IsShapeParameterVis)
                {
                    CanShapeTrack = canTrack;
                    CanShapeModify = canModify;
                    CanShapeReplace = canReplace;
                    CanShapeRasterisaton = canDoRasterisation;
                    ShapeName = name;
                }
            }
        }

        public bool IsShapeParameterVis
        {
            get => _isShapeParameterVis;

            set
            {
                if (_isShapeParameterVis != value)
                {
                    _isShapeParameterVis = value;
                    OnPropertyChanged("IsShapeParameterVis");
                }
            }
        }

        /// <summary>
        /// Whenever the value set is true, EnabledShapeTrack is re-announced, even if CanShapeTrack
        /// did not change, so bindings to it are re-evaluated. Setting false notifies only
        /// CanShapeTrack, and only on an actual change.
        /// </summary>
        public bool CanShapeTrack
        {
            get => _canShapeTrack;

            set
            {
                if (_canShapeTrack != value)
                {
                    _canShapeTrack = value;
                    OnPropertyChanged("CanShapeTrack");
                }

                if (_canShapeTrack)
                {
                    OnPropertyChanged("EnabledShapeTrack");
                }
            }
        }

        /// <summary>
        /// Unlike most setters here, this raises PropertyChanged on every assignment, even when the
        /// value is unchanged.
        /// </summary>
        public bool IsTrackButtonEnable
        {
            get => _isTrackButtonEnable;

            set
            {
                _isTrackButtonEnable = value;
                OnPropertyChanged("IsTrackButtonEnable");
            }
        }

        /// <summary>
        /// This raises no PropertyChanged, so a binding will not see changes made here.
        /// </summary>
        public bool IsPlayerPlaying
        {
            get => _isPlayerPlaying;

            set => _isPlayerPlaying = value;
        }

        public bool CanShapeModify
        {
            get => _canShapeModify;

            set
            {
                if (_canShapeModify != value)
                {
                    _canShapeModify = value;
                    OnPropertyChanged("CanShapeModify");
                }
            }
        }

        public bool CanShapeReplace
        {
            get => _canShapeReplace;

            set
            {
                if (_canShapeReplace != value)
                {
                    _canShapeReplace = value;
                    OnPropertyChanged("CanShapeReplace");
                }
            }
        }

        public bool CanShapeRasterisaton
        {
            get => _canShapeRasterisaton;

            set
            {
                if (_canShapeRasterisaton != value)
                {
                    _canShapeRasterisaton = value;
                    OnPropertyChanged("CanShapeRasterisaton");
                }
            }
        }

        public string ShapeName
        {
            get => _shapeName;

            set
            {
                if (_shapeName != value)
                {
                    _shapeName = value;
                    OnPropertyChanged("ShapeName");
                }
            }
        }

        /// <summary>
        /// After the change is announced, the shape panel is recomputed for the new tool. Assigning
        /// the same tool again does not refresh it.
        /// </summary>
        public MaskShapeToolType ToolSelector
        {
            get => _toolSelector;

            set
            {
                if (_toolSelector != value)
                {
                    _toolSelector = value;
                    OnPropertyChanged("ToolSelector");
                    RefreshShapeParameter();
                }
            }
        }

        public ShapeAspect Aspect
        {
            get => _aspect;

            set
            {
                if (_aspect != value)
                {
                    _aspect = value;
                    OnPropertyChanged("Aspect");
                }
            }
        }

        /// <summary>
        /// This is computed on each read. The Aspect, Radius, Tolerance, Eraser and Smoothing
        /// visibility setters each re-announce it whenever they change.
        /// </summary>
        public bool IsNoParameterVis => IsMaskToolsVis && !IsAspectVis && !IsRadiusVis && !IsToleranceVis && !IsEraserVis && !IsSmoothingVis;

        public bool IsRadiusVis
        {
            get => _isRadiusVis;

            set
            {
                if (_isRadiusVis != value)
                {
                    _isRadiusVis = value;
                    OnPropertyChanged("IsRadiusVis");
                    OnPropertyChanged("IsNoParameterVis");
                }
            }
        }

        public bool IsToleranceVis
        {
            get => _isToleranceVis;

            set
            {
                if (_isToleranceVis != value)
                {
                    _isToleranceVis = value;
                    OnPropertyChanged("IsToleranceVis");
                    OnPropertyChanged("IsNoParameterVis");
                }
            }
        }

        /// <summary>
        /// Brush radius
        /// </summary>
        public double BrushRadius
        {
            get => _brushRadius;

            set
            {
                // Values outside 1..100 are ignored rather than clamped; setting 150 keeps the old
                // radius. The derived width is truncated to int, and RadiusRectWid discards it in
                // turn if it is not in 1..80.
                if (_brushRadius != value &&
                    value >= 1 && value <= 100)
                {
                    _brushRadius = value;
                    RadiusRectWid = (int)ValueToRectWidConvert(_brushRadius, MaskParamter.BrushRadius);
                    OnPropertyChanged("BrushRadius");
                }
            }
        }

        /// <summary>
        /// Dropper tolerance
        /// </summary>
        public double DropTolerance
        {
            get => _dropTolerance;

            set
            {
                // This accepts only 0..200 and silently ignores anything else. An accepted value
                // also updates ToleranceRectWid, whose own setter accepts only 0..80.
                if (_dropTolerance != value &&
                    value >= 0 && value <= 200)
                {
                    _dropTolerance = value;
                    ToleranceRectWid = (int)ValueToRectWidConvert(_dropTolerance, MaskParamter.DropTolerance);
                    OnPropertyChanged("DropTolerance");
                }
            }
        }

        public bool IsContiguous
        {
            get => _isContiguous;

            set
            {
                if (_isContiguous != value)
                {
                    _isContiguous = value;
                    OnPropertyChanged("IsContiguous");
                }
            }
        }

        public bool IsAspectVis
        {
            get => _isAspectVis;

            set
            {
                if (_isAspectVis != value)
                {
                    _isAspectVis = value;
                    OnPropertyChanged("IsAspectVis");
                    OnPropertyChanged("IsNoParameterVis");
                }
            }
        }

        public bool IsEraserVis
        {
            get => _isEraserVis;

            set
            {
                if (_isEraserVis != value)
                {
                    _isEraserVis = value;
                    OnPropertyChanged("IsEraserVis");
                    OnPropertyChanged("IsNoParameterVis");
                }
            }
        }

        /// <summary>
        /// Eracer radius
        /// </summary>
        public double EraserRadius
        {
            get => _eraserRadius;

            set
            {
                // Unlike the brush radius, this has no range check, and no pixel width is derived
                // from it.
                if (_eraserRadius != value)
                {
                    _eraserRadius = value;
                    OnPropertyChanged("EraserRadius");
                }
            }
        }

        public int MatchModeIndex
        {
            get => _matchModeIndex;

            set
            {
                if (_matchModeIndex != value)
                {
                    _matchModeIndex = value;
                    OnPropertyChanged("MatchModeIndex");
                }
            }
        }

        public bool IsTolerancePopUpOpened
        {
            get => _isTolerancePopUpOpened;

            set
            {
                if (_isTolerancePopUpOpened != value)
                {
                    _isTolerancePopUpOpened = value;
                    OnPropertyChanged("IsTolerancePopUpOpened");
                }
            }
        }

        public int ToleranceRectWid
        {
            get => _toleranceRectWid;

            set
            {
                // The width drives a bar limited to 0..80 pixels. A derived width outside that
                // range leaves the previous width in place.
                if (_toleranceRectWid != value &&
                    value >= 0 && value <= 80)
                {
                    _toleranceRectWid = value;
                    OnPropertyChanged("ToleranceRectWid");
                }
            }
        }

        public bool IsSmoothingVis
        {
            get => _isSmoothingVis;

            set
            {
                if (_isSmoothingVis != value)
                {
                    _isSmoothingVis = value;
                    OnPropertyChanged("IsSmoothingVis");
                    OnPropertyChanged("IsNoParameterVis");
                }
            }
        }

        /// <summary>
        /// Freehand main silder bar value.
        /// The value which view model control.
        /// </summary>

        public double FreehandSmoothing
        {
            get => _freehandSmoothing;

            set
            {
                // Only 0..40 is accepted. The converted width goes through SmoothingRectWid, which
                // in turn accepts only 0..80.
                if (_freehandSmoothing != value &&
                    value >= 0 && value <= 40)
                {
                    _freehandSmoothing = value;
                    SmoothingRectWid = (int)ValueToRectWidConvert(_freehandSmoothing, MaskParamter.Smoothing);
                    OnPropertyChanged("FreehandSmoothing");
                }
            }
        }

        public bool IsSmoothingPopUpOpened
        {
            get => _isSmoothingPopUpOpened;

            set
            {
                if (_isSmoothingPopUpOpened != value)
                {
                    _isSmoothingPopUpOpened = value;
                    OnPropertyChanged("IsSmoothingPopUpOpened");
                }
            }
        }

        public int SmoothingRectWid
        {
            get => _smoothingRectWid;

            set
            {
                if (_smoothingRectWid != value &&
                    value >= 0 && value <= 80)
                {
                    _smoothingRectWid = value;
                    OnPropertyChanged("SmoothingRectWid");
                }
            }
        }

        public bool IsRadiusPopUpOpened
        {
            get => _isRadiusPopUpOpened;

            set
            {
                if (_isRadiusPopUpOpened != value)
                {
                    _isRadiusPopUpOpened = value;
                    OnPropertyChanged("IsRadiusPopUpOpened");
                }
            }
        }

        public int RadiusRectWid
        {
            get => _radiusRectWid;

            set
            {
                // This lower bound excludes 0, unlike the other width setters, so a radius that
                // converts to width 0 keeps the previous width.
                if (_radiusRectWid != value &&
                    value > 0 && value <= 80)
                {
                    _radiusRectWid = value;
                    OnPropertyChanged("RadiusRectWid");
                }
            }
        }

        public bool IsSmartEdge
        {
            get => _isSmartEdge;

            set
            {
                if (_isSmartEdge != value)
                {
                    _isSmartEdge = value;
                    OnPropertyChanged("IsSmartEdge");
                }
            }
        }

        /// <summary>
        /// Brush Tolerance
        /// </summary>
        public double BrushTolerance
        {
            get => _brushTolerance;

            set
            {
                // Only 1..128 is accepted. An accepted value refreshes BrushToleranceRectWid
                // through the same truncating conversion.
                if (_brushTolerance != value &&
                    value >= 1 && value <= 128)
                {
                    _brushTolerance = value;
                    BrushToleranceRectWid = (int)ValueToRectWidConvert(_brushTolerance, MaskParamter.BrushTolerance);
                    OnPropertyChanged("BrushTolerance");
                }
            }
        }

        public bool IsBrushTolerancePopUpOpened
        {
            get => _isBrushTolerancePopUpOpened;

            set
            {
                if (_isBrushTolerancePopUpOpened != value)
                {
                    _isBrushTolerancePopUpOpened = value;
                    OnPropertyChanged("IsBrushTolerancePopUpOpened");
                }
            }
        }

        public int BrushToleranceRectWid
        {
            get => _brushToleranceRectWid;

            set
            {
                if (_brushToleranceRectWid != value &&
                    value >= 0 && value <= 80)
                {
                    _brushToleranceRectWid = value;
                    OnPropertyChanged("BrushToleranceRectWid");
                }
            }
        }

        public EffectModel MaskEffectEditor => EffectEditor;
        public double Position
        {
            get => _position;

            set
            {
                // The incoming time is snapped to the frame grid before any comparison. The field
                // is not written here; SetPosition is called only while the editor is active, not
                // inside an update (_isUpdate), and when the aligned time differs from the current
                // one.
                var align = new MTime(value).Align(FrameLength);

                value = (double)align;
                if (IsActive && !_isUpdate && _position != value)
                {
                    SetPosition(value);
                }
            }
        }

        /// <summary>
        /// This is queried from the sequence on every read. Without a sequence, or when the format
        /// cannot be read, it falls back to 0.04, which is one twenty-fifth.
        /// </summary>
        public double FrameLength
        {
            get
            {
                var fm = new VideoFormat();
                if (_seq == null || !_seq.GetVideoFormat(out fm))
                {
                    return 0.04;
                }

                return fm.FrameLength;
            }
        }

        /// <summary>
        /// This and the two properties below raise no PropertyChanged. They record a pending
        /// keyframe selection that SetNeedSelectChangedKeyframe fills in together.
        /// </summary>
        public ValuePropertyBase LastChangedValueProperty
        {
            get => _lastChangedValueProperty;

            set
            {
                if (!ReferenceEquals(value, _lastChangedValueProperty))
                {
                    _lastChangedValueProperty = value;
                }
            }
        }

        public double LastChangedPosition
        {
            get => _lastChangedPosition;

            set
            {
                if (value != _lastChangedPosition)
                {
                    _lastChangedPosition = value;
                }
            }
        }

        public bool NeedSelectChangedKeyframe
        {
            get => _needSelectChangedKeyframe;

            set
            {
                if (value != _needSelectChangedKeyframe)
                {
                    _needSelectChangedKeyframe = value;
                }
            }
        }

        public bool IsScrubbing
        {
            get => _isScrubbing;

            set
            {
                if (_isScrubbing != value)
                {
                    _isScrubbing = value;
                    OnPropertyChanged("IsScrubbing");
                }
            }
        }

        #region Timings Range

        /// <summary>
        /// The field is not assigned here. SetMaskClipTime receives the current start and the
        /// signed shift with true for the start edge. For example, _recIn 2.0 set to 2.5 passes
        /// MTime(2.0) and MTime(0.5).
        /// </summary>
        public double RecIn
        {
            get => _recIn;

            set
            {
                if (_recIn != value)
                {
                    SetMaskClipTime(new MTime(_recIn), new MTime(value - _recIn), true);
                }
            }
        }

        /// <summary>
        /// This mirrors RecIn for the end edge and passes false. For example, _recOut 8.0 set to
        /// 7.5 passes MTime(8.0) and a shift of -0.5.
        /// </summary>
        public double RecOut
        {
            get => _recOut;

            set
            {
                if (_recOut != value)
                {
                    SetMaskClipTime(new MTime(_recOut), new MTime(value - _recOut), false);
                }
            }
        }

        /// <summary>
        /// This is the start of the last frame inside the range. With _recOut 10.0 and a frame
        /// length of 0.04 it gives 9.96.
        /// </summary>
        public double RangeEnd => _recOut - FrameLength;
        public double Duration
        {
            get => _duration;

            // The new duration goes to SetMaskClipDuration, so _duration changes only if that
            // method updates it.
            set
            {
                if (_duration != value)
                {
                    SetMaskClipDuration(value);
                }
            }
        }

        MTime _maxStartTime = new MTime(1800 * 25 * MTime.Resolution);
        public MTime MaxStartTime
        {
            get => _maxStartTime;

            set
            {
                if (_maxStartTime != value)
                {
                    _maxStartTime = value;
                    OnPropertyChanged("MaxStartTime");
                }
            }
        }

        private bool _isTrackMaskEditing;

        public bool IsTrackMaskEditing
        {
            get => _isTrackMaskEditing;

            set
            {
                if (_isTrackMaskEditing != value)
                {
                    _isTrackMaskEditing = value;
                    OnPropertyChanged(nameof(IsTrackMaskEditing));
                }
            }
        }

        /// <summary>
        /// The end limit follows the timeline end and is not stored, so it raises no notification
        /// of its own.
        /// </summary>
        public MTime MaxEndTime => TimelineModel.TimelineEnd;

        MTime _minEndTime = new MTime(1);

        public MTime MinEndTime
        {
            get => _minEndTime;

            set
            {
                if (_minEndTime != value)
                {
                    _minEndTime = value;
                    OnPropertyChanged("MinEndTime");
                }
            }
        }

        /// <summary>
        /// The shortest allowed duration is one frame of the timeline.
        /// </summary>
        public MTime MinDurTime => TimelineModel.FrameLength;

        /// <summary>
        /// The longest duration runs from the current start to the timeline end. With a timeline
        /// end of 60 and _recIn 10 it is 50.
        /// </summary>
        public MTime MaxDurTime => MaxEndTime - (MTime)_recIn;

        public double FrameRate => TimelineModel.FrameRate;

        double _visibleStartTime;

        public double VisibleStartTime
        {
            get => _visibleStartTime;

            set
            {
                if (_visibleStartTime != value)
                {
                    _visibleStartTime = value;
                    OnPropertyChanged("VisibleStartTime");
                }
            }
        }

        private double _VisibleTimespan;
        public double VisibleTimespan
        {
            get => _VisibleTimespan;

            set
            {
                if (_VisibleTimespan != value)
                {
                    _VisibleTimespan = value;
                    OnPropertyChanged("VisibleTimespan");
                }
            }
        }

        #endregion


        private Dispatcher _uiDispatcher;

        public Dispatcher UiDispatcher
        {
            // The dispatcher can be assigned from outside but read only inside the model.
            private get => _uiDispatcher;
            set => _uiDispatcher = value;
        }

        public IDocument Document => _doc;

        public ISequence Sequence => _seq;

        public bool IsEditClip
        {
            get => _isEditClip;

            set
            {
                if (_isEditClip != value)
                {
                    _isEditClip = value;
                    OnPropertyChanged("IsEditClip");
                }
            }
        }

        public bool IsShowPage
        {
            get
            {
                // The Create tab is always shown, and other tabs only when the source exposes an
                // effect source.
                if (_curMaskTab == CurMaskTabType.Create)
                {
                    return true;
                }

                var es = _source == null ? null : _source.As<IEffectSource>();

                return es != null;
            }
        }

        //Control of vis
        Visibility _createMaskVis = Visibility.Visible;
        /// <summary>
        /// The effect and panel areas start Hidden, which in WPF keeps their layout space. The
        /// set-type, shape and 3D areas start Collapsed and take no space.
        /// </summary>
        Visibility _setMaskTypeVis = Visibility.Collapsed;
        Visibility _shapeVis = Visibility.Collapsed;
        Visibility _effectVis = Visibility.Hidden;
        Visibility _panelVis = Visibility.Hidden;
        Visibility _3dVis = Visibility.Collapsed;

        public Visibility CreateVis
        {
            get => _createMaskVis;

            set
            {
                if (_createMaskVis != value)
                {
                    _createMaskVis = value;
                    OnPropertyChanged("CreateVis");
                }
            }
        }

        public Visibility SetMaskTypeVis
        {
            get => _setMaskTypeVis;

            set
            {
                if (_setMaskTypeVis != value)
                {
                    _setMaskTypeVis = value;
                    OnPropertyChanged("SetMaskTypeVis");
                }
            }
        }

        public Visibility ShapeVis
        {
            get => _shapeVis;

            set
            {
                if (_shapeVis != value)
                {
                    _shapeVis = value;
                    OnPropertyChanged("ShapeVis");
                }
            }
        }

        public Visibility EffectVis
        {
            get => _effectVis;

            set
            {
                if (_effectVis != value)
                {
                    _effectVis = value;
                    OnPropertyChanged("EffectVis");
                }
            }
        }

        public Visibility PanelVis
        {
            get => _panelVis;

            set
            {
                if (_panelVis != value)
                {
                    _panelVis = value;
                    OnPropertyChanged("PanelVis");
                }
            }
        }

        public Visibility Property3DVis
        {
            get => _3dVis;

            set
            {
                if (_3dVis != value)
                {
                    _3dVis = value;
                    OnPropertyChanged("Property3DVis");
                }
            }
        }

        public MaskType CurMaskType
        {
            get => _curMaskType;

            set
            {
                // A change also re-announces the computed properties that depend on the mask type,
                // before CurMaskType itself.
                if (_curMaskType != value)
                {
                    _curMaskType = value;
                    OnPropertyChanged("AddNewGroupEnable");
                    OnPropertyChanged("IsEnable3DPreviewVisible");
                    OnPropertyChanged("IsPanelMask");
                    OnPropertyChanged("CurMaskType");
                }
            }
        }

        public string DeleteButtonContent
        {
            get
            {
                // Only the Mask and Panel types have a delete label. Any other type yields an
                // empty string.
                if (_curMaskType == MaskType.Mask)
                {
                    return StringTranslator.GetString("MaskEditor.MaskType.DeleteShape");
                }
                else if (_curMaskType == MaskType.Panel)
                {
                    return StringTranslator.GetString("MaskEditor.MaskType.DeletePanel");
                }

                return string.Empty;
            }
        }

        public string SaveButtonContent
        {
            get
            {
                // uint.MaxValue is treated as no track selected, so the button gets no caption.
                if (TrackIndex == uint.MaxValue)
                {
                    return string.Empty;
                }
                var track = _seq.GetTrack(TrackIndex);
                if (track == null)
                {
                    return string.Empty;
                }
                var format = StringTranslator.GetString("MaskEditor.MaskType.SaveMask");
                var name = string.Empty;
                // For a clip mask, the name comes from the selected entry in ClipMaskList. An
                // index outside the list leaves the name empty, and the format is still applied to
                // it.
                if (IsClipMask)
                {
                    var index = GetSelectedClipMaskListIndex();
                    if (index >= 0 && index < ClipMaskList.Count)
                    {
                        name = ClipMaskList[index].Name;
                    }
                }
                else
                {
                    name = _seq.GetTrackName(TrackIndex);
                }
                return string.Format(format, name);
            }
        }

        public bool IsEffectAssetEnable
        {
            get => _isEffectAssetEnable;

            set
            {
                if (_isEffectAssetEnable != value)
                {
                    _isEffectAssetEnable = value;
                    OnPropertyChanged("IsEffectAssetEnable");
                }
            }
        }

        public bool IsVideoAssetEnable
        {
            get => _isVideoAssetEnable;

            set
            {
                if (_isVideoAssetEnable != value)
                {
                    _isVideoAssetEnable = value;
                    OnPropertyChanged("IsVideoAssetEnable");
                }
            }
        }

        /// <summary>
        /// Label visibilities
        /// </summary>
        public bool IsEraserEnable
        {
            get => _isEraserEnable;

            set
            {
                if (_isEraserEnable != value)
                {
                    _isEraserEnable = value;
                    OnPropertyChanged("IsEraserEnable");
                }
            }
        }

        public bool IsDropperEnable
        {
            get => _isDropperEnable;

            set
            {
                if (_isDropperEnable != value)
                {
                    _isDropperEnable = value;
                    OnPropertyChanged("IsDropperEnable");
                }
            }
        }

        public bool IsFreehandEnable
        {
            get => _isFreehandEnable;

            set
            {
                if (_isFreehandEnable != value)
                {
                    _isFreehandEnable = value;
                    OnPropertyChanged("IsFreehandEnable");
                }
            }
        }

        /// <summary>
        /// Selected mask funtion index, "Plus, Minus, Add, Substrack, Intersect"
        /// </summary>
        public int MaskFunCurIndex
        {
            get => _maskFunCurIndex;

            set
            {
                if (_maskFunCurIndex != value)
                {
                    _maskFunCurIndex = value;
                    OnPropertyChanged("MaskFunCurIndex");
                }
            }
        }

        public int MatFunCurIndex
        {
            get => _matFunCurIndex;

            set
            {
                if (_matFunCurIndex != value)
                {
                    _matFunCurIndex = value;
                    OnPropertyChanged("MatFunCurIndex");
                }
            }
        }

        /// <summary>
        /// The same collection instance is always exposed. DisplayEditList reads its count, but
        /// nothing here announces DisplayEditList when items change.
        /// </summary>
        ObservableCollection<MaskEffectStruct> _editList = new ObservableCollection<MaskEffectStruct>();
        public ObservableCollection<MaskEffectStruct> EditList => _editList;

        public bool IsDrawDoneEnable
        {
            get => _isDrawDoneEnable;

            set
            {
                if (_isDrawDoneEnable != value)
                {
                    _isDrawDoneEnable = value;
                }
                // This notifies on every assignment, even when the value is unchanged.
                OnPropertyChanged("IsDrawDoneEnable");
            }
        }

        public bool IsDiscardEnable
        {
            get => _isDiscardEnable;

            set
            {
                if (_isDiscardEnable != value)
                {
                    _isDiscardEnable = value;
                }
                // As with IsDrawDoneEnable, the notification is raised on every assignment.
                OnPropertyChanged("IsDiscardEnable");
            }
        }

        public bool DisplayEditList => _editList.Count > 0;

        public bool IsShowMask => _isShowMask;

        //Show / Hide the compositing control panel
        public event ShowMaskEventHandler ShowMask;

        public event DrawEndEventHandler DrawEnd;

        public event DiscardEndEventHandler DiscardEnd;

        public event CancelEndEventHandler CancelEnd;

        public event InitToolSelectorEventHandler InitTool;

        /// <summary>
        /// This event reuses the discard delegate type, so its handlers share that signature.
        /// </summary>
        public event DiscardEndEventHandler DoRasterisation;

        /// <summary>
        /// Properties and methods implement IMediaEditorKeyframeContentModel
        /// </summary>
        public bool IsDraggingKeyframe
        {
            get => _isDraggingKeyframe;

            set => _isDraggingKeyframe = value;
        }

        /// <summary>
        /// This model supplies no keyframes through this member and always returns null.
        /// </summary>
        public TimelineMediaEditorKeyframeParameter[] GetKeyframes(object P)
        {
            return null;
        }

        /// <summary>
        /// Each selected control is told to unselect its keyframes. The list is then emptied and
        /// the selection rectangle reset, so later drags start from a blank selection.
        /// </summary>
        public void UnSelectAllKeyframeControl()
        {
            for (var i = 0; i < SelectKeyframeControl.Count; i++)
            {
                SelectKeyframeControl[i].UnSelectAll();
            }
            SelectKeyframeControl.Clear();
            SelectKeyframeRect = new Rect();
        }

        /// <summary>
        /// This records where and on which property a value changed, so the matching keyframe can
        /// be selected later. The three properties are always written together here.
        /// </summary>
        public void SetNeedSelectChangedKeyframe(ValuePropertyBase sender)
        {
            LastChangedPosition = Position;
            LastChangedValueProperty = sender;
            NeedSelectChangedKeyframe = true;
        }

        /// <summary>
        /// Returns the distinct parameter properties behind the selected keyframe controls;
        /// Contains removes duplicates when several controls share a property. A control whose
        /// DataContext is not an ExtendedParameterValueProperty contributes null, which is added
        /// only once.
        /// </summary>
        public object GetSelectProperties()
        {
            var props = new List<ExtendedParameterValueProperty>();

            if (SelectKeyframeControl == null)
            {
                return props;
            }

            foreach (KeyframeControlUtil keyframeControl in SelectKeyframeControl)
            {
                var p = keyframeControl.DataContext as ExtendedParameterValueProperty;
                if (!props.Contains(p))
                {
                    props.Add(p);
                }
            }

            return props;
        }

        /// <summary>
        /// Sync Display keyframes
        /// </summary>
        public event SyncDisplayKeyframeEventHandler SyncDisplayKeyframeEvent;
        /// <summary>
        /// Forwards the shift and the lock time to the subscribers. With no subscribers, nothing
        /// happens.
        /// </summary>
        public void SyncDisplayKeyframe(double shift, object p, double lockTime)
        {
            if (SyncDisplayKeyframeEvent != null)
            {
                SyncDisplayKeyframeEvent(shift, p, lockTime);
            }
        }

        /// <summary>
        /// Builds the drag description for a keyframe grab on kc. It sets the drag start and the
        /// selection time. When the grabbed keyframe is one of the selected ones, it also sets how
        /// far the whole selection may move, as offsets from each keyframe's current time. A
        /// non-keyframe-control sender yields null.
        /// </summary>
        public object GetDragParameter(double startTime, double time, double visibleStartTime, object obj)
        {
            var kc = obj as KeyframeControlUtil;
            if (kc == null)
            {
                return null;
            }

            var dp = new DragKeyframeParameter()
            {
                DragTime = startTime,
                SelectFromTime = time,
                SelectToTime = time,
                DragVisibleStartTime = visibleStartTime
            };

            if (SelectKeyframeControl != null && SelectKeyframeControl.Count > 0)
            {
                // These are relative shifts, not absolute times. They start unbounded, and each
                // selected keyframe narrows them, so the final pair is the tightest limit any
                // selected keyframe imposes.
                var minTime = double.MinValue;
                var maxTime = double.MaxValue;

                var needSetLimit = false;

                foreach (KeyframeControlUtil keyframeControl in SelectKeyframeControl)
                {
                    for (var i = 0; i < keyframeControl.Keyframes.Count; i++)
                    {
                        if (keyframeControl.Keyframes[i].IsSelected)
                        {
                            // The grabbed keyframe is the selected one on kc whose absolute time
                            // equals DragTime plus DragVisibleStartTime within 1e-6. Only if such
                            // a keyframe exists are the limits applied.
                            if (ReferenceEquals(keyframeControl, kc) &&
                                Math.Abs(keyframeControl.Keyframes[i].Time - dp.DragTime - dp.DragVisibleStartTime) <= 0.000001)
                            {
                                needSetLimit = true;
                            }

                            // A selected keyframe at time zero sets the upper shift to 0 directly,
                            // so the selection cannot be dragged later.
                            if (keyframeControl.Keyframes[i].Time == 0)
                            {
                                maxTime = 0;
                            }

                            // An unselected left neighbour must stay at least one frame earlier.
                            // With neighbour 1.0, current 1.2 and frame 0.04, the lowest shift is
                            // 1.04 - 1.2 = -0.16. Selected neighbours move with the selection and
                            // add no limit.
                            if (i > 0)
                            {
                                var preKF = keyframeControl.Keyframes[i - 1];
                                if (preKF != null && !preKF.IsSelected)
                                {
                                    minTime = Math.Max(keyframeControl.Keyframes[i - 1].Time + FrameLength - keyframeControl.Keyframes[i].Time,
                                        minTime);
                                }
                            }
                            else
                            {
                                // The first keyframe has no left neighbour, so it may move back
                                // only as far as the range start at RecIn.
                                minTime = Math.Max(RecIn - keyframeControl.Keyframes[i].Time, minTime);
                            }

                            // An unselected right neighbour must stay one frame later. With next
                            // 2.0, current 1.2 and frame 0.04, the highest shift is 2.0 - 0.04 -
                            // 1.2 = 0.76.
                            if (i + 1 < keyframeControl.Keyframes.Count)
                            {
                                var nKF = keyframeControl.Keyframes[i + 1];
                                if (nKF != null && !nKF.IsSelected)
                                {
                                    maxTime = Math.Min(keyframeControl.Keyframes[i + 1].Time - FrameLength - keyframeControl.Keyframes[i].Time,
                                        maxTime);
                                }
                            }
                            else
                            {
                                // The last keyframe must stay one frame before the range end RecIn
                                // + Duration. With RecIn 0, Duration 10, current 9.0 and frame
                                // 0.04, the highest shift is 0.96.
                                maxTime = Math.Min(RecIn + Duration - keyframeControl.Keyframes[i].Time - FrameLength, maxTime);
                            }
                        }
                    }
                }

                // When the grab is not on a selected keyframe, the limits are left as
                // DragKeyframeParameter initialises them.
                if (needSetLimit)
                {
                    dp.MinDragTime = minTime;
                    dp.MaxDragTime = maxTime;
                }
            }
            return dp;
        }

        /// <summary>
        /// This has no body, so the ref time comes back unchanged.
        /// </summary>
        public void Thumb_DragDelta(object panel, double dtime, Point pt, ref double time)
        {
        }

        #region IMediaEditorKeyframeMunipulatorContorl Members
        /// <summary>
        /// Clears the selection through each control's parameter property rather than the control
        /// itself, and also leaves paste mode. A null list makes this do nothing.
        /// </summary>
        public void ClearKeyframeSelect()
        {
            if (SelectKeyframeControl == null)
            {
                return;
            }


            foreach (KeyframeControlUtil k in SelectKeyframeControl)
            {
                ExtendedParameterValueProperty extendedParam = k.DataContext as ExtendedParameterValueProperty;

                if (extendedParam != null)
                {
                    extendedParam.UnSelectAll();
                    extendedParam.IsPasteStage = false;
                }
            }

            SelectKeyframeControl.Clear();
            SelectKeyframeRect = new Rect();
        }

        /// <summary>
        /// Keyframes in this editor are never reported as locked.
        /// </summary>
        public bool IsKeyFrameLocked()
        {
            return false;
        }

        #endregion

        /// <summary>
        /// Public entry that forwards to RefreshEditorPosition.
        /// </summary>
        public void RefreshMaskEditorModelPosition()
        {
            RefreshEditorPosition();
        }
    }
}
