namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Sets the timeline range from MarkIn to MarkOut.
	/// </summary>
	public interface ISequenceSetTimelineMarkInOut : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// Where to start the range in the timeline
		/// </summary>
		MTime MarkIn { set; }

		/// <summary>
		/// Where to end the range in the timeline
		/// </summary>
		MTime MarkOut { set; }
	}
}
