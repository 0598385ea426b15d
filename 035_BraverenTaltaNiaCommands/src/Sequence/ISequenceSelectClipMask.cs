namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Selects a clip mask for editing.
	/// </summary>
	public interface ISequenceSelectClipMask : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		uint TrackIndex { set; }				// Which track the clip to select is in?
		uint ClipIndex { set; }					// Which clip to select?
		uint ClipMaskIndex { set; }				// Which clip mask to select?
	}
}
