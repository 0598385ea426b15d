// Stands in for the SbdDataLib COM library (the storyboard data of a production): the marker lists a production keeps.
namespace SbdDataLib
{
	public enum eMarker
	{
		eventChapter = 1,
	}
}
