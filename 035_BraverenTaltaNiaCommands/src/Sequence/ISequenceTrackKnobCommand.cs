namespace Braveren.TaltaNia.Commands.Sequence
{
	public interface ISequenceTrackKnobCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// The index of the track to edit the audio volume.
		/// </summary>
		uint TrackIndex { set; }

		/// <summary>
		/// Sets the index position within the track where to add in the new level.
		/// </summary>
		uint ObjectIndex { set; }

		/// <summary>
		/// The timeline position for the knob position.
		/// </summary>
		MTime Position { set; }

		/// <summary>
		/// Knobs within this range of Position snap to it.
		/// </summary>
		MTime SnapRange { set; }

		/// <summary>
		/// The new volume level in decibals, dB.
		/// </summary>
		double Volume { set; }

		/// <summary>
		/// To determine whether to create an anchor or a keyframe.
		/// </summary>
		bool bAddKeyframe { set; }
	}
}
