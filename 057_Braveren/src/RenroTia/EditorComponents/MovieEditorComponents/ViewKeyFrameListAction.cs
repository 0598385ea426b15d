using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Key frame types for the timeline toolbar HistogramView
    /// </summary>
    public enum ViewKeyFrameListAction
    {
        /// <summary>
        /// Set value
        /// </summary>
        Set,

        /// <summary>
        /// Add key
        /// </summary>
        AddKey,

        /// <summary>
        /// Adjust a keyframe value.
        /// </summary>
        AdjustKey,

        /// <summary>
        /// Delete a key
        /// </summary>
        DeleteKey,

        /// <summary>
        /// Level
        /// </summary>
        Level,

        /// <summary>
        /// Level all
        /// </summary>
        LevelAll,

        /// <summary>
        /// Level wait for move.
        /// </summary>
        LevelWaitForMove,

        /// <summary>
        /// Slip
        /// </summary>
        Slip,

        /// <summary>
        /// Slip all
        /// </summary>
        SlipAll,

        /// <summary>
        /// Ramp
        /// </summary>
        Ramp,

        /// <summary>
        /// Ramp wait for move
        /// </summary>
        RampWaitForMove,

        /// <summary>
        /// Vertical slip wait for move
        /// </summary>
        VerticalSlipWaitForMove,

        /// <summary>
        /// Highlight key
        /// </summary>
        Highlight,

        /// <summary>
        /// Delete all keys
        /// </summary>
        DeleteAllKeys,

        /// <summary>
        /// Move
        /// </summary>
        Move,

        /// <summary>
        /// None
        /// </summary>
        None,

        /// <summary>
        /// Set focus
        /// </summary>
        SetFocus,

        /// <summary>
        /// Delete all clip key
        /// </summary>
        DeleteAllClipKey,

        /// <summary>
        /// The volume keyframe actions of the same names (SequenceVolumeKeyframeAction): moving
        /// among the keyframes, and Reset.
        /// </summary>
        GoTo,
        Back,
        Previous,
        Next,
        Reset,

        /// <summary>
        /// Focus set on the surround panner's keyframe, and the transparency at a position that
        /// lies on a ramp, where a keyframe is created.
        /// </summary>
        AddFocus = SetFocus,
        Create = Ramp,

        /// <summary>
        /// Insert or move a key at the position.
        /// </summary>
        Insert = Reset + 1,

        /// <summary>
        /// Replace the clip's single value (no keyframes): setting the value.
        /// </summary>
        Replace = Set,
    }
}
