namespace Braveren.TaltaNia
{
	/// <summary>
	/// RecAndFade is a separate value, 3, not a flag sum of Rec and Fade.
	/// </summary>
	public enum TrimType
	{
		None,
		Rec,
		Fade,
		RecAndFade,
		Gap
	}
}
