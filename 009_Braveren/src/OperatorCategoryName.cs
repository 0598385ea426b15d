/// <summary>
/// The category names of operator descriptions older than the current description version, which
/// carry no category name of their own: the name of the category, as OperatorCategoryConverter
/// reads it back.
/// </summary>
internal static class OperatorCategoryName
{
	public const string BUILTIN_IMAGE_Cat = "BUILTIN_IMAGE";
	public const string BUILTIN_COLOR_Cat = "BUILTIN_COLOR";
	public const string BUILTIN_GEOMETRIC_Cat = "BUILTIN_GEOMETRIC";
	public const string BUILTIN_TRANSITION_Cat = "BUILTIN_TRANSITION";
	public const string BUILTIN_TEXTANIMATION_Cat = "BUILTIN_TEXTANIMATION";
	public const string BUILTIN_GENERATOR_Cat = "BUILTIN_GENERATOR";
	public const string BUILTIN_STILLSTORE_Cat = "BUILTIN_STILLSTORE";
	public const string CUSTOM_IMAGE_Cat = "CUSTOM_IMAGE";
	public const string CUSTOM_COLOR_Cat = "CUSTOM_COLOR";
	public const string CUSTOM_GEOMETRIC_Cat = "CUSTOM_GEOMETRIC";
	public const string CUSTOM_TRANSITION_Cat = "CUSTOM_TRANSITION";
	public const string CUSTOM_TEXTANIMATION_Cat = "CUSTOM_TEXTANIMATION";
	public const string CUSTOM_GENERATOR_Cat = "CUSTOM_GENERATOR";
	public const string CUSTOM_STILLSTORE_Cat = "CUSTOM_STILLSTORE";
	public const string COLOR_CORRECTION_Cat = "COLOR_CORRECTION";
	public const string EXTERNAL_Cat = "EXTERNAL";
}
