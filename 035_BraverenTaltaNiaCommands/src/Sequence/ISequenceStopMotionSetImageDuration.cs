using System.Collections.Generic;

namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Changes the duration of stop-motion images from OrigionDuration to ImageDuration.
	/// </summary>
	public interface ISequenceStopMotionSetImageDuration : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		double OrigionDuration { set; }

		double ImageDuration { set; }

		/// <summary>
		/// List of indices of images to be changed?
		/// Use this list to find prev and next SMI groups 
		/// for smoothing without including source imges
		/// </summary>
		List<int> ImageList { set; }
	}
}
