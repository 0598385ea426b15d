namespace Braveren.TaltaNia
{
	/// <summary>
	/// Exclusive is 0, the default for an unset SelectionType field.
	/// </summary>
	public enum SelectionType
	{
		Exclusive,
		Toggle,
		Extend,

		// Spellings used by several parts.
		Select = Exclusive,
		Replace = Exclusive,
		None = Exclusive,
		NoChange = Exclusive
	}
}
