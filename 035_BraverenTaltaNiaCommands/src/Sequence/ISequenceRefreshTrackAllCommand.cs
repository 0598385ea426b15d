namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Refreshes all tracks of the sequence.
	/// </summary>
	public interface ISequenceRefreshTrackAllCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
	}
}
