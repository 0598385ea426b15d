namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Deletes the gaps inside the marked range of the sequence.
	/// </summary>
	public interface ISequenceDeleteRangeGapsCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
	}
}
