namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Deletes the marked range of the sequence.
	/// </summary>
	public interface ISequenceDeleteRangeCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
	}
}
