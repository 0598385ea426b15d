using Braveren.AppFramework;

namespace Braveren.TaltaNia.Commands.Smart
{
	/// <summary>
	/// Performs edit operations on the Smart Tool Strip or Smart Templates.
	/// </summary>
	public interface ISmartEditCommand : Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// Set the target smart collection (Smart Tool Strip of Smart Template).
		/// </summary>
		bool SetSmartCollection(ID id);
	}
}
