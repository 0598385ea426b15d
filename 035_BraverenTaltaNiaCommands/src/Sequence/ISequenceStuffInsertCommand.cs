namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Inserts a specified effect stuff into the currently selected clip.
	/// </summary>
	public interface ISequenceStuffInsertCommand : ISequenceInsertCommand, ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// Says whether the inserted item is a graph item, as opposed to a title or effect.
		/// </summary>
		bool IsGraphStuff { set; }
		bool ReplaceDefaultTitleString { set; }
		string UniqueName { set; }
	}
}
