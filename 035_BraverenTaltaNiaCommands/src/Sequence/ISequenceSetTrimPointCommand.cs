namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Moves the position to a nearby trim point. Cycle, bFade and bBoth control which points
	/// count.
	/// </summary>
	public interface ISequenceSetTrimPointCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// Set the position to snap the trim point
		/// </summary>
		MTime Position { set; }
		
		/// <summary>
		/// to cycle if it meets the clip. (H)
		/// </summary>
		bool Cycle { set; }
		
		/// <summary>
		/// which track to snap in.
		/// </summary>
		uint TrackIndex { set; }
		
		/// <summary>
		/// Bool value indicating whether fade-in/out is to snap too (no transitions in fades for now)
		/// </summary>
		bool bFade { set; }
		
		/// <summary>
		/// Snap to both sides of current position
		/// </summary>
		bool bBoth { set; }

		/// <summary>
		/// which type of trim point to snap into.
		/// </summary>
		TrimSelectType SelectType { set; }
	}
}
