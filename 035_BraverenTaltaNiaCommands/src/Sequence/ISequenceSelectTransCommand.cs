namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Selects a transition in the sequence.
	/// </summary>
	public interface ISequenceSelectTransCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// The transition found at this time on TrackIndex is selected.
		/// </summary>
		MTime Position { set; }
		uint TrackIndex { set; }
	}
}
