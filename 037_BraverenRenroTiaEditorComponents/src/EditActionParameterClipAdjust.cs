/*
 * Defines parameter objects that carry the arguments of clip, keyframe, formatter, transition,
 * speed, media and selection edit actions. Constructors store their arguments in fields that
 * getters expose, while a few members stay writable: EnableKeyFrame.Effect,
 * ClipSetFormatter.bDeleteParam, CopyTransition.SubCommand and all four SlectClipRange indices.
 * Most classes derive from EditActionParameterTrackClipIndex and pass it the clip index, the track
 * index and a new EffectCopyType; the rest use EditActionParameterTrackIndex,
 * EditActionParameterTrackClipIndexList or EditActionParameterBase. PropertyParameterChange and
 * PanKeyFrame extend classes defined here, forwarding the shared arguments to them and adding
 * fields of their own.
 */
using System;
using System.Collections.Generic;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{    
    /// <summary>
    /// Carries a shift, a position and a Both flag for one track, whose index goes to
    /// EditActionParameterTrackIndex; nothing here relates the shift to the position.
    /// </summary>
    public class EditActionParameterClipAdjust :  EditActionParameterTrackIndex
    {
        private double _positon;
        private double _shift;
        private bool _both;
        /// <summary>
        /// The parameter order is shift, position, track index, both, so callers passing arguments
        /// by position must give the shift first, even though the Position property is declared
        /// before Shift.
        /// </summary>
        public EditActionParameterClipAdjust (
            double shift,
            double position,
            uint trackIndex,
            bool both
            ) : base(trackIndex)
        {
            _positon = position;
            _shift = shift;
            _both = both;
        }

        public double Position
        {
            get { return _positon; }
        }

        public double Shift
        {
            get { return _shift; }
        }
        public bool Both
        {
            get { return _both; }
        }
    }
    /// <summary>
    /// Holds a start and end exactly as given, and nothing compares them, so a start greater than
    /// the end passes through unchanged. It carries no track or clip index, because it derives
    /// directly from EditActionParameterBase.
    /// </summary>
    public class EditActionParameterRangeSet : EditActionParameterBase
    {
        double _start;
        double _end;
        public EditActionParameterRangeSet(double start, double end)
        {
            _start = start;
            _end = end;
        }
        public double Start
        {
            get { return _start; }
        }
        public double End
        {
            get { return _end; }
        }
    }
    /// <summary>
    /// Adds a Commands.Sequence PropertyType to the keyframe-enable parameters; the effect, the
    /// flag and both indices are forwarded unchanged to EditActionParameterEnableKeyFrame.
    /// </summary>
    public class EditActionPropertyParameterChange : EditActionParameterEnableKeyFrame
    {
        Braveren.TaltaNia.Commands.Sequence.PropertyType _type;
        public EditActionPropertyParameterChange(IEffect effect, bool enableKeyframe, 
            Braveren.TaltaNia.Commands.Sequence.PropertyType type, 
            uint TrackIndex, 
            uint ClipIndex)
            : base(effect, enableKeyframe, TrackIndex, ClipIndex)
        {
            _type = type;
        }
        public Braveren.TaltaNia.Commands.Sequence.PropertyType PropertyType
        {
            get { return _type; }
        }
    }
    /// <summary>
    /// Pairs an effect with a keyframe on/off flag for one clip on one track.
    /// </summary>
    public class EditActionParameterEnableKeyFrame : EditActionParameterTrackClipIndex
    {
        IEffect _effect;
        bool _enableKeyframe;
        /// <summary>
        /// Takes the track index before the clip index but hands them to the base in
        /// clip-then-track order, which matches every other EditActionParameterTrackClipIndex base
        /// call in this namespace.
        /// </summary>
        public EditActionParameterEnableKeyFrame(IEffect effect, bool enableKeyframe,
            uint TrackIndex,
            uint ClipIndex)
            : base(ClipIndex, TrackIndex, new EffectCopyType())
        {
            _effect = effect;
            _enableKeyframe = enableKeyframe;
        }
        /// <summary>
        /// Effect is the class's only writable member, so the effect can be replaced after
        /// construction while EnableKeyframe stays fixed.
        /// </summary>
        public IEffect Effect
        {
            set { _effect = value; }
            get { return _effect; }
        }
        public bool EnableKeyframe
        {
            get { return _enableKeyframe; }
        }
    }
    /// <summary>
    /// Carries an effect Guid, a keyframe position and two flags, IsActionToEntireTrack and
    /// IsDeleteAllKeyframes, together with the clip and track indices held by the base.
    /// </summary>
    public class EditActionParameterDeleteKeyframe : EditActionParameterTrackClipIndex
    {
        Guid _effectID;
        bool _isActionToEntireTrack;
        MTime _position;
        bool _isDeleteAllKeyframes;
        /// <summary>
        /// The isToAll argument becomes IsDeleteAllKeyframes, and pos becomes Position; all four
        /// values are stored without checks.
        /// </summary>
        public EditActionParameterDeleteKeyframe(Guid effectID, bool isActionToEntireTrack, MTime pos, bool isToAll,
            uint TrackIndex,
            uint ClipIndex)
            : base(ClipIndex, TrackIndex, new EffectCopyType())
        {
            _effectID = effectID;
            _isActionToEntireTrack = isActionToEntireTrack;
            _position = pos;
            _isDeleteAllKeyframes = isToAll;
        }
        public Guid EffectID
        {
            get { return _effectID; }
        }
        public bool IsActionToEntireTrack
        {
            get { return _isActionToEntireTrack; }
        }
        public MTime Position
        {
            get { return _position; }
        }
        public bool IsDeleteAllKeyframes
        {
            get { return _isDeleteAllKeyframes; }
        }
    }
    /// <summary>
    /// Carries one keyframe-list action for a clip: the ViewKeyFrameListAction, a position, a
    /// shift, a value, and a snap range with its own on/off flag.
    /// </summary>
    public class EditActionParameterVolumeKeyFrame : EditActionParameterTrackClipIndex
    {
        ViewKeyFrameListAction _action;
        MTime _position;
        MTime _shift;
        MTime _snapRange;
        double _value;
        bool _useSnap;

        /// <summary>
        /// useSnap is optional and defaults to true, and snapRange comes after the two indices, so
        /// a caller that leaves out the last argument gets UseSnap true.
        /// </summary>
        public EditActionParameterVolumeKeyFrame(ViewKeyFrameListAction action,
            MTime position,
            MTime shift,
            double value,
            uint trackIndex,
            uint clipIndex,
            MTime snapRange,
            bool useSnap = true)
            : base(clipIndex, trackIndex, new EffectCopyType())
        {
            _action = action;
            _position = position;
            _value = value;
            _shift = shift;
            _snapRange = snapRange;
            _useSnap= useSnap;
        }

        public ViewKeyFrameListAction Action
        {
            get { return _action; }
        }
        public MTime Position
        {
            get { return _position; }
        }
        public double Value
        {
            get { return _value; }
        }
        public MTime Shift
        {
            get { return _shift; }
        }
        public MTime SnapRange
        {
            get { return _snapRange; }
        }
        public bool UseSnap
        {
            get { return _useSnap; }
        }
    }
    /// <summary>
    /// Extends the volume keyframe parameters with angle, x and y position, spread, center, LFE, an
    /// LFE-only flag, a focus value and a force flag, all read-only after construction.
    /// </summary>
    public class EditActionParameterPanKeyFrame : EditActionParameterVolumeKeyFrame
    {
        double _angle;
        double _xPos;
        double _yPos;
        double _spread;
        double _center;
        double _lFE;
        bool _lFEonly;
        uint _focus;
        bool _bForceKeyframe; //Force key frame generation even if no parameter changed.

    /// <summary>
    /// The base call passes no useSnap, so every object built here reports UseSnap as true and this
    /// constructor offers no way to change that; bForceKeyframe defaults to false.
    /// </summary>
    public EditActionParameterPanKeyFrame(ViewKeyFrameListAction action,
            MTime position,
            MTime shift,
            double value,
            uint trackIndex,
            uint clipIndex,
            double angle,
            double xPos,
            double yPos,
            double spread,
            double center,
            double lFE,
            bool lFEonly,
            uint focus,
            MTime snapRange, 
            bool bForceKeyframe = false) 
            : base(action, position, shift, value, trackIndex, clipIndex, snapRange)
        {
            _angle = angle;
            _xPos = xPos;
            _yPos = yPos;
            _spread = spread;
            _center = center;
            _lFE = lFE;
            _lFEonly = lFEonly;
            _focus = focus;
            _bForceKeyframe = bForceKeyframe;
        }
        public double Angle
        {
            get { return _angle; }
        }
        public double XPos
        {
            get { return _xPos; }
        }
        public double YPos
        {
            get { return _yPos; }
        }
        public double Spread
        {
            get { return _spread; }
        }
        public double Center
        {
            get { return _center; }
        }
        public double LFE
        {
            get { return _lFE; }
        }
        public bool LFEonly
        {
            get { return _lFEonly; }
        }
        public uint Focus
        {
            get { return _focus; }
        }
        public bool bForceKeyframe
        {
            get { return _bForceKeyframe; }
        }
    }

    /// <summary>
    /// Carries alpha and scaler modes for the clips named by a list of track indices and a list of
    /// clip indices, both handed to EditActionParameterTrackClipIndexList.
    /// </summary>
    public class EditActionParameterClipSetFormatter : EditActionParameterTrackClipIndexList
    {
        FormatterAlphaModes _alphamodes;
        FormatterScalerModes _scaleModes;

        bool _bDeleteParam;

        /// <summary>
        /// This overload never assigns bDeleteParam, so it keeps the bool default of false unless
        /// the setter or the five-argument overload sets it.
        /// </summary>
        public EditActionParameterClipSetFormatter(FormatterAlphaModes alphamodes,
               FormatterScalerModes scaleModes,           
                IList<uint> trackIndices,
                IList<uint> clipIndices)
            : base(trackIndices, clipIndices)
        {
            _alphamodes = alphamodes;
            _scaleModes = scaleModes;
        }

        public EditActionParameterClipSetFormatter(FormatterAlphaModes alphamodes,
          FormatterScalerModes scaleModes, 
           IList<uint> trackIndices,
           IList<uint> clipIndices,
           bool deleteParam)
            : base(trackIndices, clipIndices)
        {
            _alphamodes = alphamodes;
            _scaleModes = scaleModes;
            _bDeleteParam= deleteParam;
        }

        public FormatterAlphaModes AlphaModes
        {
            get { return _alphamodes; }
        }

        public FormatterScalerModes ScaleModes
        {
            get { return _scaleModes; }
        }

        /// <summary>
        /// Writable after construction, unlike the two mode properties.
        /// </summary>
        public bool bDeleteParam
        {
            get { return _bDeleteParam; }
            set { _bDeleteParam = value; }
        }
    }
    /// <summary>
    /// Attaches an IDVDButtonInfo to one clip on one track.
    /// </summary>
    public class EditActionParameterDropDVDButtonOnClip : EditActionParameterTrackClipIndex
    {
        IDVDButtonInfo _buttonInfo;

        public EditActionParameterDropDVDButtonOnClip(uint clipIndex,
                                                    uint trackIndex,
                                                    IDVDButtonInfo buttonInfo)
            :
                base(clipIndex, trackIndex, new EffectCopyType())
        {
            _buttonInfo = buttonInfo;
        }

        public IDVDButtonInfo DVDButtonInfo
        {
            get { return _buttonInfo; }
        }
    }
    public class EditActionParameterCopyTransition : EditActionParameterTrackClipIndex
    {
        Braveren.TaltaNia.Commands.Sequence.TransitionType _transitionType;
        /// <summary>
        /// A public field rather than a property; it stays false unless it is set directly or
        /// through the second constructor's subcommand argument.
        /// </summary>
        public bool SubCommand;
        public EditActionParameterCopyTransition(uint clipIndex,
                                                    uint trackIndex,
                                                    Braveren.TaltaNia.Commands.Sequence.TransitionType transitionType)
            :
                base(clipIndex, trackIndex, new EffectCopyType())
        {
            _transitionType = transitionType;
        }

        /// <summary>
        /// A call with three arguments binds to the first constructor, because C# prefers the
        /// overload that needs no default arguments; either way SubCommand stays false.
        /// </summary>
        public EditActionParameterCopyTransition(uint clipIndex,
                                                    uint trackIndex,
                                                    Braveren.TaltaNia.Commands.Sequence.TransitionType transitionType,
                                                    bool subcommand = false
            )
        :
            base(clipIndex, trackIndex, new EffectCopyType())
        {
            _transitionType = transitionType;
            SubCommand = subcommand;
        }
        

        public Braveren.TaltaNia.Commands.Sequence.TransitionType TransitionType
        {
            get { return _transitionType; }
        }
    }
    /// <summary>
    /// Carries a transition type and an MTime duration for one clip on one track.
    /// </summary>
    public class EditActionParameterSetTransitionDuration : EditActionParameterTrackClipIndex
    {
        Braveren.TaltaNia.Commands.Sequence.TransitionType _transitionType;
        MTime _duration;

        public EditActionParameterSetTransitionDuration(uint clipIndex,
                                                uint trackIndex,
                                                Braveren.TaltaNia.Commands.Sequence.TransitionType transitionType,
                                                MTime duration
            )
        :
            base(clipIndex, trackIndex, new EffectCopyType())
        {
            _transitionType = transitionType;
            _duration = duration;
        }

        public Braveren.TaltaNia.Commands.Sequence.TransitionType TransitionType
        {
            get { return _transitionType; }
        }
        public MTime Duration
        {
            get { return _duration; }
        }
    }
    public class EditActionParameterSetSpeed : EditActionParameterTrackClipIndex
    {
        MTime _anchorPosition;
        double _speed;
        /// <summary>
        /// Takes speed before anchorPosition, the reverse of EditActionParameterApplySpeedEffect,
        /// whose constructor puts the anchor first.
        /// </summary>
        public EditActionParameterSetSpeed(uint clipIndex,
                                                uint trackIndex,
                                                double speed,
                                                MTime anchorPosition)
            :
                base(clipIndex, trackIndex, new EffectCopyType())
        {
            _anchorPosition = anchorPosition;
            _speed = speed;
        }
        public MTime AnchorPosition
        {
            get { return _anchorPosition;}
        }

        public double Speed
        {
            get { return _speed; }
        }
    }
    /// <summary>
    /// Carries only a SpeedMode for one clip on one track.
    /// </summary>
    public class EditActionParameterSetSpeedMode : EditActionParameterTrackClipIndex
    {
        SpeedMode _speedMode;
        public EditActionParameterSetSpeedMode(uint clipIndex,
                                                uint trackIndex,
                                                SpeedMode speedMode)
            :
                base(clipIndex, trackIndex, new EffectCopyType())
        {
            _speedMode = speedMode;
        }
        public SpeedMode SpeedMode {  get { return _speedMode; } }    
    }
    public class EditActionParameterSetSpeedOptions : EditActionParameterTrackClipIndex
    {       
        /// <summary>
        /// The three flags are independent of each other; their fields are declared after this
        /// constructor, which changes nothing because the constructor assigns every one of them.
        /// </summary>
        public EditActionParameterSetSpeedOptions(uint clipIndex,
                                                            uint trackIndex,
                                                            bool reverse, bool smooth, bool holdPitch)
            :
                base(clipIndex, trackIndex, new EffectCopyType())
        {
            _reverse = reverse;
            _smooth = smooth;
            _holdPitch = holdPitch;
        }
        bool _reverse;
        bool _smooth;
        bool _holdPitch;
        public bool Reverse
        {
            get { return _reverse; }
        }
        public bool Smooth
        {
            get { return _smooth; }
        }
        public bool HoldPitch
        {
            get { return _holdPitch; }
        }
    }
    /// <summary>
    /// Bundles the values of EditActionParameterSetSpeed, EditActionParameterSetSpeedMode and
    /// EditActionParameterSetSpeedOptions into a single object, using the same property names and
    /// types.
    /// </summary>
    public class EditActionParameterApplySpeedEffect : EditActionParameterTrackClipIndex
    {
        double _speed;
        MTime _anchorPosition;
        SpeedMode _speedMode;
        bool _reverse;
        bool _smooth;
        bool _holdPitch;

        /// <summary>
        /// The argument order is anchor position, speed, mode, then the reverse, smooth and
        /// hold-pitch flags; each is stored as passed.
        /// </summary>
        public EditActionParameterApplySpeedEffect(uint clipIndex,
                                                uint trackIndex,
                                                MTime anchorPosition,
                                                double speed,
                                                SpeedMode speedMode,
                                                bool reverse, bool smooth, bool holdPitch)
            :
                base(clipIndex, trackIndex, new EffectCopyType())
        {
            _anchorPosition = anchorPosition;
            _speed = speed;
            _speedMode = speedMode;
            _reverse = reverse;
            _smooth = smooth;
            _holdPitch = holdPitch;
        }
        public MTime AnchorPosition
        {
            get { return _anchorPosition; }
        }

        public double Speed
        {
            get { return _speed; }
        }

        public SpeedMode SpeedMode
        {
            get { return _speedMode; }
        }        
        public bool Reverse
        {
            get { return _reverse; }
        }
        public bool Smooth
        {
            get { return _smooth; }
        }
        public bool HoldPitch
        {
            get { return _holdPitch; }
        }
    }

    public class EditActionParameterClipReplace : EditActionParameterTrackClipIndex
    {
        uint _multiCameraTrackIndex;
        uint _multiCameraClipIndex;
        SourceCategories _categories;
        uint _virtualTrackIndex;

        /// <summary>
        /// Takes the track index first and the clip index second, then swaps them for the base
        /// call; the camera indices, categories and virtual track index are stored as passed.
        /// </summary>
        public EditActionParameterClipReplace(uint trackIndex,
                                              uint clipIndex,                                              
                                              uint cameraTrackIndex,
                                              uint cameraClipIndex,
                                              SourceCategories categories,
                                              uint virtualTrackIndex)
            :
                base(clipIndex, trackIndex, new EffectCopyType())
        {
            _multiCameraTrackIndex = cameraTrackIndex;
            _multiCameraClipIndex = cameraClipIndex;            
            _categories = categories;
            _virtualTrackIndex = virtualTrackIndex;
        }

        public uint MultiCameraTrackIndex
        {
            get { return _multiCameraTrackIndex; }
        }

        public uint MultiCameraClipIndex
        {
            get { return _multiCameraClipIndex; }
        }

        public SourceCategories Categories
        {
            get { return _categories; }
        }
        public uint VirtualTrackIndex
        {
            get { return _virtualTrackIndex; }
        }
    }

    /// <summary>
    /// Refers to an asset database object, optionally with a media start and end.
    /// </summary>
    public class EditActionParameterFindMedia : EditActionParameterBase
    {
        Braveren.TaltaNia.AssetDb.IDbObject _dbObject;
        MTime _mediaStart;
        MTime _mediaEnd;
        /// <summary>
        /// With this overload, MediaStart and MediaEnd keep the default value of MTime.
        /// </summary>
        public EditActionParameterFindMedia(Braveren.TaltaNia.AssetDb.IDbObject dbObject)
        {
            _dbObject = dbObject;            
        }

        /// <summary>
        /// Chains to the one-argument constructor to store dbObject, then records the media range.
        /// </summary>
        public EditActionParameterFindMedia(Braveren.TaltaNia.AssetDb.IDbObject dbObject, MTime mediaStart, MTime mediaEnd) : this (dbObject)
        {
            _mediaStart = mediaStart;
            _mediaEnd = mediaEnd;
        }
        public Braveren.TaltaNia.AssetDb.IDbObject DbObject
        {
            get { return _dbObject; }
        }
        public MTime MediaStart
        {
            get { return _mediaStart; }
        }
        public MTime MediaEnd
        {
            get { return _mediaEnd; }
        }
    }

    /// <summary>
    /// Adds a drop zone index to the clip and track indices held by the base.
    /// </summary>
    public class EditActionParameterPasteInputToMontage : EditActionParameterTrackClipIndex
    {
        uint _dropZoneIndex;
        public EditActionParameterPasteInputToMontage(uint clipIndex,
                                                    uint trackIndex,
                                                    uint dropZoneIndex)
            :
                base(clipIndex, trackIndex, new EffectCopyType())
        {
            _dropZoneIndex = dropZoneIndex;
        }

        public uint DropZoneIndex
        {
            get { return _dropZoneIndex; }
        }       
    }

    /// <summary>
    /// Keeps its own track and clip indices in fields instead of using
    /// EditActionParameterTrackClipIndex, and its constructor takes the track index first.
    /// </summary>
    public class EditActionParameterCurClipIndex : EditActionParameterBase
    {
        uint _clipIndex;
        uint _trackIndex;
        
        public EditActionParameterCurClipIndex(uint trackIndex, uint clipIndex)
        {
            _trackIndex = trackIndex;
            _clipIndex = clipIndex;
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
    }

    /// <summary>
    /// Describes a selection from one track and clip position to another; all four indices have
    /// setters, so the range can change after construction, and nothing checks that the start comes
    /// before the end.
    /// </summary>
    public class EditActionParameterSlectClipRange : EditActionParameterBase
    {
        uint _startClipIndex;
        uint _startTrackIndex;

        uint _endClipIndex;
        uint _endTrackIndex;

        /// <summary>
        /// Each end is passed as track then clip: the arguments (1, 3, 2, 0) give StartTrackIndex
        /// 1, StartClipIndex 3, EndTrackIndex 2 and EndClipIndex 0.
        /// </summary>
        public EditActionParameterSlectClipRange(uint sTrackIndex, uint sClipIndex, uint eTrackIndex, uint eClipIndex)
        {
            _startClipIndex = sClipIndex;
            _startTrackIndex = sTrackIndex;
            _endClipIndex = eClipIndex;
            _endTrackIndex = eTrackIndex;
        }

        public uint StartTrackIndex
        {
            set { _startTrackIndex = value; }
            get { return _startTrackIndex;}
        }
        public uint StartClipIndex
        {
            set { _startClipIndex = value; }
            get { return _startClipIndex; }
        }
        public uint EndTrackIndex
        {
            set { _endTrackIndex = value; }
            get { return _endTrackIndex; }
        }
        public uint EndClipIndex
        {
            set { _endClipIndex = value; }
            get { return _endClipIndex; }
        }
    }
}
