namespace Braveren.TaltaNia
{
	/// <summary>
	/// Removes the background audio of the title.
	/// </summary>
	public interface IRemoveBackgroundAudioTitleCommand : ITitleCommand, Braveren.AppFramework.ICommand
	{
	}
}
