namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Trims/rolls the selected clip.
	/// The conditions whether the operation can be executed is defined in the corresponding CanDo or CanUndo function.
	/// </summary>
	public interface ISequenceTrimCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// To specify the trim type.
		/// </summary>
		TrimType TrimType { set; }

		/// <summary>
		/// To specify the trim/roll length.
		/// </summary>
		MTime TrimTime { set; }

		/// <summary>
		/// To specify the trim/roll focus.
		/// </summary>
		MTime TrimFocus { set; }
		
		/// <summary>
		/// To specify if the transition is trimmed/rolled along with the outgoing clip.
		/// </summary>
		bool bFade { set; }
		
		/// <summary>
		/// To specify if the transition is going to be adjusted to fit the new trim/roll duration (Used in A-Frame trim/roll not in J-Frame)
		/// </summary>
		bool bAdjustTran { set; }
		
		/// <summary>
		/// To specify if the transition is being set to be overlapped.
		/// </summary>
		bool bOverlap { set; }

		/// <summary>
		/// To specify the track to trim/roll.
		/// </summary>
		uint TrackIndex { set; }

		/// <summary>
		/// To specify which side to trim/roll.
		/// </summary>
		TrimPosition TrimPosition { set; }

		/// <summary>
		/// To set frame snap settings
		/// </summary>
		int SnapFrames { set; }

		/// <summary>
		/// Set false to preserve the property animation keyframes of the PAZ
		/// </summary>
		bool NeedRemovePAZKeyframe { set; }
	}
}
