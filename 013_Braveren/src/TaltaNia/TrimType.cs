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
		Gap,
		// How a trim moves the neighbours (a ripple, slip or roll trim, or an omitted side); bits
		// of their own, clear of the edge kinds above that the trim arrows test with &.
		Ripple = 8,
		Slip = 16,
		Roll = 32,
		Omit = 64,
		// A mark-out trim: the trim of the gap beside a clip, at its end on the in side and at its
		// start on the out side.
		TT_MarkOut = Gap,
		// A trim that stops at the workspace; its amount is the ripple amount.
		WorkspaceStop = 128
	}
}
