/*
 * Declares a sequence edit command set through write-only properties: track and object indices, a
 * position with snap range, six doubles, a focus and three flags.
 */
namespace Braveren.TaltaNia.Commands.Sequence
{
	public interface ISequenceTrackPanKnobCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		uint TrackIndex { set; }
		uint ObjectIndex { set; }
		MTime Position { set; }
		MTime SnapRange { set; }
		double Angle { set; }
		double XPos { set; }
		double YPos { set; }
		double Spread { set; }
		double Center { set; }
		double LFE { set; }
		bool LFEonly { set; }
		uint Focus { set; }
		bool bBalance { set; }
		bool bForceKeyframe { set; }
	}
}
