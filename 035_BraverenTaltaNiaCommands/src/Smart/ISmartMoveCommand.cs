namespace Braveren.TaltaNia.Commands.Smart
{
	/// <summary>
	/// Moves the selected item(s) a given position within a Smart Tool Strip or Smart Template.
	/// </summary>
	public interface ISmartMoveCommand : ISmartEditCommand, Braveren.AppFramework.ICommand
	{
		uint[] ObjectIndices { set; }
		/// <summary>
		/// Moves each listed index by this many places, where a negative value moves toward the
		/// start.
		/// </summary>
		int PositionShift { set; }
	}
}
