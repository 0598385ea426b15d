namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Deletes every clip of the sequence.
	/// </summary>
	public interface ISequenceDeleteAllCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
	}
}
