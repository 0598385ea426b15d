namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Sets the timeline duration.
	/// </summary>
	public interface ISequenceSetDurationCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// The new total length of the timeline.
		/// </summary>
		MTime Duration { set; }
	}
}
