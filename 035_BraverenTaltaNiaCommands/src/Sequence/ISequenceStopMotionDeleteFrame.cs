using System.Collections.Generic;

namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Deletes selected frames from the sequence.
	/// </summary>
	public interface ISequenceStopMotionDeleteFrame : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// Sets the list of clip indices of images to be deleted in the sequence.
		/// </summary>
		List<int> DeleteList { set; }
	}
}
