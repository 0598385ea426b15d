namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Marks a command that reads a sequence in from a file.
	/// </summary>
	public interface ISequenceLoadCommand
	{
	}
}
