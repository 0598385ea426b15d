namespace Braveren.TaltaNia
{
	/// <summary>
	/// Clears the object selection of the title.
	/// </summary>
	public interface IClearObjectSelectionTitleCommand : ITitleCommand, Braveren.AppFramework.ICommand
	{
	}
}
