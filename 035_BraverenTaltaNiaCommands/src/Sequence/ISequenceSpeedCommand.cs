namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Changes clip speed by running the listed speed set commands on the clip at TrackIndex and
	/// ClipIndex.
	/// </summary>
	public interface ISequenceSpeedCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		uint TrackIndex { set; }

		uint ClipIndex { set; }

		MTime Position { set; }

		MTime Duration { set; }

		/// <summary>
		/// The length of one frame, used for frame-based rounding.
		/// </summary>
		MTime FrameLength { set; }

		System.Collections.Generic.IList<SpeedSetCommandBase> CommandList { set; }

		/// <summary>
		/// To note if command is being used as sub-command from another command.
		/// </summary>
		bool IsSubcommand { set; }
	}

	/// <summary>
	/// Selects which double value a speed set command changes.
	/// </summary>
	public enum SpeedDoubleSetType
	{
		Speed,
		Anchor,
		ClipEndShift,
		ClipStartShift,
		// The duration a keyframed speed adds to the clip: timeline length less source length.
		SpeedTimewarpValue
	}

	/// <summary>
	/// Selects which bool value a speed set command changes.
	/// </summary>
	public enum SpeedBoolSetType
	{
		Reverse
	}
}
