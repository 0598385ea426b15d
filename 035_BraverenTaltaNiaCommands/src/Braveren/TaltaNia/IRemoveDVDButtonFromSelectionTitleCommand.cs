namespace Braveren.TaltaNia
{
	/// <summary>
	/// Turns the selected DVD buttons back into plain layers.
	/// </summary>
	public interface IRemoveDVDButtonFromSelectionTitleCommand : ITitleCommand, Braveren.AppFramework.ICommand
	{
	}
}
