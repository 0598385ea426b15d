using System.Linq;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	/// <summary>
	/// Backed by uint with explicit values, so changing them changes each mode's number.
	/// </summary>
	public enum PannerMode : uint
	{
		Surround51 = 0,
		CenterOff = 1,
		DialogMode = 2 // this is different from monitor 5.1 in that the front left and right are swapped
	};
}
