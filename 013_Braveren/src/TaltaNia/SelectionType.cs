namespace Braveren.TaltaNia
{
	/// <summary>
	/// Exclusive is 0, the default for an unset SelectionType field.
	/// </summary>
	public enum SelectionType
	{
		Exclusive,
		Toggle,
		Extend
	}
}
