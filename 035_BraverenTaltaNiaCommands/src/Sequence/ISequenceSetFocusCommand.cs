namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Sets the focus to the selected clip in the sequence.
	/// </summary>
	public interface ISequenceSetFocusCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// Track and clip index pick the clip that gets focus.
		/// </summary>
		uint TrackIndex { set; }
		uint ClipIndex { set; }
	}
}
