namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Clears the marked range of the sequence; it needs nothing but the sequence and edit mode.
	/// </summary>
	public interface ISequenceClearRangeCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
	}
}
