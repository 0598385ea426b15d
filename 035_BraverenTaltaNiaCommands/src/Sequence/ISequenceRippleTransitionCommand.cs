namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Ripples into a transition or into a fade, chosen by Type.
	/// </summary>
	public interface ISequenceRippleTransitionCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// The index of the track in which to ripple the transition
		/// </summary>
		uint TrackIndex { set; }	

		/// <summary>
		/// The index of the transition in which to perform the ripple.
		/// </summary>
		uint ClipIndex { set; }

		/// <summary>
		/// Use this to specify whether to Ripple into Transition or Ripple into the  fade in/out
		/// </summary>
		TransitionType Type { set; }

		/// <summary>
		/// Says whether the ripple is done as an overlapping transition.
		/// </summary>
		bool IsOverlap { set; }
	}
}
