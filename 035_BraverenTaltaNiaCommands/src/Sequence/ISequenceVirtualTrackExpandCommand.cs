namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Expands/collapses a virtual video track.
	/// </summary>
	public interface ISequenceVirtualTrackExpandCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// Sets the number of tracks in which to expand the virtual track into.
		/// </summary>
		uint TrackCount { set; }

		/// <summary>
		/// To specify which track to collapse a virtual track into.
		/// </summary>
		uint SourceTrackIndex { set; }

		/// <summary>
		/// Used to specify the type of source categories e.g. 
		///   SourceCategories.Fill
		///   SourceCategories.Insert
		///   SourceCategories.Replace
		/// </summary>
		SourceCategories Categories { set; }

		/// <summary>
		/// To notify the command whether to expand or collapse a track.
		/// </summary>
		bool Expanded { set; }

		/// <summary>
		/// To add to the list of track names to expand into.
		/// </summary>
		bool AddTrackName(string trackname);

		/// <summary>
		/// To add to the list of drag and drop clips to fill a virtual track gap.
		/// </summary>
		bool AddInsertInfo(RecordInsertInfo info);

		/// <summary>
		/// The Add methods return a bool, so callers can check whether each value was accepted.
		/// </summary>
		bool AddTrackIndex(uint trackIndex);

		bool AddTrackLevel(uint tracklevel);

		/// <summary>
		/// This list and the position list are added as pairs, one position for each clip track
		/// index.
		/// </summary>
		bool AddClipTrackIndex(uint clipTrackIndex);
		bool AddClipTrackPosition(MTime clipTrackPosition);
	}
}
