namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Sets the index of the track to become the Storyline track
	/// </summary>
	public interface ISequenceSetStoryTrackCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// Only one track is the Storyline track at a time.
		/// </summary>
		uint TrackIndex { set; }
	}
}
