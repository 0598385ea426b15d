namespace Braveren.TaltaNia
{
	/// <summary>
	/// Common base of the chapter marker commands: each edits the chapter markers of the sequence
	/// set with SetSequence.
	/// </summary>
	public interface IBaseChapterMarkerCommand : Commands.Sequence.ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
	}
}
