namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Sets the length of the selected transition in the sequence.
	/// </summary>
	public interface ISequenceSetTransitionDurationCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		uint TrackIndex { set; }

		/// <summary>
		/// Together with Type, this index picks the transition or fade whose length changes.
		/// </summary>
		uint ObjectIndex { set; }

		MTime Duration { set; }

		TransitionType Type { set; }
	}
}
