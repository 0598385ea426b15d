namespace Braveren.TaltaNia
{
	/// <summary>
	/// Removes the speed effect of the clip.
	/// </summary>
	public interface IClipSpeedDeleteCommand : IClipSpeedCommand, Braveren.AppFramework.ICommand
	{
	}
}
