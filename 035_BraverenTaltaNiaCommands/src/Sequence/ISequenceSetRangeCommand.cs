namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Sets/Changes the range in the timeline.
	/// </summary>
	public interface ISequenceSetRangeCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		MTime Start { set; }
		MTime End { set; }
		/// <summary>
		/// Sets how many frames away the Start and End points snap.
		/// </summary>
		int SnapFrames { set; }
	}
}
