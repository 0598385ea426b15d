using Braveren.RenroTia.Api;
using Braveren.TaltaNia;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents {
    /// <summary>
    /// the edit action parameters for the events from smallview to timeline,
    /// including g_SetAssetIn, g_SetAssetOut
    /// </summary>
    public class EditActionParameterSetTrimPoint : EditActionParameterTrackIndex {
        /// <summary>
        /// Montage Time, not pixels or media time; the constructors store it without range checks.
        /// </summary>
        private double _time;
        /// <param name="time">The new trim point ,in Montage Time</param>
        /// <param name="trackIndex">  target track index of current trim point; 0 for all the tracks ; 
        /// 1, 2.... for specialized track</param>
        /// <param name="both">both ends of fade area can be adjusted together, default to false. only valid if keyToEnd true</param>
        public EditActionParameterSetTrimPoint(
            double time,
            uint trackIndex,
            bool fadeArea,
            bool both
            ) : base(trackIndex)
        {
            _time = time;
            _fadeArea = fadeArea;
            _both = both;
            // The four-argument constructor always leaves SelectType null; only the five-argument
            // overload sets it, so a null SelectType means no in/out point was chosen.
            _selectType = null;
        }

        /// <param name="time">The new trim point ,in Montage Time</param>
        /// <param name="trackIndex">  target track index of current trim point; 0 for all the tracks ; 
        /// 1, 2.... for specialized track</param>
        /// <param name="fadeArea">which selected audio fade (in/out) will be used, default to hottest fade</param>
        /// <param name="both">both ends of fade area can be adjusted together, default to false. only valid if keyToEnd true</param>
        /// <param name="selectType">which in/out point of the fade will be adjusted when fadeArea is valid</param>
        public EditActionParameterSetTrimPoint(
            double time,
            uint trackIndex,
            bool fadeArea,
            bool both,
            TrimSelectType selectType
            ) : this(time,trackIndex, fadeArea,both)
        {
            // Runs after the chained constructor has set SelectType to null, so this value
            // replaces that default.
            _selectType=selectType;
        }

        //in Montage Time
        public double Time
        {
            get { return _time; }
        }

        bool _fadeArea;
        public bool FadeArea
        {
            get
            {
                return _fadeArea;
            }
        }

        bool _both;
        public bool Both
        {
            get
            {
                return _both;
            }
        }

        /// <summary>
        /// Nullable so callers can tell "not specified" apart from any TrimSelectType value.
        /// </summary>
        TrimSelectType? _selectType;
        public TrimSelectType? SelectType
        {
            get
            {
                return _selectType;
            }
        }
    }
}
