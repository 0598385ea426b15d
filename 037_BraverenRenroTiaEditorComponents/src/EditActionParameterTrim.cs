using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Trim parameters. FadeArea and FocusTime use null as a meaningful state, so keep them
    /// nullable.
    /// </summary>
    public class EditActionParameterTrim : EditActionParameterTime
    {
        /// <summary>
        /// null means both ends are trimmed. A value means only the start or only the end is
        /// trimmed.
        /// </summary>
        bool? _fadeArea;    //if null, indicate the both ends are trim, otherwise indicate only start/end is trim
        /// <summary>
        /// null means a fade-area-only or start trim. A value means an end trim, with this time as
        /// the focus.
        /// </summary>
        double? _focusTime;    //if null, only fade area, or trim start, otherwise trim end as this is the focus
        uint? _trackIndex;
        bool _magneticOff;
        bool _adjustTran;
        bool _isOverlap;

        /// <summary>
        /// A trim by the time alone: no fade area, focus time or track.
        /// </summary>
        public EditActionParameterTrim(double time)
            : this(time, null, null, null)
        {
        }

        /// <summary>
        /// This overload leaves MagneticOff, AdjustTran and IsOverlap false.
        /// </summary>
        public EditActionParameterTrim(double time, bool? fadeArea, double? focusTime, uint? trackIndex)
            : base(time)
        {
            _fadeArea = fadeArea;
            _focusTime = focusTime;
            _trackIndex = trackIndex;
        }

        public EditActionParameterTrim(double time, bool? fadeArea, double? focusTime, uint? trackIndex, bool magneticOff, bool adjustTran = false, bool isOverlap = false)
            : base(time)
        {
            _fadeArea = fadeArea;
            _focusTime = focusTime;
            _trackIndex = trackIndex;
            _magneticOff = magneticOff;
            _adjustTran = adjustTran;
            _isOverlap = isOverlap;
        }

        public bool? FadeArea
        {
            get
            {
                return _fadeArea;
            }
        }

        public double? FocusTime
        {
            get
            {
                return _focusTime;
            }
        }

        public uint? TrackIndex
        {
            get
            {
                return _trackIndex;
            }
        }

        public bool MagneticOff
        {
            get { return _magneticOff; }
        }

        public bool AdjustTran
        {
            get
            {
                return _adjustTran;
            }
        }

        public bool IsOverlap
        {
            get
            {
                return _isOverlap;
            }
        }
    }
}
