/*
 * Holds the arguments of effect edit actions: adding an effect from an IDataObject, adding a
 * panorama effect by OperatorId, deleting an effect at a position with or without a clip index,
 * deleting a panorama effect from a clip, and applying a named preset to an effect identified by
 * Guid. The track-level forms pass their index to EditActionParameterTrackIndex. The preset form
 * passes the clip index, the track index and a new EffectCopyType to
 * EditActionParameterTrackClipIndex.
 */
using System;
using System.Windows;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class EditActionParameterEffectAdd : EditActionParameterTrackIndex
    {
        private double? _toTime;
        private IDataObject _data;
        private bool _enablePosition;
        private int _position;
        public EditActionParameterEffectAdd(uint toTrackIndex, IDataObject data) : base(toTrackIndex)
        {
            _data = data;
        }
        /// <summary>
        /// Chains to the data-only constructor first and then sets the time, so only this overload
        /// gives ToTime a value; EnablePosition and Position default to false and 0.
        /// </summary>
        public EditActionParameterEffectAdd(uint toTrackIndex, double toTime, IDataObject data, bool enablePosition = false, int position = 0) : this (toTrackIndex, data)
        {
            _toTime = toTime;
            _enablePosition = enablePosition;
            _position = position;
        }
        public double? ToTime
        {
            get { return _toTime; }
        }
        public IDataObject Data
        {
            get { return _data; }
        }
        public bool EnablePosition
        {
            get { return _enablePosition; }
        }
        public int Position
        {
            get { return _position; }
        }
    }
    public class EditActionParameterPanoramaEffectAdd : EditActionParameterTrackIndex
    {
        private OperatorId _effectId;
        private MTime _position = MTime.Zero;

        /// <summary>
        /// Converts the double time with MTime's explicit cast, replacing the MTime.Zero value from
        /// the field initializer.
        /// </summary>
        public EditActionParameterPanoramaEffectAdd(uint trackIndex, double time, OperatorId id) : base(trackIndex)
        {
            _effectId = id; 
            _position = (MTime)time;
        }
        public OperatorId EffectID
        {
            get { return _effectId; }
        }
        public MTime Position
        {
            get { return _position; }
        }
    }
    public class EditActionParameterEffectDelete : EditActionParameterTrackIndex
    {
        private int _pos;
        private uint? _clipIndex;
        public EditActionParameterEffectDelete(uint trackIndex, int pos) : base(trackIndex)
        {
            _clipIndex = null;
            _pos = pos;
        }
        /// <summary>
        /// Chains to the track-only constructor, which sets ClipIndex to null, then stores the clip
        /// index, so ClipIndex is non-null only when this overload is used.
        /// </summary>
        public EditActionParameterEffectDelete(uint trackIndex, uint clipIndex, int pos) : this (trackIndex, pos)
        {
            _pos = pos;
            _clipIndex = clipIndex;
        }
        public int Pos
        {
            get { return _pos; }
        }
        public uint? ClipIndex
        {
            get { return _clipIndex; }
        }

    }
    public class EditActionParameterPanoramaEffectDelete : EditActionParameterTrackIndex
    {
        private uint _clipIndex;
        public EditActionParameterPanoramaEffectDelete(uint trackIndex, uint clipIndex) : base(trackIndex)
        {
            _clipIndex = clipIndex;
        }
        public uint ClipIndex
        {
            get { return _clipIndex; }
        }
    }

    public class EditActionParameterEffectApplyPreset : EditActionParameterTrackClipIndex
    {
        private string _preset;
        private Guid _effectGuid;

        public string Preset
        {
            get { return _preset; }
        }
        public Guid EffectGuid
        {
            get { return _effectGuid; }
        }
        /// <summary>
        /// The clip index comes before the track index in the base call, as in the other
        /// EditActionParameterTrackClipIndex subclasses.
        /// </summary>
        public EditActionParameterEffectApplyPreset(string preset,
                                                    Guid guid,
                                                    uint trackIndex,
                                                    uint clipIndex
            )
            :
                base(clipIndex, trackIndex, new EffectCopyType())
        {
            _preset = preset;
            _effectGuid = guid;
        }
    }
}
