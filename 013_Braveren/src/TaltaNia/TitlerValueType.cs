namespace Braveren.TaltaNia
{
	/// <summary>
	/// Tells which typed value a titler entry holds; String is 0.
	/// </summary>
	public enum TitlerValueType
	{
		String,
		Double,
		Int64,
		Bool,
		Color,
		IMGSource,
		GradientBrush,

		// The unit a titler motion parameter's value is given in (the IMG adapter's value types).
		cpvtNone,
		cpvtPercent,
		cpvtDegree,
		cpvtPixel,
	}
}
