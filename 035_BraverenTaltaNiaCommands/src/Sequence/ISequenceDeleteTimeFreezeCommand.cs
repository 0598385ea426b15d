namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Removes the freeze frame of the clip at TrackIndex and ClipIndex.
	/// </summary>
	public interface ISequenceDeleteTimeFreezeCommand : ISequenceTimeFreezeCommand
	{
	}
}
