namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Inserts a source onto the Storyline Sequence.
	/// Info member has the details.
	/// </summary>
	public interface IStorylineSourceInsertCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// The three overloads accept bin records, IDs and scenes, all for one insert.
		/// </summary>
		bool AddInsertInfo(RecordInsertInfo info);
		bool AddInsertInfo(IDInsertInfo info);
		bool AddInsertInfo(SceneInsertInfo info);
		uint InsertGridIndex { set; }

		SourceCategories Categories { set; }

		/// <summary>
		/// When set to true, the clip at InsertGridIndex is replaced instead of shifted.
		/// </summary>
		bool ReplaceExistingClip { set; }

		/// <summary>
		/// When set to true, the sequence format is taken from the first inserted clip.
		/// </summary>
		bool DeduceFormatFromFirstClip { set; }

		bool Is3DEnable { set; }
	}
}
