namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Sets the position of the timeline beyond the next clip or transition.
	/// </summary>
	public interface ISequenceNextMonitorPositionCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// The contract exposes both a bool and an int setter for the direction.
		/// </summary>
		bool Direction { set; }
		int direction { set; }
	}
}
