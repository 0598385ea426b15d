namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Saves a selected video track as a matte key (*.avm).
	/// </summary>
	public interface ISequenceSaveTrackMaskCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// Track and clip index pick what is written out to SaveFilePath.
		/// </summary>
		uint TrackIndex { set; }
		uint ClipIndex { set; }
		string SaveFilePath { set; }
		double MaskDuration { set; }
	}
}
