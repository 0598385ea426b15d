namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Moves the selected object(s) in the Sequence.
	/// </summary>
	public interface ISequenceMoveSelectedCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
    /// <summary>
    /// The shift is relative to where the selection starts, so a negative value moves it left and
    /// zero leaves the timing unchanged.
    /// </summary>
    MTime TimeShift { set; }		// Time shift (+ is right)
		/// <summary>
		/// A negative value moves toward lower track indices, and zero keeps each item on its own
		/// track.
		/// </summary>
		int TrackShift { set; }			// Track shift
		bool Copy { set; }				// To note whether to copy
		int SnapFrames { set; }
		TimelineEditTools EditTool { set; }			// edit tool used for the move
		bool IsSimulate { set; }
		uint MouseDownTrackIndex { set; }
		MTime MouseDownTime { set; }
		double MouseDownYPos { set; }
		double MouseToYPos { set; }
		int MouseDownClipMaskIndex { set; }
	}
}
