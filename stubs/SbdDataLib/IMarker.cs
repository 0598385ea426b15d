// Stands in for the SbdDataLib COM library (the storyboard data of a production): the markers (chapter points) of a production.
namespace SbdDataLib
{
	public interface IMarker
	{
		int MarkerAdd(double time, eMarkerType type, tagENM_MARKER_STATE state);
		void MarkerGetByID(int id, out tagMarker marker);
		int MarkerGetCount(int type);
		void MarkerGetByIndex(int index, int type, out tagMarker marker);
		void MarkerClear();
	}
}
