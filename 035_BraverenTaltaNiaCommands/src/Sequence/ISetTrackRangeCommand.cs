namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Sets the range of the specified video track within the timeline.
	/// 
	/// The conditions whether the operation can be executed is defined in the corresponding CanDo or CanUndo function.
	/// </summary>
	public interface ISetTrackRangeCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// Sets the index of the track whose range needs to be changed.
		/// </summary>
		uint TrackIndex { set; }
		
		/// <summary>
		/// The value to set the range.
		/// </summary>
		MTime Value { set; }
	}
}
