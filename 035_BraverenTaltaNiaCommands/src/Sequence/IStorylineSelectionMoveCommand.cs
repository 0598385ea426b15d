namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Changes the sequence by splicing-in (i.e. Moving the selected single or multiple clips in Storyline 
	/// or the currently selected single clip in timeline) over the currently selected single or multiple clips in Storyline 
	/// or the currently selected single clip in timeline.
	/// </summary>
	public interface IStorylineSelectionMoveCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// With Copy set to true, the clips are copied to the destination and the originals stay
		/// where they are.
		/// </summary>
		uint DestGridIndex { set; }  // Destination grid index in Storyline track

		bool Copy { set; }
	}
}
