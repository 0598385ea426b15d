namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// The mask is a grid sampled at quarter resolution. For example, 640x480 gives 160*120 = 19200
	/// bytes.
	/// </summary>
	public interface ISequenceSetClipVectorColorBrushMaskCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		uint TrackIndex { set; }
		uint ClipIndex { set; }
		// Expected size of BrushMask must be exactly (width/4)*(height/4) bytes
	    // containing a bool value true or false (unsigned char)
		byte[] BrushMask { set; }
	}
}
