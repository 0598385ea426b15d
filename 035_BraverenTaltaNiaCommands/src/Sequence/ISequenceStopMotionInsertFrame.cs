using System.Collections.Generic;

namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Inserts images into the sequence timeline.
	/// </summary>
	public interface ISequenceStopMotionInsertFrame : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
	    /// <summary>
	    /// The postion to insert the images into in the sequence.
	    /// </summary>
		int nPos { set; }

	    /// <summary>
	    /// Sets a list of replacement images for the frames to be inserted.
	    /// </summary>
        IList<string> FileList { set; }

	    /// <summary>
	    /// Sets the frame rate to use for the inserted frames.
	    /// </summary>
		double FrameLenth { set; }

	    /// <summary>
	    /// Sets the number of frames per image being inserted
	    /// </summary>
        int FramesPerImage { set; }
	}
}
