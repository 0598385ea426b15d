namespace Braveren.TaltaNia
{
	/// <summary>
	///  The behaviour of an object type
	/// </summary>
	public enum DVDButtonType 
	{
		/// <summary>
		/// None is the default value, 0.
		/// </summary>
		None,
		Normal,							
		Thumbnail,						
		Previous,
		Next,
		Root,
		// The kinds a title object can be made into as a menu button.
		basicButton,
		imageButton,
		alphaInsensitiveButton,
		buttonWithSelector,
		fullSelectorButton,
		imageSelectorButton
	};

}
