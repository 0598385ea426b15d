namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Add Clip mask(only Circle and Rectangle) to the specified clip and track index.
	/// </summary>
	public interface ISeuquenceAddClipMaskCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// MaskType picks the shape. The command summary allows only circle and rectangle.
		/// </summary>
		uint TrackIndex { set; }
		uint ClipIndex { set; }
		uint MaskType { set; }
		/// <summary>
		/// Set to true when the mask is newly created.
		/// </summary>
		bool IsCreate { set; }
	}
}
