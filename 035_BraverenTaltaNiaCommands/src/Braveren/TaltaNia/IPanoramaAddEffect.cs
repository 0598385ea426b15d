namespace Braveren.TaltaNia
{
	/// <summary>
	/// Adds the panorama effect EffectOperatorId to the clip.
	/// </summary>
	public interface IPanoramaAddEffect : IPanoramaBaseEffect, Braveren.AppFramework.ICommand
	{
	}
}
