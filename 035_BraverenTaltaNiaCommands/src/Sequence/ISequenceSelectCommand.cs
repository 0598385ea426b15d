namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Selects objects in the Sequence, for the purposes of editing them
	/// </summary>
	public interface ISequenceSelectCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// Passed along with the selection and not interpreted by this contract.
		/// </summary>
		object UserData { set; }
		bool bSelectAfter { set; }
		/// <summary>
		/// The region runs from startTrack to endTrack and from start to end. includeStartEnd
		/// decides whether items that touch the edges count.
		/// </summary>
		void SetRegion(uint startTrack, uint endTrack, MTime start, MTime end, SelectionType selectionType, bool includeStartEnd);
	}
}
