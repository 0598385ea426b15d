namespace Braveren.TaltaNia
{
	/// <summary>
	/// Implicit numbering makes None 0 and Bilinear 5; stored or passed numbers depend on this
	/// order.
	/// </summary>
	public enum ScaleAlgorithm
	{
		None,
		Default, //***DO NOT CHANGE ORDER OF ANY OF THESE

		Best,
		Optimal,
		Fast,

		Bilinear,
	}
}
