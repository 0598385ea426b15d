namespace Braveren.TaltaNia
{
	/// <summary>
	/// A media object's info as Header and Prop elements, at the asked detail.
	/// </summary>
	public interface IDisplayInfo
	{
		string GetDisplayInfoXml(DisplayInfoDetailLevel level);
	}
}
