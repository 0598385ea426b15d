namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	///  To mark the mask that are created within a clip.
	/// </summary>
	public interface ISequenceSetMaskCreateSignCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// Override by derived classes to specify time
		/// within a clip to mark the mask created.
		/// </summary>
		MTime RecIn { set; }

		/// <summary>
		/// To specify the time position where the draggin
		/// has stopped for a mask creation in a clip.	
		/// </summary>
		MTime DragTime { set; }

		/// <summary>
		/// The track whose clip gets the mask mark, between RecIn and DragTime.
		/// </summary>
		uint TrackIndex { set; }
	}
}
