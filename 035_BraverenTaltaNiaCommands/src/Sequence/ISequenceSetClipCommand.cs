namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Sets the in and out point of the selected clip in the sequence.
	/// </summary>
	public interface ISequenceSetClipCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		uint TrackIndex { set; }
		uint ClipIndex { set; }
		/// <summary>
		/// RecIn and RecOut set the record times of the clip.
		/// </summary>
		MTime RecIn { set; }
		MTime RecOut { set; }
		/// <summary>
		/// Set to true when another command runs this one.
		/// </summary>
		bool Subcommand { set; }
	}
}
