namespace Braveren.TaltaNia
{
	/// <summary>
	/// Deletes the panorama effect of the clip.
	/// </summary>
	public interface IPanoramaDelectEffectCommand : IPanoramaBaseEffect, Braveren.AppFramework.ICommand
	{
	}
}
