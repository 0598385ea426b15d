namespace Braveren.TaltaNia.Commands.Smart
{
	/// <summary>
	/// Removes the selected item(s) from a Smart Tool Strip or Smart Template.
	/// </summary>
	public interface ISmartDeleteCommand : ISmartEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// The indices of the items to remove from the target collection.
		/// </summary>
		uint[] ObjectIndices { set; }
	}
}
