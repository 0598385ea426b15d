/*
 * Describes moving a clip from one track and time to another, with flags for no-move, magnetic
 * snapping and running as a sub-command. The five-argument constructor sets the positions and
 * forces IsSubCommand to false. The longer constructor chains to it and then sets the magnetic and
 * sub-command flags. The clip-mask index, both mouse Y positions and ForceZeroMagneticFrame are
 * not constructor arguments; they can only be set afterwards through their setters.
 */
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class EditActionParameterClipMove: EditActionParameterBase
    {
        double _toTime;
        double _fromTime;
        uint _fromTrackIndex;
        uint _toTrackIndex;
        bool _noMove;
        bool _isSubCommand;

        /// <summary>
        /// Stays false when the five-argument constructor is used.
        /// </summary>
        bool _useMagnetic;

        /// <summary>
        /// Both Y positions start at 0 and change only through their setters.
        /// </summary>
        double _mouseDownYPos;
        double _mouseToYPos;

        /// <summary>
        /// Starts at -1 and keeps that value until the FromClipMaskIndex setter assigns another.
        /// </summary>
        int _fromClipMaskIndex = -1;
        public EditActionParameterClipMove(uint fromTrackIndex, uint toTrackIndex, double fromTime, double toTime, bool noMove)
        {
            _toTime=toTime;
            _fromTime=fromTime;
            _fromTrackIndex=fromTrackIndex;
            _toTrackIndex=toTrackIndex;
            _noMove = noMove;
            _isSubCommand = false;
        }

        public EditActionParameterClipMove(uint fromTrackIndex, uint toTrackIndex, double fromTime, double toTime, bool noMove, bool useMagnetic, bool isSubCommand = false)
        : this(fromTrackIndex, toTrackIndex, fromTime, toTime, noMove)
        {
            _useMagnetic = useMagnetic;
            _isSubCommand = isSubCommand;
        }

        public bool IsSubCommand
        {
            get
            {
                return _isSubCommand;
            }
        }

        public double FromTime
        {
            get { return _fromTime; }
        }

        public uint FromTrackIndex
        {
            get { return _fromTrackIndex; }
        }

        public uint ToTrackIndex
        {
            get { return _toTrackIndex; }
        }

        public double ToTime
        {
            get { return _toTime; }
        }

        public bool NoMove
        {
            get
            {
                return _noMove;
            }
        }

        public bool UseMagnetic
        {
            get { return _useMagnetic; }
        }

        public bool ForceZeroMagneticFrame
        {
            get;
            set;
        }

        public int FromClipMaskIndex
        {
            get { return _fromClipMaskIndex; }
            set { _fromClipMaskIndex = value; }
        }

        public double MouseDownYPos
        {
            get { return _mouseDownYPos; }
            set { _mouseDownYPos = value; }
        }

        public double MouseToYPos
        {
            get { return _mouseToYPos; }
            set { _mouseToYPos = value; }
        }
    }
}
