// Stands in for the SbdDataLib COM library (the storyboard data of a production): a marker's state.
namespace SbdDataLib
{
	public enum tagENM_MARKER_STATE
	{
		enStateNormal = 0,
	}
}
