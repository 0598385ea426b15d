namespace Braveren.TaltaNia
{
	/// <summary>
	/// Controller control enumerated type
	/// </summary>
	public enum ControlType
	{
		/// <summary>
		/// Unknown is the default value, 0.
		/// </summary>
		Unknown,
		Numeric,
		Boolean,
		EnumList,
		EnumDropDown,
		Color,
		String,
		Font,
		Input,
		Binary,
		SubProp,
        MaskColor,
        Label,
	};
}
