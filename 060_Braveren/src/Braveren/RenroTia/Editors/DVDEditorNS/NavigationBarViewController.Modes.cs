namespace Braveren.RenroTia.Editors.DVDEditorNS
{
	/// <summary>
	/// Defines the Navigation mode constants.
	/// </summary>
	internal static class NavigationModes
	{
		/// <summary>
		/// The "None" mode.
		/// </summary>
		public const string None = "None";
		/// <summary>
		/// The "Navigator" mode.
		/// </summary>
		public const string Navigator = "Navigator";
		/// <summary>
		/// The "Storyline" mode.
		/// </summary>
		public const string Storyline = "Storyline";
		/// <summary>
		/// The "DVDMenu" mode.
		/// </summary>
		public const string DVDMenu = "DVDMenu";
	}
}
