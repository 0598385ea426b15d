namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Inserts a freeze frame of Duration at Position into the clip; it takes the speed command's
	/// settings but no command list.
	/// </summary>
	public interface ISequenceTimeFreezeCommand : ISequenceSpeedCommand
	{
	}
}
