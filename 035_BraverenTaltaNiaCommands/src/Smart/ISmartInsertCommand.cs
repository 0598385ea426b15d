using Braveren.TaltaNia.Commands.Sequence;

namespace Braveren.TaltaNia.Commands.Smart
{
	/// <summary>
	/// Inserts the specified source whether a Clip, Filter, Title, Composition, etc.
	/// into the target Smart Tool Strip or Smart Template collection.
	/// </summary>
	public interface ISmartInsertCommand : ISmartEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// Record, ID and scene insert infos can be given together for one insert at InsertIndex.
		/// </summary>
		RecordInsertInfo[] InsertInfos { set; }
		IDInsertInfo[] IDInsertInfos { set; }
		SceneInsertInfo[] SceneInsertInfos { set; }
		uint InsertIndex { set; }
	}
}
