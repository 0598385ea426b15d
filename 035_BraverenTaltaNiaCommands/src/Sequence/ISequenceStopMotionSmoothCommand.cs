using System.Collections.Generic;

namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Smooths StopMotion images based on image duration.
	/// </summary>
	public interface ISequenceStopMotionSmoothCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// Sets the smoothing preset for sequence for motion panel.
		/// </summary>
		OperatorId SmoothEffect { set; }

		/// <summary>
		/// Sets whether the images are to be smoothed.
		/// </summary>
		bool DoSmooth { set; }

		/// <summary>
		/// Sets the window length to be used for smoothing.
		/// i.e. number of frames before and after the image to consider during smoothing.
		/// </summary>
		double WinSize {set; }
		
		/// <summary>
		/// The Action type of actions.  
		/// If these is from auto smooth, all are "Add" actions, 
		/// else they are from manual doCrop actions.
		/// Because when we init command, always add keyframes, we don't need action, just to set here
		/// </summary>
		OperatorInterpolationAction[] Action {set; }

		/// <summary>
		/// Duration value to be used to determine the snip
		/// </summary>
		MTime KeySnapTolerance {set; }

		/// <summary>
		/// This is the Sequence timeline frame rate
		/// </summary>
		MTime FrameLenth { set; }

		/// <summary>
		/// Sets the TransitionDuration from the project file.
		/// </summary>
		MTime TransitionDuration {set; }
		
		/// <summary>
		/// Sets the ClipDuration set in the project file.
		/// </summary>
		MTime ClipDuration {set; }

		/// <summary>
		/// List of image indices to be smoothed
		/// Use to find prev and next SMI groups 
		/// for smoothing without including source imges
		/// </summary>
		List<int> ImageList { set; }
	}
}
