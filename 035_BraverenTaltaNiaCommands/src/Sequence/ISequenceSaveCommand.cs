namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Marks a command that writes the sequence out to a file.
	/// </summary>
	public interface ISequenceSaveCommand
	{
	}
}
