namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Disbands the selected group clips of the sequence.
	/// </summary>
	public interface ISequenceDisbandSelectedCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
	}
}
