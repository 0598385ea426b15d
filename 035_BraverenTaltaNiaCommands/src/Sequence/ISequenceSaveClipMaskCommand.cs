namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Saves a mask clip as a matte key (*.avm).
	/// </summary>
	public interface ISequenceSaveClipMaskCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// Track, clip and mask index together pick the one mask that is saved.
		/// </summary>
		uint TrackIndex { set; }
		uint ClipIndex { set; }
		uint ClipMaskIndex { set; }
		string SaveFilePath { set; }
		/// <summary>
		/// Given as a double, while most times in these contracts are MTime.
		/// </summary>
		double MaskDuration { set; }
	}
}
