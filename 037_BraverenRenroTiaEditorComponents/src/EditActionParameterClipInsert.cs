/*
 * Bundles what an insert edit needs: the data to insert, the target track index and time, and a
 * set of flags. The constructors take growing argument lists. The five-argument one chains to the
 * six-argument one with replace false, and the nine-argument one chains to the seven-argument one
 * before setting checkSelection and isKeepSpeed. A field that a constructor does not set keeps its
 * declared default, so the overload chosen decides several flag values. ToTrackIndex, IsGraphStuff
 * and ReplaceDefaultTitleString can change after construction; everything else is fixed.
 */
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class EditActionParameterClipInsert : EditActionParameterBase
    {
        object _data;
        uint _toTrackIndex;
        double _toTime;
        bool _insertTrack;
        bool _forcescrubbing;
        bool _replace;
        bool _checkSelection;
        /// <summary>
        /// No constructor sets this; it starts false and changes only through
        /// ReplaceDefaultTitleString.
        /// </summary>
        bool _replaceDefaultTitleString;

        /// <summary>
        /// These three start true and stay true unless an overload that takes them replaces them;
        /// the six-argument constructor, for example, leaves all three true.
        /// </summary>
        bool _useMagnetic = true;
        bool _isKeepSpeed = true;
        bool _requireSeek = true;

        /// <summary>
        /// An insert that replaces nothing.
        /// </summary>
        public EditActionParameterClipInsert(uint toTrackIndex, object data, double toTime, bool insertTrack, bool forcescrubbing)
            : this(toTrackIndex, data, toTime, insertTrack, forcescrubbing, false)
        {
        }

        public EditActionParameterClipInsert(uint toTrackIndex, object data, double toTime, bool insertTrack, bool forcescrubbing, bool replace)
        {
            _toTime = toTime;
            _data = data;
            _toTrackIndex = toTrackIndex;
            _insertTrack = insertTrack;
            _forcescrubbing = forcescrubbing;
            _replace = replace;
        }

        public EditActionParameterClipInsert(uint toTrackIndex, object data, double toTime, bool insertTrack, bool forcescrubbing, bool replace, bool useMagnetic)
        {
            _toTime = toTime;
            _data = data;
            _toTrackIndex = toTrackIndex;
            _insertTrack = insertTrack;
            _forcescrubbing = forcescrubbing;
            _replace = replace;
            _useMagnetic = useMagnetic;
        }

        /// <summary>
        /// This is the only overload that sets requireSeek, passed first so its signature differs
        /// from the seven-argument one; checkSelection stays false and isKeepSpeed stays true.
        /// </summary>
        public EditActionParameterClipInsert(bool requireSeek, uint toTrackIndex, object data, double toTime, bool insertTrack, bool forcescrubbing, bool replace, bool useMagnetic)
        {
            _toTime = toTime;
            _data = data;
            _toTrackIndex = toTrackIndex;
            _insertTrack = insertTrack;
            _forcescrubbing = forcescrubbing;
            _replace = replace;
            _useMagnetic = useMagnetic;
            _requireSeek = requireSeek;
        }

        /// <summary>
        /// isKeepSpeed defaults to false here, unlike the field's initial true, so calling this
        /// overload without it turns IsKeepSpeed off; requireSeek stays true.
        /// </summary>
        public EditActionParameterClipInsert(uint toTrackIndex, object data, double toTime, bool insertTrack, bool forcescrubbing, bool replace, bool useMagnetic, bool checkSelection, bool isKeepSpeed = false)
            : this(toTrackIndex, data, toTime, insertTrack, forcescrubbing, replace, useMagnetic)
        {
            _checkSelection = checkSelection;
            _isKeepSpeed = isKeepSpeed;
        }

        public bool RequireSeek
        {
            get
            {
                return _requireSeek;
            }
        }

        public bool IsKeepSpeed
        {
            get
            {
                return _isKeepSpeed; 
            }
        }

        public object Data
        {
            get
            {
                return _data;
            }
        }

        /// <summary>
        /// ToTrackIndex is the only constructor-set value with a setter, so the target track can be
        /// changed after the parameter is built.
        /// </summary>
        public uint ToTrackIndex
        {
            get
            {
                return _toTrackIndex;
            }
            set
            {
                _toTrackIndex=value;
            }
        }

        public double ToTime
        {
            get
            {
                return _toTime;
            }
        }

        public bool InsertTrack
        {
            get
            {
                return _insertTrack;
            }
        }

        public bool ForceScrubbing
        {
            get
            {
                return _forcescrubbing;
            }
        }

        public bool Replace
        {
            get
            {
                return _replace;
            }
        }

        public bool UseMagnetic
        {
            get
            {
                return _useMagnetic;
            }
        }

        public bool CheckSelection
        {
            get
            {
                return _checkSelection;
            }
        }

        public bool IsGraphStuff { get; set; }

        public bool ReplaceDefaultTitleString
        {
            get { return _replaceDefaultTitleString; }
            set { _replaceDefaultTitleString = value; }
        }
    }
}
