/*
 * Defines a family of parameters addressed by track. EditActionParameterTrackIndex holds a track
 * index plus an optional name and virtual, expanded and sub-command flags; each constructor sets a
 * different subset and leaves the rest at their defaults. EditActionParameterTrackClipIndex adds a
 * clip index and copy type, and the time, name, source-set, routing and extern-effect-list types
 * build on these two. The plain index-list type stands alone. Every derived type reaches the
 * one-argument track constructor, so its track is unnamed, not virtual, not expanded and not a
 * sub-command.
 */
using System.Collections.Generic;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class EditActionParameterTrackIndex : EditActionParameterBase
    {
        uint _trackIndex;
        string _trackName;
        bool _trackVirtual;
        bool _isExpanded;
        /// <summary>
        /// No constructor sets this; it changes only through the IsEffectTrack setter.
        /// </summary>
        bool _isEffectTrack;
        bool _subCommand;

        /// <summary>
        /// create a track index non-virtual parameter
        /// </summary>
        /// <param name="trackIndex"></param>
        public EditActionParameterTrackIndex(uint trackIndex)
        {
            _trackIndex = trackIndex;
            _trackVirtual = false;
        }

        /// <summary>
        /// This is the only constructor that sets the sub-command flag; the name stays null and
        /// expanded stays false.
        /// </summary>
        public EditActionParameterTrackIndex(uint trackIndex, bool trackVirtual, bool SubCommand)
        {
            _trackIndex = trackIndex;
            _trackVirtual = trackVirtual;
            _subCommand = SubCommand;
        }

        /// <summary>
        /// Sets the expanded state and forces the track to be non-virtual; the name stays null.
        /// </summary>
        public EditActionParameterTrackIndex(uint trackIndex, bool expanded)
        {
             _trackIndex = trackIndex;
            _trackVirtual = false;
            _isExpanded = expanded;
        }

        /// <summary>
        /// Names the track and forces it to be non-virtual; expanded and sub-command stay false.
        /// </summary>
        public EditActionParameterTrackIndex(uint trackIndex, string trackName)
        {
            _trackIndex = trackIndex;
            _trackName = trackName;
            _trackVirtual = false;
        }

        /// <summary>
        /// Like the name-only overload, except that the caller chooses whether the track is
        /// virtual.
        /// </summary>
        public EditActionParameterTrackIndex(uint trackIndex, string trackName, bool trackVirtual)
        {
            _trackIndex = trackIndex;
            _trackName = trackName;
            _trackVirtual = trackVirtual;
        }

        public uint TrackIndex
        {
            get { return _trackIndex; }
        }

        public string TrackName
        {
            get { return _trackName; }
        }

        public bool TrackVirtual
        {
            get { return _trackVirtual; }
        }
        public bool IsExpanded {  get { return _isExpanded; } }
        public bool IsEffectTrack{ get{ return _isEffectTrack; } set { _isEffectTrack = value;}}
        public bool SubCommand { get { return _subCommand; } }
    }


    public class EditActionParameterTrackClipIndex : EditActionParameterTrackIndex
    {
        uint _clipIndex;
        EffectCopyType _copyType;

        /// <summary>
        /// The clip index comes before the track index, while EditActionParameterClipMask and
        /// EditActionParameterExternEffectClipList take the track first; the copy type defaults to
        /// CopyNone.
        /// </summary>
        public EditActionParameterTrackClipIndex(uint clipIndex, uint trackIndex, EffectCopyType copyType = EffectCopyType.CopyNone)
            : base(trackIndex)
        {
            _clipIndex = clipIndex;
            _copyType = copyType;
        }

        public uint ClipIndex
        {
            get { return _clipIndex; }
        }

        public EffectCopyType CopyType
        {
            get { return _copyType; }
        }
    }

    public class EditActionParameterTrackClipIndexList : EditActionParameterBase
    {
        IList<uint> _clipIndices;
        IList<uint> _trackIndices;

        /// <summary>
        /// Stores the caller's list references without copying, so later changes to those lists
        /// show through here. The constructor does not check that the two lists have the same
        /// length.
        /// </summary>
        public EditActionParameterTrackClipIndexList(IList<uint> trackIndices, IList<uint> clipIndices)
        {
            _trackIndices = trackIndices;
            _clipIndices = clipIndices;
        }

        public IList<uint> ClipIndices
        {
            get
            {
                return _clipIndices;
            }
        }

        public IList<uint> TrackIndices
        {
            get
            {
                return _trackIndices;
            }
        }
    }
    public class EditActionParameterExternEffectClipList : EditActionParameterTrackClipIndex
    {
        IList<uint> _clipIndices;
        IList<uint> _trackIndices;

        /// <summary>
        /// The single track and clip go to the base class with copy type CopyNone, and the two
        /// lists are kept by reference alongside them.
        /// </summary>
        public EditActionParameterExternEffectClipList(uint trackIndex, uint clipIndex, IList<uint> trackIndices, IList<uint> clipIndices)
            : base(clipIndex, trackIndex, EffectCopyType.CopyNone)
        {
            _trackIndices = trackIndices;
            _clipIndices = clipIndices;
        }

        public IList<uint> ClipIndices
        {
            get
            {
                return _clipIndices;
            }
        }

        public IList<uint> TrackIndices
        {
            get
            {
                return _trackIndices;
            }
        }
    }

    public class EditActionParameterTrackTime : EditActionParameterTrackIndex
    {
        MTime _time;
        public EditActionParameterTrackTime(MTime time, uint trackIndex)
            : base(trackIndex)
        {
            _time = time;
        }

        public MTime Time { get { return _time; } }
    }

    public class EditActionParameterName : EditActionParameterTrackIndex
    {
        string _name;
        public EditActionParameterName(string name, uint trackIndex)
            : base(trackIndex)
        {
            _name = name;
        }

        public string Name { get { return _name; } }
    }

     public class EditActionParameterTrackSourceSet : EditActionParameterTrackIndex
    {
        SourceCategories _categories;
        bool _toggle;

        /// <summary>
        /// Toggle stays false with this overload.
        /// </summary>
        public EditActionParameterTrackSourceSet(SourceCategories categories, uint trackIndex)
            : base(trackIndex)
        {
            _categories = categories;
        }

        public EditActionParameterTrackSourceSet(SourceCategories categories, uint trackIndex, bool toggle)
            : base(trackIndex)
        {
            _categories = categories;
            _toggle = toggle;
        }

        public SourceCategories Categories { get { return _categories; } }
        public bool Toggle { get { return _toggle; } }
    }


     public class EditActionParameterClipRouting : EditActionParameterTrackClipIndex
     {
         SourceCategories _categories;

         /// <summary>
         /// Takes categories, then clip, then track, and leaves the copy type at CopyNone.
         /// </summary>
         public EditActionParameterClipRouting(SourceCategories categories, uint clipIndex, uint trackIndex)
             : base(clipIndex, trackIndex)
         {
             _categories = categories; 
         }

         public SourceCategories Categories { get { return _categories; } }
     }
}
