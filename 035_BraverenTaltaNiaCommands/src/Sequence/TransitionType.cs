namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// None means a transition. FadeIn and FadeOut mean fades.
	/// </summary>
	public enum TransitionType
	{
		None,
		FadeIn,
		FadeOut,
		// Not set yet.
		Unassigned,
		// Whichever transition the clip has: its fade-in, its fade-out, then its neighbours'.
		All,
		// No transition at all.
		NoTransition
	}
}
