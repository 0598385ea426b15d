namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Slideshow Add narration to the end of existing audio tracks 
	/// </summary>
	public interface ISlideshowAddNarrationCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// The narration goes at Position and runs for Duration.
		/// </summary>
		MTime Position { set; }
		MTime Duration { set; }
		RecordInsertInfo AudioInfo { set; }
	}
}
