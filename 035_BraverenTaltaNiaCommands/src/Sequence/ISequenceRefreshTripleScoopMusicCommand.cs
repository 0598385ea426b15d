namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Refreshes the music clips of the sequence.
	/// </summary>
	public interface ISequenceRefreshTripleScoopMusicCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
	}
}
