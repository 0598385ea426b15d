// Stands in for the SbdDataLib COM library (the storyboard data of a production): the kinds of marker.
namespace SbdDataLib
{
	public enum eMarkerType
	{
		mrkCHAPTER_POINT = 1,
	}
}
