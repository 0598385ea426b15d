// Stands in for the SbdDataLib COM library (the storyboard data of a production): one marker: its id, kind and time in seconds.
namespace SbdDataLib
{
	public struct tagMarker
	{
		public int ID;
		public eMarkerType eType;
		public tagENM_MARKER_STATE eState;
		public double fTime;
	}
}
