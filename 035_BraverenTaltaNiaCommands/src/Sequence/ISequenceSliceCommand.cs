namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Slices all or a specific track within the units sequence.
	/// </summary>
	public interface ISequenceSliceCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// Sets the position within the timeline where the slice or rolling edit needs to occur.
		/// </summary>
		void SetPosition(MTime position);

		/// <summary>
		/// Specify which track to slice a transition in, for roll edit.
		/// </summary>
		uint TrackIndex { set; }
		
		/// <summary>
		/// To determine whether rolling edit is to move the tail of the transition.
		/// </summary>
		bool DoRipple { set; }

		/// <summary>
		/// Used to determine number of frames to move the tail of the transition to.
		/// </summary>
		MTime Ripple { set; }

		/// <summary>
		/// To note whether the command is being used as a sub-command of another command.
		/// </summary>
		bool IsSubcommand { set; }

		/// <summary>
		/// For SequenceEditor implementation only.
		/// Indicates whether or not to filter out the PAZ/effect keyframes.
		/// Default is true.
		/// </summary>
		bool IsNeedFilterkeyFrameTimeOffset { set; }

		/// <summary>
		/// For SequenceEditor implementation only.
		/// Indicates whether or not to retain the property animation keyframes of the PAZ effects.
		/// Default is true.
		/// </summary>
		bool NeedRemovePAZKeyframe { set; }
	}
}
