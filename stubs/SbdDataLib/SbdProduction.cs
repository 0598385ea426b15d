// Stands in for the SbdDataLib COM library (the storyboard data of a production): a production's markers, kept in time order.
using System.Collections.Generic;
using System.Linq;

namespace SbdDataLib
{
	public class SbdProduction : IMarker
	{
		private readonly List<tagMarker> _markers = new List<tagMarker>();
		private int _lastID;

		public IEnumerable<tagMarker> Markers
		{
			get { return _markers; }
		}

		public int MarkerAdd(double time, eMarkerType type, tagENM_MARKER_STATE state)
		{
			tagMarker marker = new tagMarker { ID = ++_lastID, eType = type, eState = state, fTime = time };
			_markers.Add(marker);
			_markers.Sort((a, b) => a.fTime.CompareTo(b.fTime));
			return marker.ID;
		}

		public void MarkerGetByID(int id, out tagMarker marker)
		{
			marker = _markers.First(m => m.ID == id);
		}

		/// <summary>Every marker here is a chapter point, whatever kind is asked for.</summary>
		public int MarkerGetCount(int type)
		{
			return _markers.Count;
		}

		public void MarkerGetByIndex(int index, int type, out tagMarker marker)
		{
			marker = _markers[index];
		}

		public void MarkerClear()
		{
			_markers.Clear();
		}
	}
}
