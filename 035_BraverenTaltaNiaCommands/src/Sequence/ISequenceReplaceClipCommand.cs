namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Replaces a selected clip in the sequence with one dragged and dropped from the bin.
	/// </summary>
	public interface ISequenceReplaceClipCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// The bin item that takes the place of the clip at TrackIndex and ClipIndex.
		/// </summary>
		RecordInsertInfo InsertInfo { set; }
		uint TrackIndex { set; }
		uint ClipIndex { set; }
		/// <summary>
		/// Finds the clip whose source effects are used, kept apart from the target clip indices.
		/// </summary>
		uint SourceEffectTrackIndex { set; }
		uint SourceEffectClipIndex { set; }
		MTime Position { set; }
		MTime TimeShift { set; }
		int SnapFrames { set; }
		SourceCategories Categories { set; }
		/// <summary>
		/// Only used with the virtual track source categories listed below.
		/// </summary>
		uint VirtualTrackIndex { set; }

		/// <summary>
		/// To set the name of the virtual track.
		/// Note the SourceCategory must also be set correctly.
		///    SourceCategories.VirtualTrackFill
		///    SourceCategories.VirtualTrackInsert
		///    SourceCategories.VirtualTrackReplace
		/// </summary>
		string VirtualTrackName { set; }

		/// <summary>
		/// Sets the begin time of the clip used in the Virtual Track expand operation.
		/// </summary>
		MTime VirtualMediaBeginTime { set; }
	}
}
