namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Clears the selection of the sequence.
	/// </summary>
	public interface ISequenceSelectionClearCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
	}
}
