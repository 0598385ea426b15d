namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Removes the selected transitions of the sequence.
	/// </summary>
	public interface ISequenceRemoveTransitionCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
	}
}
