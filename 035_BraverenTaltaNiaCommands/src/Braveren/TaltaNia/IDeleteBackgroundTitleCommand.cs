namespace Braveren.TaltaNia
{
	/// <summary>
	/// Deletes the background of the title.
	/// </summary>
	public interface IDeleteBackgroundTitleCommand : ITitleCommand, Braveren.AppFramework.ICommand
	{
	}
}
